/*
 * Holds one row of marketing figures, keyed by a Marketing_Items value and a concept label. It
 * covers patients, treatment pathways, average age, inquiries, quotes and quote conversions, each
 * as a display string with its query string.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public class Marketing_Item
    {
        #region Public Properties

        public Marketing_Items _eItem;
        public string _strConcept = String.Empty;

        public string _strPatientsQuery = String.Empty;
        public string _strPatients = "-";

        public string _strTreatmentPathwaysQuery = String.Empty;
        public string _strTreatmentPathways = "-";

        public string _strAverageAgeQuery = String.Empty;
        public string _strAverageAge = "-";

        public string _strInquiriesQuery = String.Empty;
        public string _strInquiries = "-";

        public string _strQuotesNumQuery = String.Empty;
        public string _strQuotesNum = "-";

        public string _strQuotesMoneyQuery = String.Empty;
        public string _strQuotesMoney = "-";

        /// <summary>
        /// This ratio field has no query string, and neither does _strQuoteConversionsMoneyDivNum.
        /// Both start as "-".
        /// </summary>
        public string _strQuotesMoneyDivNum = "-";

        public string _strQuoteConversionsNumQuery = String.Empty;
        public string _strQuoteConversionsNum = "-";

        public string _strQuoteConversionsMoneyQuery = String.Empty;
        public string _strQuoteConversionsMoney = "-";

        public string _strQuoteConversionsMoneyDivNum = "-";

        /// <summary>
        /// Tooltip texts, which start as an empty list.
        /// </summary>
        public List<string> _lstToolTips = new List<string>();
        #endregion
    }

}

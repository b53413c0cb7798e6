/*
 * Holds one row of cosmetic accounts-receivable figures and has no behavior of its own. The row is
 * keyed by a Cosmetic_Items value and a concept label. Each figure is a display string paired with
 * its query string, covering beginning AR, charges, payments, adjustments, refunds, ending AR and
 * the ending AR aging buckets.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public class Cosmetic_Item
    {
        #region Public Properties

        public Cosmetic_Items _eItem;
        public string _strConcept = String.Empty;

        public string _strBeginningARQuery = String.Empty;
        /// <summary>
        /// Each value field starts as "-" and each query field as an empty string, so a figure that
        /// is never set stays a dash.
        /// </summary>
        public string _strBeginningAR = "-";

        public string _strChargesQuery = String.Empty;
        public string _strCharges = "-";

        public string _strPaymentsQuery = String.Empty;
        public string _strPayments = "-";

        public string _strAdjusmentsQuery = String.Empty;
        public string _strAdjusments = "-";

        public string _strRefundsQuery = String.Empty;
        public string _strRefunds = "-";

        public string _strEndARQuery = String.Empty;
        public string _strEndAR = "-";

        public string _strEndAR_CurrentQuery = String.Empty;
        public string _strEndAR_Current = "-";

        public string _strEndAR_31_to_60_Query = String.Empty;
        public string _strEndAR_31_to_60 = "-";

        public string _strEndAR_61_to_90_Query = String.Empty;
        public string _strEndAR_61_to_90 = "-";

        public string _strEndAR_91_to_120_Query = String.Empty;
        public string _strEndAR_91_to_120 = "-";

        public string _strEndAR_More_120_Query = String.Empty;
        public string _strEndAR_More_120 = "-";

        /// <summary>
        /// Tooltip texts for the row, which start as an empty list.
        /// </summary>
        public List<string> _lstToolTips = new List<string>();
        #endregion
    }

}

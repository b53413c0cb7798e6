/*
 * Holds one row of insurance accounts-receivable figures, keyed by an Insurance_Items value and a
 * concept label. It keeps display strings only, with no query strings beside them.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public class Insurance_Item
    {
        #region Public Properties

        public Insurance_Items _eItem;
        public string _strConcept = String.Empty;

        /// <summary>
        /// Every figure starts as "-" until it is assigned.
        /// </summary>
        public string _strBeginningAR = "-";
        public string _strCharges = "-";
        public string _strPayments = "-";
        public string _strAdjusments = "-";
        public string _strRefunds = "-";
        public string _strEndAR = "-";
        public string _strEndAR_Current = "-";
        public string _strEndAR_31_to_60 = "-";
        public string _strEndAR_61_to_90 = "-";
        public string _strEndAR_91_to_120 = "-";
        public string _strEndAR_More_120 = "-";

        /// <summary>
        /// Tooltip texts for the row, which start empty.
        /// </summary>
        public List<string> _lstToolTips = new List<string>();
        #endregion
    }

}

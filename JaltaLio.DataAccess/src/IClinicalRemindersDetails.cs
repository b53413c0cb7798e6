using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalRemindersDetails.
    /// </summary>
    public interface IClinicalRemindersDetails : IDataAccessObject, IDataAccessCacheObject
    { 
        #region Methods and Functions

        /// <summary>
        /// Inserts a new clinicalreminderdetails to the application.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalRemindersDetailId )]
        int Insert
        (
            int ClinicalReminderId,
            int nOpenParen,
            int nSearchField,
            int nCompareType,
            string strRangeField1String,
            string strRangeField1String2,
            string strRangeField2String,
            string strRangeField2String2,
            int nCloseParen,
            int nAndOr,
            int nSearchOrder,
            int nSearchNameId,
            int nDiagCodeIcdVersion
        );

        /// <summary>
        /// Deletes a clinicalreminderdetails.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalRemindersDetailId, "nClinicalReminderId" )]
        void Delete( int nClinicalReminderId );

        #endregion
    }
}

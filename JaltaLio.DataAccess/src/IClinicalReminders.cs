using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{	
    /// <summary>
    /// Summary description for IClinicalReminders.
    /// </summary>
    public interface IClinicalReminders
        : IDataAccessObject,
        IDataAccessCacheObject
    { 
        #region Methods and Functions

        /// <summary>
        /// Inserts a new clinicalreminder to the application.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalReminderId )]
        [TracingParameterReplace( TracingParameter.LoggedUserId, "UserId" )]
        int Insert
        (
            string Name,
            string Summary,
            int UserId,
            int RemindedTime,
            int RemindedInterval,
            bool Disabled,
            bool ComplianceDashboard,
            int AddTime,
            int AddInterval,
            bool RequirePrevious24months
        );

        /// <summary>
        /// Updates the information of the clinicalreminder selected.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalReminderId, "ClinicalReminderId" )]
        [TracingParameterReplace( TracingParameter.LoggedUserId, "UserId" )]
        void Update
        (
            int ClinicalReminderId,
            string Name,
            string Summary,
            int UserId,
            int RemindedTime,
            int RemindedInterval,
            bool Disabled,
            bool ComplianceDashboard,
            int AddTime,
            int AddInterval,
            bool RequirePrevious24months
        );

        #endregion
    }
}

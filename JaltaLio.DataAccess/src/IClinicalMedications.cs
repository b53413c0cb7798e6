using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalMedications.
    /// </summary>
    public interface IClinicalMedications : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical medications 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId, bool bGetDataForMainWindowIcons = false );

        /// <summary>
        /// Gets the information of the ClinicalMedications 
        /// by a patient key identifier
        /// </summary>
        DataSet GetByPatientId( int nPatientId, bool bActiveOnly = true );

        /// <summary>
        /// Gets a specific clinical medition by the key identifier.
        /// </summary>
        DataRow GetById( int nCMedicationID );

        /// <summary>
        /// Inserts a new clinicalmedition to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int InsertInfo
        (
            int nPatientId,
            DateTime dtEntryDate,
            bool bActive,
            string strMedication,
            string strInstructions,
            string strAdditionalInstructions,
            string strPrescriber,
            int nProviderId,
            int nDrugId,
            bool bAdministeredInOffice,
            string strNDC,
            string strRxNormCode
        );


        /// <summary>
        /// Inserts a new clinicalmedition to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtEntryDate,
            bool bActive,
            string strMedication,
            string strInstructions,
            string strAdditionalInstructions,
            string strPrescriber,
            int nProviderId,
            int nDrugId,
            bool bAdministeredInOffice,
            string strNDC,
            string strRxNormCode,
            bool bClinicalReminderChanged,
            int nPatientClinicalReminderId,
            DateTime dateClinicalReminderDueDate,
            int nClinicalReminderUserId,
            string strClinicalReminderSummary,
            string strStatus
        );

        /// <summary>
        /// Inserts a new none indicated clinical medication to a patient
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int InsertNoneIndicated
        (
            int nPatientId
        );

        /// <summary>
        /// Inserts a new up-to-date clinical medication to a patient
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int InsertUpToDate
        (
            int nPatientId
        );

        /// <summary>
        /// Updates the information of a patient clinical medition.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Update
        (
            int nPatientId,
            int nCMedicationID,
            DateTime dtEntryDate,
            bool bActive,
            string strMedication,
            string strInstructions,
            string strAdditionalInstructions,
            string strPrescriber,
            int nProviderId,
            int nDrugId,
            bool bAdministeredInOffice,
            string strNDC,
            bool bClinicalReminderChanged,
            int nPatientClinicalReminderId,
            DateTime dateClinicalReminderDueDate,
            int nClinicalReminderUserId,
            string strClinicalReminderSummary,
            string strStatus
        );

        /// <summary>
        /// Updates the active field of a patient clinical medition.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationId" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateActive
        (
            int nPatientId,
            int nCMedicationId,
            bool bActive
        );

        /// <summary>
        /// Updates the RxNorm Code field of a patient clinical medication.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationId" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateRxNormCode
        (
            int nPatientId,
            int nCMedicationId,
            string strRxNormCode
        );

        /// <summary>
        /// Updates the information of an up-to-date clinical medication.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateUpToDate
        (
            int nPatientId,
            int nCMedicationID,
            DateTime dtEntryDate
        );

        /// <summary>
        /// Update the information of the None Indicated clinical medication for 
        /// a patient.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateNoneIndicated
        (
            int nPatientId,
            int nCMedicationID,
            DateTime dtEntryDate
        );

        /// <summary>
        /// Deletes a clinical medition.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalMedicationId, "nCMedicationID" )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void Delete
        (
            int nPatientId, 
            int nCMedicationID,
            bool bRestore = false
        );

        /// <summary>
        /// Inserts a new clinicalmedition to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int InsertInfo
        (
            int nPatientId,
            DateTime dtEntryDate,
            bool bActive,
            string strMedication,
            string strInstructions,
            string strAdditionalInstructions,
            string strPrescriber,
            int nProviderId,
            int nDrugId,
            bool bAdministeredInOffice,
            string strNDC,
            string strRxNormCode,
            string strDrugDBTypeId
        );

        /// <summary>
        /// Inserts a new clinicalmedition to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalMedicationId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtEntryDate,
            bool bActive,
            string strMedication,
            string strInstructions,
            string strAdditionalInstructions,
            string strPrescriber,
            int nProviderId,
            int nDrugId,
            bool bAdministeredInOffice,
            string strNDC,
            string strRxNormCode,
            bool bClinicalReminderChanged,
            int nPatientClinicalReminderId,
            DateTime dateClinicalReminderDueDate,
            int nClinicalReminderUserId,
            string strClinicalReminderSummary,
            string strStatus,
            string strDrugDBTypeId
        );

        #endregion
    }
}

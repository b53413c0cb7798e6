using System;
using System.Data;

using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Summary description for IClinicalProblems.
    /// </summary>
    public interface IClinicalProblems : IDataAccessObject
    {
        #region Methods and Functions

        /// <summary>
        /// Gets the information of the clinical problems 
        /// by a patient key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientForListView( int nPatientId );

        /// <summary>
        /// Gets the information of the clinical problems for bill 
        /// by a patient key identifier and bill key identifier, to be uses in the 
        /// list view
        /// </summary>
        DataSet GetByPatientBillForListView( int nPatientId, int nPatientBillId, bool bAssigned );

        /// <summary>
        /// Gets the information of the clinical problems 
        /// by a patient key identifier, to be uses in the 
        /// combobox control
        /// </summary>
        DataSet GetByPatientForComboBox( int nPatientId );

        /// <summary>
        /// Gets the information of the Clinical Problems 
        /// by a patient key identifier
        /// </summary>
        DataSet GetByPatientId( int nPatientId );

        /// <summary>
        /// Gets a specific clinical problem by the key identifier.
        /// </summary>
        DataRow GetById( int nCProblemID );

        /// <summary>
        /// Gets a specific clinical problem by the key identifier.
        /// </summary>
        DataRow GetInfoById( int nCProblemID );

        /// <summary>
        /// Inserts a new clinicalproblem to a patient.
        /// </summary>
        [TracingParameterSet( TracingParameter.CurrentClinicalProblemId )]
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        int Insert
        (
            int nPatientId,
            DateTime dtEntry,
            int nProblemId,
            string strComments,
            bool bActiveProblem,
            DateTime dtInjury,
            string strClaimNumber,
            string strClaimDescription,
            int nClinicalProcedureId,
            DateTime dtEnd,
            int nInjuryType,
            int nClinicalDiagnosisId,
            DateTime dtLastWorked,
            DateTime dtDisabilityStart,
            DateTime dtDisabilityEnd,
            DateTime dtAuthreturnToWork,
            DateTime dtEstimatedDelivery,
            DateTime dtLastMenstrualPeriod,
            DateTime dtLastTest,
            DateTime dtLastO2ABG,
            double dTestResult,
            double dOxygenFlowRates,
            DateTime dtAcuteManifestation,
            DateTime dtInitialTreatment,
            DateTime dtSymptomOnset,
            DateTime dtLastXRay,
            DateTime dtAssumedPostOpCare,
            DateTime dtRelinquishedPostOpCare,
            int nInjuryStateId,
            int nInjuryCountryId
        );

        /// <summary>
        /// Updates the information of a patient problem.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProblemId, "nCProblemID" )]
        void Update
        (
            int nPatientId,
            int nCProblemID,
            DateTime dtEntry,
            int nProblemId,
            string strComments,
            bool bActiveProblem,
            DateTime dtInjury,
            string strClaimNumber,
            string strClaimDescription,
            int nClinicalProcedureId,
            DateTime dtEnd,
            int nInjuryType,
            int nClinicalDiagnosisId,
            DateTime dtLastWorked,
            DateTime dtDisabilityStart,
            DateTime dtDisabilityEnd,
            DateTime dtAuthreturnToWork,
            DateTime dtEstimatedDelivery,
            DateTime dtLastMenstrualPeriod,
            DateTime dtLastTest,
            DateTime dtLastO2ABG,
            double dTestResult,
            double dOxygenFlowRates,
            DateTime dtAcuteManifestation,
            DateTime dtInitialTreatment,
            DateTime dtSymptomOnset,
            DateTime dtLastXRay,
            DateTime dtAssumedPostOpCare,
            DateTime dtRelinquishedPostOpCare,
            int nInjuryStateId,
            int nInjuryCountryId
        );

        /// <summary>
        /// Updates the information of the Clinical Problems
        /// by patient key for sync
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateSync( int nPatientId );

        /// <summary>
        /// Updates the Clinical Problems injury date
        /// using patient key and clinical problem key 
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProblemId, "nCProblemID" )]
        void UpdateInjuryDate( int nPatientId, int nCProblemID, DateTime dtInjury );

        /// <summary>
        /// Updates the information of a patient clinical problem entry Date
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentClinicalProblemId, "nCProblemID" )]
        void UpdateEntryDate
        (
            int nCProblemID,
            DateTime dt
        );

        /// <summary>
        /// Updates the status of a patient clinical problem for active.
        /// </summary>
        /// <param name="nPatientId">Patient key id</param>
        /// <param name="bActive">active (true or false)</param>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        void UpdateActiveProblemByPatientId( int nPatientId, bool bActive );

        /// <summary>
        /// Deletes a clinical problem.
        /// </summary>
        [TracingParameterReplace( TracingParameter.CurrentPatientId, "nPatientId" )]
        [TracingParameterReplace( TracingParameter.CurrentClinicalProblemId, "nCProblemID" )]
        void Delete
        (
            int nPatientId, 
            int nCProblemID
        );

        #endregion
    }
}

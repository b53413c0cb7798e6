/*
 * Declares the data-access contract for procedure rows under a patient charge: listing, insert,
 * insert from a pre-certification, update, diagnosis-only update, lookups and delete. Both insert
 * methods are marked TracingParameterSet for CurrentPatientChargeProcedureId and return an int.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientChargeProcedures : IDataAccessObject
    {
        DataSet GetByPatientChargeIdForListView(int nPatientChargeId);

        /// <summary>
        /// nPlaceOfServiceId is accepted only on insert; Update has no place-of-service parameter.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeProcedureId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        int Insert(int nPatientChargeId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription, int nPlaceOfServiceId);

        /// <summary>
        /// Takes only the two ids, so every procedure field comes from the pre-certification
        /// record.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeProcedureId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPatientPrecertificationId")]
        int InsertFromPreCertification(int nPatientChargeId, int nPatientPrecertificationId);

        /// <summary>
        /// Needs both the charge id and the procedure id, and traces both of them.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeProcedureId, "nPatientChargeProcedureId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void Update(int nPatientChargeId, int nPatientChargeProcedureId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription);
        
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeProcedureId, "nPatientChargeProcedureId")]
        void UpdateDiagnosis(int nPatientChargeProcedureId, int nDiagCode);
        DataRow GetById(int nPatientChargeProcedureId);

        /// <summary>
        /// Returns the diagnosis code that UpdateDiagnosis sets, as a bare int.
        /// </summary>
        int GetDiagnosisById(int nPatientChargeProcedureId);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeProcedureId, "nPatientChargeProcedureId")]
        void Delete(int nPatientChargeProcedureId);
    }
}

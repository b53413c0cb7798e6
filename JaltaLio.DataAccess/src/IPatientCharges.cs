/*
 * Declares data access for patient charges: reading them by patient or by unsent state, writing
 * them with up to eight diagnosis slots, tracking when they are sent or printed, and copying or
 * deleting them. Most writes carry tracing attributes naming the patient or charge id they touch.
 * Insert and Copy return new charge ids that later calls take as nPatientChargeId.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Charges and their hand-off to practice management.
    /// </summary>
    public interface IPatientCharges : IDataAccessObject
    {
        /// <summary>
        /// The two flags narrow the results to the current user's providers or facilities when they
        /// are set.
        /// </summary>
        DataSet GetUnsentCharges(bool bLimitProviders, bool bLimitFacilities);

        /// <summary>
        /// Has no tracing attribute, like the other reads here, so no id is traced.
        /// </summary>
        DataSet GetByPatientId(int nPatientId);

        /// <summary>
        /// The set attribute traces the returned id as the current charge. Each diagnosis slot is
        /// spread over three parallel groups of arguments (code, ICD version, description); slot 3,
        /// for example, is strDiagCode3, nDiagCode3IcdVersion and strDiagCode3Description, so the
        /// groups must stay aligned.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, string strChargeName, DateTime dtCharge, int nProcFacilityId, int nProviderId,
            string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4, string strDiagCode5, string strDiagCode6, string strDiagCode7, string strDiagCode8,
            int nChargeType, int nPatientType, int nUserPatientChargesId, int nPlaceOfServiceId,
            int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion, int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion, int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
            string strDiagCode1Description, string strDiagCode2Description, string strDiagCode3Description, string strDiagCode4Description, string strDiagCode5Description, string strDiagCode6Description, string strDiagCode7Description, string strDiagCode8Description);

        /// <summary>
        /// Takes no diagnosis arguments; those change one slot at a time through UpdateDiagnosis.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void Update(int nPatientId, int nPatientChargeId, string strChargeName, DateTime dtCharge, int nProcFacilityId, int nProviderId, int nChargeType, int nPatientType, int nPlaceOfServiceId);

        /// <summary>
        /// nDiagIndex picks which of the eight diagnosis slots is replaced.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void UpdateDiagnosis(int nPatientChargeId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion);

        /// <summary>
        /// nPatientId is passed in, but only the charge id is traced.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void UpdateSent(int nPatientChargeId, int nPatientId);

        /// <summary>
        /// Marks charges as sent without sending them, unlike UpdateSent and SendChargeToPM.
        /// </summary>
        void UpdateMarkAsSent(List<int> lstPatientChargeIds);

        /// <summary>
        /// No date is passed in, so the caller does not choose the printed date.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void UpdatePrintedDate(int nPatientChargeId);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void UpdateSentInsurance(int nPatientChargeId, string strInsurance);

        /// <summary>
        /// Traces both the patient and the charge being removed.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        void Delete(int nPatientId, int nPatientChargeId);

        DataRow GetById(int nPatientChargeId);
        
        DataSet GetForSelectionById(int nPatientChargeId);

        /// <summary>
        /// Lets a caller holding only a charge id get the patient id that Update, UpdateSent and
        /// Delete also take.
        /// </summary>
        int GetPatientIdById(int nPatientChargeId);

        /// <summary>
        /// Returns the new charge id; dtCreateDate becomes the copy's creation date.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeId, "nPatientChargeId")]
        int Copy(int nPatientChargeId, DateTime dtCreateDate);

        /// <summary>
        /// Works on a list with no tracing attribute, so no single charge is traced.
        /// </summary>
        void SendChargeToPM(List<int> lstPatientChargeId);
    }
}

/*
 * Declares queries that return a DataSet for a patient. One form takes the patient alone, one is
 * for a menu, and three forms also take related insurance, quote, bill, treatment plan,
 * communication, appointment and charge ids.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IDataPoints : IDataAccessObject
    {
        DataSet GetByPatientId(int nPatientId);
        /// <summary>
        /// bShowFacilityAddress defaults to false, so callers may leave it out.
        /// </summary>
        DataSet GetByPatientIdAndOthers(int nPatientId, int nPrimaryInsuranceId, int nSecondaryInsuranceId, int nPatientQuoteId, int nPatientBillId, int nPatientTreatmentPlanId, bool bLoadMostRecentTP, int nPatientCommunicationId, int nApptId, int nPatientChargeID, bool bShowFacilityAddress = false);
        /// <summary>
        /// This variant takes neither an appointment id nor the facility-address flag.
        /// </summary>
        DataSet GetByPatientIdAndOthers1(int nPatientId, int nPrimaryInsuranceId, int nSecondaryInsuranceId, int nPatientQuoteId, int nPatientBillId, int nPatientTreatmentPlanId, bool bLoadMostRecentTP, int nPatientCommunicationId, int nPatientChargeID);
        /// <summary>
        /// This variant takes a second treatment plan id, with its own most-recent flag, next to
        /// the first pair.
        /// </summary>
        DataSet GetByPatientIdAndOthers2(int nPatientId, int nPrimaryInsuranceId, int nSecondaryInsuranceId, int nPatientQuoteId, int nPatientBillId, int nPatientTreatmentPlanId, bool bLoadMostRecentTP, int nPatientCommunicationId, int nApptId, int nPatientChargeID, int nPatientTreatmentPlanId2, bool bLoadMostRecentTP2, bool bShowFacilityAddress = false);
        DataSet GetForMenuByPatientId(int nPatientId);
    }
}

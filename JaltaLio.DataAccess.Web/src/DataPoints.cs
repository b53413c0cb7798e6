/*
 * Fetches patient data-point DataSets with GET requests whose values are the method arguments, one
 * dictionary entry per argument and named after it. The three GetByPatientIdAndOthers variants
 * differ only in which ids and flags they send and in the route suffix, so each route receives its
 * own fixed set of keys.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class DataPoints: DataAccessObject, IDataPoints
    {
        public DataSet GetByPatientId(Int32 nPatientId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nPatientId", nPatientId }};
            return this.Client.GetDataSet("DataPoints/GetByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Sends eleven values; bShowFacilityAddress defaults to false and is still sent, so a call
        /// with ten arguments sends bShowFacilityAddress=false rather than leaving the key out.
        /// </summary>
        public DataSet GetByPatientIdAndOthers(Int32 nPatientId, Int32 nPrimaryInsuranceId, Int32 nSecondaryInsuranceId, Int32 nPatientQuoteId, Int32 nPatientBillId, Int32 nPatientTreatmentPlanId, Boolean bLoadMostRecentTP, Int32 nPatientCommunicationId, Int32 nApptId, Int32 nPatientChargeID, Boolean bShowFacilityAddress = false)
        {
            // The key "nPatientChargeID" keeps its capital D in all three variants; the key text,
            // not the C# parameter name, is what the request carries, so it must stay as written.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nPatientId", nPatientId }, { "nPrimaryInsuranceId", nPrimaryInsuranceId }, { "nSecondaryInsuranceId", nSecondaryInsuranceId }, { "nPatientQuoteId", nPatientQuoteId }, { "nPatientBillId", nPatientBillId }, { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }, { "bLoadMostRecentTP", bLoadMostRecentTP }, { "nPatientCommunicationId", nPatientCommunicationId }, { "nApptId", nApptId }, { "nPatientChargeID", nPatientChargeID }, { "bShowFacilityAddress", bShowFacilityAddress }};
            return this.Client.GetDataSet("DataPoints/GetByPatientIdAndOthers", "GET", parameters);
        }

        /// <summary>
        /// Unlike GetByPatientIdAndOthers, sends no nApptId and no bShowFacilityAddress, nine
        /// values in all.
        /// </summary>
        public DataSet GetByPatientIdAndOthers1(Int32 nPatientId, Int32 nPrimaryInsuranceId, Int32 nSecondaryInsuranceId, Int32 nPatientQuoteId, Int32 nPatientBillId, Int32 nPatientTreatmentPlanId, Boolean bLoadMostRecentTP, Int32 nPatientCommunicationId, Int32 nPatientChargeID)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nPatientId", nPatientId }, { "nPrimaryInsuranceId", nPrimaryInsuranceId }, { "nSecondaryInsuranceId", nSecondaryInsuranceId }, { "nPatientQuoteId", nPatientQuoteId }, { "nPatientBillId", nPatientBillId }, { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }, { "bLoadMostRecentTP", bLoadMostRecentTP }, { "nPatientCommunicationId", nPatientCommunicationId }, { "nPatientChargeID", nPatientChargeID }};
            return this.Client.GetDataSet("DataPoints/GetByPatientIdAndOthers1", "GET", parameters);
        }

        /// <summary>
        /// Sends the GetByPatientIdAndOthers set plus a second treatment-plan id and its own
        /// most-recent flag, thirteen values in all; bShowFacilityAddress again defaults to false
        /// but is always sent.
        /// </summary>
        public DataSet GetByPatientIdAndOthers2(Int32 nPatientId, Int32 nPrimaryInsuranceId, Int32 nSecondaryInsuranceId, Int32 nPatientQuoteId, Int32 nPatientBillId, Int32 nPatientTreatmentPlanId, Boolean bLoadMostRecentTP, Int32 nPatientCommunicationId, Int32 nApptId, Int32 nPatientChargeID, Int32 nPatientTreatmentPlanId2, Boolean bLoadMostRecentTP2, Boolean bShowFacilityAddress = false)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nPatientId", nPatientId }, { "nPrimaryInsuranceId", nPrimaryInsuranceId }, { "nSecondaryInsuranceId", nSecondaryInsuranceId }, { "nPatientQuoteId", nPatientQuoteId }, { "nPatientBillId", nPatientBillId }, { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }, { "bLoadMostRecentTP", bLoadMostRecentTP }, { "nPatientCommunicationId", nPatientCommunicationId }, { "nApptId", nApptId }, { "nPatientChargeID", nPatientChargeID }, { "nPatientTreatmentPlanId2", nPatientTreatmentPlanId2 }, { "bLoadMostRecentTP2", bLoadMostRecentTP2 }, { "bShowFacilityAddress", bShowFacilityAddress }};
            return this.Client.GetDataSet("DataPoints/GetByPatientIdAndOthers2", "GET", parameters);
        }

        /// <summary>
        /// Takes the same single nPatientId as GetByPatientId; the two calls differ only in the
        /// route they name.
        /// </summary>
        public DataSet GetForMenuByPatientId(Int32 nPatientId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nPatientId", nPatientId }};
            return this.Client.GetDataSet("DataPoints/GetForMenuByPatientId", "GET", parameters);
        }
    }
}

/*
 * Reads and rewrites the detail rows of a bill payment through the inherited Client. Each method
 * builds a name-to-value dictionary and names a sub-route of PatientBillPaymentDetail. Two lookups
 * return doubles: one for a payment and charge-detail pair, the other for a charge detail on its
 * own. A third lookup returns a DataSet, and two methods POST a whole DataTable of details back.
 * The two update methods differ only by nPatientInsuranceId, which the Version1 route also sends.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillPaymentDetail : DataAccessObject, IPatientBillPaymentDetail
    {

        public DataSet GetByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);

            return Client.GetDataSet("PatientBillPaymentDetail/GetByPatientBillPaymentId", "GET", parameters);
        }

        /// <summary>
        /// Both ids are sent, so this asks about one charge detail within one payment.
        /// GetTotalPatientPaymentsToProcedure sends only the charge detail id.
        /// </summary>
        public double GetPaymentByPatientBillPaymentId(int nPatientBillPaymentId, int nPatientChargeDetailId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);

            return Client.Execute<double>("PatientBillPaymentDetail/GetPaymentByPatientBillPaymentId", "GET", parameters);

        }

        public double GetTotalPatientPaymentsToProcedure(int nPatientChargeDetailId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientChargeDetailId", nPatientChargeDetailId);

            return Client.Execute<double>("PatientBillPaymentDetail/GetTotalPatientPaymentsToProcedure", "GET", parameters);
        }

        /// <summary>
        /// The DataTable goes into the dictionary as the object itself; how it is turned into the
        /// POST body is up to Client.
        /// </summary>
        public void UpdateByPatientBillPaymentIdVersion1(int nPatientBillPaymentId, int nPatientBillId, DataTable dtPatientBillPaymentDetails, int nPatientInsuranceId)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);
            parameters.Add("nPatientBillId", nPatientBillId);
            parameters.Add("dtPatientBillPaymentDetails", dtPatientBillPaymentDetails);
            parameters.Add("nPatientInsuranceId", nPatientInsuranceId);

            Client.Execute("PatientBillPaymentDetail/UpdateByPatientBillPaymentIdVersion1", "POST", parameters);
        }

        /// <summary>
        /// Matches UpdateByPatientBillPaymentIdVersion1 without nPatientInsuranceId, on its own
        /// route, so callers choose by whether an insurance id applies.
        /// </summary>
        public void UpdateByPatientBillPaymentId(int nPatientBillPaymentId, int nPatientBillId, DataTable dtPatientBillPaymentDetails)
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);
            parameters.Add("nPatientBillId", nPatientBillId);
            parameters.Add("dtPatientBillPaymentDetails", dtPatientBillPaymentDetails);

            Client.Execute("PatientBillPaymentDetail/UpdateByPatientBillPaymentId", "POST", parameters);
        }

    }
}

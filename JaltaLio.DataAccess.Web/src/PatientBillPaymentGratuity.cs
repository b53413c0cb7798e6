/*
 * Loads and saves gratuity details for patient bill payments through the inherited Client. One
 * query gives the rows for adding a new gratuity, keyed by bill id. Another gives the rows for
 * editing, keyed by payment id. Update sends a whole DataTable of details for one payment in a
 * single PUT. Unlike the lookup-table classes above, nothing here clears a cache.
 */
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillPaymentGratuity : DataAccessObject, DataAccess.IPatientBillPaymentGratuity
    {
        public DataSet GetToAddByPatientBillId(int nPatientBillId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientBillId", nPatientBillId);

            return Client.GetDataSet("PatientBillPaymentGratuity/GetToAddByPatientBillId", "GET", parameters);
        }

        /// <summary>
        /// Keyed by payment id rather than bill id.
        /// </summary>
        public DataSet GetToEditByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);

            return Client.GetDataSet("PatientBillPaymentGratuity/GetToEditByPatientBillPaymentId", "GET", parameters);
        }

        /// <summary>
        /// Update PatientBillPaymentGratuity for PatientBillPayment
        /// </summary>
        public void Update(int nPatientBillPaymentId, DataTable dtGratuityDetails)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientBillPaymentId", nPatientBillPaymentId);
            parameters.Add("dtGratuityDetails", dtGratuityDetails);

            Client.Execute("PatientBillPaymentGratuity/Update", "PUT", parameters);
        }
    }
}

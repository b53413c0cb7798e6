/*
 * Calls the "CareCredit/..." routes of the shared Client. Reads return DataSets through
 * GetDataSet. InsertService POSTs a merchant number and returns an int, DeleteServices sends a
 * list of ids in one DELETE, and UpdateEnable PUTs a single flag. The methods hold no state, so
 * they can be called in any order.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class CareCredit : DataAccessObject, ICareCredit
    {
        #region ICareCredit Members

        public DataSet GetDataForPullback(int nPatientId, int nPatientBillId, string landingPage, string serviceType, string purchaseAmt, string refundAmt, double? estimatedFeeAmount, int nApptId)
        {
            // The amounts arrive as strings and are forwarded unparsed. The nullable
            // estimatedFeeAmount goes into the dictionary even when it is null.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nPatientBillId", nPatientBillId},
                {"landingPage", landingPage},
                {"serviceType", serviceType},
                {"purchaseAmt", purchaseAmt},
                {"refundAmt", refundAmt},
                {"estimatedFeeAmount", estimatedFeeAmount},
                {"nApptId", nApptId}
            };
            return Client.GetDataSet("CareCredit/GetDataForPullback", "GET", data);
        }

        public DataSet GetPullbackResponse(string strAuthToken, string strReferenceId, int nPatientId)
        {
            // Sends the token and reference id as received, with no local check for null or empty
            // values.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strAuthToken", strAuthToken},
                {"strReferenceId", strReferenceId},
                {"nPatientId", nPatientId}
            };
            return Client.GetDataSet("CareCredit/GetPullbackResponse", "GET", data);
        }

        public DataSet GetServicesForComboBox()
        {
            // Passes an empty dictionary, while GetServicesForListView passes null for the same
            // kind of no-argument read.
            Dictionary<string, object> data = new Dictionary<string, object>();
            return Client.GetDataSet("CareCredit/GetServicesForComboBox", "GET", data);
        }

        public DataSet GetServicesForListView()
        {
            return Client.GetDataSet("CareCredit/GetServicesForListView", "GET", null);
        }

        public int InsertService(string strMerchantNumber)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strMerchantNumber", strMerchantNumber}
            };
            return Client.Execute<int>("CareCredit/InsertService", "POST", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// All ids travel under "lstIds" in a single call. Whatever happens on an empty list is
        /// left to the service.
        /// </summary>
        public void DeleteServices(List<int> lstIds)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"lstIds", lstIds}
            };
            Client.Execute("CareCredit/DeleteServices", "DELETE", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// One boolean sent with PUT. Nothing is returned and no cache is cleared.
        /// </summary>
        public void UpdateEnable(bool bEnabled)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"bEnabled", bEnabled}
            };
            Client.Execute("CareCredit/UpdateEnable", "PUT", data, WebExecuteType.NoFaultException);
        }
        #endregion
    }
}

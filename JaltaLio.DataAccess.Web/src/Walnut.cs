/*
 * Wraps calls to routes under Walnut through the inherited Client and picks the Client method by
 * the shape of the result. Get uses GetDataRow and GetLocations uses GetDataTable. Disconnect and
 * the three bill operations use GetDataSet, and plain Execute is used where nothing comes back.
 * Arguments, when present, travel in a fresh Dictionary<string, object>. The class holds no
 * fields, so no order between Connect, Refresh and the bill calls is enforced here.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Server;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    [DataAccessObject(typeof(IWalnut))]
    public class Walnut : DataAccessObject, IWalnut
    {
        public DataRow Get()
        {
            return this.Client.GetDataRow($"Walnut/Get", Common.HttpMethods.GET);
        }

        public DataTable GetLocations()
        {
            return this.Client.GetDataTable($"Walnut/GetLocations", Common.HttpMethods.GET);
        }

        public void Connect(string strPublicApiKey)
        {
            var dictionaryParams = new Dictionary<string, object>
                {
                     {"strPublicApiKey", strPublicApiKey}
                };
            this.Client.Execute($"Walnut/Connect", HttpMethods.POST, dictionaryParams);
        }

        public void UpdateFacility(int nProviderLocationId, int nServiceFacilityId)
        {
            var dictionaryParams = new Dictionary<string, object>
                {
                     {"nProviderLocationId", nProviderLocationId},
                     {"nServiceFacilityId", nServiceFacilityId}
                };
            this.Client.Execute($"Walnut/UpdateFacility", HttpMethods.POST, dictionaryParams);
        }

        public void Refresh()
        {
            // Uses the Execute overload without a parameter dictionary, so only the route and POST
            // are passed.
            this.Client.Execute($"Walnut/Refresh", HttpMethods.POST);
        }

        public DataSet Disconnect()
        {
            // Disconnect is the only call sent with DELETE, and unlike Connect it returns the
            // DataSet the call yields.
            return this.Client.GetDataSet($"Walnut/Disconnect", HttpMethods.DELETE);
        }

        public DataSet AddBill(int patientBillId, string machineName, string computerName, string computerUserName)
        {
            var dictionaryParams = new Dictionary<string, object>
            {
                 {"patientBillId", patientBillId},
                 {"machineName", machineName},
                 {"computerName", computerName},
                 {"computerUserName", computerUserName}
            };
            // AddBill keys the bill as patientBillId, while CancelBill and RefundBill below use a
            // plain id key.
            return this.Client.GetDataSet($"Walnut/AddBill", HttpMethods.POST, dictionaryParams);
        }
        public DataSet CancelBill(int id)
        {
            var dictionaryParams = new Dictionary<string, object>
            {
                    {"id", id}
            };
            return this.Client.GetDataSet($"Walnut/CancelBill", HttpMethods.POST, dictionaryParams);
        }
        /// <summary>
        /// refundAmount is a double, boxed into the dictionary as System.Double, and reason is a
        /// string passed unchanged, null included; the id key is the same one CancelBill uses.
        /// </summary>
        public DataSet RefundBill(int id, double refundAmount, string reason)
        {
            var dictionaryParams = new Dictionary<string, object>
            {
               {"id", id},
               {"refundAmount", refundAmount},
               {"reason", reason}
            };
            return this.Client.GetDataSet($"Walnut/RefundBill", HttpMethods.POST, dictionaryParams);
        }

    }
}

/*
 * Reads and writes payment type records through Client in the same pattern as the payment method
 * accessor. Get loads the set named "PaymentTypes". Insert and Update send their arguments as a
 * name-keyed dictionary with POST or PUT, then clear the cache entry under that name.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PaymentTypes : DataAccessObject, IPaymentTypes
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PaymentTypes");
        }
        public int Insert(string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7)
        {
            // The HL7 flag and code keys carry no type prefix, unlike the other keys, because each
            // key is taken verbatim from its parameter name.
            var param = new Dictionary<string, object> 
                    { 
                        { "strLabel", strLabel }, 
                        { "nOrderNum", nOrderNum }, 
                        { "bDisabled", bDisabled }, 
                        { "SendHL7", SendHL7 }, 
                        { "CodeHL7", CodeHL7 }, 
                    };
            var result = Client.Execute<int>("PaymentTypes", "POST", param);
            Client.CacheClient?.ClearCache("PaymentTypes");
            return result;
        }

        public void Update(int nPaymentTypeId, string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPaymentTypeId", nPaymentTypeId }, 
                        { "strLabel", strLabel }, 
                        { "nOrderNum", nOrderNum }, 
                        { "bDisabled", bDisabled }, 
                        { "SendHL7", SendHL7 }, 
                        { "CodeHL7", CodeHL7 }, 
                    };
            // The id travels in the dictionary alongside the other fields rather than in the route
            // string.
            Client.Execute("PaymentTypes", "PUT", param);
            Client.CacheClient?.ClearCache("PaymentTypes");
        }
    }
}

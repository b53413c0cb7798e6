/*
 * Reads and writes payment method records through the shared Client that the class inherits from
 * DataAccessObject. Get fetches the whole set by the name "PaymentMethods". Insert and Update pack
 * their arguments into a dictionary keyed by the parameter names and send it to that same route
 * with POST or PUT. After each write, the cache entry under that name is cleared, so all three
 * methods share one name string.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PaymentMethods : DataAccessObject, IPaymentMethods
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PaymentMethods");
        }
        public int Insert(string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strLabel", strLabel }, 
                        { "nOrderNum", nOrderNum }, 
                        { "bDisabled", bDisabled }, 
                        { "bIsCreditCard", bIsCreditCard }, 
                        { "bIsOther", bIsOther }, 
                        { "bIsRefund", bIsRefund }, 
                    };
            // ClearCache runs only after Execute returns. The null-conditional call skips it when
            // no CacheClient is set.
            var result = Client.Execute<int>("PaymentMethods", "POST", param);
            Client.CacheClient?.ClearCache("PaymentMethods");
            return result;
        }

        public void Update(int nPaymentMethodId, string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPaymentMethodId", nPaymentMethodId }, 
                        { "strLabel", strLabel }, 
                        { "nOrderNum", nOrderNum }, 
                        { "bDisabled", bDisabled }, 
                        { "bIsCreditCard", bIsCreditCard }, 
                        { "bIsOther", bIsOther }, 
                        { "bIsRefund", bIsRefund }, 
                    };
            Client.Execute("PaymentMethods", "PUT", param);
            Client.CacheClient?.ClearCache("PaymentMethods");
        }
    }
}

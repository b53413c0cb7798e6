/*
 * Records and queries a status for each payment type and machine name through Client, with no
 * cache involvement. Insert POSTs a new status together with the type and the machine name.
 * GetStatusByPaymentType sends the same type and machine pair with GET to a sub-route and returns
 * the int that Execute produces.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PaymentProcessingMgmt : DataAccessObject, IPaymentProcessingMgmt
    {
        /// <summary>
        /// The status, type and machine name go into one dictionary, and strMachineName is sent as
        /// given, including null.
        /// </summary>
        public int Insert(int nNewStatus, int nPaymentType, string strMachineName)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nNewStatus", nNewStatus }, 
                        { "nPaymentType", nPaymentType }, 
                        { "strMachineName", strMachineName }, 
                    };
            var result = Client.Execute<int>("PaymentProcessingMgmt", "POST", param);
            return result;
        }

        public int GetStatusByPaymentType(int nPaymentType, string strMachineName)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPaymentType", nPaymentType }, 
                        { "strMachineName", strMachineName }, 
                    };
            var result = Client.Execute<int>("PaymentProcessingMgmt/GetStatusByPaymentType", "GET", param);
            return result;
        }
    }
}

/*
 * Get fetches the "ReasonDiscount" data set by name. Insert POSTs a label and a disabled flag and
 * returns the int from Execute<int>. Update PUTs the same pair keyed by nReasonDiscountId. Each
 * write clears the "ReasonDiscount" cache entry once Execute has returned, unless CacheClient is
 * null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonDiscount
    /// </summary>
    public class ReasonDiscount : DataAccessObject, IReasonDiscount
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonDiscount");
        }

        public int Insert(string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            int result = Client.Execute<int>("ReasonDiscount", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonDiscount");
            return result;
        }

        /// <summary>
        /// Both the label and the flag are always sent, so a caller toggling bDisabled must pass
        /// the current label too.
        /// </summary>
        public void Update(int nReasonDiscountId, string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonDiscountId"] = nReasonDiscountId;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            Client.Execute("ReasonDiscount", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonDiscount");
        }
    }
}

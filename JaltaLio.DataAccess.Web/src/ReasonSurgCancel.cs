/*
 * Get fetches the "ReasonSurgCancel" data set by name. Insert POSTs a label and a disabled flag
 * and returns the int from Execute<int>. Update PUTs the same pair keyed by nReasonSurgCancelId.
 * Each write clears the "ReasonSurgCancel" cache entry once Execute has returned, unless
 * CacheClient is null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonSurgCancel
    /// </summary>
    public class ReasonSurgCancel : DataAccessObject, IReasonSurgCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonSurgCancel");
        }

        public int Insert(string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            int result = Client.Execute<int>("ReasonSurgCancel", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonSurgCancel");
            return result;
        }

        /// <summary>
        /// Both the label and the flag are always sent with the id, so a caller changing only one
        /// of them must still pass the current value of the other.
        /// </summary>
        public void Update(int nReasonSurgCancelId, string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonSurgCancelId"] = nReasonSurgCancelId;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            Client.Execute("ReasonSurgCancel", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonSurgCancel");
        }
    }
}

/*
 * Get fetches the "ReasonPTExit" data set by name. Insert POSTs a label and a disabled flag and
 * returns the int from Execute<int>. Update PUTs the same pair keyed by nReasonPtExitId. Each
 * write clears the "ReasonPTExit" cache entry once Execute has returned, unless CacheClient is
 * null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonPTExit
    /// </summary>
    public class ReasonPTExit : DataAccessObject, IReasonPTExit
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonPTExit");
        }

        public int Insert(string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            int result = Client.Execute<int>("ReasonPTExit", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonPTExit");
            return result;
        }

        /// <summary>
        /// The id key is spelled nReasonPtExitId, with "Pt" in mixed case as in the parameter. Both
        /// fields are resent on every call.
        /// </summary>
        public void Update(int nReasonPtExitId, string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonPtExitId"] = nReasonPtExitId;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            Client.Execute("ReasonPTExit", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonPTExit");
        }
    }
}

/*
 * Get fetches the "ReasonApptCancel" data set by name. Insert POSTs a label, a disabled flag, an
 * order and nTemplateId to that route and returns the int from Execute<int>. Update PUTs the same
 * four values plus the row id. Each write then clears the "ReasonApptCancel" cache entry, skipping
 * the clear when CacheClient is null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonApptCancel
    /// </summary>
    public class ReasonApptCancel : DataAccessObject, IReasonApptCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonApptCancel");
        }

        public int Insert(string strLabel, bool bDisabled, int order, int nTemplateId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;
            // The key is the bare word order, matching the parameter name. The value is sent as
            // given, with no range or uniqueness check here.
            parameters["order"] = order;
            parameters["nTemplateId"] = nTemplateId;

            int result = Client.Execute<int>("ReasonApptCancel", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonApptCancel");
            return result;
        }

        /// <summary>
        /// Every field can be rewritten, including nTemplateId, since all four values are resent
        /// along with nReasonApptCancelID.
        /// </summary>
        public void Update(int nReasonApptCancelID, string strLabel, bool bDisabled, int order, int nTemplateId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonApptCancelID"] = nReasonApptCancelID;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;
            parameters["order"] = order;
            parameters["nTemplateId"] = nTemplateId;

            Client.Execute("ReasonApptCancel", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonApptCancel");
        }
    }
}

/*
 * Get fetches the "ReasonPlanCancel" data set by name. Insert POSTs a label and a disabled flag
 * and returns the int from Execute<int>. Update PUTs the same pair keyed by nReasonPlanCancelId.
 * Each write clears the "ReasonPlanCancel" cache entry once Execute has returned, unless
 * CacheClient is null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonPlanCancel
    /// </summary>
    public class ReasonPlanCancel : DataAccessObject, IReasonPlanCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonPlanCancel");
        }

        public int Insert(string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            int result = Client.Execute<int>("ReasonPlanCancel", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonPlanCancel");
            return result;
        }

        /// <summary>
        /// Both the label and the flag are always sent with the id, so a caller changing only one
        /// of them must still pass the current value of the other.
        /// </summary>
        public void Update(int nReasonPlanCancelId, string strLabel, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonPlanCancelId"] = nReasonPlanCancelId;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;

            Client.Execute("ReasonPlanCancel", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonPlanCancel");
        }
    }
}

/*
 * Get fetches the "ReasonApptConfirms" data set by name. Insert POSTs a label, a disabled flag, an
 * order and a color string and returns the int from Execute<int>. Update PUTs the same four values
 * keyed by nReasonApptConfirmId. Both writes clear the "ReasonApptConfirms" cache entry after
 * Execute, skipping the clear when CacheClient is null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for ReasonApptConfirms
    /// </summary>
    public class ReasonApptConfirms : DataAccessObject, IReasonApptConfirms
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonApptConfirms");
        }

        public int Insert(string strLabel, bool bDisabled, int order, string strColor)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;
            parameters["order"] = order;
            // strColor is passed through as a plain string. No format, null or empty check is made
            // before it is sent.
            parameters["strColor"] = strColor;

            int result = Client.Execute<int>("ReasonApptConfirms", "POST", parameters);

            Client.CacheClient?.ClearCache("ReasonApptConfirms");
            return result;
        }

        /// <summary>
        /// All four values are resent with the id, so a caller changing only the color must still
        /// supply the current label, flag and order.
        /// </summary>
        public void Update(int nReasonApptConfirmId, string strLabel, bool bDisabled, int order, string strColor)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["nReasonApptConfirmId"] = nReasonApptConfirmId;
            parameters["strLabel"] = strLabel;
            parameters["bDisabled"] = bDisabled;
            parameters["order"] = order;
            parameters["strColor"] = strColor;

            Client.Execute("ReasonApptConfirms", "PUT", parameters);

            Client.CacheClient?.ClearCache("ReasonApptConfirms");
        }
    }
}

/*
 * Maintains postpone reason labels through Client. Get reads the set named "PostponeReason",
 * Insert POSTs a label and a disabled flag and returns the int from Execute, and Update rewrites
 * both by id with PUT.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PostponeReason : DataAccessObject, IPostponeReason
    {
        public DataSet Get() {
            return Client.GetDataSetByName("PostponeReason");
        }
        public int Insert(string strLabel, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strLabel", strLabel }, 
                        { "bDisabled", bDisabled }, 
                    };
            // The cache entry under the same name is cleared only after Execute returns, and the
            // clear is skipped when there is no CacheClient.
            var result = Client.Execute<int>("PostponeReason", "POST", param);
            Client.CacheClient?.ClearCache("PostponeReason");
            return result;
        }

        public void Update(int nPostponeReasonId, string strLabel, bool bDisabled)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPostponeReasonId", nPostponeReasonId }, 
                        { "strLabel", strLabel }, 
                        { "bDisabled", bDisabled }, 
                    };
            Client.Execute("PostponeReason", "PUT", param);
            Client.CacheClient?.ClearCache("PostponeReason");
        }
    }
}

/*
 * Reads and adds appointment-sync resource entries through the inherited Client. Get fetches the
 * data set by the name "UserSyncAppointmentResources". Insert posts one user id together with the
 * whole id list in a single request. It then clears the cache entry stored under that same name,
 * but only when a cache client exists.
 */
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserSyncAppointmentResources : DataAccessObject, IUserSyncAppointmentResources
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserSyncAppointmentResources");
        }

        public void Insert(int nUserId, List<int> nResourceIds)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["nResourceIds"] = nResourceIds;

            Client.Execute("UserSyncAppointmentResources", "POST", htParameters);

            // The clear runs only after Execute returns, so a failed post leaves the cache
            // untouched; with no CacheClient configured the step is skipped.
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("UserSyncAppointmentResources");
            }
        }
    }
}

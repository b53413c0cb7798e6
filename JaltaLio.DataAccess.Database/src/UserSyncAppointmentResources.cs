/*
 * Keeps the set of appointment resources a user syncs, stored as UserId/AppointmentResourceId
 * rows. Insert replaces a user's whole set: it clears the user's synced appointments through
 * Client.AppointmentSync, deletes the user's existing rows, inserts one row per given id, and then
 * refreshes the cache entry named after the class.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class UserSyncAppointmentResources : DataAccessObject, IUserSyncAppointmentResources
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(this.GetType().Name);
        }

        public void Insert(int nUserId, List<int> nResourceIds)
        {
            // delete the synced appointments (deleted resources)
            Client.AppointmentSync.DeleteByUserId(nUserId);
            // Deleting before the loop makes Insert a full replacement: an empty list leaves the
            // user with no rows, and each duplicate id gets its own INSERT.
            deleteByUserId(nUserId);

            foreach (int nResourceId in nResourceIds)
            {
                insert(nUserId, nResourceId);
            }

            // The cache is refreshed once after all inserts, because the private insert does not
            // touch it.
            Client.DataSetCaching.Update(this.GetType().Name);
            Client.CacheClient?.ClearCache(this.GetType().Name);
        }

        private void insert(int nUserId, int nResourceId)
        {
            string strQuery = "INSERT INTO UserSyncAppointmentResources (UserId, AppointmentResourceId) VALUES (?UserId, ?AppointmentResourceId);";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?UserId"] = nUserId;
            dictParameters["?AppointmentResourceId"] = nResourceId;

            Client.Execute(strQuery, dictParameters);
        }

        private void deleteByUserId(int nUserId)
        {
            string strQuery = "DELETE FROM UserSyncAppointmentResources WHERE UserId = ?UserId;";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?UserId"] = nUserId;

            Client.Execute(strQuery, dictParameters);
        }

        public List<int> GetAllApptResourceIdsByUserId(int nUserId)
        {
            List<int> res = null;

            string strQuery = "SELECT AppointmentResourceId FROM UserSyncAppointmentResources WHERE UserId = ?UserId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?UserId"] = nUserId;

            res = Client.GetList<int>(strQuery, dictParameters);

            return res;
        }
    }
}

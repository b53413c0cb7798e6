/*
 * Reads and writes the rows that link a resource group id to resource ids. Get returns the dataset
 * looked up by table name, while Insert and Delete run parameterized SQL and then refresh that
 * name's cache entries, so later reads see the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserApptResourceGroupResources : DataAccessObject, IUserApptResourceGroupResources
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserApptResourceGroupResources");
        }

        public int Insert(int nApptResourceGroupId, int nApptResourceId)
        {
            string sql = "INSERT INTO UserApptResourceGroupResources (UserApptResourceGroupId, ApptResourceId) VALUES (?apptresourcegroupid,?apptresourceidid)";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?apptresourcegroupid", nApptResourceGroupId);
            parameters.Add("?apptresourceidid", nApptResourceId);

            int nKey = Client.Execute(sql, parameters);

            // Each write passes the table name to DataSetCaching.Update and, only when CacheClient
            // is not null, to ClearCache.
            Client.DataSetCaching.Update("UserApptResourceGroupResources");
            Client.CacheClient?.ClearCache("UserApptResourceGroupResources");

            return nKey;
        }

        /// <summary>
        /// Removes every link row of the group at once; UserApptResourceGroups relies on this to
        /// clear a group's members before rewriting or deleting the group.
        /// </summary>
        public void Delete(int nApptResourceGroupId)
        {
            string sql = "DELETE FROM UserApptResourceGroupResources WHERE UserApptResourceGroupId=?apptresourcegroupid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?apptresourcegroupid", nApptResourceGroupId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserApptResourceGroupResources");
            Client.CacheClient?.ClearCache("UserApptResourceGroupResources");
        }
    }
}

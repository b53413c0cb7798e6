/*
 * Manages named resource groups owned by the logged-in user, together with their member rows in
 * UserApptResourceGroupResources. Insert creates the group and then its members. Update renames
 * the group and replaces its member set wholesale. Delete removes the members before the group
 * itself. Group writes refresh the group cache by table name, and member writes refresh their own
 * cache through the member class.
 */
using JaltaLio.OAuthEmails;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserApptResourceGroups : DataAccessObject, IUserApptResourceGroups
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserApptResourceGroups");
        }

        public int Insert(string strGroupName, List<int> lApptResourceIds)
        {
            string sql = "INSERT INTO UserApptResourceGroups (UserId, GroupName) VALUES (?userid,?groupname)";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", Client.LoggedUserId);
            parameters.Add("?groupname", strGroupName);

            // The value Execute returns is taken as the new group's key and used as the group id
            // of each member row below; an empty id list creates a group with no members.
            int nKey = Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserApptResourceGroups");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");

            foreach (int nApptResourceId in lApptResourceIds)
                Client.UserApptResourceGroupResources.Insert(nKey, nApptResourceId);

            return nKey;
        }

        public void Update(int nApptResourceGroupId, string strGroupName, List<int> lApptResourceIds)
        {
            string sql = "UPDATE UserApptResourceGroups SET GroupName=?groupname WHERE UserApptResourceGroupId=?apptresourcegroupid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?groupname", strGroupName);
            parameters.Add("?apptresourcegroupid", nApptResourceGroupId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserApptResourceGroups");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");

            // Members are replaced rather than merged: all old members are dropped, then the given
            // ids are inserted, so passing [4, 9] to a group that held [4, 5] leaves exactly 4 and
            // 9.
            Client.UserApptResourceGroupResources.Delete(nApptResourceGroupId);
            foreach (int nApptResourceId in lApptResourceIds)
                Client.UserApptResourceGroupResources.Insert(nApptResourceGroupId, nApptResourceId);
        }

        public void Delete(int nApptResourceGroupId)
        {
            // Member rows go first so none is left referring to a group id that no longer exists.
            Client.UserApptResourceGroupResources.Delete(nApptResourceGroupId);
            delete(nApptResourceGroupId);

            Client.DataSetCaching.Update("UserApptResourceGroups");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");
        }

        /// <summary>
        /// Deletes only the group row; the public Delete handles the member rows and the cache
        /// refresh.
        /// </summary>
        private void delete(int nApptResourceGroupId)
        {
            string sql = "DELETE FROM UserApptResourceGroups WHERE UserApptResourceGroupId=?apptresourcegroupid";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?apptresourcegroupid", nApptResourceGroupId);

            Client.Execute(sql, parameters);
        }
    }
}

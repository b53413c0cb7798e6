/*
 * Lists, adds and removes pairings of a user-role id and a role id through Client. Insert and
 * Delete send the same two keyed values, one by POST and one by DELETE. Each clears the UserRoles
 * name after its call when a cache client is set, and Insert returns the int from the POST.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserRoles : DataAccessObject, IUserRoles
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserRoles");
        }

        public int Insert(int nUserRoleID, int nRoleID)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserRoleID", nUserRoleID);
            args.Add("nRoleID", nRoleID);
            var _result = this.Client.Execute<int>("UserRoles", "POST", args);

            this.Client.CacheClient?.ClearCache("UserRoles");

            return _result;
        }

        public void Delete(int nUserRoleID, int nRoleID)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserRoleID", nUserRoleID);
            args.Add("nRoleID", nRoleID);
            this.Client.Execute("UserRoles", "DELETE", args);

            this.Client.CacheClient?.ClearCache("UserRoles");
        }
    }
}

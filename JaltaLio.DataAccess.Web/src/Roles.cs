/*
 * Reads, adds, renames and removes roles through the Client. Each write follows one pattern: build
 * the parameter dictionary, call Execute on the Roles route with POST, PUT or DELETE, then clear
 * the Roles cache entry, which is the name Get passes to GetDataSetByName.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Roles : DataAccessObject, IRoles
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Roles");
        }

        public int Insert(string strRoleName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "strRoleName", strRoleName }
            };

            int result = Client.Execute<int>("Roles", "POST", parameters);
            // Clearing happens after the insert returns and before the new id is handed back. A
            // null CacheClient skips it.
            Client.CacheClient?.ClearCache("Roles");
            return result;
        }

        public void Update(int nRoleId, string strName, string strDescription)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleId", nRoleId },
                { "strName", strName },
                { "strDescription", strDescription }
            };

            Client.Execute("Roles", "PUT", parameters);
            Client.CacheClient?.ClearCache("Roles");
        }

        public void Delete(int nRoleID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleID", nRoleID }
            };

            // The key here is nRoleID, while Update sends nRoleId. Keys are literal strings and go
            // out exactly as written.
            Client.Execute("Roles", "DELETE", parameters);
            Client.CacheClient?.ClearCache("Roles");
        }
    }
}

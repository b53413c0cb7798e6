/*
 * Looks up a storage id by user key id and key name with a GET through Client, returning the int
 * result without clearing any cache.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserKeyValuesPivotTables : DataAccessObject, IUserKeyValuesPivotTables
    {
        public int GetKeyValueStorageIdByUserIdAndKeyName(int nUserKeyId, string strKeyName)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserKeyId", nUserKeyId);
            args.Add("strKeyName", strKeyName);
            return this.Client.Execute<int>("UserKeyValuesPivotTables/GetKeyValueStorageIdByUserIdAndKeyName", "GET", args);
        }
    }
}

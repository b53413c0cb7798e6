/*
 * Reads all user key values as a DataSet and updates one value, chosen by user key id and key
 * name, returning the int from the PUT.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserKeyValues : DataAccessObject, IUserKeyValues
    {
        public DataSet Get()
        {
            // Passes null for the arguments rather than an empty dictionary.
            return this.Client.GetDataSet("UserKeyValues", "GET", null);
        }

        public int UpdateByUserIdAndKeyName(int nUserKeyId, string strKeyName, string strKeyValue)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserKeyId", nUserKeyId);
            args.Add("strKeyName", strKeyName);
            args.Add("strKeyValue", strKeyValue);
            return this.Client.Execute<int>("UserKeyValues", "PUT", args);
        }
    }
}

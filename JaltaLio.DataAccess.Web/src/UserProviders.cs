/*
 * Lists, adds and removes links between a user-provider id and a provider id through Client. Both
 * writes send the same two keyed values and clear the UserProviders name afterward when a cache
 * client is set. Insert returns the int from its POST.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserProviders : DataAccessObject, IUserProviders
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserProviders");
        }

        public int Insert(int nUserProviderId, int nProviderId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserProviderId", nUserProviderId);
            args.Add("nProviderId", nProviderId);
            // The result is kept until after the clear, so a thrown exception skips the clear.
            var _result = this.Client.Execute<int>("UserProviders", "POST", args);

            this.Client.CacheClient?.ClearCache("UserProviders");

            return _result;
        }

        public void Delete(int nUserProviderId, int nProviderId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserProviderId", nUserProviderId);
            args.Add("nProviderId", nProviderId);
            this.Client.Execute("UserProviders", "DELETE", args);

            this.Client.CacheClient?.ClearCache("UserProviders");
        }
    }
}

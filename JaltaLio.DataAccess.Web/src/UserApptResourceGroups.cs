/*
 * Maintains appointment resource groups and their member resources. Insert and Update send the
 * group name together with the full list of resource ids, and Delete removes a group by id. Each
 * write clears both the group cache and the group-resource cache, because one request can change
 * the group row and its membership.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserApptResourceGroups : DataAccessObject, IUserApptResourceGroups
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("UserApptResourceGroups");
		}

		/// <summary>
		/// lApptResourceIds goes out as a single List&lt;int&gt; value; an empty list or null is
		/// passed through without checks here.
		/// </summary>
		public int Insert(string strGroupName, List<int> lApptResourceIds)
		{
            var parameters = new Dictionary<string, object> {
				{"strGroupName", strGroupName},
				{"lApptResourceIds", lApptResourceIds}
			};

            int nId = Client.Execute<int>("UserApptResourceGroups", "POST", parameters);

            Client.CacheClient?.ClearCache("UserApptResourceGroupResources");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");

            return nId;
        }

        public void Update(int nApptResourceGroupId, string strGroupName, List<int> lApptResourceIds)
        {
            var parameters = new Dictionary<string, object> {
				{"strGroupName", strGroupName},
				{"nApptResourceGroupId", nApptResourceGroupId},
				{"lApptResourceIds", lApptResourceIds}
			};

            Client.Execute("UserApptResourceGroups", "PUT", parameters);

            Client.CacheClient?.ClearCache("UserApptResourceGroupResources");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");
        }

        public void Delete(int nApptResourceGroupId)
        {
            var parameters = new Dictionary<string, object> {
				{"nApptResourceGroupId", nApptResourceGroupId}
			};

            // Also clears UserApptResourceGroupResources, so links of the deleted group stop
            // appearing in cached reads.
            Client.Execute("UserApptResourceGroups", "DELETE", parameters);

            Client.CacheClient?.ClearCache("UserApptResourceGroupResources");
            Client.CacheClient?.ClearCache("UserApptResourceGroups");
        }
    }
}

/*
 * Reads, inserts and updates the ProviderRelationships resource through the inherited Client. It
 * clears the same-named cache entry after each write when a cache client exists.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ProviderRelationships : DataAccessObject, IProviderRelationships
	{
		public ProviderRelationships()
		{
		}

		#region IProviderRelationship Members

		public DataSet Get()
		{
			return Client.GetDataSetByName("ProviderRelationships");
		}

		public int Insert(string strProviderRelationship, bool bDisabled)
		{
			var p = new Dictionary<string, object>()
			{
				{ "strProviderRelationship", strProviderRelationship }, { "bDisabled", bDisabled }
			};
			// A throwing POST skips the clear. Otherwise the int that Execute returns is passed
			// back after the cache entry is cleared.
			int result = Client.Execute<int>("ProviderRelationships", "POST", p);
			if (Client.CacheClient != null)
				Client.CacheClient.ClearCache("ProviderRelationships");

			return result;
		}

		public void Update(int nProviderRelationshipID, string strProviderRelationship, bool bDisabled)
		{
			var p = new Dictionary<string, object>()
			{
				{ "nProviderRelationshipID", nProviderRelationshipID }, { "strProviderRelationship", strProviderRelationship }, { "bDisabled", bDisabled }
			};
			// Update resends both the name and the disabled flag with the id, so neither can be
			// changed alone through this method.
			Client.Execute("ProviderRelationships", "PUT", p);
			if (Client.CacheClient != null)
				Client.CacheClient.ClearCache("ProviderRelationships");
		}

		#endregion
	}
}

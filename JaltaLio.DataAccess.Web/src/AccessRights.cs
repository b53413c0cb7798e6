/*
 * Reads and changes access-right records through the shared web client. Each write sends its
 * arguments as named parameters to an "AccessRights" route, then clears the cache entry of that
 * name when a cache client exists, so a cached copy does not outlast the change. Get asks for the
 * data set by that same name.
 */
using JaltaLio.Tracing;
using System;
using System.Data;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace JaltaLio.DataAccess.Web
{
	public class AccessRights : DataAccessObject, IAccessRights, IDataAccessObject, IDataAccessCacheObject
	{
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("AccessRights");
		}

		/// <summary>
		/// insert access right 
		/// </summary>
		public int Insert(int nObjectType, int nObjectId, string strRightName, int nRightValue)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>()
			{
				{ "nObjectType", nObjectType},
				{ "nObjectId", nObjectId},
				{ "strRightName", strRightName},
				{ "nRightValue", nRightValue}
			};
			// The integer the POST call returns is passed back unchanged as Insert's result.
			int num = Client.Execute<int>("AccessRights", "POST", dictionary, JaltaLio.DataAccess.Web.Common.WebExecuteType.Default);
			ICacheClient cacheClient = Client.CacheClient;
			// With no cache client there is nothing to clear, so the result is returned directly.
			if (cacheClient == null)
			{
				return num;
			}
			cacheClient.ClearCache("AccessRights", null);
			return num;
		}
		/// <summary>
		/// Update All Rights by Object ID of the given object type and Value
		/// </summary>
		public void UpdateAllRightValuesByObjectId(int nObjectType, int nObjectId, int nRightValue)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>()
			{
				{ "nObjectType", nObjectType},
				{ "nObjectId", nObjectId},
				{ "nRightValue", nRightValue}
			};

			Client.Execute("AccessRights", "PUT", dictionary, JaltaLio.DataAccess.Web.Common.WebExecuteType.Default);

			Client.CacheClient?.ClearCache("AccessRights", null);
		}
		/// <summary>
		/// delete all access rights by role id
		/// </summary>
		public void DeleteByRoleId(int nRoleId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>() { { "nRoleId", nRoleId } };
			// Although this uses the DeleteByRoleId sub-route, it clears the whole "AccessRights"
			// cache entry, the same one Insert and the update clear.
			Client.Execute("AccessRights/DeleteByRoleId", "DELETE", dictionary, JaltaLio.DataAccess.Web.Common.WebExecuteType.Default);

			Client.CacheClient?.ClearCache("AccessRights", null);
		}

	}
}

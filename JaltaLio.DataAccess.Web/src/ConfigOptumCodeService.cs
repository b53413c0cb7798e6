/*
 * Holds one cached settings record: Get reads it by name, and Update sends url, user and password
 * with PUT and then clears the cache entry under that same name. When CacheClient is null, no
 * clearing happens. If Execute throws, the cache entry is left as it was.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;
using System.Runtime.CompilerServices;



#pragma warning disable CS1591

namespace JaltaLio.DataAccess.Web
{
	public class ConfigOptumCodeService : DataAccessObject, IConfigOptumCodeService, IDataAccessCacheObject
	{
		public DataSet Get ()
		{
			return Client.GetDataSetByName("ConfigOptumCodeService"); 			
		} // End Get 


		public void Update (string url, string user, string password)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "url", url },
				{ "user", user },
				{ "password", password }
			};

			Client.Execute("ConfigOptumCodeService", "PUT", parameters);

			Client.CacheClient?.ClearCache("ConfigOptumCodeService");
		} // End Update 

	}	// End ConfigOptumCodeService class
} // End JaltaLio namespace

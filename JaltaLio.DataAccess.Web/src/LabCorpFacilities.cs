/*
 * Wraps the LabCorpFacilities resource on the shared Client. Get reads it as a named DataSet,
 * while Insert, Update and Delete send POST, PUT and DELETE requests whose parameters are keyed by
 * argument name.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Lab facilities list; each write clears the "LabCorpFacilities" cache after the call returns.
	/// </summary>
	public class LabCorpFacilities : DataAccessObject, ILabCorpFacilities, IDataAccessObject, IDataAccessCacheObject
	{
		#region ILabCorpFacilities Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("LabCorpFacilities");
			return retVal;
		}

		public int Insert(string strFacility)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			// Keys must match the service's parameter names, and Dictionary.Add throws on a
			// duplicate key.
			prms.Add("strFacility", strFacility);

			// Returns the id the service gives the new facility.
			int retVal = Client.Execute<int>("LabCorpFacilities", "POST", prms);
			// The null-conditional call skips clearing when no cache client is set. If Execute
			// throws, this line is never reached and the cache is left as it was.
			Client.CacheClient?.ClearCache("LabCorpFacilities");
			return retVal;
		}

		public void Update(int nLabCorpFacilityId,string strFacility)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabCorpFacilityId", nLabCorpFacilityId);
			prms.Add("strFacility", strFacility);

			// The untyped Execute overload returns no result, so nothing here is checked.
			Client.Execute("LabCorpFacilities", "PUT", prms);
			Client.CacheClient?.ClearCache("LabCorpFacilities");
		}

		public void Delete(int nLabCorpFacilityId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabCorpFacilityId", nLabCorpFacilityId);

			Client.Execute("LabCorpFacilities", "DELETE", prms);
			Client.CacheClient?.ClearCache("LabCorpFacilities");
		}
		#endregion
	}
}

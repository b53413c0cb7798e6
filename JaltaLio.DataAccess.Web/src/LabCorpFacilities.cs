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
	/// Lab facilities list; these writes do not clear the "LabCorpFacilities" cache, so a cached
	/// copy can stay stale until it is cleared elsewhere.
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
			prms.Add("strFacility", strFacility);

			// Returns the id the service gives the new facility.
			int retVal = Client.Execute<int>("LabCorpFacilities", "POST", prms);
			return retVal;
		}

		public void Update(int nLabCorpFacilityId,string strFacility)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabCorpFacilityId", nLabCorpFacilityId);
			prms.Add("strFacility", strFacility);

			Client.Execute("LabCorpFacilities", "PUT", prms);
		}

		public void Delete(int nLabCorpFacilityId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLabCorpFacilityId", nLabCorpFacilityId);

			Client.Execute("LabCorpFacilities", "DELETE", prms);
		}
		#endregion
	}
}

/*
 * Reads and writes laser treatment spots through the inherited Client. Get reads the set by name.
 * Insert and Update send a label, an order number and a disabled flag, with Update adding the row
 * id, and both clear the LaserTreatmentSpot cache after the call.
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
	public class LaserTreatmentSpot : DataAccessObject, ILaserTreatmentSpot, IDataAccessObject, IDataAccessCacheObject
	{
		#region ILaserTreatmentSpot Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("LaserTreatmentSpot");
			return retVal;
		}

		public int Insert(string strLabel,int nOrderNum,bool bDisabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strLabel", strLabel);
			prms.Add("nOrderNum", nOrderNum);
			prms.Add("bDisabled", bDisabled);

			// If Execute<int> throws, ClearCache never runs and the exception reaches the caller;
			// otherwise the new int id is returned.
			int retVal = Client.Execute<int>("LaserTreatmentSpot", "POST", prms);
			Client.CacheClient?.ClearCache("LaserTreatmentSpot", null);
			return retVal;
		}

		public void Update(int nLaserTreatmentSpotId,string strLabel,int nOrderNum,bool bDisabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLaserTreatmentSpotId", nLaserTreatmentSpotId);
			prms.Add("strLabel", strLabel);
			prms.Add("nOrderNum", nOrderNum);
			prms.Add("bDisabled", bDisabled);

			Client.Execute("LaserTreatmentSpot", "PUT", prms);
			Client.CacheClient?.ClearCache("LaserTreatmentSpot", null);
		}
		#endregion
	}
}

/*
 * Reads and writes injectable types through the inherited Client. Get fetches the set by name, and
 * each write sends its arguments to the InjectableType route, then clears the cache stored under
 * that same name.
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
	public class InjectableType : DataAccessObject, IInjectableType, IDataAccessObject, IDataAccessCacheObject
	{
		#region IInjectableType Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("InjectableType");
			return retVal;
		}

		public int Insert(string strLabel,int nImageId,bool bDisabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strLabel", strLabel);
			prms.Add("nImageId", nImageId);
			prms.Add("bDisabled", bDisabled);

			// If Execute throws, the exception leaves before ClearCache runs, so a failed insert
			// leaves the cache as it was; the ?. operator skips the clear when CacheClient is
			// null.
			int retVal = Client.Execute<int>("InjectableType", "POST", prms);
			Client.CacheClient?.ClearCache("InjectableType", null);
			return retVal;
		}

		public void Update(int nInjectableTypeId,string strLabel,int nImageId,bool bDisabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nInjectableTypeId", nInjectableTypeId);
			prms.Add("strLabel", strLabel);
			prms.Add("nImageId", nImageId);
			prms.Add("bDisabled", bDisabled);

			Client.Execute("InjectableType", "PUT", prms);
			Client.CacheClient?.ClearCache("InjectableType", null);
		}
		#endregion
	}
}

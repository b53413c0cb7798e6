/*
 * Reads and writes laboratories through the inherited Client. Get reads the set by name, Insert
 * sends one name with POST and returns the new int id, and Update sends the id, name and disabled
 * flag with PUT. Both writes clear the Laboratories cache after the call returns.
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
	public class Laboratories : DataAccessObject, ILaboratories, IDataAccessObject, IDataAccessCacheObject
	{
		#region ILaboratories Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("Laboratories");
			return retVal;
		}

		public int Insert(string strLaboratory)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strLaboratory", strLaboratory);

			int retVal = Client.Execute<int>("Laboratories", "POST", prms);
			Client.CacheClient?.ClearCache("Laboratories", null);
			return retVal;
		}

		/// <summary>
		/// Keys here are LaboratoryId and disabled, without the prefixes the other methods use.
		/// </summary>
		public void Update(int LaboratoryId,string strLaboratory,bool disabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("LaboratoryId", LaboratoryId);
			prms.Add("strLaboratory", strLaboratory);
			prms.Add("disabled", disabled);

			Client.Execute("Laboratories", "PUT", prms);
			Client.CacheClient?.ClearCache("Laboratories", null);
		}
		#endregion
	}
}

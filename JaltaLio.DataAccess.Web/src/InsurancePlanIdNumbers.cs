/*
 * Reads and writes insurance plan id numbers through the inherited Client, all on the
 * InsurancePlanIdNumbers route, with POST, PUT or DELETE picking the action. Get reads the set by
 * that name. Every write clears the cache stored under the same name only after the service call
 * returns, so a call that throws leaves the cache untouched.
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
	public class InsurancePlanIdNumbers : DataAccessObject, IInsurancePlanIdNumbers, IDataAccessObject, IDataAccessCacheObject
	{
		#region IInsurancePlanIdNumbers Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("InsurancePlanIdNumbers");
			return retVal;
		}

		/// <summary>
		/// eIdNumberType arrives as a plain int and is sent as that int; the new row's int id comes
		/// back from Execute&lt;int&gt;.
		/// </summary>
		public int Insert
			(
			int nInsurancePlanId,
			int eIdNumberType,
			int nInsurancePlanIdTypeId,
			string strIdNumber,
			int nProviderId,
			int nFacilityId
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nInsurancePlanId", nInsurancePlanId);
			prms.Add("eIdNumberType", eIdNumberType);
			prms.Add("nInsurancePlanIdTypeId", nInsurancePlanIdTypeId);
			prms.Add("strIdNumber", strIdNumber);
			prms.Add("nProviderId", nProviderId);
			prms.Add("nFacilityId", nFacilityId);

			int retVal = Client.Execute<int>("InsurancePlanIdNumbers", "POST", prms);
			Client.CacheClient?.ClearCache("InsurancePlanIdNumbers", null);
			return retVal;
		}

		public void Update
			(
			int eIdNumberType,
			int nInsurancePlanIdTypeId,
			string strIdNumber,
			int nInsurancePlanIdNumberId,
			int nProviderId,
			int nFacilityId
			)
		{			
			// Update sends every field of Insert except nInsurancePlanId, with
			// nInsurancePlanIdNumberId naming the row to change.
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("eIdNumberType", eIdNumberType);
			prms.Add("nInsurancePlanIdTypeId", nInsurancePlanIdTypeId);
			prms.Add("strIdNumber", strIdNumber);
			prms.Add("nInsurancePlanIdNumberId", nInsurancePlanIdNumberId);
			prms.Add("nProviderId", nProviderId);
			prms.Add("nFacilityId", nFacilityId);

			Client.Execute("InsurancePlanIdNumbers", "PUT", prms);
			Client.CacheClient?.ClearCache("InsurancePlanIdNumbers", null);
		}

		/// <summary>
		/// Only the row id is sent with DELETE; the cache is then cleared as for the other writes.
		/// </summary>
		public void Delete(int nInsurancePlanIdNumberId)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nInsurancePlanIdNumberId", nInsurancePlanIdNumberId);

			Client.Execute("InsurancePlanIdNumbers", "DELETE", prms);
			Client.CacheClient?.ClearCache("InsurancePlanIdNumbers", null);
		}
		#endregion
	}
}

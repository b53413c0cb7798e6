/*
 * Reads and writes laboratory places of service through the inherited Client. Get reads the set by
 * name, Insert posts the full address record and returns an int id, and Update puts a smaller
 * record. Each write clears the cache under the same name after the service call returns.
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
	public class LaboratoryPlacesOfService : DataAccessObject, ILaboratoryPlacesOfService, IDataAccessObject, IDataAccessCacheObject
	{
		#region ILaboratoryPlacesOfService Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("LaboratoryPlacesOfService");
			return retVal;
		}

		/// <summary>
		/// Twelve entries are sent, including country, address type, other geographic and county;
		/// strAddressTypeId is a string, not an int, and is sent as that string.
		/// </summary>
		public int Insert
			(
			int nLaboratoryId,
			string strName,
			string strAddress,
			string strCity,
			string strState,
			string strZip,
			string strPhone,
			bool bDisabled,
			string strCountry,
			string strAddressTypeId,
			string strOtherGeographic,
			string strCounty
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLaboratoryId", nLaboratoryId);
			prms.Add("strName", strName);
			prms.Add("strAddress", strAddress);
			prms.Add("strCity", strCity);
			prms.Add("strState", strState);
			prms.Add("strZip", strZip);
			prms.Add("strPhone", strPhone);
			prms.Add("bDisabled", bDisabled);
			prms.Add("strCountry", strCountry);
			prms.Add("strAddressTypeId", strAddressTypeId);
			prms.Add("strOtherGeographic", strOtherGeographic);
			prms.Add("strCounty", strCounty);

			int retVal = Client.Execute<int>("LaboratoryPlacesOfService", "POST", prms);
			Client.CacheClient?.ClearCache("LaboratoryPlacesOfService", null);
			return retVal;
		}

		/// <summary>
		/// Update sends eight entries and leaves out nLaboratoryId, country, address type, other
		/// geographic and county, so those are not part of this request.
		/// </summary>
		public void Update
			(
			int nLaboratoryPlaceOfServiceId,
			string strName,
			string strAddress,
			string strCity,
			string strState,
			string strZip,
			string strPhone,
			bool bDisabled
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLaboratoryPlaceOfServiceId", nLaboratoryPlaceOfServiceId);
			prms.Add("strName", strName);
			prms.Add("strAddress", strAddress);
			prms.Add("strCity", strCity);
			prms.Add("strState", strState);
			prms.Add("strZip", strZip);
			prms.Add("strPhone", strPhone);
			prms.Add("bDisabled", bDisabled);

			Client.Execute("LaboratoryPlacesOfService", "PUT", prms);
			Client.CacheClient?.ClearCache("LaboratoryPlacesOfService", null);
		}
		#endregion
	}
}

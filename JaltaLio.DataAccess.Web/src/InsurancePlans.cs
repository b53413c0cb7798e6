/*
 * Reads and writes insurance plans through the inherited Client. Get reads the full set by name.
 * Insert and UpdateDetailsAndCreateADTMessages each send the whole field list, Update sends only
 * the name, address and contact fields, and Disable sends no arguments. Every write clears the
 * InsurancePlans cache entry after its service call returns, and the ?. operator skips the clear
 * when CacheClient is null.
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
	public class InsurancePlans : DataAccessObject, IInsurancePlans, IDataAccessObject, IDataAccessCacheObject
	{
		#region IInsurancePlans Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("InsurancePlans");
			return retVal;
		}

		/// <summary>
		/// Each of the 23 arguments is added under its own name, so the dictionary holds 23
		/// entries; a null string is stored as a null value rather than skipped.
		/// </summary>
		public int Insert
			(
			string strCompany,
			string strCode,
			string strAddress,
			string strCity,
			string strState,
			string strZip,
			string strZip4,
			string strPhone,
			string strFax,
			bool bDisabled,
			string strExtension,
			string strEnterAs,
			string strType,
			bool bMedicare,
			bool bForceRenderingProvider,
			string strIngenixPlanID,
			int nDefaultEnsAccountId,
			int eMedicareType,
			int nInsurancePlanClassificationId,
			int nProviderAcceptAssignId,
			bool bNotSendHCPCSClaim,
			bool bSendOriginalClaim,
			string strLabCorpPayerCode
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("strCompany", strCompany);
			prms.Add("strCode", strCode);
			prms.Add("strAddress", strAddress);
			prms.Add("strCity", strCity);
			prms.Add("strState", strState);
			prms.Add("strZip", strZip);
			prms.Add("strZip4", strZip4);
			prms.Add("strPhone", strPhone);
			prms.Add("strFax", strFax);
			prms.Add("bDisabled", bDisabled);
			prms.Add("strExtension", strExtension);
			prms.Add("strEnterAs", strEnterAs);
			prms.Add("strType", strType);
			prms.Add("bMedicare", bMedicare);
			prms.Add("bForceRenderingProvider", bForceRenderingProvider);
			prms.Add("strIngenixPlanID", strIngenixPlanID);
			prms.Add("nDefaultEnsAccountId", nDefaultEnsAccountId);
			prms.Add("eMedicareType", eMedicareType);
			prms.Add("nInsurancePlanClassificationId", nInsurancePlanClassificationId);
			prms.Add("nProviderAcceptAssignId", nProviderAcceptAssignId);
			prms.Add("bNotSendHCPCSClaim", bNotSendHCPCSClaim);
			prms.Add("bSendOriginalClaim", bSendOriginalClaim);
			prms.Add("strLabCorpPayerCode", strLabCorpPayerCode);

			// The int from Execute<int> is held until the cache is cleared, then returned
			// unchanged.
			int retVal = Client.Execute<int>("InsurancePlans", "POST", prms);
			Client.CacheClient?.ClearCache("InsurancePlans", null);
			return retVal;
		}

		/// <summary>
		/// Only nine fields are sent: the id plus company, address, city, state, zip, zip4, phone
		/// and fax. Code, flags and the other settings are not part of this request.
		/// </summary>
		public void Update
			(
			int nInsurancePlanId,
			string strCompany,
			string strAddress,
			string strCity,
			string strState,
			string strZip,
			string strZip4,
			string strPhone,
			string strFax
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nInsurancePlanId", nInsurancePlanId);
			prms.Add("strCompany", strCompany);
			prms.Add("strAddress", strAddress);
			prms.Add("strCity", strCity);
			prms.Add("strState", strState);
			prms.Add("strZip", strZip);
			prms.Add("strZip4", strZip4);
			prms.Add("strPhone", strPhone);
			prms.Add("strFax", strFax);

			Client.Execute("InsurancePlans", "PUT", prms);
			Client.CacheClient?.ClearCache("InsurancePlans", null);
		}

		/// <summary>
		/// Sends the field set of Insert plus nInsurancePlanId, 24 entries in all, to its own route
		/// with PUT, and clears the same cache afterward as the other writes.
		/// </summary>
		public void UpdateDetailsAndCreateADTMessages
			(
			int nInsurancePlanId,
			string strCompany,
			string strCode,
			string strAddress,
			string strCity,
			string strState,
			string strZip,
			string strZip4,
			string strPhone,
			string strFax,
			bool bDisabled,
			string strExtension,
			string strEnterAs,
			string strType,
			bool bMedicare,
			bool bForceRenderingProviderLoop,
			string strIngenixPlanID,
			int nDefaultEnsAccountId,
			int eMedicareType,
			int nInsurancePlanClassificationId,
			int nProviderAcceptAssignId,
			bool bNotSendHCPCSClaim,
			bool bSendOriginalClaim,
			string strLabCorpPayerCode
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nInsurancePlanId", nInsurancePlanId);
			prms.Add("strCompany", strCompany);
			prms.Add("strCode", strCode);
			prms.Add("strAddress", strAddress);
			prms.Add("strCity", strCity);
			prms.Add("strState", strState);
			prms.Add("strZip", strZip);
			prms.Add("strZip4", strZip4);
			prms.Add("strPhone", strPhone);
			prms.Add("strFax", strFax);
			prms.Add("bDisabled", bDisabled);
			prms.Add("strExtension", strExtension);
			prms.Add("strEnterAs", strEnterAs);
			prms.Add("strType", strType);
			prms.Add("bMedicare", bMedicare);
			// This flag is keyed bForceRenderingProviderLoop, while Insert keys its matching flag
			// bForceRenderingProvider, so the two routes receive different names.
			prms.Add("bForceRenderingProviderLoop", bForceRenderingProviderLoop);
			prms.Add("strIngenixPlanID", strIngenixPlanID);
			prms.Add("nDefaultEnsAccountId", nDefaultEnsAccountId);
			prms.Add("eMedicareType", eMedicareType);
			prms.Add("nInsurancePlanClassificationId", nInsurancePlanClassificationId);
			prms.Add("nProviderAcceptAssignId", nProviderAcceptAssignId);
			prms.Add("bNotSendHCPCSClaim", bNotSendHCPCSClaim);
			prms.Add("bSendOriginalClaim", bSendOriginalClaim);
			prms.Add("strLabCorpPayerCode", strLabCorpPayerCode);

			// The route name differs from Insert and Update, yet the cache cleared is still the
			// one named InsurancePlans that Get reads.
			Client.Execute("InsurancePlans/UpdateDetailsAndCreateADTMessages", "PUT", prms);
			Client.CacheClient?.ClearCache("InsurancePlans", null);
		}

		/// <summary>
		/// Takes no arguments and passes null instead of a dictionary, so no values are supplied
		/// from here; the cache is cleared afterward as for the other writes.
		/// </summary>
		public void Disable()
		{			
			Dictionary<string, object> prms = null;

			Client.Execute("InsurancePlans/Disable", "PUT", prms);
			Client.CacheClient?.ClearCache("InsurancePlans", null);
		}
		#endregion
	}
}

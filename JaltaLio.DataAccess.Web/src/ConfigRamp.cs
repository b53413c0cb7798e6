/*
 * Reads the cached configuration by name and writes it back with one PUT to "ConfigRamp/Update".
 * Because the update carries lists of procedure-of-interest and referral-source ids, it clears
 * four cache entries afterwards instead of one. Every clear uses the null-conditional, so all four
 * are skipped when CacheClient is null.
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
	public class ConfigRamp : DataAccessObject, IConfigRamp, IDataAccessCacheObject
	{
		public DataSet Get ()
		{
			return Client.GetDataSetByName("ConfigRamp"); 			
		}

		/// <summary>
		/// The three id lists are sent as List&lt;int&gt; values inside the dictionary, next to the
		/// scalar settings.
		/// </summary>
		public void Update(int nTreatmentPlanId, bool bUseDefaultPathway, int nCheckInTemplatePackageId, int nEmailTemplateId, bool bUseProcedureOfInterests,
						   string strTextTemplate, List<int> lstProceduresOfInterestIds, List<int> lstRefSourcesIds, List<int> lstRefSourcesItemsIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nTreatmentPlanId", nTreatmentPlanId },
				{ "bUseDefaultPathway", bUseDefaultPathway },
				{ "nCheckInTemplatePackageId", nCheckInTemplatePackageId },
				{ "nEmailTemplateId", nEmailTemplateId },
				{ "bUseProcedureOfInterests", bUseProcedureOfInterests },
				{ "strTextTemplate", strTextTemplate },
				{ "lstProceduresOfInterestIds", lstProceduresOfInterestIds },					
				{ "lstRefSourcesIds", lstRefSourcesIds },
				{ "lstRefSourcesItemsIds", lstRefSourcesItemsIds }
			};

			Client.Execute("ConfigRamp/Update", "PUT", parameters);

			//Clear Cache
			Client.CacheClient?.ClearCache("ConfigRamp");
			// Also drops the ProcedureCategories, RefSource and RefSourceItems entries, which line
			// up with the three id lists sent above.
			Client.CacheClient?.ClearCache("ProcedureCategories");
			Client.CacheClient?.ClearCache("RefSource");
			Client.CacheClient?.ClearCache("RefSourceItems");
		}
	} 
} 

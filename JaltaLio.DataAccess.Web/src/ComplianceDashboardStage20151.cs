/*
 * Follows the ComplianceDashboard pattern on the "ComplianceDashboardStage20151" route prefix. Get
 * reads by provider and facility id strings, GetCoreObjectivesRows posts a date range with id
 * lists and two flags, and Update writes an item's attest, enable and exclusion flags. Every call
 * builds its own dictionary, so none depends on another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;
using System.Runtime.CompilerServices;



#pragma warning disable CS1591

namespace JaltaLio.DataAccess.Web
{
	public class ComplianceDashboardStage20151 : DataAccessObject, IComplianceDashboardStage20151
	{
		public DataSet Get (string strProvidersIds, string strServiceFacilitiesIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "strProvidersIds", strProvidersIds },
				{ "strServiceFacilitiesIds", strServiceFacilitiesIds }
			};

			return Client.GetDataSet("ComplianceDashboardStage20151", "GET", parameters); 			
		} // End Get 


		/// <summary>
		/// Uses POST for a read so that the List&lt;int&gt; selections can be carried as parameter
		/// values.
		/// </summary>
		public DataSet GetCoreObjectivesRows (DateTime dtStart, DateTime dtEnd, List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "dtStart", dtStart },
				{ "dtEnd", dtEnd },
				{ "nProviderIds", nProviderIds },
				{ "nFacilityIds", nFacilityIds },
				{ "bGenerateCompliance", bGenerateCompliance },
				{ "bHasPrescribersAdvancedRole", bHasPrescribersAdvancedRole }
			};

			return Client.GetDataSet("ComplianceDashboardStage20151/GetCoreObjectivesRows", "POST", parameters); 			
		} // End GetCoreObjectivesRows 


		/// <summary>
		/// Like the other Stage classes, this sends bExclusion, which ComplianceDashboard.Update
		/// omits.
		/// </summary>
		public void Update(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nItem", nItem },
				{ "bAttest", bAttest },
				{ "bEnable", bEnable },
				{ "bExclusion", bExclusion },
				{ "strProvidersIds", strProvidersIds },
				{ "strServiceFacilitiesIds", strServiceFacilitiesIds }
			};

			Client.Execute("ComplianceDashboardStage20151", "PUT", parameters); 			
		} // End Update 

	}	// End ComplianceDashboardStage20151 class
} // End JaltaLio namespace

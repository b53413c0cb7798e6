/*
 * Forwards compliance dashboard reads and writes to the service through the inherited Client.
 * Provider and facility selections cross in two forms: as single strings for Get and Update, and
 * as List<int> values for GetCoreObjectivesRows. The two heavier queries use POST even though they
 * return a DataSet, and they carry lists and a whole DataTable as parameter values. No state is
 * held between calls.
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
	public class ComplianceDashboard : DataAccessObject, IComplianceDashboard
	{
		/// <summary>
		/// Provider and facility ids arrive as strings and are sent unchanged; this method does no
		/// splitting or parsing.
		/// </summary>
		public DataSet Get (string strProvidersIds, string strServiceFacilitiesIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "strProvidersIds", strProvidersIds },
				{ "strServiceFacilitiesIds", strServiceFacilitiesIds }
			};

			return Client.GetDataSet("ComplianceDashboard", "GET", parameters); 			
		} // End Get 


		/// <summary>
		/// bGenerateCompliance and bHasPrescribersAdvancedRole are passed through as flags beside
		/// the date range and both id lists.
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

			return Client.GetDataSet("ComplianceDashboard/GetCoreObjectivesRows", "POST", parameters); 			
		} // End GetCoreObjectivesRows 


		/// <summary>
		/// bDateRange is sent alongside both dates, and dtStart and dtEnd are included whatever its
		/// value. The rule details go over as one DataTable value in the dictionary.
		/// </summary>
		public DataSet GetPatientListRuleForDate (bool bDateRange, DateTime dtStart, DateTime dtEnd, string strMainProvidersId, string strMainFacilitiesId, int nPatientListRuleId, string strRuleName, DataTable dataTablePatientListRuleDetails)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "bDateRange", bDateRange },
				{ "dtStart", dtStart },
				{ "dtEnd", dtEnd },
				{ "strMainProvidersId", strMainProvidersId },
				{ "strMainFacilitiesId", strMainFacilitiesId },
				{ "nPatientListRuleId", nPatientListRuleId },
				{ "strRuleName", strRuleName },
				{ "dataTablePatientListRuleDetails", dataTablePatientListRuleDetails }
			};

			return Client.GetDataSet("ComplianceDashboard/GetPatientListRuleForDate", "POST", parameters); 			
		} // End GetPatientListRuleForDate 


		/// <summary>
		/// Sends nItem with the attest and enable flags and the same provider and facility strings
		/// that Get takes. This overload has no bExclusion flag, unlike the Update in the Stage
		/// classes.
		/// </summary>
		public void Update(int nItem, bool bAttest, bool bEnable, string strProvidersIds, string strServiceFacilitiesIds)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nItem", nItem },
				{ "bAttest", bAttest },
				{ "bEnable", bEnable },
				{ "strProvidersIds", strProvidersIds },
				{ "strServiceFacilitiesIds", strServiceFacilitiesIds }
			};

			Client.Execute("ComplianceDashboard", "PUT", parameters); 			
		} // End Update 

	}	// End ComplianceDashboard class
} // End JaltaLio namespace

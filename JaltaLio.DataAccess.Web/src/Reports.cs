/*
 * Forwards report queries and report-table maintenance calls to the web service's Reports routes.
 * Each method builds a dictionary whose keys are the parameter names the service reads, then makes
 * one of three Client calls. GetDataSet returns multi-table results, GetDataTable returns the
 * single-table queries, and Execute runs the void refresh and clear operations. Every query here
 * goes out as POST, and lists, enums and a nested dictionary travel among the parameters. The
 * class keeps no state and does not sequence its methods against each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class Reports : DataAccessObject, IReports
	{
		/// <summary>
		/// The caller's parameters dictionary is not merged into this one. It is sent as one value
		/// under the key parameters, beside the report id and the three dates.
		/// </summary>
		public DataSet GetData(int nReportId, DateTime dtStart, DateTime dtEnd, DateTime dtCurrentDate, Dictionary<string, object> parameters)
		{
            var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "dtCurrentDate", dtCurrentDate },
                { "parameters", parameters },
            };
            // Whatever DataSet Client builds from the reply is returned as is; nothing here checks
            // it for null or emptiness.
            return Client.GetDataSet("Reports/GetData", "POST", dict);
        }

		/// <summary>
		/// Sends exactly the same five keys as GetData and differs only in the route. A change to
		/// one parameter list has to be made in both to keep them in step.
		/// </summary>
		public DataSet GetPivotTableData(int nReportId, DateTime dtStart, DateTime dtEnd, DateTime dtCurrentDate, Dictionary<string, object> parameters)
		{
            var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "dtCurrentDate", dtCurrentDate },
                { "parameters", parameters }
            };
            return Client.GetDataSet("Reports/GetPivotTableData", "POST", dict);
        }

		/// <summary>
		/// Every filter is always sent, including the separate hour and minute ints and the
		/// bDateRange flag, so this method applies none of them itself. The key nPatiendId is
		/// spelled as the parameter is, and the request carries that exact string.
		/// </summary>
		public DataSet GetAuditLog(bool bDateRange, DateTime dtStart, DateTime dtEnd, 
            int nHourStart, int nMinuteStart, int nHourEnd, int nMinuteEnd, int nPatiendId, int nUserAuditId, int nActionTypeId, int nActionTakenId)
		{
            var dict = new Dictionary<string, object>
            {
                { "bDateRange", bDateRange },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "nHourStart", nHourStart },
                { "nMinuteStart", nMinuteStart },
                { "nHourEnd", nHourEnd },
                { "nMinuteEnd", nMinuteEnd },
                { "nPatiendId", nPatiendId },
                { "nUserAuditId", nUserAuditId },
                { "nActionTypeId", nActionTypeId },
                { "nActionTakenId", nActionTakenId }
            };
            return Client.GetDataSet("Reports/GetAuditLog", "POST", dict);
        }
		/// <summary>
		/// Balance details take a single date. The charge, payment, adjustment and refund detail
		/// methods below take a date range and two include flags instead. Provider and facility ids
		/// are passed through as the strings given, with no parsing here.
		/// </summary>
		public DataSet GetPracticeScoreCardInsuranceBalanceDetails(DateTime dtDate, string strProviderIds, string strServiceFacilityIds, string strBalanceName)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtDate", dtDate },
                { "strProviderIds", strProviderIds },
                { "strServiceFacilityIds", strServiceFacilityIds },
                { "strBalanceName", strBalanceName }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCardInsuranceBalanceDetails", "POST", dict);
        }

		/// <summary>
		/// This method and the payment, adjustment and refund methods send identical six-key
		/// dictionaries and differ only in route. A new filter has to be added to all four.
		/// </summary>
		public DataSet GetPracticeScoreCardInsuranceChargeDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviderIds", strProviderIds },
                { "strServiceFacilityIds", strServiceFacilityIds },
                { "bIncludePatient", bIncludePatient },
                { "bIncludeInsurance", bIncludeInsurance }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCardInsuranceChargeDetails", "POST", dict);
        }

		public DataSet GetPracticeScoreCardInsurancePaymentDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviderIds", strProviderIds },
                { "strServiceFacilityIds", strServiceFacilityIds },
                { "bIncludePatient", bIncludePatient },
                { "bIncludeInsurance", bIncludeInsurance }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCardInsurancePaymentDetails", "POST", dict);
        }

		public DataSet GetPracticeScoreCardInsuranceAdjustmentDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviderIds", strProviderIds },
                { "strServiceFacilityIds", strServiceFacilityIds },
                { "bIncludePatient", bIncludePatient },
                { "bIncludeInsurance", bIncludeInsurance }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCardInsuranceAdjustmentDetails", "POST", dict);
        }

		public DataSet GetPracticeScoreCardInsuranceRefundDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviderIds", strProviderIds },
                { "strServiceFacilityIds", strServiceFacilityIds },
                { "bIncludePatient", bIncludePatient },
                { "bIncludeInsurance", bIncludeInsurance }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCardInsuranceRefundDetails", "POST", dict);
        }

		/// <summary>
		/// The procedure, product, referral source and patient net revenue queries share one
		/// parameter set ending in nLimit. The limit is not checked, so whatever int the caller
		/// passes, zero or negative included, reaches the service untouched.
		/// </summary>
		public DataSet GetNetRevenueByInvoiceProcedure(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strFacilities", strFacilities },
                { "strCoordinators", strCoordinators },
                { "nLimit", nLimit }
            };
            return Client.GetDataSet("Reports/GetNetRevenueByInvoiceProcedure", "POST", dict);
        }

		public DataSet GetNetRevenueByInvoiceProduct(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strFacilities", strFacilities },
                { "strCoordinators", strCoordinators },
                { "nLimit", nLimit }
            };
            return Client.GetDataSet("Reports/GetNetRevenueByInvoiceProduct", "POST", dict);
        }

		public DataSet GetNetRevenueByReferralSource(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strFacilities", strFacilities },
                { "strCoordinators", strCoordinators },
                { "nLimit", nLimit }
            };
            return Client.GetDataSet("Reports/GetNetRevenueByReferralSource", "POST", dict);
        }

		/// <summary>
		/// Unlike the other net revenue queries this one takes no limit. It splits facilities into
		/// two strings, sent under the keys strSurgeonFacilities and strOrFacilities.
		/// </summary>
		public DataSet GetCosmeticSurgeriesNetRevenueByReceivedDate(DateTime dtStart, DateTime dtEnd, string strProviders, string strSurgeonFacilities, string strOrFacilities, string strCoordinators)
		{
			var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strSurgeonFacilities", strSurgeonFacilities },
                { "strOrFacilities", strOrFacilities },
                { "strCoordinators", strCoordinators }
            };
            return Client.GetDataSet("Reports/GetCosmeticSurgeriesNetRevenueByReceivedDate", "POST", dict);
        }

		public DataSet GetNetRevenueByPatient(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strFacilities", strFacilities },
                { "strCoordinators", strCoordinators },
                { "nLimit", nLimit }
            };
            return Client.GetDataSet("Reports/GetNetRevenueByPatient", "POST", dict);
        }

		/// <summary>
		/// Returns a single DataTable. The queryId enum and the five id lists go into the
		/// dictionary as plain objects, so their form on the wire depends on how Client serialises
		/// values. RefDetailNames is the one key here without a type prefix.
		/// </summary>
		public DataTable GetConversionQueryData(ConversionQueries queryId, DateTime dtStart, DateTime dtEnd, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds, List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames)
		{
            var dict = new Dictionary<string, object>
            {
				{ "queryId", queryId },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "nCoordinatorIds", nCoordinatorIds },
                { "nProviderIds", nProviderIds },
                { "nRefSourceIds", nRefSourceIds },
                { "nRefDetailIds", nRefDetailIds },
                { "nProceduresOfinterestIds", nProceduresOfinterestIds },
                { "RefDetailNames", RefDetailNames }
            };
            return Client.GetDataTable("Reports/GetConversionQueryData", "POST", dict);
        }

		/// <summary>
		/// The scheduleItem and scheduleColumn enum values are sent by key, so their order inside
		/// the dictionary does not matter. nRescheduledCancelReasonId is included on every call
		/// whatever the item and column are.
		/// </summary>
		public DataTable GetPracticeScoreCardScheduleDoubleClick(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, int nRescheduledCancelReasonId, Schedule_Items scheduleItem, Schedule_Columns scheduleColumn)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strServiceFacilities", strServiceFacilities },
                { "bAnyDate", bAnyDate },
                { "nRescheduledCancelReasonId", nRescheduledCancelReasonId },
                { "scheduleColumn", scheduleColumn },
                { "scheduleItem", scheduleItem }
            };
            return Client.GetDataTable("Reports/GetPracticeScoreCardScheduleDoubleClick", "POST", dict);
        }

		/// <summary>
		/// Same shape as the schedule query without the cancel reason, with marketing item and
		/// column enums in its place.
		/// </summary>
		public DataTable GetPracticeScoreCardMarketing(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Marketing_Items marketingItem, Marketing_Columns marketingColumn)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strServiceFacilities", strServiceFacilities },
                { "bAnyDate", bAnyDate },
                { "marketingItem", marketingItem },
                { "marketingColumn", marketingColumn }
            };
            return Client.GetDataTable("Reports/GetPracticeScoreCardMarketing", "POST", dict);
        }

		/// <summary>
		/// Adds chargeTypeId to the marketing shape. It goes through as a plain int with no check
		/// here.
		/// </summary>
		public DataTable GetPracticeScoreCardCosmetic(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Cosmetic_Items cosmeticItem, Cosmetic_Columns cosmeticColumn, int chargeTypeId)
		{
            var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "strProviders", strProviders },
                { "strServiceFacilities", strServiceFacilities },
                { "bAnyDate", bAnyDate },
                { "cosmeticItem", cosmeticItem },
                { "cosmeticColumn", cosmeticColumn },
                { "chargeTypeId", chargeTypeId }
            };
            return Client.GetDataTable("Reports/GetPracticeScoreCardCosmetic", "POST", dict);
        }

		/// <summary>
		/// Unlike the parameterless refresh methods below, this one is scoped by a date range and a
		/// single patient id. It returns nothing to the caller.
		/// </summary>
		public void RefreshPatientChargeDetailTotalPatientInsuranceBalanceDues(DateTime dtStart, DateTime dtEnd, int nPatientId)
		{
			var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "nPatientId", nPatientId }
            };
            Client.Execute("Reports/RefreshPatientChargeDetailTotalPatientInsuranceBalanceDues", "POST", dict);
        }

		/// <summary>
		/// The parameterless maintenance calls use the route-only Execute overload and send no
		/// dictionary. Which verb that overload uses is left to Client.
		/// </summary>
		public void RefreshPatientChargeDetailTotalBalanceDues()
		{
			Client.Execute("Reports/RefreshPatientChargeDetailTotalBalanceDues");
        }

		/// <summary>
		/// Clearing, indexing and refreshing the charges, payments and adjustments data are three
		/// separate requests. This class does not order them, so any required sequence rests with
		/// the caller.
		/// </summary>
		public void ClearChargesPaymentsAdjustments()
		{
			Client.Execute("Reports/ClearChargesPaymentsAdjustments");
        }

		public void AddIndexChargesPaymentsAdjustments()
		{
			Client.Execute("Reports/AddIndexChargesPaymentsAdjustments");
        }

		/// <summary>
		/// nIndexSegment is passed through as given; no range is checked here.
		/// </summary>
		public void RefreshChargesPaymentsAdjustments(int nIndexSegment)
		{
			var dict = new Dictionary<string, object>
            {
                { "nIndexSegment", nIndexSegment }
            };
            Client.Execute("Reports/RefreshChargesPaymentsAdjustments", "POST", dict);
        }

		/// <summary>
		/// Sends the segment number plus the started and last-generated timestamps and
		/// strLastCheckVal, all by name. It is its own route and does not call the one-argument
		/// version.
		/// </summary>
		public void RefreshChargesPaymentsAdjustments2(int nIndexSegment, DateTime dtStarted, DateTime dtLastGenerated, string strLastCheckVal)
		{
			var dict = new Dictionary<string, object>
            {
                { "nIndexSegment", nIndexSegment },
                { "dtStarted", dtStarted },
                { "dtLastGenerated", dtLastGenerated },
                { "strLastCheckVal", strLastCheckVal }
            };
            Client.Execute("Reports/RefreshChargesPaymentsAdjustments2", "POST", dict);
        }

		/// <summary>
		/// Each of these refresh calls is independent and carries no parameters, so its scope is
		/// whatever the service route defines.
		/// </summary>
		public void RefreshPatientChargeDetailDescriptions()
		{
			Client.Execute("Reports/RefreshPatientChargeDetailDescriptions");
        }

		public void RefreshPatientChargeDetailCategories()
		{
			Client.Execute("Reports/RefreshPatientChargeDetailCategories");
        }

		public void RefreshInsuranceActivityDetailAll()
		{
			Client.Execute("Reports/RefreshInsuranceActivityDetailAll");
        }

		public void RefreshPatientChargeDetailPeopleAndLocations()
		{
			Client.Execute("Reports/RefreshPatientChargeDetailPeopleAndLocations");
        }

		public void RefreshPatientBillInsuranceDiags2()
		{
			Client.Execute("Reports/RefreshPatientBillInsuranceDiags2");
        }

		public void RefreshDiagnosisPatientbills()
		{
			Client.Execute("Reports/RefreshDiagnosisPatientbills");
        }

		/// <summary>
		/// Two date ranges go out side by side, dtStart/dtEnd and dtStart2/dtEnd2. The list keys
		/// here use a list prefix, unlike the n-prefixed keys GetConversionQueryData sends for the
		/// same kinds of lists, so one dictionary cannot serve both routes.
		/// </summary>
		public DataTable GetConversionScoreCard(DateTime dtStart, DateTime dtEnd, DateTime dtStart2, DateTime dtEnd2, List<int> listCoordinatorIds, List<int> listProviderIds, List<int> listRefSourceIds, List<int> listRefDetailIds, List<int> listProceduresOfinterestIds, string strRefDetailNames)
		{
			var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "dtStart2", dtStart2 },
                { "dtEnd2", dtEnd2 },
                { "listCoordinatorIds", listCoordinatorIds },
                { "listProviderIds", listProviderIds },
                { "listRefSourceIds", listRefSourceIds },
                { "listRefDetailIds", listRefDetailIds },
                { "listProceduresOfinterestIds", listProceduresOfinterestIds },
                { "strRefDetailNames", strRefDetailNames }
            };
            return Client.GetDataTable("Reports/GetConversionScoreCard", "POST", dict);
        }


		/// <summary>
		/// Returns a DataSet, while the schedule, marketing and cosmetic queries above each return
		/// one DataTable. bAnyDate and nRescheduledCancelReasonId travel under the same key names
		/// those methods use.
		/// </summary>
		public DataSet GetPracticeScoreCards(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities, int nRescheduledCancelReasonId)
		{
			var dict = new Dictionary<string, object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd },
                { "bAnyDate", bAnyDate },
                { "strProviders", strProviders },
                { "strServiceFacilities", strServiceFacilities },
                { "nRescheduledCancelReasonId", nRescheduledCancelReasonId }
            };
            return Client.GetDataSet("Reports/GetPracticeScoreCards", "POST", dict);
        }
	}
}

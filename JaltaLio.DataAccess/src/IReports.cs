/*
 * Declares the reporting data-access contract: report and pivot-table output, the audit log, and
 * the practice scorecard queries, plus the refresh routines that rebuild the data behind them.
 * Reads take a date range and filter arguments and return the whole result at once as an ADO.NET
 * DataSet or DataTable. The Refresh, Clear and AddIndex members return nothing, so callers see
 * their effect only through later reads. Unlike most sibling interfaces it extends
 * IDataAccessObject alone, without IDataAccessCacheObject.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IReports : IDataAccessObject
    {
        /// <summary>
        /// Selects the report by numeric id. Besides the start and end of the range it takes a
        /// separate current date and a dictionary of further named values, which are typed object
        /// and so may hold any boxed type.
        /// </summary>
        DataSet GetData(
            int nReportId,
            DateTime dtStart,
            DateTime dtEnd,
            DateTime dtCurrentDate,
            Dictionary<string, object> parameters);

        /// <summary>
        /// Same date and dictionary arguments as GetData, but keyed by a pivot table id instead of
        /// a report id.
        /// </summary>
        DataSet GetPivotTableData(
            int nPivotTableId,
            DateTime dtStart,
            DateTime dtEnd,
            DateTime dtCurrentDate,
            Dictionary<string, object> parameters);

        /// <summary>
        /// The time window arrives twice: as DateTime bounds and as separate hour and minute
        /// integers for start and end, with bDateRange passed alongside. The four trailing ids are
        /// all plain ints, so a swap between them still compiles.
        /// </summary>
        DataSet GetAuditLog(
            bool bDateRange,
            DateTime dtStart,
            DateTime dtEnd,
            int nHourStart,
            int nMinuteStart,
            int nHourEnd,
            int nMinuteEnd,
            int nPatiendId,
            int nUserAuditId,
            int nActionTypeId,
            int nActionTakenId);

        #region Practice ScoreCards

        /// <summary>
        /// Scorecard filters for providers and facilities arrive as single strings here, while
        /// GetConversionQueryData and GetConversionScoreCard take List&lt;int&gt; for comparable
        /// filters. The balance detail is read at one date rather than over a range, and the
        /// balance is named by a string.
        /// </summary>
        DataSet GetPracticeScoreCardInsuranceBalanceDetails(DateTime dtDate,
    string strProviderIds,
    string strServiceFacilityIds,
    string strBalanceName);

        /// <summary>
        /// The charge, payment, adjustment and refund detail queries share one signature: a date
        /// range, provider and facility strings, and the bIncludePatient and bIncludeInsurance
        /// flags.
        /// </summary>
        DataSet GetPracticeScoreCardInsuranceChargeDetails(DateTime dtStart,
            DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient,
            bool bIncludeInsurance);

        DataSet GetPracticeScoreCardInsurancePaymentDetails(DateTime dtStart,
            DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient,
            bool bIncludeInsurance);

        DataSet GetPracticeScoreCardInsuranceAdjustmentDetails(DateTime dtStart,
            DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient,
            bool bIncludeInsurance);

        DataSet GetPracticeScoreCardInsuranceRefundDetails(DateTime dtStart,
            DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient,
            bool bIncludeInsurance);

        /// <summary>
        /// The net revenue queries by procedure, product, referral source and patient share a date
        /// range, provider, facility and coordinator strings, and an int nLimit.
        /// </summary>
        DataSet GetNetRevenueByInvoiceProcedure(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit);

        DataSet GetNetRevenueByInvoiceProduct(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit);

        DataSet GetNetRevenueByReferralSource(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit);

        /// <summary>
        /// Unlike the other net revenue queries it has no nLimit, and it takes two facility
        /// strings, one for surgeon facilities and one for OR facilities.
        /// </summary>
        DataSet GetCosmeticSurgeriesNetRevenueByReceivedDate(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strSurgeonFacilities, string strOrFacilities, string strCoordinators);

        DataSet GetNetRevenueByPatient(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit);

        /// <summary>
        /// Returns a single DataTable. The query is picked by a ConversionQueries value, the id
        /// filters are lists, and the referral detail names come as one string.
        /// </summary>
        DataTable GetConversionQueryData(
            ConversionQueries queryId,
            DateTime dtStart,
            DateTime dtEnd,
            List<int> nCoordinatorIds,
            List<int> nProviderIds,
            List<int> nRefSourceIds,
            List<int> nRefDetailIds,
            List<int> nProceduresOfinterestIds,
            string RefDetailNames);

        /// <summary>
        /// The three scorecard drill-down reads each take an item and a column value of their own
        /// types, along with bAnyDate. The schedule read also takes a reschedule or cancel reason
        /// id, and the cosmetic read also takes chargeTypeId.
        /// </summary>
        DataTable GetPracticeScoreCardScheduleDoubleClick(DateTime dtStart,
    DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, int nRescheduledCancelReasonId, Schedule_Items scheduleItem, Schedule_Columns scheduleColumn);

        DataTable GetPracticeScoreCardMarketing(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Marketing_Items marketingItem, Marketing_Columns marketingColumn);

        DataTable GetPracticeScoreCardCosmetic(DateTime dtStart,
            DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Cosmetic_Items cosmeticItem, Cosmetic_Columns cosmeticColumn, int chargeTypeId);

        /// <summary>
        /// The only refresh limited by a date range and a patient id;
        /// RefreshPatientChargeDetailTotalBalanceDues takes no arguments.
        /// </summary>
        void RefreshPatientChargeDetailTotalPatientInsuranceBalanceDues(DateTime dtStart, DateTime dtEnd, int nPatientId);

        void RefreshPatientChargeDetailTotalBalanceDues();

        void ClearChargesPaymentsAdjustments();

        void AddIndexChargesPaymentsAdjustments();

        /// <summary>
        /// Works on one index segment. RefreshChargesPaymentsAdjustments2 also takes a start time,
        /// a last-generated time and a last check value string.
        /// </summary>
        void RefreshChargesPaymentsAdjustments(int nIndexSegment);

        void RefreshChargesPaymentsAdjustments2(int nIndexSegment, DateTime dtStarted, DateTime dtLastGenerated, string strLastCheckVal);

        void RefreshPatientChargeDetailDescriptions();

        void RefreshPatientChargeDetailCategories();

        void RefreshInsuranceActivityDetailAll();

        void RefreshPatientChargeDetailPeopleAndLocations();

        void RefreshPatientBillInsuranceDiags2();

        void RefreshDiagnosisPatientbills();

        /// <summary>
        /// Takes two separate date ranges, dtStart/dtEnd and dtStart2/dtEnd2, with the same list
        /// and name filters as GetConversionQueryData.
        /// </summary>
        DataTable GetConversionScoreCard(DateTime dtStart,
    DateTime dtEnd, DateTime dtStart2, DateTime dtEnd2,
    List<int> listCoordinatorIds,
    List<int> listProviderIds,
    List<int> listRefSourceIds,
    List<int> listRefDetailIds,
    List<int> listProceduresOfinterestIds,
    string strRefDetailNames);

        /// <summary>
        /// Returns a DataSet with the filters of the scorecard drill-downs but without any item or
        /// column selector.
        /// </summary>
        DataSet GetPracticeScoreCards(DateTime dtStart, DateTime dtEnd, bool bAnyDate,
            string strProviders, string strServiceFacilities, int nRescheduledCancelReasonId);

        #endregion
    }
}

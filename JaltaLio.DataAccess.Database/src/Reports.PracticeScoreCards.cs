/*
 * Builds the practice scorecard report for a date range, provider list and facility list as a
 * DataSet of four display tables, and prepares SQL text for conversion reports.
 * GetPracticeScoreCards calls one Fill method per section. Each Fill method takes a preformatted
 * template table from PracticeScoreCardTables, runs that section's queries and writes formatted
 * strings into the template rows by fixed position. The conversion helpers take a query template
 * from getConversionQuery and swap placeholders such as <EXTENDEDFIELDS>, <FIELDS>, <COUNT> and
 * <COUNTFIELDS> for column lists, either a summed day count or per-patient detail columns.
 * GetQueryValue runs such SQL with the range bound as ?dtStart and ?dtEnd.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Data;
using MySql.Data.Types;
using MySql.Data.MySqlClient;
using Ionic.Zip;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Log;
using JaltaLio.Tracing;
using JaltaLio.Identity.MySql;
using JaltaLio.Cryptography;
using NLog;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
 public partial class Reports :  DataAccessObject, IReports
    {
        private int nCommandTimeout = 180;

        #region Private Members

        /// <summary>
        /// Turns a conversion query into one that returns the total days from a start event to the
        /// converting appointment. It fills the inner &lt;EXTENDEDFIELDS&gt; with a summed DATEDIFF
        /// and the outer &lt;FIELDS&gt; with a sum of those sums. IFNULL makes both levels yield 0
        /// instead of NULL when no rows match. Any id not listed in the switch is returned as
        /// getConversionQuery produced it, with its placeholders untouched.
        /// </summary>
        private string getConversionQueryDaysToConvert(ConversionQueries queryId, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds,
                                                          List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames, int nUserID)
        {
            // All filters and the user id are forwarded unchanged; this method only edits the
            // returned text.
            string strQuery = getConversionQuery(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, nUserID);

            switch(queryId)
            {
                case ConversionQueries.xIndividualComunityAppo:
                case ConversionQueries.xConsultCovertedProcedures:
                    // These ids measure from the treatment plan's entry date to the appointment's
                    // creation date. string.Replace swaps every occurrence, so each place the
                    // template carries the placeholder gets the same expression. DATE() drops the
                    // time part first: an appointment created 10 days after the plan entry counts
                    // 10 whatever the hours, and one created before the entry adds a negative
                    // number to the sum.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", "IFNULL(SUM(DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.EntryDate))), 0) As DaysToConvert");
                    strQuery = strQuery.Replace("<FIELDS>", "IFNULL(SUM(DaysToConvert), 0) AS DaysToConvert");
                    break;

                // The ASP variants use the same plan-entry-to-appointment-creation interval as the
                // group above.
                case ConversionQueries.xIndividualComunityASPAppo:
                case ConversionQueries.xASPConsultCovertedProcedures:
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", "IFNULL(SUM(DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.EntryDate))), 0) As DaysToConvert");
                    strQuery = strQuery.Replace("<FIELDS>", "IFNULL(SUM(DaysToConvert), 0) AS DaysToConvert");
                    break;

                case ConversionQueries.xODPCASSurgConvertedCasesConsultVaried:
                case ConversionQueries.xODPCASSurgConvertedCasesSurgVaried:
                case ConversionQueries.Surgeries30dCount:
                    // These ids measure from the consult's appointment date to the surgery's
                    // creation date instead. Unlike the detail query built by
                    // getConversionQueryData, the per-row difference is not clamped at 0 before
                    // summing.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", "IFNULL(SUM(DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate))), 0) As DaysToConvert");
                    strQuery = strQuery.Replace("<FIELDS>", "IFNULL(SUM(DaysToConvert), 0) AS DaysToConvert");
                    break;
            }

            return strQuery;

        }

        /// <summary>
        /// Builds the detail form of a conversion query. Three combined ids are assembled from
        /// three sub-queries joined with UNION ALL, which keeps duplicate rows across the parts;
        /// every other id uses its own template. The switch then fills the placeholders with
        /// patient and appointment columns. Because Replace acts on the whole concatenated text,
        /// one call fills the placeholder in all three parts, which keeps their column lists
        /// identical as UNION ALL requires.
        /// </summary>
        private string getConversionQueryData(ConversionQueries queryId, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds,
                                                          List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames, int nUserID)
        {
            // Starts empty so every branch below assigns or appends to a defined string.
            string strQuery = "";

            if(queryId == ConversionQueries.xODPAppointments)
            {
                strQuery = getConversionQuery(ConversionQueries.xEvaluationAppo, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                                             nProceduresOfinterestIds, RefDetailNames, nUserID);
                // Environment.NewLine on both sides of UNION ALL keeps the last token of one part
                // from running into the keyword or the next part.
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xIndividualComunityAppo, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xConsultCovertedProcedures, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
            }
            else if(queryId == ConversionQueries.xASPApplicationAppointments)
            {
                // The same three-part pattern for the ASP variants: evaluation,
                // individual/community and consult-converted procedures.
                strQuery = getConversionQuery(ConversionQueries.xEvaluationASPAppo, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                                             nProceduresOfinterestIds, RefDetailNames, nUserID);
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xIndividualComunityASPAppo, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xASPConsultCovertedProcedures, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
            }
            else if (queryId == ConversionQueries.xODPCASSurgConvertedCasesData)
            {
                // Combines the base converted-cases query with its consult-varied and
                // surgery-varied variants; the xODPCASSurgConvertedCases group in the switch below
                // fills all three with the same columns.
                strQuery = getConversionQuery(ConversionQueries.xODPCASSurgConvertedCases, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                                             nProceduresOfinterestIds, RefDetailNames, nUserID);
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xODPCASSurgConvertedCasesConsultVaried, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
                strQuery += Environment.NewLine + " UNION ALL " + Environment.NewLine;

                strQuery += getConversionQuery(ConversionQueries.xODPCASSurgConvertedCasesSurgVaried, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds,
                    nProceduresOfinterestIds, RefDetailNames, nUserID);
            }
            else
            {
                // Single-part ids; the switch below still fills their placeholders, and ids
                // missing from it come back unchanged.
                strQuery = getConversionQuery(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, nUserID);
            }
               

            // The switch is keyed on the requested id. A combined id must therefore sit in the
            // same case group as its parts for the whole union to be filled.
            switch (queryId)
            {
                case ConversionQueries.xConversionCount:
                    // <COUNT> is the outer select list. It reads ApptCreateDate, ApptDate,
                    // DaysToConvert, ApptType, ApptProvider and ApptFacility through the
                    // ApptConsult and ApptSugProc aliases, so those names must stay in step with
                    // the aliases produced by <EXTENDEDFIELDS> below.
                    strQuery = strQuery.Replace("<COUNT>", @"
                        CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName, 
                        DATE(Patients.DOB) AS DOB,                         
                        DATE(PatientTreatmentPlans.EntryDate) AS EntryDate,

                        DATE(ApptConsult.ApptCreateDate) AS ApptConsultCreateDate,
                        DATE(ApptConsult.ApptDate) AS ApptConsultDate,
                        ApptConsult.DaysToConvert AS ApptConsultDaysToConvert,
                        ApptConsult.ApptType AS ApptConsultType,
                        ApptConsult.ApptProvider AS ApptConsultProvider,
                        ApptConsult.ApptFacility AS ApptConsultFacility,

                        DATE(ApptSugProc.ApptCreateDate) AS ApptSugProcCreateDate,
                        DATE(ApptSugProc.ApptDate) AS ApptSugProcDate,
                        ApptSugProc.DaysToConvert AS ApptSugProcDaysToConvert,
                        ApptSugProc.ApptType AS ApptSugProcType,
                        ApptSugProc.ApptProvider AS ApptSugProcProvider,
                        ApptSugProc.ApptFacility  AS ApptSugProcFacility
                        ");
                    // <FIELDS> becomes * so the middle level passes every column through to the
                    // outer list.
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    // Per-appointment columns; PatientTreatmentPlanId is exposed only in this
                    // case. DaysToConvert here is the plain per-row DATEDIFF, which can be
                    // negative when the appointment was created before the plan entry.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"
                        PatientTreatmentPlans.PatientTreatmentPlanId AS PatientTreatmentPlanId,
                        DATE(PatientAppointments.CreateDate) As ApptCreateDate,
                        DATE(PatientAppointments.ApptDate) As ApptDate,
                        DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) As DaysToConvert,
                        EventType.Name As ApptType,
                        PatientAppointments.Provider As ApptProvider,
                        PatientAppointments.Facility As ApptFacility
                        ");
                    break;

                case ConversionQueries.xEvaluationAppo:
                case ConversionQueries.xIndividualComunityAppo:
                case ConversionQueries.xConsultCovertedProcedures:
                case ConversionQueries.xODPAppointments:
                    // Detail columns for the non-ASP appointment reports. DaysToConvert here is
                    // the per-row DATEDIFF, not the summed value built by
                    // getConversionQueryDaysToConvert. EntryDate keeps its time part in this
                    // group, while the ASP group below wraps it in DATE().
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"                            
                        CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName,
                        DATE(Patients.DOB) AS DOB,                        
                        PatientTreatmentPlans.EntryDate,
                        DATE(PatientAppointments.CreateDate) As ApptCreateDate,
                        DATE(PatientAppointments.ApptDate) As ApptDate,
                        DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) As DaysToConvert,
                        EventType.Name As ApptType,
                        PatientAppointments.Provider As ApptProvider,
                        PatientAppointments.Facility As ApptFacility
                        ");
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    break;

                case ConversionQueries.xEvaluationASPAppo:
                case ConversionQueries.xIndividualComunityASPAppo:
                case ConversionQueries.xASPConsultCovertedProcedures:
                case ConversionQueries.xASPApplicationAppointments:
                    // Same column list as the group above except that EntryDate is truncated with
                    // DATE(). The names must match across all three parts of
                    // xASPApplicationAppointments.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"
                        CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName,
                        DATE(Patients.DOB) AS DOB,                        
                        DATE(PatientTreatmentPlans.EntryDate) As EntryDate,
                        DATE(PatientAppointments.CreateDate) As ApptCreateDate,
                        DATE(PatientAppointments.ApptDate) As ApptDate,
                        DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) As DaysToConvert,
                        EventType.Name As ApptType,
                        PatientAppointments.Provider As ApptProvider,
                        PatientAppointments.Facility As ApptFacility
                        ");
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    break;

                case ConversionQueries.xConsultWithoutProceduresOrSurgery:
                    // This id has four placeholders. <COUNT> becomes *, <COUNTFIELDS> is the
                    // patient and consult appointment list, <FIELDS> becomes *, and
                    // <EXTENDEDFIELDS> holds surgery columns that are read back through the
                    // ConApptToProcSug alias.
                    strQuery = strQuery.Replace("<COUNT>", "*");
                    // ApptStatus checks cancellation first: a row with canceluserid above 0 is
                    // 'Cancelled' even when checkedin is 1. Otherwise checkedin = 1 gives
                    // 'Checked-In' and anything else gives 'Not Checked-In'.
                    strQuery = strQuery.Replace("<COUNTFIELDS>", @"CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName,
                            DATE(Patients.DOB) AS DOB,
                            DATE(PatientAppointments.CreateDate) As ApptCreateDate,
                            DATE(PatientAppointments.ApptDate) As ApptDate,
                            EventType.Name As ApptType,
                            PatientAppointments.Provider As ApptProvider,
                            PatientAppointments.Facility As ApptFacility,
                            IF (PatientAppointments.canceluserid > 0, 'Cancelled',IF (PatientAppointments.checkedin = 1, 'Checked-In','Not Checked-In')) As ApptStatus,

                            ConApptToProcSug.ProcSugCreateDate,
                            ConApptToProcSug.ProcSugApptDate,
                            ConApptToProcSug.ProcSugEventTypeName,
                            ConApptToProcSug.ProcSugProvider,
                            ConApptToProcSug.ProcSugFacility,
                            ConApptToProcSug.DaysToConvert
                            ");
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    // The ProcSug* and DaysToConvert aliases here are the names that <COUNTFIELDS>
                    // reads through ConApptToProcSug, so renaming one side means changing the
                    // other. ConApptId is produced here but not selected by the outer list.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"Consults.ApptId AS ConApptId,
                            DATE(Surgeries.CreateDate) AS ProcSugCreateDate,
                            DATE(Surgeries.ApptDate) AS ProcSugApptDate,
                            SurgeryEventType.Name AS ProcSugEventTypeName,
                            Surgeries.Provider AS ProcSugProvider,
                            Surgeries.Facility AS ProcSugFacility,
                            DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate)) As DaysToConvert
                            ");
                    break;

                case ConversionQueries.xAppoWithProcedures:
                case ConversionQueries.xEvaluationConsult:
                case ConversionQueries.xIndividualComunityConsult:
                case ConversionQueries.xEvaluationBackToBack:
                case ConversionQueries.xIndividualComunityBackToBack:
                    // Appointment-only detail with no second event and no DaysToConvert: just the
                    // appointment fields and the same cancellation-first status as above.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName,
                            DATE(Patients.DOB) AS DOB,
                            DATE(PatientAppointments.CreateDate) As ApptCreateDate,
                            DATE(PatientAppointments.ApptDate) As ApptDate,
                            EventType.Name As ApptType,
                            PatientAppointments.Provider As ApptProvider,
                            PatientAppointments.Facility As ApptFacility,
                            IF (PatientAppointments.canceluserid > 0, 'Cancelled',IF (PatientAppointments.checkedin = 1, 'Checked-In','Not Checked-In')) As ApptStatus");
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    break;

                case ConversionQueries.xODPCASSurgConvertedCases:
                case ConversionQueries.xODPCASSurgConvertedCasesConsultVaried:
                case ConversionQueries.xODPCASSurgConvertedCasesSurgVaried:
                case ConversionQueries.xODPCASSurgConvertedCasesData:
                    // Each row pairs a consult (ApptCreateDate through ApptStatus) with a surgery
                    // (the columns with the 2 suffix), and all three parts of
                    // xODPCASSurgConvertedCasesData use the same list. DaysToConvert is clamped at
                    // 0: a surgery created 4 days before the consult's appointment date gives
                    // DATEDIFF -4 and is shown as 0, while one created 12 days after shows 12.
                    strQuery = strQuery.Replace("<EXTENDEDFIELDS>", @"                            
                            CONCAT(Patients.LastName,', ',Patients.FirstName,' ', PatientPersonalInfo.MiddleInitial) AS PatientName,
                            DATE(Patients.DOB) As DOB,
                            DATE(Consults.CreateDate) As ApptCreateDate,
                            DATE(Consults.ApptDate) As ApptDate,
                            ConsultEventType.Name As ApptType,
                            Consults.Provider As ApptProvider,
                            Consults.Facility As ApptFacility,
                            IF (Consults.canceluserid > 0, 'Cancelled',IF (Consults.checkedin = 1, 'Checked-In','Not Checked-In')) As ApptStatus,

                            DATE(Surgeries.CreateDate) As ApptCreateDate2,
                            DATE(Surgeries.ApptDate) As ApptDate2,
                            SurgeryEventType.Name As ApptType2,
                            Surgeries.Provider As ApptProvider2,
                            Surgeries.Facility As ApptFacility2,

                            IF(DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate)) < 0, 0, DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate))) As DaysToConvert ");
                    strQuery = strQuery.Replace("<FIELDS>", "*");
                    break;
            }

            return strQuery;

        }
        /// <summary>
        /// Runs a scalar query with the reporting range bound to the named parameters ?dtStart and
        /// ?dtEnd, so the SQL text must use exactly those names. The result comes back from
        /// Client.GetValue as a double.
        /// </summary>
        private double GetQueryValue(string strQuery, DateTime dtStart, DateTime dtEnd)
        {

            // The keys carry the ? prefix that MySqlClient uses for named parameters.
            Dictionary<string, object> QueryValues = new Dictionary<string, object>() { { "?dtStart", dtStart }, { "?dtEnd", dtEnd } };
            return Client.GetValue<double>(strQuery, QueryValues);
        }

        /// <summary>
        /// Replaces only the first occurrence of strSearch, unlike string.Replace, which replaces
        /// all of them. For "A&lt;X&gt;B&lt;X&gt;" with "&lt;X&gt;" and "1" it finds index 1,
        /// removes three characters and inserts "1", giving "A1B&lt;X&gt;". When there is no match
        /// the input is returned unchanged.
        /// </summary>
        private string ReplaceOnlyFirstMatch(string strValue, string strSearch, string strReplaceBy)
        {
            string strReturn = strValue;
            int n = strValue.IndexOf(strSearch);
            if (n >= 0)
            {
                // Remove followed by Insert at the same index keeps the text before and after the
                // match in place, whatever the lengths of the search and replacement strings.
                strReturn = strReturn.Remove(n, strSearch.Length);
                strReturn = strReturn.Insert(n, strReplaceBy);
            }
            return strReturn;
        }

        #endregion 

        /// <summary>
        /// Assembles the four scorecard sections in a fixed order (schedule, marketing, insurance,
        /// cosmetic), so they sit at Tables[0] to Tables[3]. Each section runs its own queries in
        /// turn, and an exception from any of them ends the method without returning a DataSet.
        /// Only the schedule section takes nRescheduledCancelReasonId.
        /// </summary>
        public DataSet GetPracticeScoreCards(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities, int nRescheduledCancelReasonId)
        {
            DataSet ds = new DataSet();

            ds.Tables.Add(FillPracticeScoreCardSchedule(dtStart, dtEnd, bAnyDate, strProviders, strServiceFacilities, nRescheduledCancelReasonId));
            ds.Tables.Add(FillPracticeScoreCardMarketing(dtStart, dtEnd, bAnyDate, strProviders, strServiceFacilities));
            ds.Tables.Add(FillPracticeScoreCardInsurance(dtStart, dtEnd, bAnyDate, strProviders, strServiceFacilities));
            ds.Tables.Add(FillPracticeScoreCardCosmetic(dtStart, dtEnd, bAnyDate, strProviders, strServiceFacilities));

            return ds;
        }

        /// <summary>
        /// Copies query results into the schedule template by position: the i-th result row fills
        /// the i-th template row, so the query's row order must match the template's. Counts are
        /// formatted with thousands separators, and the three rates are percentages of the
        /// CancelJust value.
        /// </summary>
        public DataTable FillPracticeScoreCardSchedule(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities, int nRescheduledCancelReasonId)
        {
            DataTable dtResults = PracticeScoreCardTables.GetScheduleTable();

            // i advances once per result row so that rows stay paired by position. A query that
            // returns more rows than the template has makes Rows[i] throw
            // IndexOutOfRangeException.
            int i = 0;
            DataTable _DataTable = GetPracticeScoreCardSchedule(dtStart, dtEnd, strProviders, strServiceFacilities, true, bAnyDate, nRescheduledCancelReasonId);
            foreach (DataRow Results in _DataTable.Rows)
            {
                DataRow ResultItem = dtResults.Rows[i];
                if (ResultItem != null)
                {
                    // Convert.ToInt32 throws on DBNull, so the schedule query must return numbers
                    // in all five columns it reads.
                    int nScheduledAnyDate = Convert.ToInt32(Results["Sched"]);
                    int nScheduledDateRange = Convert.ToInt32(Results["CancelJust"]);
                    int nCompletedNum = Convert.ToInt32(Results["Check"]);
                    int nCancelledNum = Convert.ToInt32(Results["Cancel"]);
                    int nNoShowNum = Convert.ToInt32(Results["NoShow"]);
                    double nCompletedPerc = 0;
                    double nCancelledPerc = 0;
                    double nNoShowPerc = 0;
                    // Rates stay 0 when the denominator is 0, so the output never shows NaN or
                    // infinity from a double division by zero. Example: Check 45 and CancelJust 60
                    // give 45 * 100 / 60 = 75, shown as "75.0%".
                    if (nScheduledDateRange > 0)
                    {
                        nCompletedPerc = (((double)nCompletedNum * 100) / nScheduledDateRange);
                        nCancelledPerc = (((double)nCancelledNum * 100) / nScheduledDateRange);
                        nNoShowPerc = (((double)nNoShowNum * 100) / nScheduledDateRange);
                    }

                    // "#,##0;-#,##0" gives a grouped whole number with a leading minus for
                    // negatives: 12345 becomes "12,345" and -12345 becomes "-12,345".
                    ResultItem["strScheduledAnyDate"] = nScheduledAnyDate.ToString("#,##0;-#,##0");
                    ResultItem["strScheduledDateRange"] = nScheduledDateRange.ToString("#,##0;-#,##0");
                    ResultItem["strCompletedNum"] = nCompletedNum.ToString("#,##0;-#,##0");
                    ResultItem["strCancelledNum"] = nCancelledNum.ToString("#,##0;-#,##0");
                    ResultItem["strNoShowNum"] = nNoShowNum.ToString("#,##0;-#,##0");

                    // One decimal place followed by a literal percent sign, so 33.333 becomes
                    // "33.3%".
                    ResultItem["strCompletedPerc"] = nCompletedPerc.ToString("#,##0.0") + "%";
                    ResultItem["strCancelledPerc"] = nCancelledPerc.ToString("#,##0.0") + "%";
                    ResultItem["strNoShowPerc"] = nNoShowPerc.ToString("#,##0.0") + "%";
                }

                i++;
            }

            return dtResults;
        }
        /// <summary>
        /// Fills template rows 0, 1 and 2 with the New, Active and Total marketing figures. The
        /// row order in the template has to match these items.
        /// </summary>
        public DataTable FillPracticeScoreCardMarketing(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities)
        {
            DataTable dtResults = PracticeScoreCardTables.GetMarketingTable();


            // Each of the three blocks reads Rows[0] of its own query result, so an empty result
            // throws there. The Marketing_Items value is the only thing that differs between the
            // blocks.
            DataRow ResultItem1 = dtResults.Rows[0];
            if (ResultItem1 != null)
            {
                DataTable _DataTable1 = GetPracticeScoreCardMarketing(dtStart, dtEnd, strProviders, strServiceFacilities, bAnyDate, Marketing_Items.ReceivedOfferedStarted, Marketing_Columns.MarketingTotals);
                // Only the first result row is used; any further rows are ignored.
                DataRow Results1 = _DataTable1.Rows[0];

                // setValuesMarketingTable writes through the DataRow reference, so the values land
                // in the template row itself without a copy step.
                setValuesMarketingTable(ref ResultItem1, Results1);
            }

            ResultItem1 = null;
            // The second template row takes Marketing_Items.ReceivedOffered, and the third takes
            // Marketing_Items.All.
            ResultItem1 = dtResults.Rows[1];
            if (ResultItem1 != null)
            {
                DataTable _DataTable2 = GetPracticeScoreCardMarketing(dtStart, dtEnd, strProviders, strServiceFacilities, bAnyDate, Marketing_Items.ReceivedOffered, Marketing_Columns.MarketingTotals);
                DataRow Results2 = _DataTable2.Rows[0];

                setValuesMarketingTable(ref ResultItem1, Results2);
            }

            ResultItem1 = null;
            ResultItem1 = dtResults.Rows[2];
            if (ResultItem1 != null)
            {
                DataTable _DataTable3 = GetPracticeScoreCardMarketing(dtStart, dtEnd, strProviders, strServiceFacilities, bAnyDate, Marketing_Items.All, Marketing_Columns.MarketingTotals);
                DataRow Results3 = _DataTable3.Rows[0];

                setValuesMarketingTable(ref ResultItem1, Results3);
            }

            return dtResults;

        }
        /// <summary>
        /// Fills the three accounts receivable rows: row 0 with patient balances, row 1 with
        /// insurance balances and row 2 with the combined balance. Beginning AR comes from a
        /// balance snapshot at dtStart; ending AR and the five aging buckets come from a snapshot
        /// at dtEnd. Charges, payments, adjustments and refunds come from separate amount queries
        /// whose two boolean flags are (true, false), (false, true) and (true, true) for the three
        /// rows in that order.
        /// </summary>
        public DataTable FillPracticeScoreCardInsurance(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities)
        {
            // Every figure defaults to 0, so a missing snapshot row prints as "0" instead of
            // failing.
            double PreviousMonthAllPatientBalanceDue = 0;
            double PreviousMonthAllInsuranceBalanceDue = 0;
            double PreviousMonthAllBalanceDue = 0;

            double CurrentMonthAllPatientBalanceDue = 0;
            double CurrentMonthAllInsuranceBalanceDue = 0;
            double CurrentMonthAllBalanceDue = 0;

            double CurrentMonthAllPatientBalanceDue_0_30 = 0;
            double CurrentMonthAllInsuranceBalanceDue_0_30 = 0;
            double CurrentMonthAllBalanceDue_0_30 = 0;

            double CurrentMonthAllPatientBalanceDue_31_60 = 0;
            double CurrentMonthAllInsuranceBalanceDue_31_60 = 0;
            double CurrentMonthAllBalanceDue_31_60 = 0;

            double CurrentMonthAllPatientBalanceDue_61_90 = 0;
            double CurrentMonthAllInsuranceBalanceDue_61_90 = 0;
            double CurrentMonthAllBalanceDue_61_90 = 0;

            double CurrentMonthAllPatientBalanceDue_91_120 = 0;
            double CurrentMonthAllInsuranceBalanceDue_91_120 = 0;
            double CurrentMonthAllBalanceDue_91_120 = 0;

            double CurrentMonthAllPatientBalanceDue_120_Greater = 0;
            double CurrentMonthAllInsuranceBalanceDue_120_Greater = 0;
            double CurrentMonthAllBalanceDue_120_Greater = 0;



            DataTable dtResults = PracticeScoreCardTables.GetInsuranceTable();

            // The snapshot at dtStart supplies only the three totals; aging buckets come from the
            // dtEnd snapshot alone.
            DataRow _DataRow = GetPracticeScoreCardInsurance(dtStart, strProviders, strServiceFacilities);
            if (_DataRow != null)
            {
                PreviousMonthAllPatientBalanceDue = Convert.ToDouble(_DataRow["PatientBalanceDue"]);
                PreviousMonthAllInsuranceBalanceDue = Convert.ToDouble(_DataRow["InsuranceBalanceDue"]);
                PreviousMonthAllBalanceDue = Convert.ToDouble(_DataRow["BalanceDue"]);
            }
            DataRow _DataRow1 = GetPracticeScoreCardInsurance(dtEnd, strProviders, strServiceFacilities);
            if (_DataRow1 != null)
            {
                CurrentMonthAllPatientBalanceDue = Convert.ToDouble(_DataRow1["PatientBalanceDue"]);
                CurrentMonthAllInsuranceBalanceDue = Convert.ToDouble(_DataRow1["InsuranceBalanceDue"]);
                CurrentMonthAllBalanceDue = Convert.ToDouble(_DataRow1["BalanceDue"]);

                CurrentMonthAllPatientBalanceDue_0_30 = Convert.ToDouble(_DataRow1["PatientBalance_0_30"]);
                CurrentMonthAllInsuranceBalanceDue_0_30 = Convert.ToDouble(_DataRow1["InsuranceBalance_0_30"]);
                CurrentMonthAllBalanceDue_0_30 = Convert.ToDouble(_DataRow1["Balance_0_30"]);

                CurrentMonthAllPatientBalanceDue_31_60 = Convert.ToDouble(_DataRow1["PatientBalance_31_60"]);
                CurrentMonthAllInsuranceBalanceDue_31_60 = Convert.ToDouble(_DataRow1["InsuranceBalance_31_60"]);
                CurrentMonthAllBalanceDue_31_60 = Convert.ToDouble(_DataRow1["Balance_31_60"]);

                CurrentMonthAllPatientBalanceDue_61_90 = Convert.ToDouble(_DataRow1["PatientBalance_61_90"]);
                CurrentMonthAllInsuranceBalanceDue_61_90 = Convert.ToDouble(_DataRow1["InsuranceBalance_61_90"]);
                CurrentMonthAllBalanceDue_61_90 = Convert.ToDouble(_DataRow1["Balance_61_90"]);

                CurrentMonthAllPatientBalanceDue_91_120 = Convert.ToDouble(_DataRow1["PatientBalance_91_120"]);
                CurrentMonthAllInsuranceBalanceDue_91_120 = Convert.ToDouble(_DataRow1["InsuranceBalance_91_120"]);
                CurrentMonthAllBalanceDue_91_120 = Convert.ToDouble(_DataRow1["Balance_91_120"]);

                CurrentMonthAllPatientBalanceDue_120_Greater = Convert.ToDouble(_DataRow1["PatientBalance_120_Greater"]);
                CurrentMonthAllInsuranceBalanceDue_120_Greater = Convert.ToDouble(_DataRow1["InsuranceBalance_120_Greater"]);
                CurrentMonthAllBalanceDue_120_Greater = Convert.ToDouble(_DataRow1["Balance_120_Greater"]);
            }

            // Widening happens after both snapshots. With bAnyDate, only charges, payments,
            // adjustments and refunds span all dates, while beginning and ending AR still use the
            // given dates. Date drops the time part, and a start in year Y becomes year Y - 1000.
            // AddYears throws ArgumentOutOfRangeException if the result leaves DateTime's range,
            // that is, a start before year 1001 or an end after year 8999.
            if (bAnyDate)
            {
                dtStart = dtStart.Date.AddYears(-1000);
                dtEnd = dtEnd.Date.AddYears(1000);
            }

            // Row 0 takes the patient figures, and the amount queries below get the (true, false)
            // flags.
            DataRow ResultItem1 = dtResults.Rows[0];
            if (ResultItem1 != null)
            {
                ResultItem1["strBeginningAR"] = PreviousMonthAllPatientBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR"] = CurrentMonthAllPatientBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_Current"] = CurrentMonthAllPatientBalanceDue_0_30.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_31_to_60"] = CurrentMonthAllPatientBalanceDue_31_60.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_61_to_90"] = CurrentMonthAllPatientBalanceDue_61_90.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_91_to_120"] = CurrentMonthAllPatientBalanceDue_91_120.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_More_120"] = CurrentMonthAllPatientBalanceDue_120_Greater.ToString("#,##0;-#,##0");

                // Charges and the other three amounts use dtStart and dtEnd as possibly widened
                // above.
                double Charges = GetPracticeScoreCardInsuranceChargeAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, false);
                ResultItem1["strCharges"] = Charges.ToString("#,##0;-#,##0");

                double Payments = GetPracticeScoreCardInsurancePaymentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, false);
                ResultItem1["strPayments"] = Payments.ToString("#,##0;-#,##0");

                double Adjusments = GetPracticeScoreCardInsuranceAdjustmentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, false);
                ResultItem1["strAdjusments"] = Adjusments.ToString("#,##0;-#,##0");

                double Refunds = GetPracticeScoreCardInsuranceRefundAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, false);
                ResultItem1["strRefunds"] = Refunds.ToString("#,##0;-#,##0");
            }

            ResultItem1 = null;
            // Row 1 takes the insurance figures, with flags (false, true) on the amount queries.
            ResultItem1 = dtResults.Rows[1];
            if (ResultItem1 != null)
            {
                ResultItem1["strBeginningAR"] = PreviousMonthAllInsuranceBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR"] = CurrentMonthAllInsuranceBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_Current"] = CurrentMonthAllInsuranceBalanceDue_0_30.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_31_to_60"] = CurrentMonthAllInsuranceBalanceDue_31_60.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_61_to_90"] = CurrentMonthAllInsuranceBalanceDue_61_90.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_91_to_120"] = CurrentMonthAllInsuranceBalanceDue_91_120.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_More_120"] = CurrentMonthAllInsuranceBalanceDue_120_Greater.ToString("#,##0;-#,##0");

                double Charges = GetPracticeScoreCardInsuranceChargeAmount(dtStart, dtEnd, strProviders, strServiceFacilities, false, true);
                ResultItem1["strCharges"] = Charges.ToString("#,##0;-#,##0");

                double Payments = GetPracticeScoreCardInsurancePaymentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, false, true);
                ResultItem1["strPayments"] = Payments.ToString("#,##0;-#,##0");

                double Adjusments = GetPracticeScoreCardInsuranceAdjustmentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, false, true);
                ResultItem1["strAdjusments"] = Adjusments.ToString("#,##0;-#,##0");

                double Refunds = GetPracticeScoreCardInsuranceRefundAmount(dtStart, dtEnd, strProviders, strServiceFacilities, false, true);
                ResultItem1["strRefunds"] = Refunds.ToString("#,##0;-#,##0");
            }

            ResultItem1 = null;
            // Row 2 takes the combined figures, with both flags set on the amount queries.
            ResultItem1 = dtResults.Rows[2];
            if (ResultItem1 != null)
            {
                ResultItem1["strBeginningAR"] = PreviousMonthAllBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR"] = CurrentMonthAllBalanceDue.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_Current"] = CurrentMonthAllBalanceDue_0_30.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_31_to_60"] = CurrentMonthAllBalanceDue_31_60.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_61_to_90"] = CurrentMonthAllBalanceDue_61_90.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_91_to_120"] = CurrentMonthAllBalanceDue_91_120.ToString("#,##0;-#,##0");
                ResultItem1["strEndAR_More_120"] = CurrentMonthAllBalanceDue_120_Greater.ToString("#,##0;-#,##0");

                double Charges = GetPracticeScoreCardInsuranceChargeAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, true);
                ResultItem1["strCharges"] = Charges.ToString("#,##0;-#,##0");

                double Payments = GetPracticeScoreCardInsurancePaymentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, true);
                ResultItem1["strPayments"] = Payments.ToString("#,##0;-#,##0");

                double Adjusments = GetPracticeScoreCardInsuranceAdjustmentAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, true);
                ResultItem1["strAdjusments"] = Adjusments.ToString("#,##0;-#,##0");

                double Refunds = GetPracticeScoreCardInsuranceRefundAmount(dtStart, dtEnd, strProviders, strServiceFacilities, true, true);
                ResultItem1["strRefunds"] = Refunds.ToString("#,##0;-#,##0");
            }

            return dtResults;

        }
        /// <summary>
        /// Fills the single cosmetic Total row straight from the query's first result row. An
        /// empty result throws at Rows[0].
        /// </summary>
        public DataTable FillPracticeScoreCardCosmetic(DateTime dtStart, DateTime dtEnd, bool bAnyDate, string strProviders, string strServiceFacilities)
        {
            DataTable dtResults = PracticeScoreCardTables.GetCosmeticTable();


            // Cosmetic_Columns.No_Column and -1 are passed as they stand. Unlike the insurance
            // section, bAnyDate goes to the query instead of widening the dates here.
            DataTable _DataTable = GetPracticeScoreCardCosmetic(dtStart, dtEnd, strProviders, strServiceFacilities, bAnyDate, Cosmetic_Items.Total, Cosmetic_Columns.No_Column, -1);
            DataRow Results1 = _DataTable.Rows[0];
            DataRow ResultItem1 = dtResults.Rows[0];
            ResultItem1["strBeginningAR"] = Convert.ToDouble(Results1["PreviousBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strCharges"] = Convert.ToDouble(Results1["SumChargesBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strPayments"] = Convert.ToDouble(Results1["SumPaymentsBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strAdjusments"] = Convert.ToDouble(Results1["AdjustmentsBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strRefunds"] = Convert.ToDouble(Results1["SumRefundsBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR"] = Convert.ToDouble(Results1["PatientBalance"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR_Current"] = Convert.ToDouble(Results1["Payments0To30Amount"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR_31_to_60"] = Convert.ToDouble(Results1["Payments31To60Amount"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR_61_to_90"] = Convert.ToDouble(Results1["Payments61To90"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR_91_to_120"] = Convert.ToDouble(Results1["Payments91To120"]).ToString("#,##0;-#,##0");
            ResultItem1["strEndAR_More_120"] = Convert.ToDouble(Results1["SumChargesOver120"]).ToString("#,##0;-#,##0");


            return dtResults;

        }

        /// <summary>
        /// Copies one marketing query row into a template row as formatted strings and derives two
        /// averages. If NewPatientsAvgAge is fractional, Convert.ToInt32 rounds half to even, so
        /// 42.5 shows as 42 and 43.5 shows as 44.
        /// </summary>
        private void setValuesMarketingTable(ref System.Data.DataRow item, System.Data.DataRow dataRow)
        {
            int nPatients = Convert.ToInt32(dataRow["NewPatients"]);
            item["strPatients"] = nPatients.ToString("#,##0;-#,##0");
            int nTreatmentPathways = Convert.ToInt32(dataRow["TreatmentsStarted"]);
            item["strTreatmentPathways"] = nTreatmentPathways.ToString("#,##0;-#,##0");
            int nAverageAge = Convert.ToInt32(dataRow["NewPatientsAvgAge"]);
            item["strAverageAge"] = nAverageAge.ToString("#,##0;-#,##0");

            int nQuotesNum = Convert.ToInt32(dataRow["QuotesAccepted"]);
            item["strQuotesNum"] = nQuotesNum.ToString("#,##0;-#,##0");
            double nQuotesMoney = Convert.ToDouble(dataRow["QuotesAcceptedTotal"]);
            item["strQuotesMoney"] = nQuotesMoney.ToString("#,##0;-#,##0");
            // The average quote value stays 0 when no quotes were accepted. Example:
            // QuotesAcceptedTotal 12,500 over QuotesAccepted 4 gives 3,125. Money and averages are
            // shown rounded to whole numbers by the format.
            double nQuotesMoneyDivNum = 0;
            if (nQuotesNum > 0)
                nQuotesMoneyDivNum = nQuotesMoney / nQuotesNum;
            item["strQuotesMoneyDivNum"] = nQuotesMoneyDivNum.ToString("#,##0;-#,##0");
            int nQuoteConversionsNum = Convert.ToInt32(dataRow["FinancialAccepted"]);
            item["strQuoteConversionsNum"] = nQuoteConversionsNum.ToString("#,##0;-#,##0");
            double nQuoteConversionsMoney = Convert.ToDouble(dataRow["FinancialAcceptedTotal"]);
            item["strQuoteConversionsMoney"] = nQuoteConversionsMoney.ToString("#,##0;-#,##0");
            // The same guard applies to the financial average: FinancialAcceptedTotal divided by
            // FinancialAccepted, or 0 when that count is 0.
            double dQuoteConversionsMoneyDivNum = 0;
            if (nQuoteConversionsNum > 0)
                dQuoteConversionsMoneyDivNum = nQuoteConversionsMoney / nQuoteConversionsNum;
            item["strQuoteConversionsMoneyDivNum"] = dQuoteConversionsMoneyDivNum.ToString("#,##0;-#,##0");
        }

        /// <summary>
        /// Integer codes with explicit values; casting an int that is not listed to this enum gives
        /// an unnamed value, not an exception.
        /// </summary>
        public enum BillQuoteFlags : int
        {
            Bill = 0,
            Quote = 1,
            SalesPackage = 2,
        }

        /// <summary>
        /// Values are explicit and not contiguous (5 to 11, then 25 and 40), so numbers between
        /// them, such as 12 or 30, have no name in this enum.
        /// </summary>
        public enum ChargeTypes : int
        {
            Procedure = 5,
            Product = 6,
            ORFee = 7,
            Anesthesia = 8,
            Recovery = 9,
            Consignment = 10,
            Assistant = 11,
            GiftCertificate = 25,
            Membership = 40,
        }
    }
}

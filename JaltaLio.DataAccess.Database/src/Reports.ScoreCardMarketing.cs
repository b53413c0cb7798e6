/*
 * Builds and runs the marketing scorecard SQL for a date range, optionally narrowed to
 * comma-separated provider and service-facility id lists. It returns either a one-row table of
 * totals or the detail rows behind one total. GetPracticeScoreCardMarketing first turns the id
 * lists into named parameters through BuildInParameterList, then writes base count queries and
 * derives every other query from them by string replacement: it swaps the COUNT select for an
 * average, a sum, an id list or a column list, and nests one query inside another as a NOT IN or
 * IN subquery. One parameter dictionary is shared by every query, so the id lists must be
 * converted before any SQL text is built. marketingItem picks the in-range set, its complement, or
 * both joined with UNION ALL, and marketingColumn picks the metric.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Returns an empty DataTable when marketingItem or marketingColumn matches none of the
        /// handled cases. strProviders and strServiceFacilities must be non-null because their
        /// Length is read directly; an empty string means no filter. bAnyDate drops every
        /// date-range condition, and that also changes what the complement queries return.
        /// </summary>
        public DataTable GetPracticeScoreCardMarketing(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Marketing_Items marketingItem, Marketing_Columns marketingColumn)
        {
            // This starting value is returned unchanged when no switch branch assigns a result, so
            // callers get an empty table rather than null.
            DataTable dtReturn = new DataTable();

            // Keys carry the ? prefix that the SQL text uses. This single dictionary is passed to
            // every query run below, including queries that do not reference all of its entries.
            // BuildInParameterList adds the id entries to it.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd }
            };

            // After this call strProviders no longer holds ids but placeholder names such as
            // ?ProviderId0,?ProviderId1. Every IN clause built later embeds that text, so this
            // call has to run before any query is assembled. For input "3, 7" the dictionary gains
            // ?ProviderId0 = "3" and ?ProviderId1 = "7".
            if (strProviders.Length > 0)
            {
                strProviders = BuildInParameterList(strProviders, "?ProviderId", parameters);
            }
            // Same conversion for facilities. The distinct prefix keeps these keys, such as
            // ?ServiceFacilityId0, from overwriting the provider entries such as ?ProviderId0.
            if (strServiceFacilities.Length > 0)
            {
                strServiceFacilities = BuildInParameterList(strServiceFacilities, "?ServiceFacilityId", parameters);
            }

            // Counts non-deleted patients and attributes each one to the main provider and
            // facility stored in PatientPersonalInfo. The joins are LEFT JOINs, so a patient
            // without a main provider still counts when no provider filter is set, but drops out
            // once one is set, because a NULL ProviderId never matches IN. Later Replace calls
            // search for the literal "COUNT(*) AS CountTemp", so it must stay exactly as written.
            string strSQLNewPatientsCountPart1 = @"SELECT
                                                COUNT(*) AS CountTemp
                                            FROM
                                                Patients 
                                            LEFT JOIN PatientPersonalInfo ON(Patients.PatientId = PatientPersonalInfo.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientPersonalInfo.MainProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientPersonalInfo.MainFacilityId)
                                            WHERE
                                                DeletedUserId = 0";
            // Wrapping both sides in DATE() compares calendar days only, inclusive at both ends. A
            // dtEnd whose time is 10:00 still admits a patient created at 23:00 that day.
            if (bAnyDate == false)
            {
                strSQLNewPatientsCountPart1 = strSQLNewPatientsCountPart1 + " AND DATE(Patients.CreateDate) >= DATE(?dtStart) AND DATE(Patients.CreateDate) <= DATE(?dtEnd)";
            }
            if (strProviders.Length > 0)
            {
                strSQLNewPatientsCountPart1 = strSQLNewPatientsCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLNewPatientsCountPart1 = strSQLNewPatientsCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }

            // Counts treatment plans entered in the range. The TreatmentPlans and TreatmentStage
            // joins add nothing to the count. They are needed because the same FROM clause is
            // reused when the count is swapped for the detail column list, which reads
            // TreatmentPlans.Name and TreatmentStage.Label.
            string strSQLTreatmentsStartedCountPart1 = @"SELECT
                                                        COUNT(*) AS CountTemp
                                                    FROM
                                                        PatientTreatmentPlans
                                                    INNER JOIN Patients ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                                                    LEFT JOIN Providers ON(Providers.ProviderId = PatientTreatmentPlans.ProviderId)
                                                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientTreatmentPlans.FacilityId)
                                                    LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                                                    LEFT JOIN TreatmentStage ON (TreatmentStage.TreatmentStageId = PatientTreatmentPlans.TreatmentStageId)
                                                    WHERE
                                                        PatientTreatmentPlans.DeletedUserId = 0 AND
                                                        Patients.DeletedUserId = 0";
            if (bAnyDate == false)
            {
                strSQLTreatmentsStartedCountPart1 = strSQLTreatmentsStartedCountPart1 + " AND DATE(PatientTreatmentPlans.EntryDate) >= DATE(?dtStart) AND DATE(PatientTreatmentPlans.EntryDate) <= DATE(?dtEnd)";
            }
            if (strProviders.Length > 0)
            {
                strSQLTreatmentsStartedCountPart1 = strSQLTreatmentsStartedCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLTreatmentsStartedCountPart1 = strSQLTreatmentsStartedCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }

            // Reuses the new-patient FROM and WHERE unchanged and averages an age expression: the
            // whole-year difference minus 1 when the MM-DD text of the birth date sorts after
            // today's. With a year gap of 34 and a birthday not yet reached this year, the
            // comparison yields 1 and the age is 33. IFNULL turns the NULL average of an empty set
            // into 0.
            string strSQLNewPatientsAvgAgePart1 = strSQLNewPatientsCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL( AVG( ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) ), 0) AS AvgAge");

            // Counts non-deleted quotes of non-deleted patients. It filters by QuoteDate and by
            // the quote's own provider and income facility, not the patient's main ones.
            string strSQLQuotesAcceptedCountPart1 = @"SELECT
                                                COUNT(*) AS CountTemp
                                            FROM
                                                PatientQuotes
                                            INNER JOIN Patients ON (Patients.PatientId = PatientQuotes.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientQuotes.IncomeFacilityId)
                                            WHERE
                                                PatientQuotes.DeletedUserId = 0 AND
                                                Patients.DeletedUserId = 0";
            if (bAnyDate == false)
            {
                strSQLQuotesAcceptedCountPart1 = strSQLQuotesAcceptedCountPart1 + " AND DATE(PatientQuotes.QuoteDate) >= DATE(?dtStart) AND DATE(PatientQuotes.QuoteDate) <= DATE(?dtEnd)";
            }
            if (strProviders.Length > 0)
            {
                strSQLQuotesAcceptedCountPart1 = strSQLQuotesAcceptedCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLQuotesAcceptedCountPart1 = strSQLQuotesAcceptedCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }

            // Derived after the filters above are appended, so the sum covers exactly the quotes
            // that the count covers.
            string strSQLQuotesAcceptedTotalPart1 = strSQLQuotesAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total");

            // Counts bills that carry a PatientQuoteId above 0 and are neither deleted nor voided.
            // Bills are dated by BillDate and attributed to the bill's provider and income
            // facility.
            string strSQLFinancialAcceptedCountPart1 = @"SELECT
                                                        COUNT(*) AS CountTemp
                                                    FROM
                                                        PatientBills
                                                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                                    WHERE
                                                        PatientBills.PatientQuoteId > 0 AND
                                                        PatientBills.DeletedUserId = 0 AND
                                                        PatientBills.Voided = 0 AND
                                                        Patients.DeletedUserId = 0";
            if (bAnyDate == false)
            {
                strSQLFinancialAcceptedCountPart1 = strSQLFinancialAcceptedCountPart1 + " AND DATE(PatientBills.BillDate) >= DATE(?dtStart) AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)";
            }
            if (strProviders.Length > 0)
            {
                strSQLFinancialAcceptedCountPart1 = strSQLFinancialAcceptedCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLFinancialAcceptedCountPart1 = strSQLFinancialAcceptedCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }

            // Covers the same rows as the bill count but sums TotalCost instead; IFNULL gives 0
            // when no bill matches.
            string strSQLFinancialAcceptedTotalPart1 = strSQLFinancialAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL(SUM(PatientBills.TotalCost), 0) AS Total");

            // Counts patients who have a non-deleted appointment matching the same date and filter
            // choices. Inside the subquery, appointments reach Providers and ServiceFacilities
            // through name columns rather than ids. The three ?PatientAppointments markers are
            // plain text slots, not parameters. Each if/else below replaces one of them, either
            // with a condition or with an empty string, so no marker text reaches the database.
            string strSQLPatientsWithAppointmentsCountPart1 = @"SELECT
                                                COUNT(*) AS CountTemp
                                            FROM
                                                Patients 
                                            LEFT JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientPersonalInfo.MainProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientPersonalInfo.MainFacilityId)
                                            WHERE
                                                Patients.DeletedUserId = 0 AND
                                                Patients.PatientId IN
                                                (
                                                    SELECT
                                                        PatientId
                                                    FROM
                                                        PatientAppointments
                                                        LEFT JOIN Providers ON(Providers.Provider = PatientAppointments.Provider)
                                                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.Name = PatientAppointments.Facility)
                                                    WHERE
                                                        PatientAppointments.DeletedUserID = 0
                                                        ?PatientAppointmentsDateRange
                                                        ?PatientAppointmentsProviders
                                                        ?PatientAppointmentsServiceFacilities
                                                )";
            if (bAnyDate == false)
            {
                // Appointments are matched on ApptDate, by calendar day and inclusive at both
                // ends, like the other date ranges.
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsDateRange", " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)");
            }
            else
            {
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsDateRange", "");
            }
            if (strProviders.Length > 0)
            {
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsProviders", " AND Providers.ProviderId IN (" + strProviders + ")");
                // The provider filter is applied twice. Inside the subquery it checks the
                // appointment's provider, and appended to the outer query it checks the patient's
                // main provider, so a patient must match on both.
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            else
            {
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsProviders", "");
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsServiceFacilities", " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")");
                // Same double filter for facilities: one check on the appointment's facility and
                // one on the patient's main facility.
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }
            else
            {
                strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("?PatientAppointmentsServiceFacilities", "");
            }
            // Removes every patient the new-patient query would count. It does this by turning
            // that query's COUNT select into a PatientId list and nesting it as NOT IN. The two
            // sets stay disjoint, so the UNION ALL sum in strSQLNewPatientsCountFull counts no
            // patient twice. This step must follow the replacements above, because the finished
            // query text is copied into other queries from here on.
            strSQLPatientsWithAppointmentsCountPart1 = strSQLPatientsWithAppointmentsCountPart1 + " AND Patients.PatientId NOT IN (" + strSQLNewPatientsCountPart1.Replace("COUNT(*) AS CountTemp", "Patients.PatientId") + ")";

            // Counts plans whose Status is neither 4 nor 5, the codes the detail query labels
            // Closed and Cancelled.
            string strSQLTreatmentsOfferedCountPart1 = @"SELECT
                                                            COUNT(*) AS CountTemp
                                                        FROM
                                                            PatientTreatmentPlans
                                                        INNER JOIN Patients ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                                                        LEFT JOIN Providers ON(Providers.ProviderId = PatientTreatmentPlans.ProviderId)
                                                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientTreatmentPlans.FacilityId)
                                                        LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                                                        LEFT JOIN TreatmentStage ON (TreatmentStage.TreatmentStageId = PatientTreatmentPlans.TreatmentStageId)
                                                        WHERE
                                                            PatientTreatmentPlans.DeletedUserId = 0 AND
                                                            PatientTreatmentPlans.Status NOT IN (4,5) AND
                                                            Patients.DeletedUserId = 0";
            // There is no date condition here even when bAnyDate is false. Only the NOT IN
            // exclusion below ties this set to the date range.
            if (strProviders.Length > 0)
            {
                strSQLTreatmentsOfferedCountPart1 = strSQLTreatmentsOfferedCountPart1 + " AND Providers.ProviderId IN (" + strProviders + ")";
            }
            if (strServiceFacilities.Length > 0)
            {
                strSQLTreatmentsOfferedCountPart1 = strSQLTreatmentsOfferedCountPart1 + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
            }
            // Excludes the plans the started query counts. When bAnyDate is true, the started
            // query has no date limit and the same remaining conditions apart from the status
            // test. Every plan this query could return is then excluded, so its count is 0.
            strSQLTreatmentsOfferedCountPart1 = strSQLTreatmentsOfferedCountPart1 + " AND PatientTreatmentPlans.PatientTreatmentPlanId NOT IN (" + strSQLTreatmentsStartedCountPart1.Replace("COUNT(*) AS CountTemp", "PatientTreatmentPlans.PatientTreatmentPlanId") + ")";

            // Built after the NOT IN exclusion was appended, so the average covers the same
            // patients as the appointment count.
            string strSQLPatientsWithAppointmentsAvgAgePart1 = strSQLPatientsWithAppointmentsCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL( AVG( ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) ), 0) AS AvgAge");

            // Starts from the accepted-quote count and strips its date range. The removed text
            // must match the condition appended when bAnyDate is false character for character, or
            // nothing is removed. When bAnyDate is true there is no such text and the query simply
            // keeps all dates.
            string strSQLQuotesEstimatedCountPart1 = strSQLQuotesAcceptedCountPart1.Replace(" AND DATE(PatientQuotes.QuoteDate) >= DATE(?dtStart) AND DATE(PatientQuotes.QuoteDate) <= DATE(?dtEnd)", "");
            // Keeps active quotes that are outside the accepted set. The nested accepted query
            // still has its date range, so the result is active quotes dated outside the range
            // that pass the same filters. With bAnyDate true the nested query covers every quote
            // that passes those filters, so this set is empty.
            strSQLQuotesEstimatedCountPart1 = strSQLQuotesEstimatedCountPart1 + " AND PatientQuotes.QuoteActive = 1 AND PatientQuotes.PatientQuoteId NOT IN (" + strSQLQuotesAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", "PatientQuotes.PatientQuoteId") + ")";

            // Swapped after the NOT IN subquery was added. That subquery already selects
            // PatientQuoteId instead of COUNT, so this Replace changes only the outer select.
            string strSQLQuotesEstimatedTotalPart1 = strSQLQuotesEstimatedCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total");

            // Bill counterpart of the estimated quotes. It strips the BillDate range and then
            // excludes the in-range bills, leaving quote-linked, non-voided bills dated outside
            // the range. Unlike the quote version, it has no active-flag test. With bAnyDate true
            // it returns nothing.
            string strSQLFinancialEstimatedCountPart1 = strSQLFinancialAcceptedCountPart1.Replace(" AND DATE(PatientBills.BillDate) >= DATE(?dtStart) AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)", "");
            strSQLFinancialEstimatedCountPart1 = strSQLFinancialEstimatedCountPart1 + " AND PatientBills.PatientBillId NOT IN (" + strSQLFinancialAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", "PatientBills.PatientBillId") + ")";

            string strSQLFinancialEstimatedTotalPart1 = strSQLFinancialEstimatedCountPart1.Replace("COUNT(*) AS CountTemp", "IFNULL(SUM(PatientBills.TotalCost), 0) AS Total");

            // Each Part1 query returns one row, so UNION ALL yields two rows and SUM adds them.
            // The detail queries for Marketing_Items.All search for the outer "SELECT IFNULL(...)
            // ... FROM" prefix and the trailing "AS Total" alias, so that text must not change.
            string strSQLNewPatientsCountFull = "SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM ( " + strSQLNewPatientsCountPart1 + " UNION ALL " + strSQLPatientsWithAppointmentsCountPart1 + " ) AS Total";
            string strSQLTreatmentsStartedCountFull = "SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM ( " + strSQLTreatmentsStartedCountPart1 + " UNION ALL " + strSQLTreatmentsOfferedCountPart1 + " ) AS Total";
            // Averages the two per-part averages, not the individual ages. Part averages of 40 and
            // 30 give 35, whatever the number of patients in each part.
            string strSQLNewPatientsAvgAgeFull = "SELECT IFNULL(AVG(AvgAge), 0) AS AvgAge FROM ( " + strSQLNewPatientsAvgAgePart1 + " UNION ALL " + strSQLPatientsWithAppointmentsAvgAgePart1 + " ) AS Total";
            string strSQLQuotesAcceptedReceivedCountFull = "SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM ( " + strSQLQuotesAcceptedCountPart1 + " UNION ALL " + strSQLQuotesEstimatedCountPart1 + " ) AS Total";
            string strSQLQuotesAcceptedReceivedTotalFull = "SELECT IFNULL(SUM(Total), 0) AS Total FROM ( " + strSQLQuotesAcceptedTotalPart1 + " UNION ALL " + strSQLQuotesEstimatedTotalPart1 + " ) AS Total";
            string strSQLFinancialAcceptedEstimatedCountFull = "SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM ( " + strSQLFinancialAcceptedCountPart1 + " UNION ALL " + strSQLFinancialEstimatedCountPart1 + " ) AS Total";
            string strSQLFinancialAcceptedEstimatedTotalFull = "SELECT IFNULL(SUM(Total), 0) AS Total FROM ( " + strSQLFinancialAcceptedTotalPart1 + " UNION ALL " + strSQLFinancialEstimatedTotalPart1 + " ) AS Total";

            // Holds the detail SQL chosen below. It stays empty when marketingColumn has no
            // matching case, and then no query is run.
            string strSQLPirtialMarketing = "";

            // These column lists replace an aggregate select, turning a count or sum query into a
            // listing of the same rows. None of them may contain the text "AS Total", because the
            // All branch replaces that text with an ORDER BY after inserting them.
            string strPartSelectSimpleNewPatients = @"Patients.PatientId AS PatientId,
                                                    Patients.CreateDate AS CreateDate,
                                                    Patients.LastName AS PatientLastName,
                                                    Patients.FirstName AS PatientFirstName,
                                                    Patients.DOB AS PatientDOB";
            string strPartSelectSimpleTreatmentsStarted = @"PatientTreatmentPlans.PatientTreatmentPlanId AS PatientTreatmentPlanId,
                                                            PatientTreatmentPlans.EntryDate AS EntryDate,
                                                            CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                            Patients.DOB AS PatientDOB,
                                                            IFNULL(TreatmentPlans.Name, '') AS TreatmentPathway,
                                                            CASE
                                                                PatientTreatmentPlans.Status 
                                                                    WHEN 0 THEN 'Prospect'
                                                                    WHEN 1 THEN 'Open'
                                                                    WHEN 2 THEN 'On Hold'
                                                                    WHEN 3 THEN 'Ongoing'
                                                                    WHEN 4 THEN 'Closed'
                                                                    WHEN 5 THEN 'Cancelled'
                                                                    ELSE 'Unknown'
                                                            END AS Stat,
                                                            IFNULL(TreatmentStage.Label, '') AS Stage,
                                                            IFNULL(Providers.Provider, '') AS Provider,
                                                            IFNULL(ServiceFacilities.Name, '') AS Facility";
            // Sorts by the numeric Status column rather than the Stat label. Rows therefore run
            // Prospect, Open, On Hold, Ongoing, Closed, Cancelled instead of alphabetically.
            string strPartOrderTreatmentsStarted = " ORDER BY EntryDate, PatientName, PatientDOB, TreatmentPathway, PatientTreatmentPlans.Status, Stage, Provider, Facility";
            // Adds a per-row Age column that uses the same expression as the average queries, so
            // each listed age matches what was averaged.
            string strPartSelectFullNewPatients = @"Patients.PatientId AS PatientId,
                                        Patients.CreateDate AS CreateDate,
                                        Patients.LastName AS PatientLastName,
                                        Patients.FirstName AS PatientFirstName,
                                        Patients.DOB AS PatientDOB,
                                        ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) AS Age";
            // QuoteExpires values with a year of 1900 or earlier come back as NULL. QuoteActive
            // shows "yes" or an empty string.
            string strPartSelectFullQuotesAccepted = @"PatientQuotes.PatientQuoteId AS PatientQuoteId,
                                                PatientQuotes.QuoteDate AS QuoteDate,
                                                PatientQuotes.QuoteName AS QuoteName,
                                                CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                Patients.DOB AS PatientDOB,
                                                IFNULL(Providers.Provider, '') AS Provider,
                                                IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                IF(PatientQuotes.QuoteActive = 1, 'yes', '') AS QuoteActive,
                                                PatientQuotes.TotalCost AS Fees,
                                                IF(YEAR(PatientQuotes.QuoteExpires) > 1900, PatientQuotes.QuoteExpires, NULL) AS QuoteExpires";
            string strPartOrderFullQuotesAccepted = " ORDER BY QuoteDate, PatientName, PatientDOB, QuoteName, Provider, Facility, PatientQuotes.QuoteActive, TotalCost, PatientQuotes.QuoteExpires";
            string strPartSelectFullFinancialAccepted = @"PatientBills.PatientBillId AS PatientBillId,
                                        PatientBills.BillDate AS BillDate,
                                        PatientBills.BillName AS BillName,
                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                        Patients.DOB AS PatientDOB,
                                        IFNULL(Providers.Provider, '') AS Provider,
                                        IFNULL(ServiceFacilities.Name, '') AS Facility,
                                        PatientBills.TotalCost AS Cost,
                                        PatientBills.TotalPaid AS Paid,
                                        PatientBills.CreditBalance AS UnearnedIncome,
                                        PatientBills.BalanceDue AS BalanceDue";
            string strPartOrderFullFinancialAccepted = " ORDER BY BillDate, PatientName, PatientDOB, BillName, Provider, Facility, Cost, Paid, UnearnedIncome, BalanceDue";

            // FROM-side fragments for the All detail queries. There the outer aggregate wrapper is
            // replaced with a new SELECT on the base table. That SELECT needs these joins because
            // the column lists read Patients, Providers, ServiceFacilities and, for treatments,
            // TreatmentPlans and TreatmentStage.
            string strPartJoinTreatmentsStarted = @"INNER JOIN Patients ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientTreatmentPlans.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientTreatmentPlans.FacilityId)
                                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                                            LEFT JOIN TreatmentStage ON (TreatmentStage.TreatmentStageId = PatientTreatmentPlans.TreatmentStageId)";
            string strPartJoinQuotesAccepted = @"INNER JOIN Patients ON (Patients.PatientId = PatientQuotes.PatientId)
                                        LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId)
                                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientQuotes.IncomeFacilityId)";
            string strPartJoinFinancialAccepted = @"INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                        LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)";

            // ReceivedOfferedStarted uses the in-range Part1 queries. ReceivedOffered uses their
            // complements: appointment patients, open plans, and estimated quotes and bills. All
            // combines both.
            switch (marketingItem)
            {
                case Marketing_Items.ReceivedOfferedStarted:
                    if (marketingColumn == Marketing_Columns.MarketingTotals)
                    {
                        // Each GetValue<double> call runs one scalar query. The results form a
                        // one-row anonymous object that ToDataTable turns into a table with these
                        // seven column names. The int casts truncate, so an average age of 33.7 is
                        // reported as 33.
                        dtReturn = new[] { new {
                                    NewPatients = (int)Client.GetValue<double>(strSQLNewPatientsCountPart1, parameters),
                                    TreatmentsStarted = (int)Client.GetValue<double>(strSQLTreatmentsStartedCountPart1, parameters),
                                    NewPatientsAvgAge = (int)Client.GetValue<double>(strSQLNewPatientsAvgAgePart1, parameters),
                                    QuotesAccepted = (int)Client.GetValue<double>(strSQLQuotesAcceptedCountPart1, parameters),
                                    QuotesAcceptedTotal = (double)Client.GetValue<double>(strSQLQuotesAcceptedTotalPart1, parameters),
                                    FinancialAccepted = (int)Client.GetValue<double>(strSQLFinancialAcceptedCountPart1, parameters),
                                    FinancialAcceptedTotal = (double)Client.GetValue<double>(strSQLFinancialAcceptedTotalPart1, parameters)
                                } }.ToDataTable();
                    }
                    else
                    {
                        // Any other column value lists the rows behind one total, built from the
                        // same query that produces that total.
                        switch (marketingColumn)
                        {
                            case Marketing_Columns.Patients:
                                // Only the select is replaced, so the FROM and WHERE of the count
                                // are kept and the listed rows are exactly the rows counted.
                                strSQLPirtialMarketing = strSQLNewPatientsCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectSimpleNewPatients) +
                                    " ORDER BY CreateDate, PatientLastName, PatientFirstName, PatientDOB";
                                break;
                            case Marketing_Columns.TreatmentStarts:
                                strSQLPirtialMarketing = strSQLTreatmentsStartedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectSimpleTreatmentsStarted) +
                                    strPartOrderTreatmentsStarted;
                                break;
                            case Marketing_Columns.PatientAge:
                                // The whole IFNULL(AVG(...)) text must match the string used to
                                // build strSQLNewPatientsAvgAgePart1, or this Replace leaves the
                                // aggregate in place.
                                strSQLPirtialMarketing = strSQLNewPatientsAvgAgePart1.Replace("IFNULL( AVG( ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) ), 0) AS AvgAge", strPartSelectFullNewPatients) +
                                    " ORDER BY Age, CreateDate, PatientLastName, PatientFirstName, PatientDOB";
                                break;
                            case Marketing_Columns.QuotesAccepted:
                            case Marketing_Columns.QuoteTotals:
                                // Both columns list the same quote rows. They differ only in which
                                // aggregate text is replaced, because the count and sum queries
                                // share their FROM and WHERE.
                                if (marketingColumn == Marketing_Columns.QuotesAccepted)
                                {
                                    strSQLPirtialMarketing = strSQLQuotesAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectFullQuotesAccepted) +
                                        strPartOrderFullQuotesAccepted;
                                }
                                else if (marketingColumn == Marketing_Columns.QuoteTotals)
                                {
                                    strSQLPirtialMarketing = strSQLQuotesAcceptedTotalPart1.Replace("IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total", strPartSelectFullQuotesAccepted) +
                                    strPartOrderFullQuotesAccepted;
                                }
                                break;
                            case Marketing_Columns.FinancialAccepted:
                            case Marketing_Columns.FinancialTotals:
                                if (marketingColumn == Marketing_Columns.FinancialAccepted)
                                {
                                    strSQLPirtialMarketing = strSQLFinancialAcceptedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectFullFinancialAccepted) +
                                        strPartOrderFullFinancialAccepted;
                                }
                                else if (marketingColumn == Marketing_Columns.FinancialTotals)
                                {
                                    strSQLPirtialMarketing = strSQLFinancialAcceptedTotalPart1.Replace("IFNULL(SUM(PatientBills.TotalCost), 0) AS Total", strPartSelectFullFinancialAccepted) +
                                        strPartOrderFullFinancialAccepted;
                                }
                                break;
                        }

                        // Skipped when marketingColumn matched none of the cases, which leaves the
                        // empty table.
                        if (strSQLPirtialMarketing != string.Empty)
                        {
                            dtReturn = Client.GetDataTable(strSQLPirtialMarketing, parameters);
                        }
                    }
                    break;
                case Marketing_Items.ReceivedOffered:
                    if (marketingColumn == Marketing_Columns.MarketingTotals)
                    {
                        // Uses the same seven column names as the in-range totals so callers read
                        // one shape, but each value comes from the complement query.
                        dtReturn = new[] { new {
                                    NewPatients = (int)Client.GetValue<double>(strSQLPatientsWithAppointmentsCountPart1, parameters),
                                    TreatmentsStarted = (int)Client.GetValue<double>(strSQLTreatmentsOfferedCountPart1, parameters),
                                    NewPatientsAvgAge = (int)Client.GetValue<double>(strSQLPatientsWithAppointmentsAvgAgePart1, parameters),
                                    QuotesAccepted = (int)Client.GetValue<double>(strSQLQuotesEstimatedCountPart1, parameters),
                                    QuotesAcceptedTotal = (double)Client.GetValue<double>(strSQLQuotesEstimatedTotalPart1, parameters),
                                    FinancialAccepted = (int)Client.GetValue<double>(strSQLFinancialEstimatedCountPart1, parameters),
                                    FinancialAcceptedTotal = (double)Client.GetValue<double>(strSQLFinancialEstimatedTotalPart1, parameters)
                                } }.ToDataTable();
                    }
                    else
                    {
                        switch (marketingColumn)
                        {
                            case Marketing_Columns.Patients:
                                // Unlike the in-range listing, these rows sort by name before
                                // CreateDate.
                                strSQLPirtialMarketing = strSQLPatientsWithAppointmentsCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectSimpleNewPatients) +
                                    " ORDER BY PatientLastName, PatientFirstName, PatientDOB, CreateDate";
                                break;
                            case Marketing_Columns.TreatmentStarts:
                                strSQLPirtialMarketing = strSQLTreatmentsOfferedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectSimpleTreatmentsStarted) +
                                    strPartOrderTreatmentsStarted;
                                break;
                            case Marketing_Columns.PatientAge:
                                strSQLPirtialMarketing = strSQLPatientsWithAppointmentsAvgAgePart1.Replace("IFNULL( AVG( ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) ), 0) AS AvgAge", strPartSelectFullNewPatients) +
                                    " ORDER BY Age, PatientLastName, PatientFirstName, PatientDOB, CreateDate";
                                break;
                            case Marketing_Columns.QuotesAccepted:
                            case Marketing_Columns.QuoteTotals:
                                if (marketingColumn == Marketing_Columns.QuotesAccepted)
                                {
                                    strSQLPirtialMarketing = strSQLQuotesEstimatedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectFullQuotesAccepted) +
                                        strPartOrderFullQuotesAccepted;
                                }
                                else if (marketingColumn == Marketing_Columns.QuoteTotals)
                                {
                                    strSQLPirtialMarketing = strSQLQuotesEstimatedTotalPart1.Replace("IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total", strPartSelectFullQuotesAccepted) +
                                        strPartOrderFullQuotesAccepted;
                                }
                                break;
                            case Marketing_Columns.FinancialAccepted:
                            case Marketing_Columns.FinancialTotals:
                                if (marketingColumn == Marketing_Columns.FinancialAccepted)
                                {
                                    strSQLPirtialMarketing = strSQLFinancialEstimatedCountPart1.Replace("COUNT(*) AS CountTemp", strPartSelectFullFinancialAccepted) +
                                        strPartOrderFullFinancialAccepted;
                                }
                                else if (marketingColumn == Marketing_Columns.FinancialTotals)
                                {
                                    strSQLPirtialMarketing = strSQLFinancialEstimatedTotalPart1.Replace("IFNULL(SUM(PatientBills.TotalCost), 0) AS Total", strPartSelectFullFinancialAccepted) +
                                        strPartOrderFullFinancialAccepted;
                                }
                                break;
                        }

                        if (strSQLPirtialMarketing != string.Empty)
                        {
                            dtReturn = Client.GetDataTable(strSQLPirtialMarketing, parameters);
                        }
                    }
                    break;
                case Marketing_Items.All:
                    if (marketingColumn == Marketing_Columns.MarketingTotals)
                    {
                        // Each value comes from a Full query, which combines the in-range part
                        // with its complement in one SQL statement.
                        dtReturn = new[] { new {
                                    NewPatients = (int)Client.GetValue<double>(strSQLNewPatientsCountFull, parameters),
                                    TreatmentsStarted = (int)Client.GetValue<double>(strSQLTreatmentsStartedCountFull, parameters),
                                    NewPatientsAvgAge = (int)Client.GetValue<double>(strSQLNewPatientsAvgAgeFull, parameters),
                                    QuotesAccepted = (int)Client.GetValue<double>(strSQLQuotesAcceptedReceivedCountFull, parameters),
                                    QuotesAcceptedTotal = (double)Client.GetValue<double>(strSQLQuotesAcceptedReceivedTotalFull, parameters),
                                    FinancialAccepted = (int)Client.GetValue<double>(strSQLFinancialAcceptedEstimatedCountFull, parameters),
                                    FinancialAcceptedTotal = (double)Client.GetValue<double>(strSQLFinancialAcceptedEstimatedTotalFull, parameters)
                                } }.ToDataTable();
                    }
                    else
                    {
                        switch (marketingColumn)
                        {
                            case Marketing_Columns.Patients:
                                // Rewrites the Full count into a listing. The outer aggregate
                                // becomes SELECT columns FROM Patients WHERE PatientId IN, each
                                // inner COUNT becomes Patients.PatientId, and the trailing AS
                                // Total alias becomes the ORDER BY. So "SELECT
                                // IFNULL(SUM(CountTemp), 0) AS CountTemp FROM ( A UNION ALL B ) AS
                                // Total" becomes "SELECT cols FROM Patients WHERE PatientId IN (
                                // A' UNION ALL B' ) ORDER BY ...". IN lists each patient once.
                                strSQLPirtialMarketing = strSQLNewPatientsCountFull.Replace("SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM", "SELECT " + strPartSelectSimpleNewPatients + " FROM Patients WHERE PatientId IN").Replace("COUNT(*) AS CountTemp", "Patients.PatientId").Replace("AS Total", "ORDER BY PatientLastName, PatientFirstName, PatientDOB, CreateDate");
                                break;
                            case Marketing_Columns.TreatmentStarts:
                                // Same rewrite for treatment plans. The inserted join fragment
                                // supplies the tables that the column list reads.
                                strSQLPirtialMarketing = strSQLTreatmentsStartedCountFull.Replace("SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM", "SELECT " + strPartSelectSimpleTreatmentsStarted + " FROM PatientTreatmentPlans " + strPartJoinTreatmentsStarted + " WHERE PatientTreatmentPlans.PatientTreatmentPlanId IN").Replace("COUNT(*) AS CountTemp", "PatientTreatmentPlans.PatientTreatmentPlanId").Replace("AS Total", strPartOrderTreatmentsStarted);
                                break;
                            case Marketing_Columns.PatientAge:
                                // Here the inner average expressions become Patients.PatientId.
                                // strPartSelectFullNewPatients carries the age expression without
                                // the IFNULL( AVG( wrapper, so the second Replace leaves the
                                // inserted Age column intact.
                                strSQLPirtialMarketing = strSQLNewPatientsAvgAgeFull.Replace("SELECT IFNULL(AVG(AvgAge), 0) AS AvgAge FROM", "SELECT " + strPartSelectFullNewPatients + " FROM Patients WHERE PatientId IN").Replace("IFNULL( AVG( ( (YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(DATE(Patients.DOB),5) > RIGHT(DATE(CURRENT_DATE),5)) ) ), 0) AS AvgAge", "Patients.PatientId").Replace("AS Total", "ORDER BY Age, PatientLastName, PatientFirstName, PatientDOB, CreateDate");
                                break;
                            case Marketing_Columns.QuotesAccepted:
                            case Marketing_Columns.QuoteTotals:
                                if (marketingColumn == Marketing_Columns.QuotesAccepted)
                                {
                                    strSQLPirtialMarketing = strSQLQuotesAcceptedReceivedCountFull.Replace("SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM", "SELECT " + strPartSelectFullQuotesAccepted + " FROM PatientQuotes " + strPartJoinQuotesAccepted + " WHERE PatientQuotes.PatientQuoteId IN").Replace("COUNT(*) AS CountTemp", "PatientQuotes.PatientQuoteId").Replace("AS Total", strPartOrderFullQuotesAccepted);
                                }
                                else if (marketingColumn == Marketing_Columns.QuoteTotals)
                                {
                                    // The inner IFNULL(SUM(...)) AS Total selects must be replaced
                                    // before the "AS Total" Replace. In the reverse order, that
                                    // last Replace would also hit each inner alias and put ORDER
                                    // BY text inside the subqueries.
                                    strSQLPirtialMarketing = strSQLQuotesAcceptedReceivedTotalFull.Replace("SELECT IFNULL(SUM(Total), 0) AS Total FROM", "SELECT " + strPartSelectFullQuotesAccepted + " FROM PatientQuotes " + strPartJoinQuotesAccepted + " WHERE PatientQuotes.PatientQuoteId IN").Replace("IFNULL(SUM(PatientQuotes.TotalCost), 0) AS Total", "PatientQuotes.PatientQuoteId").Replace("AS Total", strPartOrderFullQuotesAccepted);
                                }
                                break;
                            case Marketing_Columns.FinancialAccepted:
                            case Marketing_Columns.FinancialTotals:
                                if (marketingColumn == Marketing_Columns.FinancialAccepted)
                                {
                                    // Bill listing built the same way from the combined bill
                                    // count. The IN test returns each matching bill once.
                                    strSQLPirtialMarketing = strSQLFinancialAcceptedEstimatedCountFull.Replace("SELECT IFNULL(SUM(CountTemp), 0) AS CountTemp FROM", "SELECT " + strPartSelectFullFinancialAccepted + " FROM PatientBills " + strPartJoinFinancialAccepted + " WHERE PatientBills.PatientBillId IN").Replace("COUNT(*) AS CountTemp", "PatientBills.PatientBillId").Replace("AS Total", strPartOrderFullFinancialAccepted);
                                }
                                else if (marketingColumn == Marketing_Columns.FinancialTotals)
                                {
                                    strSQLPirtialMarketing = strSQLFinancialAcceptedEstimatedTotalFull.Replace("SELECT IFNULL(SUM(Total), 0) AS Total FROM", "SELECT " + strPartSelectFullFinancialAccepted + " FROM PatientBills " + strPartJoinFinancialAccepted + " WHERE PatientBills.PatientBillId IN").Replace("IFNULL(SUM(PatientBills.TotalCost), 0) AS Total", "PatientBills.PatientBillId").Replace("AS Total", strPartOrderFullFinancialAccepted);
                                }
                                break;
                        }

                        if (strSQLPirtialMarketing != string.Empty)
                        {
                            dtReturn = Client.GetDataTable(strSQLPirtialMarketing, parameters);
                        }
                    }
                    break;
            }

            return dtReturn;
        }

        /// <summary>
        /// Splits strValues on commas and stores each trimmed entry as its own parameter, named by
        /// the prefix plus the entry's position. It returns the comma-joined names for use inside
        /// IN (...). For "5, 9" and prefix ?ProviderId it adds ?ProviderId0 = "5" and ?ProviderId1
        /// = "9" and returns "?ProviderId0,?ProviderId1". Values are stored as strings.
        /// </summary>
        private static string BuildInParameterList(string strValues, string strPrefix, Dictionary<string, object> parameters)
        {
            List<string> parameterNames = new List<string>();
            string[] values = strValues.Split(',');
            for (int index = 0; index < values.Length; index++)
            {
                string parameterName = strPrefix + index;
                // The indexer overwrites an existing key instead of throwing as Add would, so a
                // repeated call with the same prefix replaces the earlier values.
                parameters[parameterName] = values[index].Trim();
                parameterNames.Add(parameterName);
            }
            // The number of names always equals the number of comma-separated entries. A single
            // entry with no comma yields just the prefix followed by 0.
            return string.Join(",", parameterNames);
        }
    }
}

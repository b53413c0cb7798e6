/*
 * Builds MySQL query text for conversion reports from a report id and optional filter lists, with
 * one switch case per report kind. Several kinds reuse a base case by calling the method again.
 * They then either swap its always-true 'AND 0=0' marker for a date rule or embed the base text as
 * a LEFT JOIN subquery. Every full case appends the same family of filter clauses, built from
 * comma-joined ids, and most close a grouped derived table. The returned text keeps the <COUNT>,
 * <FIELDS>, <EXTENDEDFIELDS>, <COUNTFIELDS>, ?date1 and ?date2 tokens unfilled; only ?UserId is
 * replaced, as the last step.
 */
using MySql.Data.MySqlClient;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports, IDataAccessObject
    {
        #region Private Functions

        /// <summary>
        /// Returns the SQL for queryId. Null and empty lists are treated alike and leave their
        /// filter off. RefDetailNames is pasted verbatim into an IN list, so it must already be SQL
        /// value text, and it is read only when nRefDetailIds has entries. nUserID fills every
        /// ?UserId, including those inside nested subqueries, because each recursive call replaces
        /// its own before returning.
        /// </summary>
        private string getConversionQuery(ConversionQueries queryId,
            List<int> nCoordinatorIds,
            List<int> nProviderIds,
            List<int> nRefSourceIds,
            List<int> nRefDetailIds,
            List<int> nProceduresOfinterestIds,
            string RefDetailNames, int nUserID)
        {
            // Stays empty when queryId matches no case, since the switch has no default; the
            // method then returns the empty string.
            string query = string.Empty;
            // Each label doubles as a "no filter" sentinel. Every case compares against these
            // exact texts, so changing a label here without changing each comparison would append
            // clauses that carry the label as their IN list.
            string coordList = "All Coordinators";
            string provList = "All Providers";
            string refSourceList = "All Referral Sources";
            string refDetailsList = "All Referral Details";
            string procedureOfInterestList = "All Procedures of Interest";


            // Ids are ints, so the joined text holds only numbers and commas. For example, a list
            // of 3 and 7 becomes "3,7" and later reads as IN (3,7).
            if ((nCoordinatorIds != null) && nCoordinatorIds.Count > 0)
            {
                coordList = string.Join(",", nCoordinatorIds);
            }

            if ((nProviderIds != null) && nProviderIds.Count > 0)
            {
                provList = string.Join(",", nProviderIds);
            }

            // Referral sources are matched by id only; unlike referral details, no name list goes
            // with them.
            if ((nRefSourceIds != null) && nRefSourceIds.Count > 0)
            {
                refSourceList = string.Join(",", nRefSourceIds);
            }

            // The detail ids alone switch the detail filter on. RefDetailNames is used beside them
            // but never checked on its own, so names passed without ids add no clause.
            if ((nRefDetailIds != null) && nRefDetailIds.Count > 0)
            {
                refDetailsList = string.Join(",", nRefDetailIds);
            }

            // This one joined list is used both against plan and appointment procedure rows and
            // against the patient-level table in the cases below.
            if ((nProceduresOfinterestIds != null) && nProceduresOfinterestIds.Count > 0)
            {
                procedureOfInterestList = string.Join(",", nProceduresOfinterestIds);
            }

            // LeadCount and the consult and surgery interval cases filter plans by entry date.
            // ConsultsJoinSurgery filters by the consult's appointment date. The remaining full
            // cases start from PatientAppointments and filter by appointment date. Cases without a
            // body of their own call the method again for a base case and patch its text.
            switch (queryId)
            {
                // Leads are the treatment plans entered in the range, counted through <COUNT> with
                // the consult and surgery intervals joined by plan id.
                case ConversionQueries.LeadCount:
                // ConsultsSummary falls through to the LeadCount text, so both ids return
                // identical SQL.
                case ConversionQueries.ConsultsSummary:

                    // Only the two soft-delete checks and the entry-date range limit rows here.
                    // The consult and surgery joins put in below are LEFT joins, so a plan with
                    // neither still yields a row with NULL columns from them.
                    query = @"
                        SELECT <COUNT>
                        FROM Patients 
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientTreatmentPlans ON (Patients.PatientId = PatientTreatmentPlans.PatientId)                            
                            ?ApptConsult
                            ?ApptSugProc
                        WHERE Patients.DeletedUserId = 0 
                            AND PatientTreatmentPlans.DeletedUserId = 0
                            AND (DATE(PatientTreatmentPlans.Entrydate) BETWEEN ?date1 AND ?date2)";

                    // Embeds the full ConsultsInterval text as a derived table, and its ON clause
                    // needs that text's filled select list to expose PatientTreatmentPlanId. The
                    // nested text keeps its own <FIELDS> and <EXTENDEDFIELDS> tokens and its
                    // always-true 'AND 0=0', so any text replacement of those tokens on the
                    // returned query reaches the subquery too. The same filter lists are passed
                    // down, so the subquery is narrowed like the outer query.
                    string strTemp = string.Format("LEFT JOIN ( {0} ) AS ApptConsult ON PatientTreatmentPlans.PatientTreatmentPlanId = ApptConsult.PatientTreatmentPlanId",
                        this.getConversionQuery(ConversionQueries.ConsultsInterval,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID));

                    // The surgery interval case drops every plan that has a non-deleted consult
                    // dated on or after its entry, and every ConsultsInterval plan meets that
                    // test. A plan row can therefore get columns from ApptConsult or from
                    // ApptSugProc, but never from both.
                    string strTemp2 = string.Format("LEFT JOIN ( {0} ) AS ApptSugProc ON PatientTreatmentPlans.PatientTreatmentPlanId = ApptSugProc.PatientTreatmentPlanId",
                        this.getConversionQuery(ConversionQueries.SurgeriesIntervalExclSugProc,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID));

                    // The markers sit between the fixed joins and the WHERE clause. Each nested
                    // text goes in whole, with its own filters and GROUP BY kept inside the join's
                    // parentheses.
                    query = query.Replace("?ApptConsult", strTemp);
                    query = query.Replace("?ApptSugProc", strTemp2);

                    // Every appended clause starts with AND and lands after the entry-date
                    // condition, so each one narrows the outer WHERE. With coordList "3,7", the
                    // text gains "AND PatientTreatmentPlans.coordinatorid IN (3,7)".
                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        // Plan-based cases filter on the plan's own providerid column rather than
                        // on any appointment's provider.
                        query += Environment.NewLine + "AND PatientTreatmentPlans.providerid IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        // Source filtering goes through the tReferralSourceData rows stored for
                        // the ?UserId value. A plan passes when one such row has a listed
                        // RefSourceID.
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        // A plan passes if a referral row has a listed RefObjectID or a
                        // RefSourceDetail among RefDetailNames. The OR is wrapped in parentheses
                        // so it acts as one AND condition with the rest.
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        // Opens a parenthesised group that the next line closes. A plan passes if
                        // papoi rows tie it to a listed ProcedureCategoryId, or if its patient has
                        // a listed category in patientproceduresofinterest2.
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanId IN(SELECT papoi.PatientTreatmentPlanId FROM PatientAppointmentProcedureOfInterests AS papoi WHERE papoi.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND papoi.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ";
                        // Starts with OR inside the group opened above and ends with two closing
                        // parentheses, one for the subquery and one for the group. Splitting or
                        // reordering these lines must keep that balance.
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")))";
                    }

                    // No GROUP BY is added in this case; the query ends with the last appended
                    // filter.
                    break;

                // Consults are the plans of the range with a consult, counted by plan id.
                case ConversionQueries.ConsultCount:
                // ConsultCount and ConsultsInterval share this text. It is also the base that
                // ConsultsSameDay, NextDayConsults and ConsultDelayed patch through the trailing
                // 'AND 0=0'.
                case ConversionQueries.ConsultsInterval:

                    // The inner SELECT lists a plan's consult appointments. tmp_consults links
                    // plans to appointment ids, EventType.Consult = 1 keeps consult types, and the
                    // appointment must fall on or after the plan's entry day. 'AND 0=0' changes
                    // nothing by itself; it stays so other cases can replace it with a date rule.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients 
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientTreatmentPlans ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)                            
                            INNER JOIN tmp_consults ON (PatientTreatmentPlans.PatientTreatmentPlanId = tmp_consults.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (tmp_consults.ApptId = PatientAppointments.ApptId)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                        WHERE Patients.DeletedUserId = 0 
                            AND PatientTreatmentPlans.DeletedUserId = 0
                            AND (DATE(PatientTreatmentPlans.Entrydate) BETWEEN ?date1 AND ?date2)
                            AND EventType.Consult = 1
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) >= DATE(PatientTreatmentPlans.Entrydate)
                            AND 0=0";

                    // These clauses are appended inside the derived table, ahead of its GROUP BY,
                    // so they limit the rows being grouped rather than the grouped result.
                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.providerid IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        // The ?UserId left in this clause is filled at the end of this same call,
                        // so text returned to a recursive caller is already complete.
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        // The group reads as (plan matches AND appointment matches) OR patient
                        // matches, because SQL applies AND before OR. The parenthesis opened on
                        // this line closes at the end of the third line.
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanId IN(SELECT papoi.PatientTreatmentPlanId FROM PatientAppointmentProcedureOfInterests AS papoi WHERE papoi.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND papoi.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ";
                        // Requires the consult appointment itself to carry a listed category in
                        // PatientAppointmentProcedureOfInterests.
                        query += Environment.NewLine + "AND PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // Grouping by plan id folds a plan with several consults into one row, so the
                    // derived table holds one row per plan. The closing parenthesis ends the
                    // subquery opened after the first FROM.
                    query += Environment.NewLine + "GROUP BY PatientTreatmentPlans.PatientTreatmentPlanId) X";

                    break;

                case ConversionQueries.ConsultsSameDay:

                    // The recursive call returns finished ConsultsInterval text, filters and
                    // ?UserId included, so only the marker still needs changing.
                    query = getConversionQuery(ConversionQueries.ConsultsInterval,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Same-day consults were booked on the plan's entry day. For a plan entered on
                    // day 5, a consult created on day 5 gives DATEDIFF 0 and counts; one created
                    // on day 6 gives 1 and does not.
                    query = query.Replace("0=0", "DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) = 0");
                    break;

                case ConversionQueries.NextDayConsults:

                    query = getConversionQuery(ConversionQueries.ConsultsInterval,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Next-day consults were booked after the entry day but still within ?date1 to
                    // ?date2. With a range of days 1 to 30 and a plan entered on day 5, a consult
                    // created on day 12 counts here, and one created on day 40 does not.
                    query = query.Replace("0=0", "(DATE(PatientAppointments.createdate) BETWEEN ?date1 AND ?date2 AND DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) > 0)");
                    break;

                case ConversionQueries.ConsultDelayed:

                    query = getConversionQuery(ConversionQueries.ConsultsInterval,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Delayed means booked after the range end, whatever the gap. Because the
                    // entry day lies in the range, each consult row created on or after the entry
                    // day fits exactly one of these three cases, and one created before it fits
                    // none.
                    query = query.Replace("0=0", "DATE(PatientAppointments.createdate) > ?date2");

                    break;

                case ConversionQueries.SurgeriesIntervalExclSugProc:

                    // Mirrors the consult interval through tmp_surgeries, accepting surgery or
                    // procedure event types. It then drops every plan returned by the
                    // ?ConsultAppts subquery filled in below.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients 
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientTreatmentPlans ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)                            
                            INNER JOIN tmp_surgeries ON (PatientTreatmentPlans.PatientTreatmentPlanId = tmp_surgeries.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (tmp_surgeries.ApptId = PatientAppointments.ApptId)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                        WHERE Patients.DeletedUserId = 0 
                            AND PatientTreatmentPlans.DeletedUserId = 0
                            AND (DATE(PatientTreatmentPlans.Entrydate) BETWEEN ?date1 AND ?date2)
                            AND (EventType.Surgery = 1 OR EventType.Proc = 1)
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) >= DATE(PatientTreatmentPlans.Entrydate) 
                            AND PatientTreatmentPlans.PatientTreatmentPlanId NOT IN ( ?ConsultAppts ) 
                            AND 0=0";

                    // The exclusion subquery has no date range and no filters. A plan with any
                    // non-deleted consult dated on or after its entry day is left out, even when
                    // that consult falls outside ?date1 to ?date2.
                    query = query.Replace("?ConsultAppts",
                        @"SELECT 
                            PatientTreatmentPlans.PatientTreatmentPlanId
                        FROM 
                            PatientTreatmentPlans
                            INNER JOIN tmp_consults ON (PatientTreatmentPlans.PatientTreatmentPlanId = tmp_consults.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (tmp_consults.ApptId = PatientAppointments.ApptId)
                            INNER JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                        WHERE 
                            EventType.Consult = 1
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) >= DATE(PatientTreatmentPlans.Entrydate)");

                    // The same filter family as the consult interval, appended inside the derived
                    // table ahead of its GROUP BY.
                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.providerid IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        // The procedure group again reads as (plan and surgery appointment both
                        // match) OR the patient has a listed category.
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanId IN(SELECT papoi.PatientTreatmentPlanId FROM PatientAppointmentProcedureOfInterests AS papoi WHERE papoi.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId AND papoi.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "AND PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // One row per plan, however many surgery or procedure appointments it has in
                    // tmp_surgeries.
                    query += Environment.NewLine + "GROUP BY PatientTreatmentPlans.PatientTreatmentPlanId) X";

                    break;

                case ConversionQueries.SameDaySurgeries:

                    // The surgery variants patch this base just as the consult variants patch
                    // theirs. They compare the surgery or procedure appointment's creation day
                    // with the plan's entry day.
                    query = getConversionQuery(ConversionQueries.SurgeriesIntervalExclSugProc,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Created on the entry day: DATEDIFF 0 keeps the row, and any other gap drops
                    // it.
                    query = query.Replace("0=0", "DATEDIFF(DATE(PatientAppointments.createdate), DATE(PatientTreatmentPlans.Entrydate)) = 0");
                    break;

                case ConversionQueries.NextDaySurgeries:

                    query = getConversionQuery(ConversionQueries.SurgeriesIntervalExclSugProc,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // A plan entered on day 5 with a surgery booked on day 9, inside a range of
                    // days 1 to 30, gives DATEDIFF 4 and counts here.
                    query = query.Replace("0=0", "(DATE(PatientAppointments.CreateDate) BETWEEN ?date1 AND ?date2 AND DATEDIFF(DATE(PatientAppointments.CreateDate), DATE(PatientTreatmentPlans.Entrydate)) > 0)");
                    break;

                case ConversionQueries.DelayedSurgeries:

                    query = getConversionQuery(ConversionQueries.SurgeriesIntervalExclSugProc,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Booked after ?date2. Like the consult variants, the three cases split the
                    // rows created on or after the entry day with no overlap.
                    query = query.Replace("0=0", "DATE(PatientAppointments.CreateDate) > ?date2");

                    break;

                // Each consult of the range, joined to the surgery that followed it through the
                // ConApptId alias.
                case ConversionQueries.WinLostsCountConsult:
                case ConversionQueries.ConsultsImmediateSurgery:

                    // Lists consult appointments dated in the range. The INNER JOIN to
                    // patientappointmentprocedureofinterests keeps only appointments with at least
                    // one such row, and it repeats an appointment once per row until the final
                    // GROUP BY. The plan is reached through that row by LEFT JOIN.
                    query = @"
                        SELECT <COUNT>
                        FROM (
                        SELECT <COUNTFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                            ?ConApptToProcSug
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Consult = 1
                        ";

                    // Attaches consult-to-surgery pairs as a LEFT JOIN keyed on the consult's
                    // appointment id, so a consult with no later surgery keeps its row with NULL
                    // pair columns. The ON clause needs the filled select list of
                    // ConsultsJoinSurgery to expose ConApptId. Its always-true 'AND 0=0' stays
                    // unchanged.
                    string strTemp3 = string.Format("LEFT JOIN ( {0} ) AS ConApptToProcSug ON PatientAppointments.ApptId = ConApptToProcSug.ConApptId",
                        this.getConversionQuery(ConversionQueries.ConsultsJoinSurgery,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID));

                    // Only the join marker is replaced here. The <COUNT> and <COUNTFIELDS> tokens
                    // of this text and the nested <FIELDS> tokens remain.
                    query = query.Replace("?ConApptToProcSug", strTemp3);

                    if (coordList != "All Coordinators")
                    {
                        // Coordinator and referral clauses test the plan reached through the
                        // procedure-of-interest row. When that plan is missing, the IN test yields
                        // NULL and the appointment drops out, while with no such filter it stays.
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        // Appointment-based cases filter providers through the appointment's
                        // Provider joined to Providers, not through the plan's providerid.
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        // With no plan-level test here, the group reads as appointment matches OR
                        // patient matches.
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // One row per consult appointment; several joined surgery pairs for the same
                    // consult are folded into it by this grouping.
                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;

                case ConversionQueries.ConsultsImmediateSurgeryAttempt:

                    // Checked-in consults of the range, without the surgery join. The joins and
                    // filters otherwise match the case above.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Consult = 1
                            AND PatientAppointments.checkedin = 1
                        ";

                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // One row per checked-in consult appointment, however many
                    // procedure-of-interest rows it has.
                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;

                case ConversionQueries.ConsultsJoinSurgery:

                    // Pairs each checked-in consult with each checked-in surgery of the same plan
                    // that was created no earlier and dated no earlier than the consult. Aliases
                    // let PatientAppointments and EventType join twice, once per role. Only the
                    // consult's date must lie in the range.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientTreatmentPlans ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)                            

                            INNER JOIN tmp_consults ON (PatientTreatmentPlans.PatientTreatmentPlanId = tmp_consults.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments AS Consults ON (tmp_consults.ApptId = Consults.ApptId)
                            LEFT JOIN EventType AS ConsultEventType ON (Consults.EventTypeId = ConsultEventType.EventTypeId)

                            INNER JOIN tmp_surgeries ON (PatientTreatmentPlans.PatientTreatmentPlanId = tmp_surgeries.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments AS Surgeries ON (tmp_surgeries.ApptId = Surgeries.ApptId)
                            LEFT JOIN EventType AS SurgeryEventType ON (Surgeries.EventTypeId = SurgeryEventType.EventTypeId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientTreatmentPlans.DeletedUserId = 0
                            AND Consults.DeletedUserId = 0
                            AND Consults.CheckedIn = 1
                            AND Surgeries.DeletedUserId = 0
                            AND Surgeries.CheckedIn = 1
                            AND Surgeries.createdate >= Consults.createdate
                            AND Surgeries.apptdate >= Consults.apptdate
                            AND DATE(Consults.apptdate) BETWEEN ?date1 AND ?date2
                            AND 0=0 ";


                    // The plan's entry date is not tested in this case, so a plan entered before
                    // ?date1 can still appear through a consult dated in the range.
                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        // Provider filtering uses the plan's providerid, as in the other
                        // plan-based cases, not the provider of either appointment.
                        query += Environment.NewLine + "AND PatientTreatmentPlans.providerid IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        // Reads as (consult matches AND surgery matches) OR patient matches, since
                        // AND applies before OR.
                        query += Environment.NewLine + "AND (Consults.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "AND Surgeries.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // Grouping by both ids leaves one row per consult and surgery pair, so a
                    // consult followed by two surgeries gives two rows.
                    query += Environment.NewLine + "GROUP BY Consults.ApptId, Surgeries.ApptId) X ";

                    break;

                // Consults of the range with a surgery booked within 30 days or within a year of
                // the consult, counted from the consult's date as the days to convert are.
                case ConversionQueries.Surgeries30dCount:
                case ConversionQueries.Surgeries1yCount:

                    // These five cases all reuse the pair text and differ only in the rule that
                    // replaces its marker.
                    query = getConversionQuery(ConversionQueries.ConsultsJoinSurgery,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // With the 30-day window, a consult dated day 10 sets the limit at day 40. A
                    // surgery booked on day 35 passes, and one booked on day 45 fails here but
                    // passes the 1-year window. Only these two ids reach this line, so any id
                    // other than Surgeries30dCount picks 1 YEAR.
                    query = query.Replace("0=0", "DATE(Surgeries.createdate) <= DATE_ADD(DATE(Consults.apptdate), INTERVAL " + (queryId == ConversionQueries.Surgeries30dCount ? "30 DAY" : "1 YEAR") + ") ");

                    break;

                case ConversionQueries.ConsultImmediateSurgerySameDay:

                    query = getConversionQuery(ConversionQueries.ConsultsJoinSurgery,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // The surgery was booked on the day the consult took place; a consult on day
                    // 10 with a surgery created on day 10 gives DATEDIFF 0.
                    query = query.Replace("0=0", "DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate)) = 0 ");

                    break;

                case ConversionQueries.ConsultImmediateSurgeryNextDay:

                    query = getConversionQuery(ConversionQueries.ConsultsJoinSurgery,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // Booked inside the range on a day other than the consult day. The two
                    // conditions need no parentheses because the text around the marker joins them
                    // to the rest of the WHERE only by AND.
                    query = query.Replace("0=0", "DATE(Surgeries.createdate) BETWEEN ?date1 AND ?date2 AND DATEDIFF(DATE(Surgeries.createdate), DATE(Consults.apptdate)) <> 0 ");

                    break;

                case ConversionQueries.ConsultImmediateSurgeryDelayed:

                    query = getConversionQuery(ConversionQueries.ConsultsJoinSurgery,
                            nCoordinatorIds,
                            nProviderIds,
                            nRefSourceIds,
                            nRefDetailIds,
                            nProceduresOfinterestIds,
                            RefDetailNames, nUserID);

                    // The consult date lies inside the range, so a surgery booked after ?date2 is
                    // at least one day later, and neither the same-day nor the next-day rule
                    // accepts it.
                    query = query.Replace("0=0", "DATE(Surgeries.createdate) > ?date2 ");

                    break;

                case ConversionQueries.AppointmentsByStatus:

                    // Procedure appointments dated in the range, one row each after grouping. The
                    // joins and filters match the appointment-based consult cases, except that
                    // EventType.Proc = 1 selects the rows.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Proc = 1
                        ";

                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        // As in the other appointment-based cases, the provider is the
                        // appointment's, reached through Providers.
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // The grouping folds the repeat rows from several procedure-of-interest
                    // entries into one row per appointment.
                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;

                case ConversionQueries.AppointmentsCompletedByStatus:

                    // The procedure case above with checkedin = 1 added; everything else is the
                    // same.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Proc = 1
                            AND PatientAppointments.checkedin = 1
                        ";

                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;

                case ConversionQueries.SurgeryeventByStatus:

                    // Surgery appointments dated in the range, selected by EventType.Surgery = 1,
                    // with the same joins, filters and grouping as the procedure case.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Surgery = 1
                        ";

                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;

                case ConversionQueries.SurgeryCompletedEventByStatus:

                    // The surgery case above restricted to checked-in appointments.
                    query = @"
                        SELECT <FIELDS>
                        FROM (
                        SELECT <EXTENDEDFIELDS>
                        FROM Patients
                            INNER JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                            LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientAppointments.ApptId = patientappointmentprocedureofinterests.PatientAppointmentId)
                            LEFT JOIN PatientTreatmentPlans ON (patientappointmentprocedureofinterests.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN TreatmentPlans ON (TreatmentPlans.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?date1 AND ?date2
                            AND EventType.Surgery = 1
                            AND PatientAppointments.checkedin = 1
                        ";

                    if (coordList != "All Coordinators")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.coordinatorid IN (" + coordList + ") ";
                    }

                    if (provList != "All Providers")
                    {
                        query += Environment.NewLine + "AND Providers.ProviderId IN (" + provList + ") ";
                    }

                    if (refSourceList != "All Referral Sources")
                    {
                        query += Environment.NewLine + "AND PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceID in (" + refSourceList + ")) ";
                    }

                    if (refDetailsList != "All Referral Details")
                    {
                        query += Environment.NewLine + "AND (PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefObjectID in (" + refDetailsList + ")) OR PatientTreatmentPlans.PatientTreatmentPlanID IN (SELECT PatientTreatmentPlanID FROM tReferralSourceData WHERE UserId = ?UserId AND RefSourceDetail in (" + RefDetailNames + ")))";
                    }

                    if (procedureOfInterestList != "All Procedures of Interest")
                    {
                        query += Environment.NewLine + "AND (PatientAppointments.ApptId IN (SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN (" + procedureOfInterestList + ")) ";
                        query += Environment.NewLine + "OR Patients.PatientId IN(SELECT PatientId FROM patientproceduresofinterest2 WHERE patientproceduresofinterest2.ProcedureCategoryId IN(" + procedureOfInterestList + ")) ) ";
                    }

                    // Closes the derived table; the outer <FIELDS> select then sees one row per
                    // checked-in surgery appointment.
                    query += Environment.NewLine + "GROUP BY PatientAppointments.ApptId) X";

                    break;
            }

            // Runs for every case, including recursive calls whose nested text was already filled.
            // It writes the id's decimal text into every tReferralSourceData subquery. When no
            // case matched, the empty string passes through unchanged.
            query = query.Replace("?UserId", nUserID.ToString());

            return query;
        }
        #endregion
    }
}

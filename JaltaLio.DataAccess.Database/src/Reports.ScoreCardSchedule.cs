/*
 * Builds the practice score card's appointment schedule figures: GetPracticeScoreCardSchedule
 * returns one row of counts per appointment category, and GetPracticeScoreCardScheduleDoubleClick
 * returns the appointment rows behind a single category and column. Both methods start from the
 * same COUNT(*) query text. They fill its ?Providers, ?ServiceFacilities and
 * ?RescheduledCancelReasonId placeholders by string replacement, then substitute a category
 * fragment for ?Item and append a column-specific suffix. Provider and facility id lists pass
 * through SanitizeIdList before being spliced into the SQL. The ?dtStart and ?dtEnd placeholders
 * are never replaced in the text; the date values travel with each query instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Produces five rows, one per Schedule_Items category (consults, procedures, surgeries,
        /// all other, total), each holding Sched, CancelJust, Check, Cancel and NoShow counts. When
        /// bGeneratePracticeScoreCard is true it runs 25 separate count queries, one per cell.
        /// strProviders and strServiceFacilities must be non-null because their Length is read; an
        /// empty string means no filter on that dimension.
        /// </summary>
        public DataTable GetPracticeScoreCardSchedule(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bGeneratePracticeScoreCard, bool bAnyDate, int nRescheduledCancelReasonId)
        {
            // Each optional placeholder in the WHERE clause is replaced either by an empty string
            // or by a fragment ending in "AND". Either way the fixed conditions that follow still
            // join on correctly, and the clause stays valid.
            string sqlCommand = @"SELECT
                                        COUNT(*) AS CountTemp
                                    FROM
                                        PatientAppointments
                                        INNER JOIN Patients ON Patients.PatientId = PatientAppointments.PatientId
                                        LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                                        LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                                        LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                                    WHERE
                                        ?Providers
                                        ?ServiceFacilities
                                        ?Item
                                        Patients.DeletedUserId = 0 AND
                                        PatientAppointments.DeletedUserID = 0 AND
                                        PatientAppointments.ReasonApptCancelId != ?RescheduledCancelReasonId";

            string sqlProviders = string.Empty;
            string sqlServiceFacilities = string.Empty;
            // For example, strProviders "3, '7'" becomes "Providers.ProviderId IN (3,7) AND".
            if (strProviders.Length > 0)
            {
                sqlProviders = "Providers.ProviderId IN (" + SanitizeIdList(strProviders) + ") AND";
            }
            if (strServiceFacilities.Length > 0)
            {
                sqlServiceFacilities = "ServiceFacilities.ServiceFacilityId IN (" + SanitizeIdList(strServiceFacilities) + ") AND";
            }
            // A zero id is turned into -1 so that the "!=" test does not drop appointments whose
            // ReasonApptCancelId is 0 when no rescheduled reason is configured.
            if (nRescheduledCancelReasonId == 0)
            {
                nRescheduledCancelReasonId = -1;
            }

            // The id is an int formatted by ToString, so it is inlined as a literal. The dates are
            // left as ?dtStart and ?dtEnd placeholders.
            sqlCommand = sqlCommand.Replace("?Providers", sqlProviders);
            sqlCommand = sqlCommand.Replace("?ServiceFacilities", sqlServiceFacilities);
            sqlCommand = sqlCommand.Replace("?RescheduledCancelReasonId", nRescheduledCancelReasonId.ToString());

            // sqlSched is never extended, so the Sched column counts matching appointments on any
            // date. CancelJust receives only the date-range condition. When bAnyDate is true
            // CancelJust stays empty as well and equals Sched.
            string sqlSched = string.Empty;
            string sqlCancelJust = string.Empty;
            string sqlCancel = string.Empty;
            string sqlCheck = string.Empty;
            string sqlNoShow = string.Empty;
            if (bGeneratePracticeScoreCard)
            {
                // Check counts checked-in appointments. Cancel requires NoShow = 0 so a no-show
                // that is also flagged cancelled lands only in the NoShow count.
                sqlCheck += " AND PatientAppointments.CheckedIn = 1";
                sqlCancel += " AND PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 0";
                sqlNoShow += " AND PatientAppointments.NoShow = 1";
                // Unless bAnyDate is set, CancelJust, Check, Cancel and NoShow are limited to
                // appointments whose calendar date, with the time ignored through DATE(), lies
                // between dtStart and dtEnd inclusive.
                if (!bAnyDate)
                {
                    sqlCancelJust += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                    sqlCheck += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                    sqlCancel += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                    sqlNoShow += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                }
            }

            // Each category fragment ends in "AND" so it can stand in for ?Item ahead of the fixed
            // conditions.
            string consultItem = "EventType.Consult = 1 AND";
            string procItem = "EventType.Proc = 1 AND";
            string surgeryItem = "EventType.Surgery = 1 AND";
            // "Other" takes appointments with no positive EventTypeId, plus those whose event type
            // has none of the Consult, Surgery or Proc flags set.
            string otherItem = "((PatientAppointments.EventTypeId <= 0) OR(EventType.Consult = 0 AND EventType.Surgery = 0 AND EventType.Proc = 0) ) AND";
            // An empty category fragment removes the type condition, so the total row counts
            // appointments of every type under the same filters.
            string totalItem = "";

            // The anonymous array fixes both the row order and the column names of the result, and
            // it is handed to ToDataTable.
            return new[]
            {
                new
                {
                    // When bGeneratePracticeScoreCard is false, no query runs and every count is
                    // 0. Each row still carries its Item. Otherwise each GetQueryValue result is
                    // cast to int.
                    Item = Schedule_Items.Consults,
                    Sched = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", consultItem) + sqlSched, dtStart, dtEnd),
                    CancelJust = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", consultItem) + sqlCancelJust, dtStart, dtEnd),
                    Check = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", consultItem) + sqlCheck, dtStart, dtEnd),
                    Cancel = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", consultItem) + sqlCancel, dtStart, dtEnd),
                    NoShow = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", consultItem) + sqlNoShow, dtStart, dtEnd)
                },
                new
                {
                    Item = Schedule_Items.Procedures,
                    Sched = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", procItem) + sqlSched, dtStart, dtEnd),
                    CancelJust = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", procItem) + sqlCancelJust, dtStart, dtEnd),
                    Check = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", procItem) + sqlCheck, dtStart, dtEnd),
                    Cancel = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", procItem) + sqlCancel, dtStart, dtEnd),
                    NoShow = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", procItem) + sqlNoShow, dtStart, dtEnd)
                },
                new
                {
                    Item = Schedule_Items.Surgeries,
                    Sched = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", surgeryItem) + sqlSched, dtStart, dtEnd),
                    CancelJust = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", surgeryItem) + sqlCancelJust, dtStart, dtEnd),
                    Check = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", surgeryItem) + sqlCheck, dtStart, dtEnd),
                    Cancel = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", surgeryItem) + sqlCancel, dtStart, dtEnd),
                    NoShow = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", surgeryItem) + sqlNoShow, dtStart, dtEnd)
                },
                new
                {
                    Item = Schedule_Items.All_Other_Appointments,
                    Sched = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", otherItem) + sqlSched, dtStart, dtEnd),
                    CancelJust = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", otherItem) + sqlCancelJust, dtStart, dtEnd),
                    Check = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", otherItem) + sqlCheck, dtStart, dtEnd),
                    Cancel = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", otherItem) + sqlCancel, dtStart, dtEnd),
                    NoShow = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", otherItem) + sqlNoShow, dtStart, dtEnd)
                },
                new
                {
                    Item = Schedule_Items.Total_Appointments,
                    Sched = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", totalItem) + sqlSched, dtStart, dtEnd),
                    CancelJust = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", totalItem) + sqlCancelJust, dtStart, dtEnd),
                    Check = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", totalItem) + sqlCheck, dtStart, dtEnd),
                    Cancel = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", totalItem) + sqlCancel, dtStart, dtEnd),
                    NoShow = (!bGeneratePracticeScoreCard) ? 0 : (int)GetQueryValue(sqlCommand.Replace("?Item", totalItem) + sqlNoShow, dtStart, dtEnd)
                }
            }.ToDataTable();
        }

        /// <summary>
        /// Returns the individual appointments counted in one cell of the score card grid, chosen
        /// by scheduleItem and scheduleColumn and ordered by date, provider, facility and patient
        /// name. It applies the same filters as the count query, but always as if
        /// bGeneratePracticeScoreCard were true. It returns null when scheduleColumn matches none
        /// of the five handled columns.
        /// </summary>
        public DataTable GetPracticeScoreCardScheduleDoubleClick(DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, int nRescheduledCancelReasonId, Schedule_Items scheduleItem, Schedule_Columns scheduleColumn)
        {
            string sqlCommand = @"SELECT
                                        COUNT(*) AS CountTemp
                                    FROM
                                        PatientAppointments
                                        INNER JOIN Patients ON Patients.PatientId = PatientAppointments.PatientId
                                        LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                                        LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                                        LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                                    WHERE
                                        ?Providers
                                        ?ServiceFacilities
                                        ?Item
                                        Patients.DeletedUserId = 0 AND
                                        PatientAppointments.DeletedUserID = 0 AND
                                        PatientAppointments.ReasonApptCancelId != ?RescheduledCancelReasonId";

            // Provider, facility and cancel-reason handling matches the count method step for
            // step, so the detail rows stay consistent with the counts shown.
            string sqlProviders = string.Empty;
            string sqlServiceFacilities = string.Empty;
            if (strProviders.Length > 0)
            {
                sqlProviders = "Providers.ProviderId IN (" + SanitizeIdList(strProviders) + ") AND";
            }
            if (strServiceFacilities.Length > 0)
            {
                sqlServiceFacilities = "ServiceFacilities.ServiceFacilityId IN (" + SanitizeIdList(strServiceFacilities) + ") AND";
            }
            if (nRescheduledCancelReasonId == 0)
            {
                nRescheduledCancelReasonId = -1;
            }

            sqlCommand = sqlCommand.Replace("?Providers", sqlProviders);
            sqlCommand = sqlCommand.Replace("?ServiceFacilities", sqlServiceFacilities);
            sqlCommand = sqlCommand.Replace("?RescheduledCancelReasonId", nRescheduledCancelReasonId.ToString());

            string sqlSched = string.Empty;
            string sqlCancelJust = string.Empty;
            string sqlCancel = string.Empty;
            string sqlCheck = string.Empty;
            string sqlNoShow = string.Empty;
            // These column suffixes are built unconditionally here, unlike the count method,
            // because a detail request implies the score card is being generated.
            sqlCheck += " AND PatientAppointments.CheckedIn = 1";
            sqlCancel += " AND PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 0";
            sqlNoShow += " AND PatientAppointments.NoShow = 1";
            if (!bAnyDate)
            {
                sqlCancelJust += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                sqlCheck += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                sqlCancel += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
                sqlNoShow += " AND DATE(PatientAppointments.ApptDate) >= DATE(?dtStart) AND DATE(PatientAppointments.ApptDate) <= DATE(?dtEnd)";
            }

            string item = "";
            // A scheduleItem value outside the five cases leaves item empty, which gives the same
            // unfiltered-by-type result as Total_Appointments.
            switch (scheduleItem)
            {
                case Schedule_Items.Consults:
                    item = "EventType.Consult = 1 AND";
                    break;
                case Schedule_Items.Procedures:
                    item = "EventType.Proc = 1 AND";
                    break;
                case Schedule_Items.Surgeries:
                    item = "EventType.Surgery = 1 AND";
                    break;
                case Schedule_Items.All_Other_Appointments:
                    item = "((PatientAppointments.EventTypeId <= 0) OR(EventType.Consult = 0 AND EventType.Surgery = 0 AND EventType.Proc = 0) ) AND";
                    break;
                case Schedule_Items.Total_Appointments:
                    item = "";
                    break;
            }

            string smt = string.Empty;
            // Scheduled_Any_Date pairs with the empty sqlSched, and Scheduled_Date_Range pairs
            // with sqlCancelJust. This mirrors the Sched and CancelJust columns of the count
            // table.
            if (scheduleColumn == Schedule_Columns.Scheduled_Any_Date)
            {
                // The ORDER BY names output aliases that exist only after COUNT(*) is swapped for
                // the column list below.
                smt = sqlCommand.Replace("?Item", item) + sqlSched + " ORDER BY ApptDate, Provider, Facility, PatientName";
            }
            else if (scheduleColumn == Schedule_Columns.Scheduled_Date_Range)
            {
                smt = sqlCommand.Replace("?Item", item) + sqlCancelJust + " ORDER BY ApptDate, Provider, Facility, PatientName";
            }
            else if (scheduleColumn == Schedule_Columns.Completed_Num)
            {
                smt = sqlCommand.Replace("?Item", item) + sqlCheck + " ORDER BY ApptDate, Provider, Facility, PatientName";
            }
            else if (scheduleColumn == Schedule_Columns.Cancelled_Num)
            {
                smt = sqlCommand.Replace("?Item", item) + sqlCancel + " ORDER BY ApptDate, Provider, Facility, PatientName";
            }
            else if (scheduleColumn == Schedule_Columns.No_Show_Num)
            {
                smt = sqlCommand.Replace("?Item", item) + sqlNoShow + " ORDER BY ApptDate, Provider, Facility, PatientName";
            }

            if (smt != string.Empty)//Replace "COUNT(*) AS CountTemp" to the other
            {
                // IFNULL guards cover the LEFT JOIN to EventType, where an appointment with no
                // matching type yields NULL flags and name. Flag columns are rendered as 'yes' or
                // an empty string.
                string selectCommand = @"PatientAppointments.ApptId AS ApptId,
                                        PatientAppointments.CreateDate AS CreateDate,
                                        PatientAppointments.ApptDate AS ApptDate,
                                        IFNULL(EventType.Name, '') AS ApptType,
                                        PatientAppointments.Reason AS ApptReason,
                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                        Patients.DOB AS PatientDOB,
                                        PatientAppointments.Provider AS Provider,
                                        PatientAppointments.Facility AS Facility,
                                        IF( IFNULL(EventType.Consult, 0) = 1, 'yes', '') AS Consult,
                                        IF( IFNULL(EventType.Proc, 0) = 1 OR IFNULL(EventType.Surgery, 0), 'yes', '') AS ProcSurg,
                                        IF(PatientAppointments.CheckedOut = 1, 'yes', '') AS CheckedOut,
                                        IF(PatientAppointments.Cancelled = 1, 'yes', '') AS Cancelled,
                                        IF(PatientAppointments.NoShow = 1, 'yes', '') AS NoShow";
                // The swap works because the exact text "COUNT(*) AS CountTemp" appears once in
                // the query template.
                smt = smt.Replace("COUNT(*) AS CountTemp", selectCommand);
                // The dictionary keys match the ?dtStart and ?dtEnd placeholders left in the text.
                // They are supplied even when bAnyDate removed every date condition.
                Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?dtStart", dtStart }, { "?dtEnd", dtEnd } };
                return Client.GetDataTable(smt, parameters);
            }

            // Reached only when scheduleColumn was not one of the five handled values, so the
            // caller must allow a null table.
            return null;
        }

        /// <summary>
        /// Rebuilds a comma-separated id list from integers only, so that only digits and commas,
        /// or the word NULL, reach the IN clause.
        /// </summary>
        private static string SanitizeIdList(string ids)
        {
            // The callers only call this after checking for a non-empty list, so this branch is a
            // passthrough for null or empty input.
            if (string.IsNullOrEmpty(ids))
                return ids;
            List<string> validIds = new List<string>();
            foreach (string id in ids.Split(','))
            {
                int value;
                // Whitespace is trimmed first, then single quotes, so entries like " '12' " parse.
                // Entries that are not integers are dropped silently.
                if (int.TryParse(id.Trim().Trim('\''), out value))
                {
                    validIds.Add(value.ToString());
                }
            }
            // With no valid ids the result is "NULL", giving "IN (NULL)", which matches no rows.
            // For example, "a, b" filters everything out rather than leaving the SQL malformed.
            return validIds.Count > 0 ? string.Join(",", validIds) : "NULL";
        }
    }
}

/*
 * Extension methods that read the event type cache rows through IEventType and turn them into
 * single-value lookups, id lists and DataSets for list views and combo boxes. Single-row lookups
 * go through GetById, and the name, treatment plan, check-in trigger and default duration getters
 * build on it, returning an empty string or 0 when no row is found. The list methods filter the
 * rows (most drop disabled ones), sort by Code and usually then by Name, and project each row into
 * an anonymous object passed to ToDataSet. GetForComboBoxByApptResourceId also reads the
 * EventTypeResources cache through obj.Client.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;

namespace JaltaLio.DataAccess.Cache
{
    public static class EventType
    {
        public static string GetNameById(this IEventType obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToString(row["Name"]);

            // An unknown id, or a missing or empty cache table, yields an empty string rather than
            // null.
            return "";
        }

        public static DataRow GetById(this IEventType obj, int id)
        {
            // Returns null when the table is null or has no rows. Otherwise Rows.Find matches id
            // against the table's primary key: it throws MissingPrimaryKeyException if the table
            // has none and returns null when no row matches.
            DataTable tbl = obj.GetCacheDataTable();
            if (tbl != null && tbl.Rows.Count > 0)
                return tbl.Rows.Find(id);

            return null;
        }

        public static DataSet GetForListView(this IEventType obj, bool bShowDisabled)
        {
            // With bShowDisabled true every row is kept; otherwise rows with disabled set are
            // dropped. appttype 0, 1 and 2 map to Appointment, Procedure and Office, and any other
            // value maps to an empty string. Column names differ in case ("Code" and "code"),
            // which DataRow tolerates because a name lookup falls back to a case-insensitive
            // match.
            return obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["disabled"])).OrderBy(row => row["Code"]).ThenBy(row => row["Name"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["eventtypeid"]),
                code = Convert.ToString(row["code"]),
                name = Convert.ToString(row["name"]),
                appttype = (Convert.ToInt32(row["appttype"]) == 0 ? "Appointment" : (Convert.ToInt32(row["appttype"]) == 1 ? "Procedure" : (Convert.ToInt32(row["appttype"]) == 2 ? "Office" : ""))),
                disabled = Convert.ToBoolean(row["disabled"])
            }).ToDataSet();
        }

        public static DataSet GetForListViewByType(this IEventType obj, bool bIsPatientAppt)
        {
            // Patient appointments select appttype 0 and all others select appttype 2, so type 1
            // rows never appear here. Disabled rows are always excluded. For example, code A1 and
            // name Exam give the text "A1 - Exam".
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["disabled"]) && Convert.ToInt32(row["appttype"]) == (bIsPatientAppt ? 0 : 2)).OrderBy(row => row["Code"]).ThenBy(row => row["Name"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["eventtypeid"]),
                text = string.Format("{0} - {1}", Convert.ToString(row["code"]), Convert.ToString(row["name"]))
            }).ToDataSet();
        }

        public static DataSet GetForListViewByIds(this IEventType obj, List<int> nIdsToInclude, List<int> nIdsToExclude)
        {
            // A null list turns its filter off. An empty include list therefore yields no rows,
            // while an empty exclude list excludes nothing. Unlike the sibling methods,
            // eventtypeid is emitted as a string.
            return obj.GetCacheDataRows().Where(row =>
            (!Convert.ToBoolean(row["Disabled"]))
            && ((nIdsToInclude == null) || (nIdsToInclude.Contains(Convert.ToInt32(row["eventtypeid"]))))
            && ((nIdsToExclude == null) || (!nIdsToExclude.Contains(Convert.ToInt32(row["eventtypeid"]))))).OrderBy(row => row["Code"]).ThenBy(row => row["Name"]).Select(row => new
            {
                eventtypeid = Convert.ToString(row["eventtypeid"]),
                text = Convert.ToString(row["code"]) + " - " + Convert.ToString(row["name"])
            }).ToDataSet();
        }

        public static DataSet GetForMyAppointmentNOW(this IEventType obj)
        {
            // Because the second clause already implies disabled, the filter amounts to keeping
            // rows that are enabled or have SyncToMyApptNow set.
            return obj.GetCacheDataRows().Where(row =>
            (!Convert.ToBoolean(row["disabled"]))
            || (Convert.ToBoolean(row["disabled"]) && Convert.ToBoolean(row["SyncToMyApptNow"]))).OrderBy(row => row["Code"]).ThenBy(row => row["Name"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                SyncToMyAppointmentNow = Convert.ToBoolean(row["SyncToMyApptNow"]),
                Name = Convert.ToString(row["Name"]),
                RequireCreditCard = Convert.ToBoolean(row["RequireCreditCard"])
            }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IEventType obj, int nType, int nType2 = -1, bool nIsTeleHealthType = false, int nEventTypeId = -1, bool bIsTeleHealthEnabled = false)
        {
            // nType2 of -1 matches ApptType against nType alone; otherwise either type matches.
            // Telehealth rows are restricted only when their flag differs from
            // bIsTeleHealthEnabled. For example, with bIsTeleHealthEnabled false, a telehealth row
            // with id 7 is kept only when nIsTeleHealthType is true and nEventTypeId is 7. Rows
            // without TeleHealth always pass this test.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && (nType2 == -1 ? Convert.ToInt32(row["ApptType"]) == nType : Convert.ToInt32(row["ApptType"]) == nType || Convert.ToInt32(row["ApptType"]) == nType2)
            && (Convert.ToBoolean(row["TeleHealth"]) && Convert.ToBoolean(row["TeleHealth"]) != bIsTeleHealthEnabled ? nIsTeleHealthType ? Convert.ToInt32(row["EventTypeId"]) == nEventTypeId : false : true)
            ).OrderBy(row => row["Code"]).ThenBy(row => row["name"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                comboBoxText = string.Format("{0} - {1}", Convert.ToString(row["code"]), Convert.ToString(row["name"]))
            }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IEventType obj)
        {
            // There is no Name tiebreak here. Rows sharing a Code keep the order in which OrderBy
            // receives them, because OrderBy is a stable sort.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Code"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                comboBoxText = string.Format("{0} - {1}", Convert.ToString(row["code"]), Convert.ToString(row["name"]))
            }).ToDataSet();
        }

        public static DataSet GetForComboBoxReportAnalysis(this IEventType obj)
        {
            // Uses the same filter and order as the parameterless GetForComboBox, but the text is
            // the name alone.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Code"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                comboBoxText = Convert.ToString(row["name"])
            }).ToDataSet();
        }

        public static DataTable GetAll(this IEventType obj)
        {
            // Disabled rows are included, and the result is a DataTable rather than a DataSet.
            return obj.GetCacheDataRows().OrderBy(row => row["Code"]).ToDataTable();
        }

        public static List<int> GetIdsWhereReminderIsSent(this IEventType obj)
        {
            // Every row whose ApptType is not 2 is counted, including disabled rows.
            return obj.GetCacheDataRows().Where(row => !(Convert.ToInt32(row["ApptType"]) == 2)).Select(row => Convert.ToInt32(row["EventTypeId"])).ToList();
        }

        public static List<int> GetIdsNonDisabled(this IEventType obj)
        {
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).Select(row => Convert.ToInt32(row["EventTypeId"])).ToList();
        }

        public static int GetTreatmentPlanIdById(this IEventType obj, int id)
        {
            // A missing row yields 0, the same value a stored 0 gives.
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToInt32(row["TreatmentPlanId"]);

            return 0;
        }

        public static int GetCheckinTriggerIdById(this IEventType obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToInt32(row["checkintriggerid"]);

            return 0;
        }
        public static int GetDefaultDurationByIdCache(this IEventType obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToInt32(row["DefaultDuration"]);

            return 0;
        }

        public static DataSet GetForComboBoxByApptResourceId(this IEventType obj, List<int> nApptResourceIds, int nType, int nType2 = -1, bool nIsTeleHealthType = false, int nEventTypeId = -1, bool bIsTeleHealthEnabled = false)
        {
            // Each EventTypeResources row linked to any requested resource contributes its
            // EventTypeId, so an id appears once per matching link row.
            var allIds = obj.Client.EventTypeResources.GetCacheDataRows().Where(rowEventTypeResources => nApptResourceIds.Contains(Convert.ToInt32(rowEventTypeResources["ApptResourceId"]))).Select(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"])).ToList();
            // An event type counts as common when its id occurs as many times as there are
            // requested resources. For example, resources [3,5] with links (3,E1), (5,E1) and
            // (3,E2) give E1 twice and E2 once, so only E1 remains. A duplicated resource id such
            // as [3,3] raises the required count to 2, while each link row still contributes only
            // once.
            var commonIds = allIds.GroupBy(x => x).Where(g => g.Count() == nApptResourceIds.Count()).Select(y => y.Key).ToList();

            // Apart from the commonIds restriction, this filter and ordering match the first
            // GetForComboBox overload.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) && commonIds.Contains(Convert.ToInt32(row["EventTypeId"])) && (nType2 == -1 ? Convert.ToInt32(row["ApptType"]) == nType : Convert.ToInt32(row["ApptType"]) == nType || Convert.ToInt32(row["ApptType"]) == nType2)
            && (Convert.ToBoolean(row["TeleHealth"]) && Convert.ToBoolean(row["TeleHealth"]) != bIsTeleHealthEnabled ? nIsTeleHealthType ? Convert.ToInt32(row["EventTypeId"]) == nEventTypeId : false : true)).OrderBy(row => row["Code"]).ThenBy(row => row["name"]).Select(row => new
            {
                EventTypeId = Convert.ToInt32(row["EventTypeId"]),
                comboBoxText = string.Format("{0} - {1}", Convert.ToString(row["code"]), Convert.ToString(row["name"]))
            }).ToDataSet();
        }
    }
}

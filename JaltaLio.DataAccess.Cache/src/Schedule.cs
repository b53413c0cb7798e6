/*
 * Extension methods over ISchedule answer schedule queries from in-memory cached tables, which
 * DataAccessCacheObject supplies, without a database round trip. GetById does a primary-key
 * lookup. GetByRange keeps the schedules that overlap a date window and match the resource and
 * facility filters. It then left-joins them to their linked appointment resources and facilities
 * and returns one row per schedule as a DataSet. The ArrayList overload only converts its lists
 * and delegates to the List<Int32> overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Schedule
    {
        public static DataRow GetById(this ISchedule obj, Int32 id)
        {
            // An absent or empty cached table yields null instead of a lookup; Rows.Find relies on
            // the cached table having a primary key on the id column.
            var tblCache = DataAccessCacheObject.GetCacheDataTable(obj);
            if (tblCache != null && tblCache.Rows.Count > 0)
            {
                return tblCache.Rows.Find(id);
            }
            return null;
        }

        public static DataSet GetByRange(this ISchedule obj, DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResourceIds, ArrayList lstFacilityIds)
        {
            // A null list stays null, which the filter treats as no restriction; Cast<Int32>
            // throws if any element is not a boxed Int32.
            var apptResourceRelations = lstResourceIds == null ? null : lstResourceIds.Cast<Int32>().ToList();
            var facilityRelations = lstFacilityIds == null ? null : lstFacilityIds.Cast<Int32>().ToList();
            return Schedule.GetByRange(obj, dtStartDate, dtEndDate, apptResourceRelations, facilityRelations);
        }

        /// <summary>
        /// Each left join uses DefaultIfEmpty, so a schedule with no links or only disabled
        /// resources or facilities still survives with null partners, and GroupBy on the schedule
        /// row folds the joined combinations back into one entry per schedule.
        /// </summary>
        public static DataSet GetByRange(this ISchedule obj, DateTime dtStartDate, DateTime dtEndDate, List<Int32> nApptResourceIds, List<Int32> nFacilityIds)
        {
            // These lookups return null for a null or empty id list, which the filter below never
            // touches because the null and Count == 0 checks short-circuit first.
            var nApptResourceScheduleIds = obj.Client.ScheduleApptResources.GetScheduleIdsByApptResourceIds(nApptResourceIds);
            var nFacilityScheduleIds = obj.Client.ScheduleFacilities.GetScheduleIdsByFacilityIds(nFacilityIds);
            // Overlap test treats a null EndDate as open-ended and a null StartDate as unbounded,
            // e.g. a 1 Jan–10 Jan schedule matches a 5 Jan–20 Jan window since 10 Jan >= 5 Jan and
            // 20 Jan >= 1 Jan; a resource or facility filter passes when empty, when the All flag
            // is set, or when the schedule id is linked to a requested id.
            var tableResult = DataAccessCacheObject.GetCacheDataRows(obj).Where(row =>
                    (row["EndDate"] == DBNull.Value ? DateTime.MaxValue : Convert.ToDateTime(row["EndDate"])) >= dtStartDate
                 && dtEndDate >= (row["StartDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row["StartDate"]))
                 && (nApptResourceIds == null || (nApptResourceIds.Count == 0 || Convert.ToBoolean(row["AllApptResources"]) || nApptResourceScheduleIds.Contains(Convert.ToInt32(row["Id"]))))
                 && (nFacilityIds == null || nFacilityIds.Count == 0 || Convert.ToBoolean(row["AllFacilities"]) || nFacilityScheduleIds.Contains(Convert.ToInt32(row["Id"])))
             )
                .SelectMany(row => DataAccessCacheObject.GetCacheDataRows(obj.Client.ScheduleApptResources).Where(rowScheduleApptResources => Convert.ToInt32(row["Id"]) == Convert.ToInt32(rowScheduleApptResources["ScheduleId"])).DefaultIfEmpty(), (row, rowScheduleApptResources) => new { row = row, rowScheduleApptResources = rowScheduleApptResources })
                .SelectMany(a => DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources).Where(rowApptResources =>
                    a.rowScheduleApptResources != null && Convert.ToInt32(a.rowScheduleApptResources["ApptResourceId"]) == Convert.ToInt32(rowApptResources["ApptResourceId"]) && !Convert.ToBoolean(rowApptResources["Disabled"])).DefaultIfEmpty(), (a, rowApptResources) => new { a = a , rowApptResources = rowApptResources })
                .SelectMany(a => DataAccessCacheObject.GetCacheDataRows(obj.Client.ScheduleFacilities).Where(rowScheduleFacilities => Convert.ToInt32(a.a.row["Id"]) == Convert.ToInt32(rowScheduleFacilities["ScheduleId"])).DefaultIfEmpty(), (a, rowScheduleFacilities) => new { a = a, rowScheduleFacilities = rowScheduleFacilities })
                .SelectMany(a => DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities).Where(rowServiceFacilities =>
                    a.rowScheduleFacilities != null && Convert.ToInt32(a.rowScheduleFacilities["FacilityId"]) == Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]) && !Convert.ToBoolean(rowServiceFacilities["Disabled"])).DefaultIfEmpty(), (a, rowServiceFacilities) => new { a = a, rowServiceFacilities = rowServiceFacilities })
                .GroupBy(a => a.a.a.a.row,
                    a => new { Id = Convert.ToInt32(a.a.a.a.row["Id"]), ApptResources = a.a.a.rowApptResources, ServiceFacilities = a.rowServiceFacilities })
                .OrderByDescending(g => g.Key["ModifiedDate"])
                .Select(g => new
                {
                    Id = Convert.ToInt32(g.Key["Id"]),
                    StartDate = g.Key["StartDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(g.Key["StartDate"]),
                    EndDate = g.Key["EndDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(g.Key["EndDate"]),
                    Closed = Convert.ToBoolean(g.Key["Closed"]),
                    StartTime = Convert.ToDateTime(g.Key["StartTime"]),
                    EndTime = Convert.ToDateTime(g.Key["EndTime"]),
                    PatternFrequency = Convert.ToInt32(g.Key["PatternFrequency"]),
                    PatternType = Convert.ToInt32(g.Key["PatternType"]),
                    PatternDaysOfWeek = Convert.ToInt32(g.Key["PatternDaysOfWeek"]),
                    PatternDayOfMonth = Convert.ToInt32(g.Key["PatternDayOfMonth"]),
                    PatternMonthOfYear = Convert.ToInt32(g.Key["PatternMonthOfYear"]),
                    PatternOccurrenceInMonth = Convert.ToInt32(g.Key["PatternOccurrenceInMonth"]),
                    PatternInterval = Convert.ToInt32(g.Key["PatternInterval"]),
                    ModifiedDate = Convert.ToDateTime(g.Key["ModifiedDate"]),
                    AllApptResources = Convert.ToBoolean(g.Key["AllApptResources"]),
                    ApptResources = String.Join(",", g.Select(q => q.ApptResources == null ? "" : q.ApptResources["ApptResourceId"])),
                    AllFacilities = Convert.ToBoolean(g.Key["AllFacilities"]),
                    ServiceFacilities = String.Join(",", g.Select(q => q.ServiceFacilities == null ? "" : q.ServiceFacilities["ServiceFacilityId"]))
                })
                .ToDataSet();

            // Rows come out newest ModifiedDate first. Because the resource and facility joins
            // multiply, a schedule linked to resources 3 and 5 and facilities 7 and 8 yields
            // ApptResources "3,3,5,5" and ServiceFacilities "7,8,7,8"; null partners contribute
            // empty entries.
            return tableResult;
        }
    }
}

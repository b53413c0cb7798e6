/*
 * Reads and writes schedule rows and keeps their link rows to appointment resources and facilities
 * in step. Reads go through Client, either as the named cached "Schedule" set or as a date-range
 * query built per call. Each write runs its SQL statement first. It then refreshes the cached
 * "Schedule" data set and clears that key in the optional cache client. Finally it changes the
 * links through Client.ScheduleFacilities and Client.ScheduleApptResources. Update replaces all
 * links by deleting them and then inserting the given lists, and Delete removes the links before
 * the schedule row.
 */
using MySql.Data.MySqlClient;
using JaltaLio.Tracing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class Schedule : DataAccessObject, ISchedule
    {
        /// <summary>
        /// Returns the whole named "Schedule" data set from Client, with no date or id filtering.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Schedule");
        }

        /// <summary>
        /// Converts the untyped lists to List&lt;int&gt; and hands them to the typed overload. A
        /// null list stays null, which means no filter there. Cast&lt;int&gt; throws
        /// InvalidCastException on the first element that is not a boxed int.
        /// </summary>
        public DataSet GetByRange(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResourceIds, ArrayList lstFacilityIds)
        {
            var nApptResourceIds = lstResourceIds == null ? null : lstResourceIds.Cast<int>().ToList();
            var nFacilityIds = lstFacilityIds == null ? null : lstFacilityIds.Cast<int>().ToList();

            return GetByRange(dtStartDate, dtEndDate, nApptResourceIds, nFacilityIds);
        }

        // returns apptresourceids, facilityids as comma separated strings
        public DataSet GetByRange(DateTime dtStartDate, DateTime dtEndDate, List<int> nApptResourceIds, List<int> nFacilityIds)
        {
            // A row is kept unless it ends before the start date or starts after the end date. A
            // null EndDate or StartDate counts as open-ended. For a range of Mar 1 to Mar 31, a
            // schedule ending Feb 28 is dropped, but one with a null EndDate is kept. Disabled
            // resources and facilities fail their join condition, so they are left out of the
            // comma lists. A schedule needs AllApptResources or at least one enabled linked
            // resource. GROUP BY gives one row per schedule, newest ModifiedDate first.
            const string SCHEDULE_QUERY = @"
                SELECT Schedule.Id, Schedule.StartDate, Schedule.EndDate, Schedule.Closed, Schedule.StartTime, Schedule.EndTime,
                    Schedule.patternfrequency, Schedule.patterntype, Schedule.patterndaysofweek, Schedule.patterndayofmonth,
                    Schedule.patternmonthofyear, Schedule.patternoccurrenceinmonth, Schedule.patterninterval, Schedule.ModifiedDate,
                    Schedule.AllApptResources, GROUP_CONCAT(DISTINCT ApptResources.ApptResourceId ORDER BY ApptResources.ApptResourceId SEPARATOR ',') AS ApptResourceIds,
                    Schedule.AllFacilities, GROUP_CONCAT(DISTINCT ServiceFacilities.ServiceFacilityId ORDER BY ServiceFacilities.ServiceFacilityId SEPARATOR ',') AS FacilityIds
                FROM Schedule
                    LEFT JOIN ScheduleApptResources ON Schedule.Id = ScheduleApptResources.ScheduleId
                    LEFT JOIN ApptResources ON ScheduleApptResources.ApptResourceId = ApptResources.ApptResourceid AND ApptResources.Disabled = 0
                    LEFT JOIN ScheduleFacilities ON Schedule.Id = ScheduleFacilities.ScheduleId
                    LEFT JOIN ServiceFacilities ON ScheduleFacilities.FacilityId = ServiceFacilities.ServiceFacilityId AND ServiceFacilities.Disabled = 0
                WHERE NOT (IFNULL(Schedule.EndDate, '9999-12-31') < DATE(?startDate) OR ?endDate < IFNULL(Schedule.StartDate, '0000-00-00'))
                    AND (Schedule.AllApptResources = 1 OR IFNULL(ApptResources.ApptResourceId, 0) > 0)
                GROUP BY Schedule.Id
                ORDER BY Schedule.ModifiedDate DESC";
            string query = SCHEDULE_QUERY;

            // The filter is spliced in by replacing the text "WHERE" with a predicate ending in
            // AND, so the base conditions still follow it. The ids are ints, so [3,7] becomes "IN
            // (3,7)". A null or empty list adds no filter.
            if (nApptResourceIds != null && nApptResourceIds.Count > 0) {
                var commaSeparatedIds = string.Join(",", nApptResourceIds.Select(o => o.ToString()).ToArray());
                string resourcesPredicate = string.Format("WHERE (Schedule.AllApptResources OR Schedule.Id IN (SELECT ScheduleId FROM ScheduleApptResources WHERE ApptResourceid IN ({0}))) AND", commaSeparatedIds);
                query = query.Replace("WHERE", resourcesPredicate);
            }

            // Works the same way for facilities: a schedule passes if AllFacilities is set or it
            // is linked to any listed facility id.
            if (nFacilityIds != null && nFacilityIds.Count > 0) {
                var commaSeparatedIds = string.Join(",", nFacilityIds.Select(o => o.ToString()).ToArray());
                string resourcesPredicate = string.Format("WHERE (Schedule.AllFacilities OR Schedule.Id IN (SELECT ScheduleId FROM ScheduleFacilities WHERE FacilityId IN ({0}))) AND", commaSeparatedIds);
                query = query.Replace("WHERE", resourcesPredicate);
            }

            // Only the two dates are bound as parameters. The start date is cut to a date by
            // DATE(), while the end date is compared as given.
            var dict = new Dictionary<String, Object>()
            {
                { "?startDate", dtStartDate },
                { "?endDate", dtEndDate }
            };
            return Client.GetDataSet(query, dict);
        }

        /// <summary>
        /// The database sets modifieddate with NOW(). The value returned by Client.Execute is used
        /// as the new schedule id, both for the link inserts and as the result.
        /// </summary>
        public int Insert(DateTime? dtStartDate, DateTime? dtEndDate, bool bClosed, DateTime dtStartTime, DateTime dtEndTime, int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear, int nPatternoccurrenceinmonth, int nPatterninterval, bool bAllApptResources, bool bAllFacilities, List<int> lScheduleFacilityIds, List<int> lScheduleApptResourceIds)
        {
            string query = "INSERT INTO schedule (StartDate, EndDate, Closed, StartTime, EndTime, patternfrequency, patterntype, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterninterval, modifieddate, AllApptResources, AllFacilities) VALUES (?StartDate, ?EndDate, ?Closed, ?StartTime, ?EndTime, ?patternfrequency, ?patterntype, ?patterndaysofweek, ?patterndayofmonth, ?patternmonthofyear, ?patternoccurrenceinmonth, ?patterninterval, NOW(), ?AllApptResources, ?AllFacilities);";
            var dict = new Dictionary<string, object>()
            {
                { "?StartDate", dtStartDate },
                { "?EndDate", dtEndDate },
                { "?Closed", bClosed },
                { "?StartTime", dtStartTime },
                { "?EndTime", dtEndTime },
                { "?patternfrequency", nPatternfrequency },
                { "?patterntype", nPatterntype },
                { "?patterndaysofweek", nPatterndaysofweek },
                { "?patterndayofmonth", nPatterndayofmonth },
                { "?patternmonthofyear", nPatternmonthofyear },
                { "?patternoccurrenceinmonth", nPatternoccurrenceinmonth },
                { "?patterninterval", nPatterninterval },
                { "?AllApptResources", bAllApptResources },
                { "?AllFacilities", bAllFacilities }
            };
            int nId = Client.Execute(query, dict);

            // The schedule caches are refreshed before the link inserts, and the link classes
            // refresh their own caches.
            Client.DataSetCaching.Update("Schedule");
            Client.CacheClient?.ClearCache("Schedule");

            // For appointment resources, a null or empty list writes no link rows.
            Client.ScheduleFacilities.Insert(nId, lScheduleFacilityIds);
            Client.ScheduleApptResources.Insert(nId, lScheduleApptResourceIds);

            return nId;
        }

        public void Update(int nId, DateTime? dtStartDate, DateTime? dtEndDate, bool bClosed, DateTime dtStartTime, DateTime dtEndTime, int nPatternfrequency, int nPatterntype, int nPatterndaysofweek, int nPatterndayofmonth, int nPatternmonthofyear, int nPatternoccurrenceinmonth, int nPatterninterval, bool bAllApptResources, bool bAllFacilities, List<int> lScheduleFacilityIds, List<int> lScheduleApptResourceIds)
        {
            string query = "UPDATE schedule SET StartDate = ?StartDate, EndDate = ?EndDate, Closed = ?Closed, StartTime = ?StartTime, EndTime = ?EndTime, patternfrequency = ?patternfrequency, patterntype = ?patterntype, patterndaysofweek = ?patterndaysofweek, patterndayofmonth = ?patterndayofmonth, patternmonthofyear = ?patternmonthofyear, patternoccurrenceinmonth = ?patternoccurrenceinmonth, patterninterval = ?patterninterval, AllApptResources = ?AllApptResources, AllFacilities = ?AllFacilities WHERE Id = ?Id;";
            var dict = new Dictionary<string, object>()
            {
                { "?StartDate", dtStartDate },
                { "?EndDate", dtEndDate },
                { "?Closed", bClosed },
                { "?StartTime", dtStartTime },
                { "?EndTime", dtEndTime },
                { "?patternfrequency", nPatternfrequency },
                { "?patterntype", nPatterntype },
                { "?patterndaysofweek", nPatterndaysofweek },
                { "?patterndayofmonth", nPatterndayofmonth },
                { "?patternmonthofyear", nPatternmonthofyear },
                { "?patternoccurrenceinmonth", nPatternoccurrenceinmonth },
                { "?patterninterval", nPatterninterval },
                { "?AllApptResources", bAllApptResources },
                { "?AllFacilities", bAllFacilities },
                { "?Id", nId }
            };
            Client.Execute(query, dict);

            Client.DataSetCaching.Update("Schedule");
            Client.CacheClient?.ClearCache("Schedule");

            // Links are replaced wholesale: every existing row for the id is deleted, then the
            // given lists are inserted. Passing a null or empty resource list therefore leaves the
            // schedule with no resource links.
            Client.ScheduleFacilities.Delete(nId);
            Client.ScheduleApptResources.Delete(nId);

            Client.ScheduleFacilities.Insert(nId, lScheduleFacilityIds);
            Client.ScheduleApptResources.Insert(nId, lScheduleApptResourceIds);
        }

        /// <summary>
        /// Removes the link rows then the schedule; callers must not expect cascading to do the
        /// first part.
        /// </summary>
        public void Delete(int nId)
        {
            // Delete Schedule Facilities and Schedule ApptResources first because foreign keys dont have delete cascade
            Client.ScheduleFacilities.Delete(nId);
            Client.ScheduleApptResources.Delete(nId);

            var query = "DELETE FROM schedule WHERE Id = ?scheduleid;";
            var dict = new Dictionary<string, object>()
            {
                { "?scheduleid", nId }
            };
            Client.Execute(query, dict);

            // The caches are refreshed only after the link rows and the schedule row have both
            // been deleted.
            Client.DataSetCaching.Update("Schedule");
            Client.CacheClient?.ClearCache("Schedule");
        }
    }
}

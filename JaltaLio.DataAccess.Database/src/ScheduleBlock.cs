/*
 * ENTITY
 * DataAccessDatabase
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Reads, writes and migrates schedule blocks in the ScheduleBlock table and its link tables
    /// for resources, facilities and event types, through the inherited Client. Every write ends
    /// with the same two cache calls keyed "ScheduleBlock", so cached schedule-block data is
    /// refreshed after each change. GetByRange builds one grouped query per block and returns
    /// related ids as comma-separated strings. Migrate runs two one-time passes over rows whose
    /// EndDate holds a fixed date. The first pass computes a real end date from an occurrence
    /// count. The second pass cuts blocks into dated copies around their exception dates and their
    /// added dates, using the recurrence helpers at the end of the class.
    /// </summary>
    public class ScheduleBlock : DataAccessObject, IScheduleBlock, IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Loads the whole table through the client's named data-set lookup under the name
        /// "ScheduleBlock", the same key every write method here passes to the cache calls.
        /// </summary>
        public DataSet Get()
        {
            return base.Client.GetDataSetByName("ScheduleBlock", null, null);
        }

        /// <summary>
        /// Adapter for untyped lists: converts both lists to List&lt;int&gt; and hands them to the
        /// typed overload, keeping null as null so that filter stays off.
        /// </summary>
        public DataSet GetByRange(DateTime? dtStartDate, DateTime? dtEndDate, ArrayList lstResourceIds, ArrayList lstFacilityIds)
        {
            // Cast<int> throws InvalidCastException if any element is not a boxed int, before any
            // query runs.
            List<int> lstValidResourceIds = lstResourceIds == null ? null : lstResourceIds.Cast<int>().ToList();
            List<int> lstValidFacilities = lstFacilityIds == null ? null : lstFacilityIds.Cast<int>().ToList();
            return GetByRange(dtStartDate, dtEndDate, lstValidResourceIds, lstValidFacilities);
        }

        /// <summary>
        /// Returns one row per block whose date span overlaps the requested range, optionally
        /// narrowed to blocks linked to given resources or facilities. An empty or null id list
        /// adds no filter.
        /// </summary>
        public DataSet GetByRange(DateTime? dtStartDate, DateTime? dtEndDate, List<int> nApptResourceIds, List<int> nFacilityIds)
        {
            // The four LEFT JOINs multiply rows per block (resources × facilities × event types ×
            // exceptions), so each GROUP_CONCAT uses DISTINCT to collapse the duplicates. A null
            // block or parameter date is replaced by a far past or far future bound, so open ends
            // always overlap. For a range Mar 1–Mar 31, a block starting Apr 1 passes the DATE_ADD
            // test and one starting Apr 2 does not.
            string strQuery = @"
                SELECT ScheduleBlock.Id, ScheduleBlock.StartDate, ScheduleBlock.EndDate, ScheduleBlock.Name, ScheduleBlock.StartTime, ScheduleBlock.EndTime, 
                    ScheduleBlock.TimeSlotColor, ScheduleBlock.patternfrequency, ScheduleBlock.patterntype, ScheduleBlock.patterndaysofweek, 
                    ScheduleBlock.patterndayofmonth, ScheduleBlock.patternmonthofyear, ScheduleBlock.patternoccurrenceinmonth, ScheduleBlock.patterninterval, 
                    ScheduleBlock.AllApptResources, GROUP_CONCAT(DISTINCT ApptResources.ApptResourceId ORDER BY ApptResources.ApptResourceId SEPARATOR ',') AS ApptResourceIds,
                    ScheduleBlock.AllFacilities, GROUP_CONCAT(DISTINCT ServiceFacilities.ServiceFacilityId ORDER BY ServiceFacilities.ServiceFacilityId SEPARATOR ',') AS FacilityIds,
                    ScheduleBlock.OverrideAllowed, GROUP_CONCAT(DISTINCT EventType.EventTypeId ORDER BY EventType.EventTypeId SEPARATOR ',') AS EventTypeIds,
                    ScheduleBlock.InMyAppointmentNow,
                    GROUP_CONCAT(DISTINCT ApptResources.`resourcename` ORDER BY ApptResources.`resourcename` SEPARATOR ', ') AS Resource,
                    IFNULL(GROUP_CONCAT(DISTINCT ScheduleBlockExceptions.ExceptionDate ORDER BY ScheduleBlockExceptions.ExceptionDate SEPARATOR ','), '') AS ExceptionDate
                FROM ScheduleBlock
                    LEFT JOIN ScheduleBlockApptResources ON ScheduleBlock.Id = ScheduleBlockApptResources.ScheduleBlockId
                    LEFT JOIN ApptResources ON ScheduleBlockApptResources.ApptResourceId = ApptResources.ApptResourceid AND ApptResources.Disabled = 0
                    LEFT JOIN ScheduleBlockFacilities ON ScheduleBlock.Id = ScheduleBlockFacilities.ScheduleBlockId
                    LEFT JOIN ServiceFacilities ON ScheduleBlockFacilities.FacilityId = ServiceFacilities.ServiceFacilityId AND ServiceFacilities.Disabled = 0
                    LEFT JOIN ScheduleBlockEventTypes ON ScheduleBlock.Id = ScheduleBlockEventTypes.ScheduleBlockId
                    LEFT JOIN EventType ON ScheduleBlockEventTypes.EventTypeId = EventType.EventTypeId AND EventType.Disabled = 0
                    LEFT JOIN ScheduleBlockExceptions ON ScheduleBlock.Id = ScheduleBlockExceptions.ScheduleBlockId
                WHERE 1=1
                    AND NOT (IFNULL(ScheduleBlock.EndDate, '9999-12-31') < DATE(IFNULL(?startdate, '0000-00-00')) OR DATE_ADD(IFNULL(?enddate, '9999-12-30'), INTERVAL 1 DAY) < IFNULL(ScheduleBlock.StartDate, '0000-00-00'))
                    AND (ScheduleBlock.AllApptResources = 1 OR IFNULL(ApptResources.ApptResourceId, 0) > 0)
                GROUP BY ScheduleBlock.Id;";

            // The id filter is added as literal SQL text rather than as a parameter, with the ids
            // written into an IN list.
            if (nApptResourceIds != null && nApptResourceIds.Count > 0)
            {
                // For ids [3, 7] this gives "3,7", so the subquery reads "ApptResourceid IN
                // (3,7)".
                string strValues = string.Join(",", nApptResourceIds.Select(o => o.ToString()).ToArray());
                string strReplace = string.Format("WHERE (ScheduleBlock.AllApptResources OR ScheduleBlock.Id IN (SELECT ScheduleBlockId FROM ScheduleBlockApptResources WHERE ApptResourceid IN ({0}))) AND", strValues);
                // String.Replace rewrites the text "WHERE", putting the new condition followed by
                // AND in front of "1=1".
                strQuery = strQuery.Replace("WHERE", strReplace);
            }
            // Same technique for facilities: a block passes if it is flagged for all facilities or
            // has a link row for one of the ids.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                string strValues = string.Join(",", nFacilityIds.Select(o => o.ToString()).ToArray());
                string strReplace = string.Format("WHERE (ScheduleBlock.AllFacilities OR ScheduleBlock.Id IN (SELECT ScheduleBlockId FROM ScheduleBlockFacilities WHERE FacilityId IN ({0}))) AND", strValues);
                strQuery = strQuery.Replace("WHERE", strReplace);
            }

            // Null dates are sent as parameters as they are; the IFNULL calls in the query turn
            // them into open bounds.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?startDate", dtStartDate},
                { "?endDate", dtEndDate}
            };
            // The query runs with the class's default timeout; the result is the grouped rows, not
            // a cached set.
            return base.Client.GetDataSet(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, null, null);
        }

        /// <summary>
        /// Inserts one block row with its dates, time slot, recurrence pattern fields and flags.
        /// Link rows for resources, facilities and event types are not written here.
        /// </summary>
        public int Insert(DateTime? dtStartDate,
                               DateTime? dtEndDate,
                               string strName,
                               DateTime dtStartTime,
                               DateTime dtEndTime,
                               string strTimeSlotColor,
                               int nPatternfrequency,
                               int nPatterntype,
                               int nPatterndaysofweek,
                               int nPatterndayofmonth,
                               int nPatternmonthofyear,
                               int nPatternoccurrenceinmonth,
                               int nPatterninterval,
                               bool bInMyAppointmentNow,
                               bool bOverrideAllowed,
                               bool bAllApptResources,
                               bool bAllFacilities)
        {
            // ModifiedDate is set by the database with NOW(), so it is never passed in.
            string strQuery = @"INSERT INTO scheduleblock (StartDate, EndDate, Name, StartTime, EndTime, TimeSlotColor, patternfrequency, patterntype, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterninterval, InMyAppointmentNow, OverrideAllowed, ModifiedDate, AllApptResources, AllFacilities)
                                                    VALUES (?StartDate, ?EndDate, ?Name, ?StartTime, ?EndTime, ?TimeSlotColor, ?patternfrequency, ?patterntype, ?patterndaysofweek, ?patterndayofmonth, ?patternmonthofyear, ?patternoccurrenceinmonth, ?patterninterval, ?InMyAppointmentNow, ?OverrideAllowed, NOW(), ?AllApptResources, ?AllFacilities)";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?StartDate", dtStartDate},
                {"?EndDate", dtEndDate},
                {"?Name", strName},
                {"?StartTime", dtStartTime},
                {"?EndTime", dtEndTime},
                {"?TimeSlotColor", strTimeSlotColor},
                {"?patternfrequency", nPatternfrequency},
                {"?patterntype", nPatterntype},                
                {"?patterndaysofweek", nPatterndaysofweek},
                {"?patterndayofmonth", nPatterndayofmonth},
                {"?patternmonthofyear", nPatternmonthofyear},
                {"?patternoccurrenceinmonth", nPatternoccurrenceinmonth},
                {"?patterninterval", nPatterninterval},
                {"?InMyAppointmentNow", bInMyAppointmentNow},
                {"?OverrideAllowed", bOverrideAllowed},
                {"?AllApptResources", bAllApptResources},
                {"?AllFacilities", bAllFacilities}
            };

            // Whatever Client.Execute returns is handed back as the result; insertByExceptions
            // uses the same call's result as the new row's id.
            int nScheduleBlocId = base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            // The cache refresh runs only after the write; if Execute throws, neither cache call
            // is made. CacheClient may be null, so its call is skipped then.
            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
            return nScheduleBlocId;
        }

        /// <summary>
        /// Overwrites every column of the row with the given id and stamps ModifiedDate. An id that
        /// matches no row changes nothing and raises no error here.
        /// </summary>
        public void Update(int nScheduleBlockId,
                               DateTime? dtStartDate,
                               DateTime? dtEndDate,
                               string strName,
                               DateTime dtStartTime,
                               DateTime dtEndTime,
                               string strTimeSlotColor,
                               int nPatternfrequency,
                               int nPatterntype,
                               int nPatterndaysofweek,
                               int nPatterndayofmonth,
                               int nPatternmonthofyear,
                               int nPatternoccurrenceinmonth,
                               int nPatterninterval,
                               bool bInMyAppointmentNow,
                               bool bOverrideAllowed,
                               bool bAllApptResources,
                               bool bAllFacilities)
        {
            // Only the block row is changed; its resource, facility and event type link rows stay
            // as they were.
            string strQuery = @"UPDATE scheduleblock SET StartDate=?StartDate, EndDate=?EndDate, Name=?Name, StartTime=?StartTime, EndTime=?EndTime, TimeSlotColor=?TimeSlotColor, patternfrequency=?patternfrequency, 
                                            patterntype=?patterntype, patterndaysofweek=?patterndaysofweek, patterndayofmonth=?patterndayofmonth, patternmonthofyear=?patternmonthofyear, patternoccurrenceinmonth=?patternoccurrenceinmonth, 
                                                patterninterval=?patterninterval, InMyAppointmentNow=?InMyAppointmentNow, OverrideAllowed=?OverrideAllowed, ModifiedDate=NOW(), AllApptResources = ?AllApptResources, AllFacilities = ?AllFacilities
                                WHERE id=?scheduleblockid";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?StartDate", dtStartDate},
                {"?EndDate", dtEndDate},
                {"?Name", strName},
                {"?StartTime", dtStartTime},
                {"?EndTime", dtEndTime},
                {"?TimeSlotColor", strTimeSlotColor},
                {"?patternfrequency", nPatternfrequency},
                {"?patterntype", nPatterntype},                
                {"?patterndaysofweek", nPatterndaysofweek},
                {"?patterndayofmonth", nPatterndayofmonth},
                {"?patternmonthofyear", nPatternmonthofyear},
                {"?patternoccurrenceinmonth", nPatternoccurrenceinmonth},
                {"?patterninterval", nPatterninterval},
                {"?InMyAppointmentNow", bInMyAppointmentNow},
                {"?OverrideAllowed", bOverrideAllowed},
                {"?scheduleblockid", nScheduleBlockId},
                {"?AllApptResources", bAllApptResources},
                {"?AllFacilities", bAllFacilities}
            };

            base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
        }

        /// <summary>
        /// Removes the block and all three kinds of link rows for the id, sent as one batch of four
        /// statements.
        /// </summary>
        public void Delete(int nScheduleBlockId)
        {
            // ScheduleBlockExceptions rows are not in this batch.
            string strQuery = @"DELETE FROM ScheduleBlock WHERE id = ?scheduleblockid;
                            DELETE FROM ScheduleBlockApptResources WHERE scheduleblockid = ?scheduleblockid;
                            DELETE FROM ScheduleBlockFacilities WHERE scheduleblockid = ?scheduleblockid;
                            DELETE FROM ScheduleBlockEventTypes WHERE scheduleblockid = ?scheduleblockid; ";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?scheduleblockid", nScheduleBlockId}
            };           
            
            base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
        }

        /// <summary>
        /// Removes only the link rows and keeps the block row itself, so the links can be written
        /// again for the same id.
        /// </summary>
        public void DeleteItems(int nScheduleBlockId)
        {
            string strQuery = @"DELETE FROM ScheduleBlockApptResources WHERE scheduleblockid = ?scheduleblockid;
                            DELETE FROM ScheduleBlockFacilities WHERE scheduleblockid = ?scheduleblockid;
                            DELETE FROM ScheduleBlockEventTypes WHERE scheduleblockid = ?scheduleblockid;";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?scheduleblockid", nScheduleBlockId}
            };

            base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
        }

        #region migration

        /// <summary>
        /// The end-date pass runs before the split pass. The two select rows by different fixed
        /// EndDate values, so each pass works on its own set of blocks.
        /// </summary>
        public void Migrate()
        {
            this.calculateEndDateForOcurrence();
            this.splitByExceptions();
        }

        #region calculateEndDateForOcurrence

        /// <summary>
        /// Selects blocks whose EndDate equals the fixed date in the query and whose source
        /// ApptResourceScheduleBlock row has a positive occurrence count, together with the pattern
        /// fields needed to count occurrences.
        /// </summary>
        private DataSet getOcurrenceWithoutEndDate()
        {
            string strQuery = @"
                SELECT 
	                ScheduleBlock.Id,
	                ScheduleBlock.StartDate,
	                ScheduleBlock.PatternFrequency,
	                ScheduleBlock.PatternType,
	                ScheduleBlock.PatternDaysOfWeek,
	                ScheduleBlock.PatternDayOfMonth,
	                ScheduleBlock.PatternMonthOfYear,
	                ScheduleBlock.PatternOccurrenceInMonth,
	                ScheduleBlock.PatternInterval,
	                ApptResourceScheduleBlock.rangemaxoccurrences
                FROM ScheduleBlock
                INNER JOIN ApptResourceScheduleBlock ON ApptResourceScheduleBlock.ApptResourceScheduleBlockId = ScheduleBlock.ApptResourceScheduleBlockId
                WHERE ApptResourceScheduleBlock.`rangemaxoccurrences` > 0
                  AND ScheduleBlock.EndDate = DATE('8888-12-31')
                GROUP BY ScheduleBlock.Id;";
            return base.Client.GetDataSet(strQuery, null, DataAccessObject.DEFAULT_TIMEOUT, null, null);
        }

        /// <summary>
        /// Writes only EndDate for one block, then refreshes the caches. A null date is written as
        /// given.
        /// </summary>
        private void updateEndDate(int nScheduleBlockId, DateTime? dtEndDate)
        {
            string strQuery = @"UPDATE scheduleblock SET EndDate=?EndDate WHERE id=?scheduleblockid";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?EndDate", dtEndDate},
                {"?scheduleblockid", nScheduleBlockId}
            };
            base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
        }

        #endregion

        #region splitByExceptions

        /// <summary>
        /// Selects blocks with the second fixed EndDate value and a positive Duration on their
        /// source row. Each block has at least one exception row, because the exceptions table is
        /// INNER JOINed.
        /// </summary>
        private DataSet getExceptions()
        {
            // The session limit is raised so that long exception lists are not cut off by
            // GROUP_CONCAT's length limit. Each entry is the exception's date with the source
            // start time added, for example "2021-03-05 09:30:00". Rows of the other kind add ''
            // entries, which the caller drops when it splits the list.
            string strQuery = @"
                 SET SESSION group_concat_max_len = 65536;
                 SELECT 
	                ScheduleBlock.Id,
	                ScheduleBlock.StartDate,
	                ScheduleBlock.PatternFrequency,
	                ScheduleBlock.PatternType,
	                ScheduleBlock.PatternDaysOfWeek,
	                ScheduleBlock.PatternDayOfMonth,
	                ScheduleBlock.PatternMonthOfYear,
	                ScheduleBlock.PatternOccurrenceInMonth,
	                ScheduleBlock.PatternInterval,
	                ApptResourceScheduleBlock.rangemaxoccurrences,
	                ApptResourceScheduleBlock.`enddate` as OriginalEndDate,
	                ApptResourceScheduleBlock.RangeLimit,
	                GROUP_CONCAT(DISTINCT CASE WHEN ApptResourceScheduleBlockExceptions.`additionaldate` = 0 THEN CONCAT(DATE(exceptiondate), TIME_FORMAT(ApptResourceScheduleBlock.startdate, ' %H:%i'),':00') ELSE '' END ORDER BY exceptiondate) AS DateExceptions,
	                GROUP_CONCAT(DISTINCT CASE WHEN ApptResourceScheduleBlockExceptions.`additionaldate` = 1 THEN CONCAT(DATE(exceptiondate), TIME_FORMAT(ApptResourceScheduleBlock.startdate, ' %H:%i'),':00') ELSE '' END ORDER BY exceptiondate) AS DateAdditionals
                 FROM ScheduleBlock
                INNER JOIN ApptResourceScheduleBlock ON ApptResourceScheduleBlock.ApptResourceScheduleBlockId = ScheduleBlock.ApptResourceScheduleBlockId
                INNER JOIN ApptResourceScheduleBlockExceptions ON ApptResourceScheduleBlock.`apptresourcescheduleblockid` = ApptResourceScheduleBlockExceptions.`apptresourcescheduleblockid` 
                WHERE ScheduleBlock.EndDate = DATE('8889-12-31')
                  AND ApptResourceScheduleBlock.Duration > 0
                GROUP BY ScheduleBlock.Id;";
            return base.Client.GetDataSet(strQuery, null, DataAccessObject.DEFAULT_TIMEOUT, true, null);
        }

        /// <summary>
        /// Copies block nScheduleBlockId into a new row with the given start and end dates, then
        /// copies its resource, facility and event type links to the new id.
        /// </summary>
        private void insertByExceptions(int nScheduleBlockId, DateTime dtStartDate, DateTime? dtEndDate, bool bAdditional)
        {
            string strQuery = @"
                INSERT INTO scheduleblock (
                    StartDate, EndDate, Name, StartTime, EndTime, TimeSlotColor, patternfrequency, patterntype, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterninterval, InMyAppointmentNow, OverrideAllowed, ModifiedDate, AllApptResources, AllFacilities, ApptResourceId, ApptResourceScheduleBlockId
                )
                SELECT 
                    ?StartDate, ?EndDate, Name, StartTime, EndTime, TimeSlotColor, patternfrequency, patterntype, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterninterval, InMyAppointmentNow, OverrideAllowed, ModifiedDate, AllApptResources, AllFacilities, ApptResourceId, ApptResourceScheduleBlockId
                FROM scheduleblock 
                WHERE id = ?scheduleblockid;";
            // For an added date, the copy gets fixed pattern column values instead of the source's
            // pattern, while the name, times, flags and owner columns are still copied.
            if (bAdditional)
            {
                strQuery = @"
                    INSERT INTO scheduleblock (
                        StartDate, EndDate, Name, StartTime, EndTime, TimeSlotColor, patternfrequency, patterntype, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterninterval, InMyAppointmentNow, OverrideAllowed, ModifiedDate, AllApptResources, AllFacilities, ApptResourceId, ApptResourceScheduleBlockId
                    )
                    SELECT 
                        ?StartDate, ?EndDate, Name, StartTime, EndTime, TimeSlotColor, 0, 1, 127, 0, 0, 0, 1, InMyAppointmentNow, OverrideAllowed, ModifiedDate, AllApptResources, AllFacilities, ApptResourceId, ApptResourceScheduleBlockId
                    FROM scheduleblock 
                    WHERE id = ?scheduleblockid;";
            }
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                {"?StartDate", dtStartDate},
                {"?EndDate", dtEndDate},
                {"?scheduleblockid", nScheduleBlockId}
            };
            // The value Execute returns is used as the new row's id in the link copies below.
            int nNewScheduleBlockId = base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            // Each INSERT…SELECT copies every link row of the source block to the new id; a source
            // with no links of a kind adds none.
            strQuery = @"
                INSERT INTO ScheduleBlockFacilities (scheduleblockid, facilityid) SELECT ?newscheduleblockid, facilityid FROM ScheduleBlockFacilities WHERE scheduleblockid = ?scheduleblockid;
                INSERT INTO ScheduleBlockApptResources (scheduleblockid, apptresourceid) SELECT ?newscheduleblockid, apptresourceid FROM ScheduleBlockApptResources WHERE scheduleblockid = ?scheduleblockid;
                INSERT INTO ScheduleBlockEventTypes (scheduleblockid, eventtypeid) SELECT ?newscheduleblockid, eventtypeid FROM ScheduleBlockEventTypes WHERE scheduleblockid = ?scheduleblockid;";
            dicParameters = new Dictionary<string, object>()
            {
                {"?newscheduleblockid", nNewScheduleBlockId},
                {"?scheduleblockid", nScheduleBlockId}
            };

            base.Client.Execute(strQuery, dicParameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            Client.DataSetCaching.Update("ScheduleBlock");
            Client.CacheClient?.ClearCache("ScheduleBlock", null);
        }

        #endregion 

        #region calculateEndDate

        /// <summary>
        /// For each selected block, counts its occurrences from its start date to find the day of
        /// the last one and stores that day as the block's EndDate.
        /// </summary>
        private void calculateEndDateForOcurrence()
        {
            DataSet dsScheduleBlock = this.getOcurrenceWithoutEndDate();
            if (dsScheduleBlock != null && dsScheduleBlock.Tables.Count > 0)
            {
                foreach (DataRow drScheduleBlock in dsScheduleBlock.Tables[0].Rows)
                {
                    int nScheduleBlockId = Convert.ToInt32(drScheduleBlock["Id"]);
                    DateTime dtStartDate = (DateTime)drScheduleBlock["StartDate"];
                    RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(drScheduleBlock["PatternFrequency"]);
                    RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(drScheduleBlock["PatternType"]);
                    RecurrencePatternDaysOfWeek nPatternDaysOfWeek = (RecurrencePatternDaysOfWeek)Convert.ToInt32(drScheduleBlock["PatternDaysOfWeek"]);
                    int nPatternDayOfMonth = Convert.ToInt32(drScheduleBlock["PatternDayOfMonth"]);
                    int nPatternMonthOfYear = Convert.ToInt32(drScheduleBlock["PatternMonthOfYear"]);
                    RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)Convert.ToInt32(drScheduleBlock["PatternOccurrenceInMonth"]);
                    int nPatternInterval = Convert.ToInt32(drScheduleBlock["PatternInterval"]);
                    int nRangeMaxOccurrences = Convert.ToInt32(drScheduleBlock["rangemaxoccurrences"]);

                    // For a daily every-day pattern with interval 1, a start of Mar 1 09:00 and 3
                    // occurrences, the result is Mar 3 09:00.
                    DateTime dtNewEndDate = this.getOcurrenceEndDate(dtStartDate, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);
                    // dtStartDate keeps its time while the end is cut to midnight. With one
                    // occurrence, the end equals the start, the test fails, and EndDate is set to
                    // the start date.
                    if (dtStartDate < dtNewEndDate.Date)
                    {
                        this.updateEndDate(nScheduleBlockId, dtNewEndDate);
                    }
                    else
                    {
                        this.updateEndDate(nScheduleBlockId, dtStartDate);
                    }
                }
            }
        }

        /// <summary>
        /// Each marked block is cut into date ranges around its exception dates. Each added date
        /// becomes its own one-day copy, and the original row is deleted once any range copy
        /// exists or every day of its range is an exception.
        /// </summary>
        private void splitByExceptions()
        {
            // Rows come from getExceptions; a null result or one with no tables is skipped.
            DataSet dsScheduleBlock = this.getExceptions();
            if (dsScheduleBlock != null && dsScheduleBlock.Tables.Count > 0)
            {
                foreach (DataRow drScheduleBlock in dsScheduleBlock.Tables[0].Rows)
                {
                    // Set only when a range copy is written; added-date copies leave it false.
                    bool bNewInserted = false;
                    int nScheduleBlockId = Convert.ToInt32(drScheduleBlock["Id"]);
                    DateTime dtStartDate = (DateTime)drScheduleBlock["StartDate"];
                    RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(drScheduleBlock["PatternFrequency"]);
                    RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(drScheduleBlock["PatternType"]);
                    RecurrencePatternDaysOfWeek nPatternDaysOfWeek = (RecurrencePatternDaysOfWeek)Convert.ToInt32(drScheduleBlock["PatternDaysOfWeek"]);
                    int nPatternDayOfMonth = Convert.ToInt32(drScheduleBlock["PatternDayOfMonth"]);
                    int nPatternMonthOfYear = Convert.ToInt32(drScheduleBlock["PatternMonthOfYear"]);
                    RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)Convert.ToInt32(drScheduleBlock["PatternOccurrenceInMonth"]);
                    int nPatternInterval = Convert.ToInt32(drScheduleBlock["PatternInterval"]);
                    int nRangeMaxOccurrences = Convert.ToInt32(drScheduleBlock["rangemaxoccurrences"]);
                    DateTime dtOriginalEndDate = (DateTime)drScheduleBlock["OriginalEndDate"];
                    int nRangeLimit = Convert.ToInt32(drScheduleBlock["RangeLimit"]);
                    // Empty entries, which come from the CASE … ELSE '' branch in the query, are
                    // removed here, so each array holds only real dates.
                    string[] eDateExceptions = Convert.ToString(drScheduleBlock["DateExceptions"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] eDateAdditionals = Convert.ToString(drScheduleBlock["DateAdditionals"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // RangeLimit 1 computes the end from the occurrence count, and 2 takes the
                    // source row's end date. Any other value leaves the end null, meaning
                    // open-ended.
                    DateTime? dtCalculatedEndDate = null;
                    if (nRangeLimit == 1)
                    {
                        dtCalculatedEndDate = this.getOcurrenceEndDate(dtStartDate, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);
                    }
                    else if (nRangeLimit == 2)
                    {
                        dtCalculatedEndDate = dtOriginalEndDate;
                    }

                    // With no usable dates, the block is not split; it only gets an end date, as
                    // in the first pass.
                    if (eDateExceptions.Length < 1 && eDateAdditionals.Length < 1)
                    {
                        // A null end is written as null. Otherwise the start date is written when
                        // the start is not before the computed end.
                        if (dtCalculatedEndDate == null || dtStartDate < dtCalculatedEndDate)
                        {
                            this.updateEndDate(nScheduleBlockId, dtCalculatedEndDate);
                            continue;
                        }
                        this.updateEndDate(nScheduleBlockId, dtStartDate);
                    }
                    else
                    {
                        // dtTempStartDate walks forward through the range, and each exception
                        // closes the range before it and moves the start past itself.
                        DateTime dtTempStartDate = dtStartDate;
                        DateTime? dtTempEndDate = dtCalculatedEndDate;
                        foreach (string eDateException in eDateExceptions)
                        {
                            if (String.IsNullOrEmpty(eDateException))
                                continue;
                            // The parsed exception carries the source start time, so the copy
                            // dates made from it carry that time too.
                            DateTime dtException = Convert.ToDateTime(eDateException);
                            // An exception after the end is skipped; with an open end, no
                            // exception is skipped.
                            if (dtException > dtCalculatedEndDate.GetValueOrDefault(new DateTime(9999, 12, 31)))
                                continue;
                            // Worked case: for a range Mar 1–Mar 31 with exceptions Mar 10 and Mar
                            // 20, copies Mar 1–Mar 9 and Mar 11–Mar 19 are made here, and Mar
                            // 21–Mar 31 is made after the loop.
                            dtTempEndDate = dtException.AddDays(-1);
                            // This compares against the start of the current range. An empty
                            // range is skipped, and the next range starts after this exception.
                            if (dtTempStartDate > dtTempEndDate)
                            {
                                if (dtTempStartDate.Date <= dtException.Date)
                                    dtTempStartDate = dtException.AddDays(1);
                                continue;
                            }
                            // An exception before the start gives an end before the start and is
                            // handled above without changing the start, for example Feb 25 against
                            // a Mar 1 start.
                            bNewInserted = true;
                            this.insertByExceptions(nScheduleBlockId, dtTempStartDate, dtTempEndDate, false);
                            dtTempStartDate = dtException.AddDays(1);
                        }
                        // The range left after the last exception is copied only if it starts
                        // on or before the end day. With an open end, its end stays null.
                        if (dtTempStartDate.Date <= dtCalculatedEndDate.GetValueOrDefault(new DateTime(9999, 12, 31)).Date)
                        {
                            bNewInserted = true;
                            this.insertByExceptions(nScheduleBlockId, dtTempStartDate, dtCalculatedEndDate, false);
                        }

                        // Each added date inside the block's range becomes a one-day copy whose
                        // start and end are that date.
                        foreach (string eDateAdditional in eDateAdditionals)
                        {
                            if (String.IsNullOrEmpty(eDateAdditional))
                                continue;
                            DateTime dtAdditional = Convert.ToDateTime(eDateAdditional);
                            // This compares the start day with the added date including its time,
                            // so an added date on the start day itself still passes.
                            if (dtStartDate.Date > dtAdditional)
                                continue;
                            if (dtAdditional.Date > dtCalculatedEndDate.GetValueOrDefault(new DateTime(9999, 12, 31)).Date)
                                continue;
                            // Added-date copies are written after all range copies.
                            this.insertByExceptions(nScheduleBlockId, dtAdditional, dtAdditional, true);
                        }

                        // The original row is deleted after at least one range copy was
                        // written, or when exceptions cover every day of its range.
                        if (bNewInserted || dtTempStartDate.Date > dtCalculatedEndDate.GetValueOrDefault(new DateTime(9999, 12, 31)).Date)
                        {
                            this.Delete(nScheduleBlockId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps one day at a time from the start and counts days that match the pattern, returning
        /// the day of the nRangeMaxOccurrences-th match with the start's time kept. A count of zero
        /// or less returns the start itself; a null start throws.
        /// </summary>
        private DateTime getOcurrenceEndDate(DateTime? dtStartDate, int nRangeMaxOccurrences, RecurrencePatternFrequency nPatternFrequency, RecurrencePatternType nPatternType, RecurrencePatternDaysOfWeek nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear, RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth, int nPatternInterval)
        {
            if (dtStartDate == null)
            {
                throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
            }

            int occurrencesUntilNow = 0;
            DateTime dtDay = dtStartDate.Value;

            // The day advances only while more matches are needed, so the loop stops on the
            // matching day itself.
            while (occurrencesUntilNow < nRangeMaxOccurrences)
            { 
                if (this.isInDate(dtDay, dtStartDate, null, RecurrenceRangeLimit.NoLimit, 
                            0, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, 
                            nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, 
                            null, null))
                {
                    occurrencesUntilNow += 1;
                }
                // Without this check, the returned day would be one past the last occurrence.
                if (occurrencesUntilNow < nRangeMaxOccurrences)
                    dtDay = dtDay.AddDays(1);
            }

            return dtDay;
        }

        /// <summary>
        /// Decides whether dtDay is an occurrence of the pattern. Range bounds, exception lists and
        /// added-date lists are checked first, then the frequency rules. Here it is called from
        /// getOcurrenceEndDate with no end, no lists and RecurrenceRangeLimit.NoLimit.
        /// </summary>
        private bool isInDate(DateTime dtDay, DateTime? dtStartDate, DateTime? dtEndDate, RecurrenceRangeLimit nRangeLimit,
            int nRangeMaxOccurrences, RecurrencePatternFrequency nPatternFrequency, RecurrencePatternType nPatternType,
            RecurrencePatternDaysOfWeek nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear,
            RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth, int nPatternInterval,
            List<DateTime> dtExceptionDates, List<DateTime> dtAdditionalDates)
        {
            // Bounds are compared by date only, so times on either side do not matter.
            if (dtStartDate != null && dtStartDate.Value.Date > dtDay.Date)
                return false;
            if (dtEndDate != null && dtEndDate.Value.Date < dtDay.Date)
                return false;
            // Contains matches the exact DateTime, including its time, not just the day.
            if (dtExceptionDates != null && dtExceptionDates.Contains(dtDay))
                return false;
            if (dtAdditionalDates != null && dtAdditionalDates.Contains(dtDay) && dtStartDate != null && dtStartDate.Value.Date <= dtDay.Date)
                return true;

            // With an occurrence limit, the end is found by calling getOcurrenceEndDate, which
            // itself calls back here with NoLimit, so the nesting stops after one level.
            if (nRangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
            {
                DateTime dtCalculatedEndDate = this.getOcurrenceEndDate(dtStartDate, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);
                if (dtDay.Date > dtCalculatedEndDate.Date)
                    return false;
            }

            // Daily: for every day of the week, the interval counts days from the start; for a day
            // mask, the interval is not used.
            if (nPatternFrequency == RecurrencePatternFrequency.Daily)
            {
                if (nPatternDaysOfWeek == RecurrencePatternDaysOfWeek.All)
                {
                    if (nPatternInterval == 1)
                        return true;
                    if (dtStartDate == null)
                    {
                        throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
                    }
                    // With a start of Jan 1 and interval 3, Jan 7 is 6 days on and matches, while
                    // Jan 8 does not.
                    if ((dtDay.Date - dtStartDate.Value.Date).Days % nPatternInterval == 0)
                        return true;
                }
                else if (nPatternDaysOfWeek == RecurrencePatternDaysOfWeek.AllWeekdays)
                {
                    // Matches any day whose flag is in the AllWeekdays mask.
                    if ((this.toRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & RecurrencePatternDaysOfWeek.AllWeekdays) != 0)
                        return true;
                }
                else
                {
                    if ((this.toRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & nPatternDaysOfWeek) != 0)
                        return true;
                }
            }
            else if (nPatternFrequency == RecurrencePatternFrequency.Weekly)
            {
                // Weekly: the day must be in the mask, and the interval is counted in 7-day blocks
                // from the start date, not in calendar weeks.
                if ((this.toRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & nPatternDaysOfWeek) != 0)
                {
                    if (nPatternInterval == 1)
                        return true;

                    if (dtStartDate == null)
                    {
                        throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
                    }
                    // With a Wednesday Mar 3 start and interval 2, Monday Mar 15 is 12/7 = 1 block
                    // on and fails, while Monday Mar 22 is 19/7 = 2 and passes.
                    if ((dtDay.Date - dtStartDate.Value.Date).Days / 7 % nPatternInterval == 0)
                        return true;
                }
            }
            else if (nPatternFrequency == RecurrencePatternFrequency.Monthly)
            {
                // Explicit monthly: a fixed day number; a month without that day, such as the 31st
                // in April, never matches.
                if (nPatternType == RecurrencePatternType.Explicit)
                {
                    if (dtDay.Day == nPatternDayOfMonth)
                    {
                        if (nPatternInterval == 1)
                            return true;

                        if (dtStartDate == null)
                        {
                            throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
                        }
                        // getMonthDiff ignores the day: a start of Nov 15, 2020 and a day of Feb
                        // 15, 2021 give 3, which fits an interval of 3.
                        if (this.getMonthDiff(dtStartDate.Value.Date, dtDay.Date) % nPatternInterval == 0)
                            return true;
                    }
                }
                else if(nPatternType == RecurrencePatternType.Calculated)
                {
                    // Calculated monthly: the day must be the n-th or last matching weekday of its
                    // own month, and intervals other than 1 also need the month distance to fit.
                    if (nPatternInterval == 1)
                    {
                        DateTime dtOccurrence = getMonthlyOccurrence(dtDay.Year, dtDay.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
                        return (dtDay.Date == dtOccurrence.Date);
                    }

                    if (dtStartDate == null)
                    {
                        throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
                    }
                    if (this.getMonthDiff(dtStartDate.Value.Date, dtDay.Date) % nPatternInterval == 0)
                    {
                        DateTime dtOccurrence = this.getMonthlyOccurrence(dtDay.Year, dtDay.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
                        if (dtDay.Date == dtOccurrence.Date)
                            return true;
                    }
                }
            }
            else if (nPatternFrequency == RecurrencePatternFrequency.Yearly)
            {
                // Yearly rules check only the month and day (or the computed weekday) and do not
                // use the interval.
                if (nPatternType == RecurrencePatternType.Explicit)
                {
                    if (dtDay.Month == nPatternMonthOfYear && dtDay.Day == nPatternDayOfMonth)
                    {
                        return true;
                    }
                }
                else if(nPatternType == RecurrencePatternType.Calculated)
                {
                    DateTime dtOccurrence = this.getMonthlyOccurrence(dtDay.Year, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
                    if (dtDay.Date == dtOccurrence.Date)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the n-th or last day in the month whose weekday flag is in nPatternDaysOfWeek; a
        /// mask with several days counts every matching day. A value of None throws.
        /// </summary>
        private DateTime getMonthlyOccurrence(int year, int month, RecurrencePatternDaysOfWeek nPatternDaysOfWeek, RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth)
        {
            if (nPatternOccurrenceInMonth == RecurrencePatternOccurrenceOfDayInMonth.None) throw new Exception("Invalid pattern found, PatternOccurrenceInMonth is invalid");
            int occurrences = -1;

            // Last: starts from the first of the next month and steps back until the first
            // matching day.
            if (nPatternOccurrenceInMonth == RecurrencePatternOccurrenceOfDayInMonth.Last)
            {
                occurrences = -1;
                DateTime dtDay = new DateTime(year,month,1).AddMonths(1);
                while (occurrences < 0)
                {
                    dtDay = dtDay.AddDays(-1);
                    if ((this.toRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & nPatternDaysOfWeek) != 0)
                        occurrences += 1;
                }
                return dtDay;
            }

            occurrences = -1;
            // The enum value minus one is the zero-based target. The scan starts on the day before
            // the 1st, so for value 2 and a Monday mask it stops on the month's second Monday.
            int nOccurrence = (int)nPatternOccurrenceInMonth - 1;
            DateTime eDay = new DateTime(year, month, 1).AddDays(-1);
            while (occurrences < nOccurrence)
            {
                eDay = eDay.AddDays(1);
                if ((this.toRecurrencePatternDaysOfWeek(eDay.DayOfWeek) & nPatternDaysOfWeek) != 0)
                    occurrences += 1;
            }
            return eDay;
        }

        /// <summary>
        /// Counts month boundaries only: Jan 31 to Feb 1 gives 1, and Jan 1 to Jan 31 gives 0.
        /// </summary>
        private int getMonthDiff(DateTime dtStartDate, DateTime dtDay)
        {
            int yearDiff = dtDay.Year - dtStartDate.Year;
            int monthDiff = dtDay.Month - dtStartDate.Month;
            return yearDiff * 12 + monthDiff;
        }

        /// <summary>
        /// Maps a .NET DayOfWeek to its single flag in RecurrencePatternDaysOfWeek, so callers can
        /// test it against a mask with a bitwise AND.
        /// </summary>
        private RecurrencePatternDaysOfWeek toRecurrencePatternDaysOfWeek(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return RecurrencePatternDaysOfWeek.Sunday;
                case DayOfWeek.Monday:
                    return RecurrencePatternDaysOfWeek.Monday;
                case DayOfWeek.Tuesday:
                    return RecurrencePatternDaysOfWeek.Tuesday;
                case DayOfWeek.Wednesday:
                    return RecurrencePatternDaysOfWeek.Wednesday;
                case DayOfWeek.Thursday:
                    return RecurrencePatternDaysOfWeek.Thursday;
                case DayOfWeek.Friday:
                    return RecurrencePatternDaysOfWeek.Friday;
                case DayOfWeek.Saturday:
                    return RecurrencePatternDaysOfWeek.Saturday;
                // None has no bits set, so an unmapped day never matches a mask.
                default:
                    return RecurrencePatternDaysOfWeek.None;
            }

        }

        #endregion

        #endregion
    }
}

/*
 * Stores and reads office appointments, including their recurrence settings, through the shared
 * Client, and keeps the related tables in step. Insert and Update write the appointment row first.
 * They then use its id to rewrite the resource links in OfficeApptResources, and Update also
 * rewrites the excluded and added dates in OfficeApptExceptions, before a change entry is
 * recorded. Delete and DeleteSeries never remove the appointment row: they stamp deletion fields
 * or cut the series' end date. Update, Delete and DeleteSeries refresh the AppointmentSync
 * last-modified stamp. The read methods return single rows, a bundled DataSet for one appointment,
 * or grouped lists for a date range or for one user's sync.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Office Appointments Data Access Class
    /// </summary>
    public class OfficeAppointments : DataAccessObject, IOfficeAppointments
    {
        /// <summary>
        /// Insert method.  
        /// </summary>
        /// <param name="strExternalApptId">String - External Appointment Id</param>
        /// <param name="dtAppt">Date and time of appointment</param>
        /// <param name="nApptDuration">Appointment Duration</param>
        /// <param name="strReason">Reason for appointment</param>
        /// <param name="strCreateSystem">Create System</param>
        /// <param name="strComments">comma delimited list of comment id's</param>
        /// <param name="strFacility">Facility</param>
        /// <param name="nEventTypeId">64 integer</param>
        /// <param name="bRecurring">bit 0</param>
        /// <param name="dtStart">Start Date (default: ApptDate)</param>
        /// <param name="nDuration">duration default: ApptDuration</param>
        /// <param name="dtEnd">default: ApptDate</param>
        /// <param name="nRangeMaxOccurrences">default: 0</param>
        /// <param name="nRangeLimit">rangelimit int 0 default: 0</param>
        /// <param name="nPatternFrequency">pattenfrequency int 0 default int 1</param>
        /// <param name="nPatternInterval">patterninterval int 0 default int 1</param>
        /// <param name="nPatternDaysOfWeek">patterndaysofweek int 0 default 0</param>
        /// <param name="nPatternDayOfMonth">patterndayofmonth int 0 default: 1</param>
        /// <param name="nPatternMonthOfYear">patternmonthofyear int 0 default: 1</param>
        /// <param name="nPatternOccurrenceOfDayInMonth">patternoccurrenceofdayinmonth int 0 default: 0</param>
        /// <param name="nPatternType">patterntype int 0 default int 0</param>
        /// <param name="lApptResourceIds">list of integers of appointment resource ids</param>
        /// <returns></returns>
        public int Insert(string strExternalApptId, DateTime dtAppt, int nApptDuration, string strReason, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd, int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval, int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear, int nPatternOccurrenceOfDayInMonth, int nPatternType, List<int> lApptResourceIds, string strComputerName, string strUserName)
        {
            // CreateDate is filled by the server's NOW(), and CreateUserID comes from
            // Client.LoggedUserId rather than from a parameter, so the creating user is whoever is
            // logged into Client. strComments is stored exactly as given, with no check of its
            // format.
            string strSql = "INSERT INTO OfficeAppointments (External_ApptId, ApptDate, ApptDuration, Reason, CreateUserID, CreateSystem, CreateDate, Comments, Facility, EventTypeId, Recurring, StartDate, Duration, EndDate, RangeMaxOccurrences, RangeLimit, PatternFrequency, PatternInterval, PatternDaysOfWeek, PatternDayOfMonth, PatternMonthOfYear, PatternOccurrenceInMonth, PatternType) VALUES (?externalapptid, ?apptdt, ?apptduration, ?reason, ?userid, ?createsystem, NOW(), ?comments, ?facility, ?eventtypeid, ?recurring, ?startdate, ?duration, ?enddate, ?rangemaxoccurrences, ?rangelimit, ?patternfrequency, ?patterninterval, ?patterndaysofweek, ?patterndayofmonth, ?patternmonthofyear, ?patternoccurrenceofdayinmonth, ?patterntype)";

            // Placeholders are matched by name, so the entry order here need not follow the column
            // order. Adding the same key twice would make the initializer throw ArgumentException.
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?externalapptid", strExternalApptId },
                { "?apptdt", dtAppt },
                { "?apptduration", nApptDuration },
                { "?reason", strReason },
                { "?userid", Client.LoggedUserId },
                { "?createsystem", strCreateSystem },
                { "?comments", strComments },
                { "?facility", strFacility },
                { "?eventtypeid", nEventTypeId },
                { "?recurring", bRecurring },
                { "?startdate", dtStart },
                { "?duration", nDuration },
                { "?enddate", dtEnd },
                { "?rangemaxoccurrences", nRangeMaxOccurrences },
                { "?rangelimit", nRangeLimit },
                { "?patternfrequency", nPatternFrequency },
                { "?patterninterval", nPatternInterval },
                { "?patterndaysofweek", nPatternDaysOfWeek },
                { "?patterndayofmonth", nPatternDayOfMonth },
                { "?patternmonthofyear", nPatternMonthOfYear },
                { "?patterntype", nPatternType },
                { "?patternoccurrenceofdayinmonth", nPatternOccurrenceOfDayInMonth }
            };

            // The value Client.Execute returns is treated as the new appointment's id. It is the
            // key for every resource link and for the change record below, and it is what the
            // caller gets back.
            int iResult = Client.Execute(strSql, dParams);        

            // lApptResourceIds must not be null, or the foreach throws. An empty list leaves the
            // appointment with no resource links.
            foreach (int id in lApptResourceIds)
            {
                // Each id is inserted as given, so a duplicate id in the list produces a repeated
                // link row.
                Client.OfficeApptResources.Insert(iResult, id);
            }

            // The change entry is written last, after the row and all its links exist, using the
            // machine and user names passed in.
            Client.OfficeAppointmentChanges.Insert(iResult, strComputerName, strUserName);

            return iResult;
        }
        /// <summary>
        /// Update method.  
        /// </summary>
        /// <param name="nApptId">Appointment Id</param>
        /// <param name="dtAppt">Date and time of appointment</param>
        /// <param name="nApptDuration">Appointment Duration</param>
        /// <param name="strReason">Reason for appointment</param>
        /// <param name="strComments">comma delimited list of comment id's</param>
        /// <param name="strFacility">Facility</param>
        /// <param name="nEventTypeId">64 integer</param>
        /// <param name="bRecurring">bit 0</param>
        /// <param name="dtStart">Start Date (default: ApptDate)</param>
        /// <param name="nDuration">duration default: ApptDuration</param>
        /// <param name="dtEnd">default: ApptDate</param>
        /// <param name="nRangeMaxOccurrences">default: 0</param>
        /// <param name="nRangeLimit">rangelimit int 0 default: 0</param>
        /// <param name="nPatternFrequency">pattenfrequency int 0 default int 1</param>
        /// <param name="nPatternInterval">patterninterval int 0 default int 1</param>
        /// <param name="nPatternDaysOfWeek">patterndaysofweek int 0 default 0</param>
        /// <param name="nPatternDayOfMonth">patterndayofmonth int 0 default: 1</param>
        /// <param name="nPatternMonthOfYear">patternmonthofyear int 0 default: 1</param>
        /// <param name="nPatternOccurrenceOfDayInMonth">patternoccurrenceofdayinmonth int 0 default: 0</param>
        /// <param name="nPatternType">patterntype int 0 default int 0</param>
        /// <param name="lApptResourceIds">list of integers of appointment resource ids</param>
        /// <param name="lExceptionDates">list of dateTime of exception dates to exclude from appointment range when inserting appointment</param>
        /// <param name="lAdditionalDates">list of dateTime of date dates to add to the appt range when inserting appointment</param>
        /// <returns></returns>
        public void Update(int nApptId, DateTime dtAppt, int nApptDuration, string strReason, string strComments, string strFacility, int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd, int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval, int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear, int nPatternOccurrenceOfDayInMonth, int nPatternType, List<int> lApptResourceIds, List<DateTime> lExceptionDates, List<DateTime> lAdditionalDates, string strComputerName, string strUserName)
        {
            // Overwrites every editable column for ApptId. External_ApptId, CreateSystem and the
            // creation fields keep their stored values. An id with no row changes nothing here,
            // yet the child-table steps below still run for it.
            string strSql = "UPDATE OfficeAppointments SET ApptDate=?apptdt, ApptDuration=?apptduration, Reason=?reason, Comments=?comments, Facility=?facility, EventTypeId=?eventtypeid, Recurring=?recurring, StartDate=?startdate, Duration=?duration, EndDate=?enddate, RangeMaxOccurrences=?rangemaxoccurrences, RangeLimit=?rangelimit, PatternFrequency=?patternfrequency, PatternInterval=?patterninterval, PatternDaysOfWeek=?patterndaysofweek, PatternDayOfMonth=?patterndayofmonth, PatternMonthOfYear=?patternmonthofyear, PatternOccurrenceInMonth=?patternoccurrenceofdayinmonth, PatternType=?patterntype WHERE ApptId=?apptid";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?apptdt", dtAppt },
                { "?apptduration", nApptDuration },
                { "?reason", strReason },
                { "?comments", strComments },
                { "?facility", strFacility },
                { "?eventtypeid", nEventTypeId },
                { "?recurring", bRecurring },
                { "?startdate", dtStart },
                { "?duration", nDuration },
                { "?enddate", dtEnd },
                { "?rangemaxoccurrences", nRangeMaxOccurrences },
                { "?rangelimit", nRangeLimit },
                { "?patternfrequency", nPatternFrequency },
                { "?patterninterval", nPatternInterval },
                { "?patterndaysofweek", nPatternDaysOfWeek },
                { "?patterndayofmonth", nPatternDayOfMonth },
                { "?patternmonthofyear", nPatternMonthOfYear },
                { "?patternoccurrenceofdayinmonth", nPatternOccurrenceOfDayInMonth },
                { "?patterntype", nPatternType },
                { "?apptid", nApptId }
            };

            // The row is written first; the child tables are then rebuilt from the lists passed
            // in.
            Client.Execute(strSql, dParams);
            
            // Resource links are replaced wholesale. Deleting every existing link before inserting
            // the new list makes the table match lApptResourceIds; without the delete, the new
            // links would pile on top of the old ones.
            Client.OfficeApptResources.Delete(nApptId);

            foreach (int id in lApptResourceIds)
            {
                // As in Insert, a null list throws and an empty one leaves no links.
                Client.OfficeApptResources.Insert(nApptId, id);
            }

            // delete base on id
            Client.OfficeApptExceptions.Delete(nApptId);

            // Both date lists share OfficeApptExceptions and are told apart by the AdditionalDate
            // flag: false marks a date taken out of the series and true a date added to it. They
            // can only be rewritten after the Delete above has cleared the old rows.
            foreach (DateTime d in lExceptionDates)
            {
                // Each insert stores only the date part and also refreshes the appointment's sync
                // stamp.
                Client.OfficeApptExceptions.Insert(nApptId, false, d);
            }

            foreach (DateTime d in lAdditionalDates)
            {
                Client.OfficeApptExceptions.Insert(nApptId, true, d);
            }

            // The id returned for the new change record links the exception snapshot written next
            // to this change, so these two calls must stay in this order.
            int iResult = Client.OfficeAppointmentChanges.Insert(nApptId, strComputerName, strUserName);
            Client.OfficeApptExceptionsChanges.Insert(iResult, nApptId);
            // Marks the appointment as modified for sync once all child tables have been
            // rewritten.
            Client.AppointmentSync.UpdateLastModified(0, nApptId);
        }

        /// <summary>
        /// Delete method.  
        /// </summary>        
        /// <param name="nApptId">Appointment Id</param>
        /// <returns></returns>
        public void Delete(int nApptId)
        {
            // Soft delete: the row stays, stamped with the logged-in user and the server time. The
            // range queries in this class skip it through their DeletedUserId = 0 filters, but
            // GetById and ExistsById still find it.
            string strSql = "UPDATE OfficeAppointments SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE ApptId = ?apptid";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?apptid", nApptId }
            };

            Client.Execute(strSql, dParams);
            // Refreshing the stamp lets the sync query see the appointment as changed.
            // GetForSyncByUserId then reports it in its Deleted column, because DeletedUserId is
            // now above zero.
            Client.AppointmentSync.UpdateLastModified(0, nApptId);
        }

        /// <summary>
        /// Deletes series
        /// </summary>
        /// <param name="nApptId"></param>
        public void DeleteSeries(int nApptId, DateTime endDate, string strComputerName = "", string strUserName = "")
        {
            // Ends the series instead of removing it. With RangeLimit 2, GetByRange bounds the
            // recurring appointment by EndDate, so occurrences after endDate drop out of that
            // query while earlier ones remain. Exceptions and resource links are left untouched.
            string strSql = "UPDATE OfficeAppointments SET RangeLimit=2, EndDate=?endDate WHERE ApptId=?apptid";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?endDate", endDate },
                { "?apptid", nApptId },
            };

            Client.Execute(strSql, dParams);     
            
            Client.AppointmentSync.UpdateLastModified(0, nApptId);
            // Records the series end in the change log with the given machine and user names,
            // which default to empty strings.
            Client.OfficeAppointmentChanges.InsertSeriesDeleted(nApptId, strComputerName, strUserName, true, endDate);
        }

        /// <summary>
        /// Get method.
        /// </summary>
        /// <param name="nApptId">Appointment Id.</param>
        /// <returns></returns>
        public DataRow GetById(int nApptId)
        {
            // No DeletedUserId filter is applied here, so soft-deleted appointments are returned
            // as well.
            string strSql = "SELECT * FROM OfficeAppointments WHERE ApptId=?apptid";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?apptid", nApptId }
            };            

            return Client.GetDataRow(strSql, dParams);
        }

        /// <summary>
        /// Get All data by appointment id
        /// </summary>
        /// <param name="nApptId">Appointment Id</param>
        /// <returns>DataSet</returns>

        public DataSet GetAllDataById(int nApptId)
        {
            // Builds one DataSet holding the appointment and its four related lists, each added
            // under a fixed table name that callers look up.
            DataSet data = new DataSet();
            data.AddDataTables(GetById(nApptId), "OfficeAppointments");

            // Reads the event type from the first row of the first table, so the appointment row
            // must exist. The id then limits which resources appear in both resource tables.
            int eventTypeId = Convert.ToInt32(data.Tables[0].Rows[0]["eventtypeid"]);

            // The false and true flags split resources into those not linked and those linked to
            // this appointment.
            data.AddDataTables(Client.OfficeApptResources.GetByOfficeApptIdForListView(nApptId, false, eventTypeId), "OfficeApptResourcesNotAssigned");
            data.AddDataTables(Client.OfficeApptResources.GetByOfficeApptIdForListView(nApptId, true, eventTypeId), "OfficeApptResourcesAssigned");
            // The same split for dates: false gives the excluded dates and true gives the added
            // dates.
            data.AddDataTables(Client.OfficeApptExceptions.GetByOfficeApptIdForListview(nApptId, false), "OfficeApptExceptionDates");
            data.AddDataTables(Client.OfficeApptExceptions.GetByOfficeApptIdForListview(nApptId, true), "OfficeApptAdditionalDates");

            return data;
        }

        /// <summary>
        /// Gets appointment by date range and resources, including exception periods details, grouping queries
        /// Usually used at scheduling page
        /// </summary>
        /// <param name="dtStartDate">Date Range</param>
        /// <param name="dtEndDate">group concat</param>
        /// <param name="strResourceIds">string with resource ids separated by comma</param>
        /// <param name="strFacilityIds">string with facility ids separated by comma</param>
        /// <returns></returns>
        public DataSet GetByRangeResourceFacility(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            // Both lists are cleaned before being pasted into the SQL text, because string.Format
            // inserts them there rather than passing them as parameters. A null list stays null
            // and an empty result adds no filter.
            strResourceIds = ToIdList(strResourceIds);
            strFacilityIds = ToIdList(strFacilityIds);

            // Returns one row per appointment. The session setting raises MySQL's GROUP_CONCAT
            // length limit so that long resource or date lists are not cut short. Joining excluded
            // and added dates in one query multiplies the rows per appointment, which is why each
            // GROUP_CONCAT uses DISTINCT. ServiceFacilities is matched on Facility text equal to
            // its Name, and a missing match gives ServiceFacilityId 0. Through the IFNULL
            // defaults, rows with no ApptDate also pass the date test, as do all recurring
            // appointments.
            string strSql = @"
                SET SESSION group_concat_max_len = 1000000;
                SELECT
                    OfficeAppointments.ApptId, OfficeAppointments.ApptDate, OfficeAppointments.ApptDuration,
                    GROUP_CONCAT(DISTINCT ApptResources.ApptResourceId ORDER BY ApptResources.ApptResourceId SEPARATOR ',') AS ApptResourceIds,
                    IFNULL(ServiceFacilities.ServiceFacilityId, 0) AS ServiceFacilityId,
                    recurring, startdate, duration, enddate,
                    rangemaxoccurrences, rangelimit,
                    patternfrequency, patterntype, patterndaysofweek, patterndayofmonth,
                    patternmonthofyear, patternoccurrenceinmonth, patterninterval,
                    GROUP_CONCAT(DISTINCT DATE(OfficeApptExceptions.ExceptionDate) ORDER BY OfficeApptExceptions.ExceptionDate SEPARATOR ',') AS ExceptionDates,
                    GROUP_CONCAT(DISTINCT DATE(OfficeApptAdditional.ExceptionDate) ORDER BY OfficeApptAdditional.ExceptionDate SEPARATOR ',') AS AdditionalDates
                FROM OfficeAppointments
                    LEFT JOIN OfficeApptResources ON (OfficeAppointments.ApptId = OfficeApptResources.OfficeApptId)
                    LEFT JOIN ApptResources ON (OfficeApptResources.ApptResourceId = ApptResources.ApptResourceid)
                    LEFT JOIN ServiceFacilities ON (OfficeAppointments.Facility = ServiceFacilities.Name)
                    LEFT JOIN OfficeApptExceptions ON (OfficeAppointments.ApptId = OfficeApptExceptions.OfficeApptId AND OfficeApptExceptions.AdditionalDate = 0)
                    LEFT JOIN OfficeApptExceptions AS OfficeApptAdditional ON (OfficeAppointments.ApptId = OfficeApptAdditional.OfficeApptId AND OfficeApptAdditional.AdditionalDate = 1)
                WHERE OfficeAppointments.DeletedUserId = 0 
                    AND (NOT (IFNULL(OfficeAppointments.ApptDate, '9999-12-31') < DATE(?startdate) OR ?enddate < IFNULL(OfficeAppointments.ApptDate, '0000-00-00')) OR OfficeAppointments.recurring)
                GROUP BY OfficeAppointments.ApptId;";

            // When the logged practice version is at least 216.1, a wider query is used. It has
            // the same joins, filter and grouping, and adds the event type name, colour and
            // category, the reason, comments, facility, location code and the deletion id.
            if (isVersionOrMajor("216.1"))
            {
                strSql = @"
                SET SESSION group_concat_max_len = 1000000;
                SELECT
                    OfficeAppointments.ApptId, OfficeAppointments.ApptDate, OfficeAppointments.ApptDuration,
                    GROUP_CONCAT(DISTINCT ApptResources.ApptResourceId ORDER BY ApptResources.ApptResourceId SEPARATOR ',') AS ApptResourceIds,
                    IFNULL(ServiceFacilities.ServiceFacilityId, 0) AS ServiceFacilityId,
                    recurring, startdate, duration, enddate,
                    rangemaxoccurrences, rangelimit,
                    patternfrequency, patterntype, patterndaysofweek, patterndayofmonth,
                    patternmonthofyear, patternoccurrenceinmonth, patterninterval,
                    GROUP_CONCAT(DISTINCT DATE(OfficeApptExceptions.ExceptionDate) ORDER BY OfficeApptExceptions.ExceptionDate SEPARATOR ',') AS ExceptionDates,
                    GROUP_CONCAT(DISTINCT DATE(OfficeApptAdditional.ExceptionDate) ORDER BY OfficeApptAdditional.ExceptionDate SEPARATOR ',') AS AdditionalDates,
					AppointmentCategories.Name AS EventTypeCategoryName,
                    Reason,
                    Comments,
                    Facility,
                    LocationCode,
                    OfficeAppointments.EventTypeId,
                    EventType.Name AS EventTypeName,
                    OfficeAppointments.DeletedUserId,
                    EventType.BackgroundColor
                FROM OfficeAppointments
                    LEFT JOIN OfficeApptResources ON (OfficeAppointments.ApptId = OfficeApptResources.OfficeApptId)
                    LEFT JOIN ApptResources ON (OfficeApptResources.ApptResourceId = ApptResources.ApptResourceid)
                    LEFT JOIN ServiceFacilities ON (OfficeAppointments.Facility = ServiceFacilities.Name)
                    LEFT JOIN OfficeApptExceptions ON (OfficeAppointments.ApptId = OfficeApptExceptions.OfficeApptId AND OfficeApptExceptions.AdditionalDate = 0)
                    LEFT JOIN OfficeApptExceptions AS OfficeApptAdditional ON (OfficeAppointments.ApptId = OfficeApptAdditional.OfficeApptId AND OfficeApptAdditional.AdditionalDate = 1)
					LEFT JOIN EventType ON EventType.EventTypeId=OfficeAppointments.EventTypeId
					LEFT JOIN AppointmentCategories ON EventType.AppointmentCategoryId = AppointmentCategories.Id
                WHERE OfficeAppointments.DeletedUserId = 0 
                    AND (NOT (IFNULL(OfficeAppointments.ApptDate, '9999-12-31') < DATE(?startdate) OR ?enddate < IFNULL(OfficeAppointments.ApptDate, '0000-00-00')) OR OfficeAppointments.recurring)
                GROUP BY OfficeAppointments.ApptId;";
            }

            // Filters are spliced in by replacing the word WHERE, which appears once in either
            // base query, with a new WHERE clause ending in AND, so the original conditions follow
            // unchanged. With both lists, an appointment passes if it uses any listed resource or
            // belongs to any listed facility.
            if (strResourceIds != null && strResourceIds.Length > 0 && strFacilityIds != null && strFacilityIds.Length > 0)
            {
                string resourceFormat = string.Format("WHERE ( (OfficeAppointments.ApptId IN (SELECT OfficeApptId FROM OfficeApptResources WHERE ApptResourceId IN ({0}))) OR (ServiceFacilities.ServiceFacilityId IN ({1})) ) AND", strResourceIds, strFacilityIds);
                strSql = strSql.Replace("WHERE", resourceFormat);
            }
            else
            {
                // With only one list present, only that single test is added; at most one of these
                // two branches can match the word WHERE's original position meaningfully, since
                // the other list is empty or null.
                if (strResourceIds != null && strResourceIds.Length > 0)
                {
                    string resourceFormat = string.Format("WHERE (OfficeAppointments.ApptId IN (SELECT OfficeApptId FROM OfficeApptResources WHERE ApptResourceId IN ({0}))) AND", strResourceIds);
                    strSql = strSql.Replace("WHERE", resourceFormat);
                }

                if (strFacilityIds != null && strFacilityIds.Length > 0)
                {
                    string facilityFormat = string.Format("WHERE (ServiceFacilities.ServiceFacilityId IN ({0})) AND", strFacilityIds);
                    strSql = strSql.Replace("WHERE", facilityFormat);
                }
            }

            // The end bound is moved forward one day so that appointments later on the end date
            // still pass the ?enddate < ApptDate test. For an end on day D, rows up to midnight at
            // the start of D+1 are kept.
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?startDate", dtStartDate },
                { "?endDate", dtEndDate.AddDays(1)}
            };

            return Client.GetDataSet(strSql, dParams, DataAccessObject.DEFAULT_TIMEOUT, true);
        }

        /// <summary>
        /// Gets officeAppointement by range date
        /// </summary>
        /// <param name="dtStart">Start date</param>
        /// <param name="dtEnd">End date</param>
        /// <returns></returns>

        public DataSet GetByRange(DateTime dtStart, DateTime dtEnd)
        {
            // Returns every column, plus the event type name and three comma lists built by
            // correlated subqueries: added dates, removed dates and resource ids. Non-recurring
            // appointments must fall between the two dates, both ends included. Recurring ones
            // whose RangeLimit is not 2 are always returned, and those with RangeLimit 2 are
            // returned when EndDate is not before the start and ApptDate is not after the end.
            // Soft-deleted rows are excluded.
            string strSql = @"
                SELECT OfficeAppointments.*,
                    IFNULL(EventType.Name,'') AS EventTypeName,
                    IFNULL((select GROUP_CONCAT(DISTINCT DATE(ExceptionDate) ORDER BY ExceptionDate) FROM OfficeApptExceptions WHERE OfficeApptExceptions.OfficeApptId = OfficeAppointments.apptid AND AdditionalDate = 1), NULL) AS additionaldates,
                    IFNULL((select GROUP_CONCAT(DISTINCT DATE(ExceptionDate) ORDER BY ExceptionDate) FROM OfficeApptExceptions WHERE OfficeApptExceptions.OfficeApptId = OfficeAppointments.apptid AND AdditionalDate = 0), NULL) AS removedates,
                    IFNULL((select GROUP_CONCAT(DISTINCT apptresourceid ORDER BY apptresourceid) FROM OfficeApptResources WHERE OfficeApptResources.OfficeApptId = OfficeAppointments.apptid), NULL) AS resourcesids
                FROM OfficeAppointments
                LEFT JOIN EventType ON EventType.EventTypeId = OfficeAppointments.EventTypeId
                WHERE ((Recurring = 0 AND ApptDate >= ?date1 AND ApptDate <= ?date2) OR
                    (Recurring = 1 AND RangeLimit != 2) OR
                    (Recurring = 1 AND RangeLimit = 2 AND EndDate >= ?date1 AND ApptDate <= ?date2))
                    AND DeletedUserId = 0;
                ";

            // The bounds are used as given, with no extra day added. If dtEnd is a midnight value,
            // an appointment later on that day falls outside the range.
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?date1", dtStart },
                { "?date2", dtEnd }
            };

            return Client.GetDataSet(strSql, dParams);
        }

        /// <summary>
        /// Gets the office appointments that need to be synced for a user.
        /// </summary>
        /// <param name="nUserId"></param>
        /// <param name="lstUserApptResourcesIds"></param>
        /// <param name="bSyncResource"></param>
        /// <param name="dtStartDate"></param>
        /// <param name="dtEndDate"></param>
        /// <returns></returns>
        public DataSet GetForSyncByUserId(int nUserId, List<int> lstUserApptResourcesIds, bool bSyncResource, bool bIsRecurring, DateTime dtStartDate, DateTime dtEndDate)
        {
            string strSql;

            // The INNER JOIN drops appointments that have no resources. UserApptResources matches
            // only when the appointment's resource is in the user's list, so a non-zero count sets
            // SyncResource. AppointmentSync is joined for this user alone, and Synced is true when
            // a sync record exists. Deleted is set for soft-deleted appointments and for ones
            // already synced that no longer use any of the user's resources. The base filter keeps
            // appointments modified since their last sync, treating a missing stamp as today,
            // whose ApptDate lies between the two dates inclusive.
            strSql = @"
                    SELECT
                        IFNULL(appointmentsync.id, 0) appointmentsyncid,
                        ?UserId AS UserId,
                        OfficeAppointments.apptid AS officeappointmentid,
                        OfficeAppointments.startdate,
                        OfficeAppointments.duration,
                        GROUP_CONCAT(DISTINCT ApptResources.ResourceName ORDER BY ApptResources.ResourceName SEPARATOR ', ') AS Provider,
                        OfficeAppointments.facility,
                        OfficeAppointments.reason,
                        OfficeAppointments.recurring,
                        OfficeAppointments.enddate,
                        OfficeAppointments.rangemaxoccurrences,
                        OfficeAppointments.rangelimit,
                        OfficeAppointments.patternfrequency,
                        OfficeAppointments.patterninterval,
                        OfficeAppointments.patterndaysofweek,
                        OfficeAppointments.patterndayofmonth,
                        OfficeAppointments.patternmonthofyear,
                        OfficeAppointments.patternoccurrenceinmonth,
                        OfficeAppointments.patterntype,
                        AppointmentSync.Id IS NOT NULL AS Synced,
                        COUNT(UserApptResources.ApptResourceId) > 0 AS SyncResource,
                        (OfficeAppointments.DeletedUserID > 0 || ((AppointmentSync.Id IS NOT NULL) AND !(COUNT(UserApptResources.ApptResourceId) > 0))) AS Deleted
                    FROM OfficeAppointments
                      INNER JOIN OfficeApptResources ON OfficeApptResources.OfficeApptId = OfficeAppointments.apptid
                      LEFT JOIN ApptResources ON ApptResources.ApptResourceId = OfficeApptResources.ApptResourceId
                      LEFT JOIN ApptResources AS UserApptResources ON (ApptResources.ApptResourceId IN (??UserApptResourcesIds))
                      LEFT JOIN AppointmentSync ON OfficeAppointments.ApptId = AppointmentSync.OfficeAppointmentId AND AppointmentSync.UserId = ?UserId
                    WHERE (IFNULL(appointmentsync.LastModifiedDate, CURRENT_DATE()) > IFNULL(appointmentsync.LastSyncedDate, '2000-01-01')
                      AND OfficeAppointments.apptdate BETWEEN ?StartDate AND ?EndDate)
                    ";

            if (bIsRecurring)
            {
                // This clause is appended after the closing parenthesis, so it widens the filter
                // to either changed and in range, or recurring and never synced for this user,
                // whatever the date.
                strSql += " OR (appointmentsync.id IS NULL AND OfficeAppointments.Recurring)";
            }

            // HAVING keeps only appointments already synced for this user. Without bSyncResource,
            // never-synced appointments are not returned, including the recurring ones admitted
            // above.
            strSql += " GROUP BY OfficeAppointments.ApptId HAVING Synced";

            if (bSyncResource)
            {
                // With bSyncResource set, appointments that use any of the user's resources are
                // admitted too.
                strSql += " OR SyncResource;";
            }

            // The resource id list goes in as a List under a double-question-mark key, and the SQL
            // places it inside IN (...). ?UserId serves both the output column and the
            // AppointmentSync join.
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?UserId", nUserId },
                { "??UserApptResourcesIds", lstUserApptResourcesIds },
                { "?StartDate", dtStartDate },
                { "?EndDate", dtEndDate }
            };

            return Client.GetDataSet(strSql, dParams);
        }

        /// <summary>
        /// Fetch Exists Appointment By Id
        /// </summary>
        /// <param name="nApptId"></param>
        /// <returns></returns>
        public bool ExistsById(int nApptId)
        {
            string strSql = "SELECT 1 FROM OfficeAppointments WHERE ApptId = ?ApptId";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?ApptId", nApptId },
            };

            DataRow row = Client.GetDataRow(strSql, dParams);

            // Returns true when GetDataRow yields a row. A soft-deleted appointment still counts
            // as existing, since DeletedUserId is not checked.
            return row != null ? true : false;
        }

        /// <summary>
        /// Reads Client.LoggedPracticeVersion as dot-separated parts and compares its third part
        /// with the threshold's first and its fourth part with the threshold's second. For
        /// threshold 216.1, third and fourth parts of 216 and 3 pass, 215 and 9 fail, and 217 and 0
        /// pass. Fewer than four parts, or a non-numeric part, makes the indexing or
        /// Convert.ToInt32 throw.
        /// </summary>
        private bool isVersionOrMajor(string version)
        {
            string Logged = Client.LoggedPracticeVersion;

            string[] versions = version.Split('.');
            string[] logged = Logged.Split('.');

            if (Convert.ToInt32(logged[2]) >= Convert.ToInt32(versions[0]))
            {
                // The fourth part decides only when the third parts are equal; a higher third part
                // passes without it.
                if (Convert.ToInt32(logged[2]) == Convert.ToInt32(versions[0]))
                {
                    if (Convert.ToInt32(logged[3]) >= Convert.ToInt32(versions[1]))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a comma list, keeping only trimmed tokens that int.TryParse accepts, in their
        /// original order and with duplicates kept. For example, ' 3, x ,7' becomes '3,7', and an
        /// input with no valid tokens yields an empty string.
        /// </summary>
        private static string ToIdList(string strIds)
        {
            if (strIds == null)
            {
                return null;
            }

            int nId;
            return string.Join(",", strIds.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out nId)));
        }
    }
}

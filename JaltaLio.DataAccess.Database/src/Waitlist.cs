/*
 * Stores and reads patient waitlist entries in the WaitList table. Insert writes the entry and
 * then its resource links through Client.WaitListScheduleResource. GetForListView builds a
 * filtered, grouped result for a list screen and turns the DayOfWeek and TimeOfDay bit masks into
 * readable text, while GetById and GetForToolTip read a single entry. Nothing here deletes
 * WaitList rows: Update, UpdateByApptId and UpdateCleanUp set Archived with a date and user, and
 * GetForListView hides archived rows.
 */
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Waitlist : DataAccessObject, IWaitlist
    {
        /// <summary>
        /// Writes one entry and uses the value returned by Client.Execute as the new WaitListId for
        /// its resource links. The server stamps StartTime with NOW(). DateFrom is cut to its date
        /// part, while DateTo keeps its time. An empty lApptResourceIds leaves the entry without
        /// resources. A null list throws at the foreach after the entry row is already written.
        /// </summary>
        public int Insert(
            int nApptId, 
            int nPatientId, 
            int nEventTypeId, 
            int nDayOfWeek, 
            int nTimeOfDay,
            DateTime dtDateFrom,
            DateTime dtDateTo,
            string strComments,
            int nDuration,
            List<int> lApptResourceIds)
        {
            string strSql = "INSERT INTO WaitList(ApptId, StartTime, PatientId, EventTypeId, DayOfWeek, TimeOfDay, DateFrom, DateTo, Comments, Duration) \r\n" +
                            "                            VALUES (?ApptId, NOW(), ?PatientId, ?EventTypeId, ?DayOfWeek, ?TimeOfDay, ?DateFrom, ?DateTo, ?Comments, ?Duration)";

            var apptParams = new Dictionary<string, object>
            {
                { "?ApptId", nApptId },
                { "?PatientId", nPatientId },
                { "?EventTypeId", nEventTypeId },
                { "?DayOfWeek", nDayOfWeek },
                { "?TimeOfDay", nTimeOfDay },
                { "?DateFrom", dtDateFrom.Date },
                { "?DateTo", dtDateTo },
                { "?Comments", strComments },
                { "?Duration", nDuration },
            };

            int insertId = Client.Execute(strSql, apptParams);

            // Resources
            // Delete all resources for this Waitlist
            Client.WaitListScheduleResource.Delete(insertId);
            // Insert
            foreach(var lApptResourceId in lApptResourceIds)
            {
                Client.WaitListScheduleResource.Insert(insertId, lApptResourceId);
            }

            return insertId;
        }

        public DataSet GetForListView(
            int nSelectedDays, 
            int nSelectedTime, 
            ArrayList arrayListApptResource, 
            string strApptType, 
            int nEventTypeId, 
            string strDateRange,
            DateTime dtFrom,
            DateTime dtTo)
        {
            // The base filter keeps only unarchived entries that are either tied to an appointment
            // or have a duration, and every optional filter below is appended with AND.
            string strWhere = "WHERE (WL.`ApptId` > 0 OR WL.Duration > 0) AND WL.Archived = 0";
            // Stays null unless the resource filter adds parameters, and is passed as it is to
            // GetDataSet.
            Dictionary<string, object> listParams = null;

            // Days of week
            switch (nSelectedDays)
            {
                // DayOfWeek is a bit mask, Monday 1 through Sunday 64 as decoded in the SELECT
                // below, so 127 has all seven bits set.
                case 0: // <Select Days> is selected
                case 127: // Any day is selected
                    // skip filtering
                    break;
                default: // Build the filter
                    // Keeps entries with no day preference (0) or with at least one selected bit.
                    // For example, nSelectedDays 5 (Monday and Wednesday) matches a row with 4,
                    // since 4 & 5 = 4, but not a row with 2, since 2 & 5 = 0.
                    strWhere += string.Format(" AND (WL.DayOfWeek = 0 OR WL.DayOfWeek & {0})", nSelectedDays);
                    break;
            }
            // Times of day
            switch (nSelectedTime)
            {
                case 0: // <Select Times> is selected
                case 127: // Any time is selected
                    // skip filtering
                    break;
                default: // Build the filter
                    // Uses the same bit test for time slots, where 1 is before 8:00 AM and 64 is
                    // after 6:00 PM. For example, 3 matches any entry that wants a slot before
                    // 10:00 AM.
                    strWhere += string.Format(" AND (WL.TimeOfDay = 0 OR WL.TimeOfDay & {0})", nSelectedTime);
                    break;
            }
            // Appt Resource
            if (arrayListApptResource != null && arrayListApptResource.Count > 0)
            {
                listParams = new Dictionary<string, object>();
                // The list starts with 0 so that entries with no linked resource still pass: their
                // AR.ApptResourceId is NULL, and IFNULL turns it into 0.
                string strApptResource = " AND IFNULL(AR.ApptResourceId, 0) IN (0";
                for (int i = 0; i < arrayListApptResource.Count; i++)
                {
                    // Adds one numbered parameter per selected resource, so two items give IN
                    // (0,?ApptResource0,?ApptResource1), with each value passed as its ToString
                    // text.
                    string paramName = string.Format("?ApptResource{0}", i);
                    strApptResource += string.Format(",{0}", paramName);
                    listParams.Add(paramName, arrayListApptResource[i].ToString());
                }
                strApptResource += ")";
                strWhere += strApptResource;
            }
            // Appt Type
            if (strApptType != "<Select Appt. Type>")
            {
                strWhere += string.Format(" AND WL.EventTypeId = {0}", nEventTypeId);
            }
            // Date Range
            if (strDateRange != "Any Date")
            {
                strWhere += string.Format(" AND DATE(WL.DateFrom) <= '{0}' AND DATE(WL.DateTo) >= '{1}'",
                    dtTo.ToString("yyyy-MM-dd"), dtFrom.ToString("yyyy-MM-dd"));
            }

            // ApptDate shows DateTo for entries without an appointment, and Resources joins all
            // linked names into one list per entry. TRIM LEADING removes the separator left when
            // Monday or the first slot is not set. For example, DayOfWeek 6 builds ', Tuesday,
            // Wednesday' and returns 'Tuesday, Wednesday'. Ordering is by PA.ApptDate, which is
            // NULL for entries without an appointment, and MySQL sorts those first.
            string strSql = $@"
                SELECT WL.WaitListId, 
	                DATE_FORMAT(IF(WL.ApptId=0, WL.DateTo, PA.ApptDate), '%m/%d/%Y %H:%i') ApptDate, 
	                IF(ET.Name IS NULL, '', ET.Name) AS ApptType,
	                CONCAT(P.LastName, ', ', P.FirstName) AS Patient,
	                GROUP_CONCAT(IF(AR.ResourceName IS NULL, '', AR.ResourceName) ORDER BY AR.ResourceName SEPARATOR ', ') AS Resources, 
	                TRIM( LEADING ', ' FROM 
		                IF(DAYOFWEEK = 0,  '', IF(DAYOFWEEK = 127, 'Any Day', 
		                CONCAT(
		                IF(DAYOFWEEK & 1,  'Monday', ''),
		                IF(DAYOFWEEK & 2,  ', Tuesday', ''),
		                IF(DAYOFWEEK & 4,  ', Wednesday', ''),
		                IF(DAYOFWEEK & 8,  ', Thursday', ''),
		                IF(DAYOFWEEK & 16,  ', Friday', ''),
		                IF(DAYOFWEEK & 32,  ', Saturday', ''),
		                IF(DAYOFWEEK & 64,  ', Sunday', '')
		                ))
	                )) AS DAYOFWEEK, 
	                TRIM( LEADING ', ' FROM 
		                IF(TimeOfDay = 0,  '', IF(TimeOfDay = 127, 'Any Time', 
		                CONCAT(
		                IF(TimeOfDay & 1,  'Before 8:00 AM', ''),
		                IF(TimeOfDay & 2,  ', 8:00 to 10:00 AM', ''),
		                IF(TimeOfDay & 4,  ', 10:00 AM to 12:00 PM', ''),
		                IF(TimeOfDay & 8,  ', 12:00 PM to 2:00 PM', ''),
		                IF(TimeOfDay & 16,  ', 2:00 PM to 4:00 PM', ''),
		                IF(TimeOfDay & 32,  ', 4:00 PM to 6:00 PM', ''),
		                IF(TimeOfDay & 64,  ', After 6:00 PM', '')		
		                ))
	                )) AS TimeOfDay
                FROM WaitList WL
                    LEFT JOIN PatientAppointments PA ON WL.ApptId = PA.ApptId
                    INNER JOIN Patients P ON WL.PatientId = P.PatientId
                    LEFT JOIN EventType ET ON WL.EventTypeId = ET.EventTypeId
                    LEFT JOIN WaitListScheduleResource SR ON WL.WaitListId = SR.WaitListId
                    LEFT JOIN ApptResources AR ON SR.ApptResourceId = AR.ApptResourceId
                {strWhere}
                GROUP BY WL.WaitListId, CONCAT(PA.ApptDate, IF(ET.Name IS NULL, '', CONCAT(', ', ET.Name))), CONCAT(P.LastName, ', ', P.FirstName), DayOfWeek, TimeOfDay
                ORDER BY PA.ApptDate;";

            return Client.GetDataSet(strSql, listParams);
        }

        /// <summary>
        /// Returns every column of one entry, found by its id.
        /// </summary>
        public DataRow GetById(int nWaitListId)
        {
            string strSql = "SELECT * FROM WaitList WHERE WaitListId=?nWaitListId";

            var apptParams = new Dictionary<string, object>
            {
                { "?nWaitListId", nWaitListId }
            };
            return Client.GetDataRow(strSql, apptParams);
        }

        /// <summary>
        /// The inner joins require a matching PatientAppointments row and PatientPersonalInfo row,
        /// so an entry without them yields no row. Resources are aggregated per entry in a derived
        /// table beforehand. PreferredContactMethod falls back to 'Call Cell Phone' when there is
        /// no consent row or the value is not 1 to 3.
        /// </summary>
        public DataRow GetForToolTip(int nWaitListId)
        {
            // PatientPresentAddress might not have results and that's why we need to do a LEFT JOIN
            // PatientConsent might not have results and that's why we need to do a LEFT JOIN
            string strSql = @"SELECT WL.WaitListId, CONCAT(P.LastName, ', ', P.FirstName) As Patient, DOB, PA.ApptDate, IF(ET.Name IS NULL, '', ET.Name) As ApptType,
                        IF(R.Resources IS NULL, '', R.Resources) As Resources, IF(PPA.Cell IS NULL, '', PPA.Cell) As Cell, PPI.Email,
                        CASE PC.PreferredContactMethod WHEN 1 THEN 'Call Work Number' WHEN 2 THEN 'Call Home Number' WHEN 3 THEN 'Send Email' ELSE 'Call Cell Phone' END As PreferredContactMethod,
                        WL.Comments
                        FROM WaitList WL
                        INNER JOIN PatientAppointments PA ON WL.ApptId = PA.ApptId
                        INNER JOIN Patients P ON WL.PatientId = P.PatientId
                        INNER JOIN PatientPersonalInfo PPI ON P.PatientId = PPI.PatientId
                        LEFT JOIN PatientPresentAddress PPA ON P.PatientId = PPA.PatientId
                        LEFT JOIN PatientConsent PC ON P.PatientId = PC.PatientId
                        LEFT JOIN EventType ET ON WL.EventTypeId = ET.EventTypeId
                        LEFT JOIN (SELECT SR.WaitListId, GROUP_CONCAT(AR.ResourceName ORDER BY AR.ResourceName SEPARATOR ', ') As Resources
                                    FROM WaitListScheduleResource SR
                                    INNER JOIN ApptResources AR ON SR.ApptResourceId = AR.ApptResourceId
                                    GROUP BY SR.WaitListId
                                    ORDER BY AR.ResourceName) R ON WL.WaitListId = R.WaitListId
                        WHERE WL.WaitListId = ?WaitListId
                        ORDER BY PA.ApptDate;";

            var rowParams = new Dictionary<string, object>
            {
                { "?WaitListId", nWaitListId }
            };
            return Client.GetDataRow(strSql, rowParams);
        }

        /// <summary>
        /// Archives one entry by id instead of deleting it, recording the time and
        /// Client.LoggedUserId, which drops the entry out of GetForListView.
        /// </summary>
        public void Update(int nWaitListId)
        {
            string sqlStatement = "UPDATE WaitList SET Archived = 1, ArchivedDate = NOW(), ArchivedUserId = ?archivedUserId WHERE WaitListId = ?waitListId";

            var parameters = new Dictionary<string, object>
            {
                { "?archivedUserId", Client.LoggedUserId },
                { "?waitListId", nWaitListId }
            };

            Client.Execute(sqlStatement, parameters);
        }

        /// <summary>
        /// Archives in the same way, but applies to every entry tied to appointment nApptId.
        /// </summary>
        public void UpdateByApptId(int nApptId)
        {
            string sqlStatement = "UPDATE WaitList SET Archived = 1, ArchivedDate = NOW(), ArchivedUserId = ?archivedUserId WHERE ApptId = ?apptId";

            var parameters = new Dictionary<string, object>
            {
                { "?archivedUserId", Client.LoggedUserId },
                { "?apptId", nApptId }
            };

            Client.Execute(sqlStatement, parameters);
        }

        /// <summary>
        /// Archives each active entry whose linked appointment date is before today, also sets
        /// Deleted, and records user id 1. The inner join leaves out entries that have no matching
        /// appointment row.
        /// </summary>
        public void UpdateCleanUp()
        {
            string sqlStatement = @" UPDATE WaitList WL
                            INNER JOIN PatientAppointments PA ON WL.ApptId = PA.ApptId
                                SET WL.Archived = 1, WL.ArchivedUserId = 1, WL.ArchivedDate = NOW(), WL.Deleted = 1
                            WHERE WL.Archived = 0
                              AND DATE(PA.ApptDate) < CURRENT_DATE";

            Client.Execute(sqlStatement);
        }
    }
}

/*
 * Keeps temporary appointment holds in OnlineAppointments, made either for a patient or for a
 * device id, each with an expiry set from a number of minutes. GetByRange returns the holds that
 * are not soft-deleted, not expired and dated within a range, optionally narrowed by resource and
 * facility lists. From practice version 212.6 it selects two more columns. The delete methods only
 * set DeletedUserId to 1, which the DeletedUserId = 0 condition in GetByRange filters out.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class OnlineAppointments : DataAccessObject, IOnlineAppointments
    {
        public DataSet GetByRange(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            // Holds that share patient, date, time, duration and resource collapse into one row,
            // with their distinct facility ids sorted and comma joined. The NOT(...) test keeps
            // rows where start ≤ ApptDate ≤ end. A null ApptDate becomes '9999-12-31' against the
            // start and '0000-00-00' against the end, so both comparisons are false and such rows
            // always pass.
            string query = @"
                SELECT
                    OnlineAppointments.Id, OnlineAppointments.ApptDate, OnlineAppointments.ApptTime, OnlineAppointments.ApptDuration,
                    OnlineAppointments.ApptResourceId,
                    GROUP_CONCAT(DISTINCT OnlineAppointments.ServiceFacilityId ORDER BY OnlineAppointments.ServiceFacilityId SEPARATOR ',') AS ServiceFacilityIds,
                    OnlineAppointments.EventTypeId
                FROM OnlineAppointments
                WHERE OnlineAppointments.DeletedUserId = 0 
                    AND NOT (IFNULL(OnlineAppointments.ApptDate, '9999-12-31') < DATE(?startdate) OR ?enddate < IFNULL(OnlineAppointments.ApptDate, '0000-00-00'))
                    AND OnlineAppointments.ExpiredDate > NOW()
                GROUP BY OnlineAppointments.PatientId, OnlineAppointments.JaltaLioPatientId, 
                    OnlineAppointments.ApptDate, OnlineAppointments.ApptTime, OnlineAppointments.ApptDuration, OnlineAppointments.ApptResourceId
                ;";
            // This form also returns DeviceId and ExpiredDate, and still has exactly one WHERE,
            // which the filters below rely on.
            if (isVersionOrMajor("212.6")) {
                query = @"
                SELECT
                    OnlineAppointments.Id, OnlineAppointments.ApptDate, OnlineAppointments.ApptTime, OnlineAppointments.ApptDuration,
                    OnlineAppointments.ApptResourceId,
                    GROUP_CONCAT(DISTINCT OnlineAppointments.ServiceFacilityId ORDER BY OnlineAppointments.ServiceFacilityId SEPARATOR ',') AS ServiceFacilityIds,
                    OnlineAppointments.EventTypeId,
                    OnlineAppointments.DeviceId,
                    OnlineAppointments.ExpiredDate
                FROM OnlineAppointments
                WHERE OnlineAppointments.DeletedUserId = 0 
                    AND NOT (IFNULL(OnlineAppointments.ApptDate, '9999-12-31') < DATE(?startdate) OR ?enddate < IFNULL(OnlineAppointments.ApptDate, '0000-00-00'))
                    AND OnlineAppointments.ExpiredDate > NOW()
                GROUP BY OnlineAppointments.PatientId, OnlineAppointments.JaltaLioPatientId, 
                    OnlineAppointments.ApptDate, OnlineAppointments.ApptTime, OnlineAppointments.ApptDuration, OnlineAppointments.ApptResourceId
                ;";
            }
            if (strResourceIds != null && strResourceIds.Length > 0)
            {
                string strSQL = string.Format("WHERE (OnlineAppointments.ApptResourceId IN ({0})) AND", ToIdList(strResourceIds));

                // Replace rewrites every "WHERE" in the text, so the id filter goes in front of
                // the existing conditions and is joined to them with AND.
                query = query.Replace("WHERE", strSQL);
            }

            if (strFacilityIds != null && strFacilityIds.Length > 0)
            {
                string strSQL = string.Format("WHERE (OnlineAppointments.ServiceFacilityId IN ({0})) AND", ToIdList(strFacilityIds));

                // With both lists given, this replace also hits the WHERE inserted just above,
                // giving "WHERE (ServiceFacilityId IN (...)) AND (ApptResourceId IN (...)) AND ...
                // DeletedUserId = 0".
                query = query.Replace("WHERE", strSQL);
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?startDate", dtStartDate},
                {"?endDate", dtEndDate}
            };

            return Client.GetDataSet(query, parameters);
        }

        // Keeps only integer ids from a comma separated list, so nothing else reaches the SQL text
        private static string ToIdList(string strIds)
        {
            List<string> ids = new List<string>();
            foreach (string token in strIds.Split(','))
            {
                int nId;
                // Each token is trimmed, stripped of surrounding single or double quotes and
                // trimmed again, so " 3, '7', x" yields "3,7" and the non-numeric x is dropped.
                if (int.TryParse(token.Trim().Trim('\'', '"').Trim(), out nId))
                    ids.Add(nId.ToString());
            }
            // When no token parses, "NULL" is returned so the clause reads IN (NULL), which
            // matches no row, rather than an empty IN () that MySQL rejects.
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }

        public void DeleteByJaltaLioPatientId(int nJaltaLioPatientId)
        {
            // This is a soft delete: every row of the patient stays in the table with
            // DeletedUserId set to 1, expired or not.
            string strQuery = "UPDATE OnlineAppointments SET DeletedUserId = 1 WHERE JaltaLioPatientId = ?JaltaLioPatientId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioPatientId", nJaltaLioPatientId }
            };
            Client.Execute(strQuery, parameters);
        }
        public void DeleteByDeviceId(string strDeviceId)
        {
            // This is the same soft delete, keyed on DeviceId, the column the browser Insert fills
            // in place of the patient ids.
            string strQuery = "UPDATE OnlineAppointments SET DeletedUserId = 1 WHERE DeviceId = ?DeviceId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?DeviceId", strDeviceId }
            };
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        ///  This inserts a reservation from Online Appointment Booking.
        /// </summary>
        public void Insert(int nPatientId, int nJaltaLioPatientId, int nApptResourceId, int nServiceFacilityId, int nEventTypeId, DateTime dtApptDate, DateTime dtApptTime, int nApptDuration, string strConnectionId, int nMinutes)
        {
            // CreatedDate is the database clock at insert time, and ExpiredDate lies ?Seconds
            // later. ?Seconds is nMinutes*60+5, so nMinutes = 10 gives 605 seconds, and GetByRange
            // stops returning the hold once NOW() passes it. A negative nMinutes such as -1 gives
            // -55 seconds, so the hold is already expired.
            string strQuery = "INSERT INTO OnlineAppointments(PatientId, JaltaLioPatientId, ApptResourceId, ServiceFacilityId, EventTypeId, ApptDate, ApptTime, ApptDuration, CreatedDate, ExpiredDate, ConnectionId) " +
                " VALUES (?PatientId, ?JaltaLioPatientId, ?ApptResourceId, ?ServiceFacilityId, ?EventTypeId, ?ApptDate, ?ApptTime, ?ApptDuration, NOW(), ADDDATE(NOW(), INTERVAL ?Seconds SECOND), ?ConnectionId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?JaltaLioPatientId", nJaltaLioPatientId },
                { "?ApptResourceId", nApptResourceId },
                { "?ServiceFacilityId", nServiceFacilityId },
                { "?EventTypeId", nEventTypeId },
                { "?ApptDate", dtApptDate },
                { "?ApptTime", dtApptTime },
                { "?ApptDuration", nApptDuration },
                { "?ConnectionId", strConnectionId },
                {"?Seconds", (nMinutes + 0) * 60 + 5}
            };
            Client.Execute(strQuery, parameters);
        }
        /// <summary>
        ///  This inserts a reservation from the Browser.
        /// </summary>
        public void Insert
        (
            string DeviceId,
            int nApptResourceId,
            int nServiceFacilityId,
            int nEventTypeId,
            DateTime dtApptDate,
            DateTime dtApptTime,
            int nApptDuration,
            string strConnectionId,
            int nMinutes
        )
        {
            // This is the patient insert with DeviceId in place of PatientId and
            // JaltaLioPatientId, which are not set; the expiry is the same nMinutes*60+5 seconds.
            string strQuery = "INSERT INTO OnlineAppointments(DeviceId, ApptResourceId, ServiceFacilityId, EventTypeId, ApptDate, ApptTime, ApptDuration, CreatedDate, ExpiredDate, ConnectionId) " +
                " VALUES (?DeviceId, ?ApptResourceId, ?ServiceFacilityId, ?EventTypeId, ?ApptDate, ?ApptTime, ?ApptDuration, NOW(), ADDDATE(NOW(), INTERVAL ?Seconds SECOND), ?ConnectionId);"
            ;
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?DeviceId", DeviceId },
                { "?ApptResourceId", nApptResourceId },
                { "?ServiceFacilityId", nServiceFacilityId },
                { "?EventTypeId", nEventTypeId },
                { "?ApptDate", dtApptDate },
                { "?ApptTime", dtApptTime },
                { "?ApptDuration", nApptDuration },
                { "?ConnectionId", strConnectionId },
                {"?Seconds", (nMinutes + 0) * 60 + 5}
            };
            Client.Execute(strQuery, parameters);
        }

        // Check if current Version is Greater or equal to requested
        private bool isVersionOrMajor(string version)
        {
            string currentVersion = Client.LoggedPracticeVersion;
            string[] reqVers = version.Split('.');
            string[] curVers = currentVersion.Split('.');

            // Compares the requested major and minor numbers with the third and fourth
            // dot-separated parts of the logged version. For "212.6", versions x.y.212.7 and
            // x.y.213.0 return true, while x.y.212.5 and x.y.211.9 return false. The current
            // version needs at least four numeric parts, otherwise indexing or Convert.ToInt32
            // throws.
            if (Convert.ToInt32(curVers[2]) >= Convert.ToInt32(reqVers[0]))
            {
                if (Convert.ToInt32(curVers[2]) == Convert.ToInt32(reqVers[0]))
                {
                    if (Convert.ToInt32(curVers[3]) >= Convert.ToInt32(reqVers[1]))
                        return true;
                    else
                    {
                        return false;
                    }
                }
                else
                    return true;
            }
            return false;
        }
    }
}

/*
 * Keeps the log of appointment reminders sent by text (SentType 0) or email (SentType 1), and
 * answers whether a reminder still needs sending. GetNextEventTypeReminder and the two WasSent
 * checks read the log; Insert and InsertSentAsError add to it; Update, Delete and DeleteErrors
 * change rows already there. Rows are never removed: Delete and DeleteErrors stamp DeletedUserId
 * with the logged user, and the reminder queries count only rows with DeletedUserId = 0, so a
 * soft-deleted row stops counting as sent.
 */
using System.Data;
using System.Collections.Generic;
using System;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class EventTypeRemindersSent : DataAccessObject, IEventTypeRemindersSent
    {
        /// <summary>
        /// Finds log rows whose ReminderText holds one of the consent or invalid phone/email
        /// messages, whatever their deleted state. A null or tableless result gives an empty
        /// DataTable rather than null.
        /// </summary>
        public DataTable GetSentErrorsToUpdate()
        {
            DataTable dt = new DataTable();
            string strSQL = @"SELECT Id, ReminderText FROM EventTypeRemindersSent WHERE 
                                    ReminderText LIKE '%Patient does not give consent to receive text page%' OR
                                    ReminderText LIKE '%Patient does not give consent to receive text.%' OR
                                    ReminderText LIKE '%Patient does not give consent to receive text reminder%' OR
                                    ReminderText LIKE '%Patient does not have a valid cell phone number%' OR
                                    ReminderText LIKE '%Patient does have a valid cell phone number%' OR

                                    ReminderText LIKE '%Patient does not give consent to receive email%' OR
                                    ReminderText LIKE '%Patient does not give consent to receive email reminder%' OR
                                    ReminderText LIKE '%Patient does not have a valid email%' OR
                                    ReminderText LIKE '%Patient does have a valid email%'
                                ";

            Dictionary<string, object> parameters = null;
            DataSet sets = Client.GetDataSet(strSQL, parameters);
            if (sets != null && sets.Tables.Count > 0)
            {
                dt = sets.Tables[0];
            }
            return dt;
        }
        /// <summary>
        /// Lists the reminders of an event type not yet sent for the appointment, with one
        /// candidate row per enabled, non-deleted reminder and channel; a reminder with both
        /// SendText and SendEmail yields two rows, SentType 0 and 1. The left join counts
        /// non-deleted log rows per reminder and channel, IFNULL turns a missing count into 0, and
        /// HAVING SentCount = 0 keeps only unsent pairs, ordered by OrderNum. Example: reminder 5
        /// texted once but not emailed returns only its SentType 1 row.
        /// </summary>
        public DataTable GetNextEventTypeReminder(int nEventTypeId, int nPatApptId)
        {
            string strSQL =
                @"SELECT A.*, IFNULL(B.SentCount,0) AS SentCount FROM
                            ( SELECT etr.*, 0 AS SentType
                              FROM EventTypeReminders etr
                              WHERE etr.EventTypeId = ?nEventTypeId AND etr.SendText = 1 AND Enabled = 1 AND Deleted=0
                             UNION ALL
                              SELECT etr.*, 1 AS SentType
                              FROM EventTypeReminders etr
                              WHERE etr.EventTypeId = ?nEventTypeId AND etr.SendEmail = 1 AND Enabled = 1 AND Deleted=0
                             ORDER BY OrderNum, SentType) AS A

                            LEFT JOIN

                            ( SELECT count(*) AS SentCount, etrs.EventTypeReminderId, etrs.SentType, etrs.EventTypeId
                              FROM EventTypeRemindersSent etrs
                              WHERE etrs.PatientAppointmentId = ?nPatApptId AND etrs.EventTypeId = ?nEventTypeId AND DeletedUserId = 0
                              GROUP BY etrs.EventTypeReminderId, etrs.SentType) AS B

                            ON A.Id = B.EventTypeReminderId AND A.SentType = B.SentType
                            HAVING SentCount = 0
                            ORDER BY A.OrderNum ASC;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?nEventTypeId", nEventTypeId },
                { "?nPatApptId", nPatApptId }
            };

            return Client.GetDataTable(strSQL, parameters);
        }

        /// <summary>
        /// Counts non-deleted log rows, error rows included, for the appointment and reminder. The
        /// default -1 checks every channel, while 0 or more adds the SentType filter. ?SentType is
        /// always in the dictionary, even when the SQL does not name it.
        /// </summary>
        public bool WasAlreadySent(int nPatientAppointmentId, int nEventTypeReminderId, int nSentType = -1)
        {
            string strSQL = @"SELECT Count(*) as count FROM EventTypeRemindersSent WHERE PatientAppointmentId = ?PatientAppointmentId AND EventTypeReminderId = ?EventTypeReminderId AND DeletedUserId = 0";

            if (nSentType > -1)
                strSQL += " AND SentType = ?SentType ";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?EventTypeReminderId", nEventTypeReminderId },
                { "?SentType", nSentType }
            };

            return Client.GetValue<int>(strSQL, parameters) > 0;
        }

        /// <summary>
        /// True when the patient already has a non-deleted reminder logged today for any
        /// non-cancelled, non-deleted appointment on the same calendar date as
        /// nPatientAppointmentId, ignoring texts starting 'Patient does not '. The last clause
        /// leaves out rows for this same appointment, event type and reminder on the other channel,
        /// so an email already sent for reminder 7 does not block its text. If the given
        /// appointment is deleted, the date subquery yields NULL, nothing matches and the result is
        /// false.
        /// </summary>
        public bool WasReminderAlreadySent(int nPatientId, int nSentType, int nPatientAppointmentId, int nEventTypeId, int nEventTypeReminderId)
        {
            string strSQL =
                @"SELECT count(*) as count 
                            FROM 
                                EventTypeRemindersSent
                                INNER JOIN PatientAppointments ON PatientAppointments.ApptId = EventTypeRemindersSent.PatientAppointmentId
                                INNER JOIN Patients ON PatientAppointments.PatientId = Patients.PatientId
                            WHERE 
                                Patients.PatientId = ?PatientId AND
                                DATE(EventTypeRemindersSent.SentDateTime) = CURDATE() AND
                                EventTypeRemindersSent.DeletedUserId = 0 AND
                                PatientAppointments.DeletedUserId = 0 AND
                                PatientAppointments.Cancelled = 0 AND 
                                DATE(PatientAppointments.ApptDate) = ( SELECT DATE(PatientAppointments.ApptDate) FROM PatientAppointments WHERE ApptId = ?ApptId AND DeletedUserId = 0 )
                                AND EventTypeRemindersSent.ReminderText NOT LIKE 'Patient does not %'
                                AND !( EventTypeRemindersSent.PatientAppointmentId = ?ApptId
                                        AND EventTypeRemindersSent.EventTypeId = ?EventTypeId
		                                AND EventTypeRemindersSent.EventTypeReminderId = ?EventTypeReminderId
                                        AND EventTypeRemindersSent.SentType <> ?SentType)";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?PatientId", nPatientId },
                { "?SentType", nSentType },
                { "?ApptId", nPatientAppointmentId },
                { "?EventTypeId", nEventTypeId },
                { "?EventTypeReminderId", nEventTypeReminderId }
            };

            return Client.GetValue<int>(strSQL, parameters) > 0;
        }


        /// <summary>
        /// Logs a delivered reminder with the caller's timestamp and text; IsError is not in the
        /// column list.
        /// </summary>
        public void Insert(int nPatientAppointmentId, int nEventTypeId, int nEventTypeReminderId, int nSentType, DateTime dtSentDateTime, string strReminderText, int nReminderVersion)
        {
            string strSQL = "INSERT INTO EventTypeRemindersSent (PatientAppointmentId, EventTypeId, EventTypeReminderId, SentType, SentDateTime, ReminderText, ReminderVersion) VALUES (?PatientAppointmentId, ?EventTypeId, ?EventTypeReminderId, ?SentType, ?SentDateTime, ?ReminderText, ?ReminderVersion)";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?EventTypeId", nEventTypeId },
                { "?EventTypeReminderId", nEventTypeReminderId },
                { "?SentType", nSentType },
                { "?SentDateTime", dtSentDateTime },
                { "?ReminderText", strReminderText },
                { "?ReminderVersion", nReminderVersion }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Logs a failed send with IsError true, the server's NOW() as time and no ReminderText,
        /// and returns the affected row count. The row still counts as sent in
        /// GetNextEventTypeReminder, so the reminder is not offered again until DeleteErrors
        /// soft-deletes it.
        /// </summary>
        public int InsertSentAsError(int nPatientAppointmentId, int nEventTypeId, int nEventTypeReminderId, int nSentType, int nReminderVersion, string strErrorDescription)
        {
            string strSQL = @"INSERT INTO EventTypeRemindersSent (PatientAppointmentId, EventTypeId, EventTypeReminderId, SentType, SentDateTime, ReminderVersion, IsError, ErrorDescription) VALUES (?PatientAppointmentId, ?EventTypeId, ?EventTypeReminderId, ?SentType, NOW(), ?ReminderVersion, ?IsError, ?ErrorDescription)";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?EventTypeId", nEventTypeId },
                { "?EventTypeReminderId", nEventTypeReminderId },
                { "?SentType", nSentType },
                { "?ReminderVersion", nReminderVersion },
                { "?IsError", true },
                { "?ErrorDescription", strErrorDescription }
            };

            return Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Turns an existing row into an error. ReminderText becomes empty, so the row no longer
        /// matches the patterns of GetSentErrorsToUpdate.
        /// </summary>
        public void Update(int nId, string strErrorDescription)
        {
            string strSQL = "UPDATE EventTypeRemindersSent SET ReminderText = ?ReminderText, IsError = ?IsError, ErrorDescription = ?ErrorDescription WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?ReminderText", "" },
                { "?IsError", true },
                { "?ErrorDescription", strErrorDescription },
                { "?Id", nId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Soft-deletes every log row of the appointment, stamping the logged user and time;
        /// afterwards GetNextEventTypeReminder offers its reminders again.
        /// </summary>
        public void Delete(int nApptId)
        {
            string strSQL = @"UPDATE EventTypeRemindersSent SET DeletedUserId = ?DeletedUserId, DeletedDateTime = NOW() WHERE PatientAppointmentId = ?PatientAppointmentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?DeletedUserId", Client.LoggedUserId },
                { "?PatientAppointmentId", nApptId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Soft-deletes error rows so their reminders can be offered again, limited to a patient, a
        /// reminder or both.
        /// </summary>
        public void DeleteErrors(int nPatientId = 0, int nEventTypeReminderId = 0)
        {
            // With neither filter, the query would reach error rows of every patient, so the call
            // is refused.
            if (nPatientId <= 0 && nEventTypeReminderId <= 0)
            {
                throw new Exception("Patient Id and Event Type Reminder Id are missing.");
            }

            // Picks non-deleted error rows of enabled, non-deleted reminders on non-cancelled,
            // non-deleted appointments after today. The HAVING subquery keeps a row only when the
            // appointment has no successful, non-deleted send for a reminder at the same or a
            // later OrderNum. Example: an error at OrderNum 2 stays if OrderNum 3 was sent, but is
            // removed if only OrderNum 1 was.
            string strSQL = @"SELECT EventTypeRemindersSent.Id
                            FROM EventTypeRemindersSent
                             INNER JOIN EventTypeReminders ON EventTypeReminders.Id = EventTypeRemindersSent.EventTypeReminderId
                             INNER JOIN PatientAppointments ON EventTypeRemindersSent.PatientAppointmentId = PatientAppointments.ApptId
                            WHERE 1=1
                             AND EventTypeRemindersSent.DeletedUserId = 0
                             AND EventTypeRemindersSent.IsError = 1
                             AND EventTypeReminders.Enabled = 1
                             AND EventTypeReminders.Deleted = 0
                             AND PatientAppointments.Cancelled = 0
                             AND PatientAppointments.DeletedUserId = 0
                             AND PatientAppointments.ApptDate > CURDATE()
                             HAVING (SELECT COUNT(rs.Id)
                                    FROM EventTypeRemindersSent rs
                                    INNER JOIN EventTypeReminders r ON r.Id = rs.EventTypeReminderId
                                    WHERE rs.PatientAppointmentId = PatientAppointments.ApptId 
                                     AND EventTypeReminders.OrderNum <= r.OrderNum
                                     AND rs.DeletedUserId = 0
                                     AND rs.IsError = 0) = 0;";

            // Each filter is spliced in right after the 1=1 marker; with both, the second lands in
            // front of the first and both are ANDed.
            if (nPatientId > 0)
            {
                strSQL = strSQL.Replace("1=1", "1=1 AND PatientAppointments.PatientId = ?PatientId ");
            }

            if (nEventTypeReminderId > 0)
            {
                strSQL = strSQL.Replace("1=1", "1=1 AND EventTypeRemindersSent.EventTypeReminderId = ?EventTypeReminderId ");
            }

            // Both values are always supplied; the SQL names only the filters added above.
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?PatientId", nPatientId },
                { "?EventTypeReminderId", nEventTypeReminderId }
                };

            List<int> lstEventTypeRemindersSentId = Client.GetList<int>(strSQL, parameters, true);

            // An empty match skips the update. The ids go in as one list under the ??-prefixed
            // name used inside IN (...).
            if (lstEventTypeRemindersSentId.Count > 0)
            {
                string strUpdate = @"UPDATE EventTypeRemindersSent
                                       SET DeletedUserId = ?UserId, DeletedDateTime = NOW()
                                    WHERE Id IN (??lstEventTypeRemindersSentId);";
                Dictionary<string, object> deleteParameters = new Dictionary<string, object>(){
                { "?UserId", Client.LoggedUserId },
                { "??lstEventTypeRemindersSentId", lstEventTypeRemindersSentId }
                };
                Client.Execute(strUpdate, deleteParameters);
            }
        }
    }
}

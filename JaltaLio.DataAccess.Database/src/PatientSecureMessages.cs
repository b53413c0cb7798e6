/*
 * Reads and writes the secure messages exchanged between patients and the practice, using the
 * shared Client for parameterised SQL and for the logged-in user's id. Messages are added with
 * Insert. They are later flagged through the Update methods, which set Viewed, Completed or
 * AssignedUserId. Two list queries feed message list boxes: one per logged-in user, one per
 * patient. The per-user list and CountNotViewedByAssignedUser share the same filters, so a badge
 * count and the list stay consistent. Reading a patient's list also marks that patient's messages
 * as viewed before the rows are fetched.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Every method goes through the inherited Client, passing SQL with ?Name placeholders and a
    /// dictionary whose keys carry those same placeholder names.
    /// </summary>
    public class PatientSecureMessages : DataAccessObject, IPatientSecureMessages
    {
        /// <summary>
        /// Inserts Secure message in the PatientSecureMessages
        /// </summary>
        /// <param name="nPatientId">PatientId as int</param>
        /// <param name="dtDateSecureMessage">DateSecureMessage as DateTime</param>
        /// <param name="strSubject">Subject as string</param>
        /// <param name="strSecureMessage">SecureMessage as string</param>
        /// <param name="bFromPatient">FromPatient as bool</param>
        /// <param name="bFromPractice">FromPractice as bool</param>
        /// <param name="nMessageUserId">MessageUserId as int</param>
        /// <param name="strUserName">UserName as string</param>
        /// <returns>affected row count</returns>
        public int Insert(int nPatientId, DateTime dtDateSecureMessage, string strSubject, string strSecureMessage, bool bFromPatient, bool bFromPractice, int nMessageUserId, string strUserName)
        {
            // Parameter names differ from the columns they fill: DateSecureMessage goes into date,
            // SecureMessage into Message, and the message user id into UserId. Viewed, Completed
            // and AssignedUserId are not set here.
            string strSql = "INSERT INTO PatientSecureMessages(PatientId, date, subject, Message, FromPatient, FromPractice, UserId, UserName)" +
                            " VALUES(?PatientId,?DateSecureMessage,?Subject,?SecureMessage,?FromPatient,?FromPractice,?UserId, ?UserName)";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
                ,{ "?DateSecureMessage", dtDateSecureMessage }
                ,{ "?Subject", strSubject }
                ,{ "?SecureMessage", strSecureMessage }
                ,{ "?FromPatient", bFromPatient }
                ,{ "?FromPractice", bFromPractice }
                ,{ "?UserId", nMessageUserId }
                ,{ "?UserName", strUserName }
            };

            // Returns whatever Execute reports, which the summary documents as the affected row
            // count, so a successful single insert gives 1.
            return this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Update patient's SecureMessages as Viewed
        /// </summary>
        /// <param name="nPatientId" >PatientId as int</param>
        /// <param name="bShowAllSecureMessages" >show all Secure Messages as bool</param>
        public void UpdateAsViewedByPatient(int nPatientId, bool bShowAllSecureMessages)
        {
            // Marks every message of the patient as viewed, in both directions, unless the user
            // clause below narrows it.
            string strSql = "UPDATE PatientSecureMessages SET Viewed = 1 WHERE PatientId = ?PatientId ";

            // When not showing all messages, only rows whose UserId is the logged-in user are
            // flagged. This matches the filter GetByPatientForMessageListBox applies to the rows
            // it returns.
            if (!bShowAllSecureMessages)
            {
                strSql += " AND UserId = ?UserId ";
            }

            // ?UserId is always supplied, but it only affects the statement when the AND clause
            // was appended.
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
                ,{ "?UserId", this.Client.LoggedUserId }
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Flags a single message by its primary Id, whatever its patient or user.
        /// </summary>
        public void UpdateAsViewed(int nSecureMessageId)
        {
            string strSql = "UPDATE PatientSecureMessages SET Viewed = 1 WHERE Id = ?id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nSecureMessageId }
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// A completed message no longer appears in GetByUserForMessageListBox or in
        /// CountNotViewedByAssignedUser, because both filter on NOT Completed.
        /// </summary>
        public void UpdateAsCompleted(int nSecureMessageId)
        {
            string strSql = "UPDATE PatientSecureMessages SET Completed = 1 WHERE Id = ?id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nSecureMessageId }
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Setting the assigned user makes the message show up in that user's own list and count,
        /// since those match AssignedUserId as well as UserId.
        /// </summary>
        public void UpdateAssignedUser(int nSecureMessageId, int nAssignedUserId)
        {
            string strSql = "UPDATE PatientSecureMessages SET AssignedUserId = ?AssignedUserId WHERE Id = ?id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                 { "?AssignedUserId", nAssignedUserId }
                ,{ "?Id", nSecureMessageId }
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Get SecureMessages by it's Id
        /// </summary>
        /// <param name="nSecureMessageId" >SecureMessageId as int</param>
        /// <returns>datarow object with security message information</returns>
        public DataRow GetById(int nSecureMessageId)
        {
            // The LEFT JOINs keep the message row even when no matching user or patient exists, in
            // which case the name columns are null. The user columns are aliased so they do not
            // collide with the patient's LastName and FirstName.
            string strSql = @"
                SELECT PatientSecureMessages.*,
                        Patients.LastName, 
                        Patients.FirstName,
                        users.LastName AS UserLastName, 
                        users.FirstName AS UserFirstName,
                        users.UserName AS UserUserName
                FROM PatientSecureMessages
                LEFT JOIN users ON PatientSecureMessages.UserId = users.UserId
                LEFT JOIN Patients ON Patients.PatientId = PatientSecureMessages.PatientId
                WHERE PatientSecureMessages.id = ?Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?Id", nSecureMessageId }
            };

            return this.Client.GetDataRow(strSql, dictParams);
        }

        /// <summary>
        /// Get Patient Id by SecureMessage Id
        /// </summary>
        /// <param name="nSecureMessageId">The secure message's id as integer</param>
        /// <returns>PatientId associated with the secure message id</returns>
        public int GetPatientIdById(int nSecureMessageId)
        {
            // Reuses GetById and reads only PatientId from the joined row.
            DataRow drPatientSecureMessages = GetById(nSecureMessageId);
            if (drPatientSecureMessages != null)
            {
                return Convert.ToInt32(drPatientSecureMessages["PatientId"]);
            }

            // Returns 0 when GetById yields no row, so callers must treat 0 as "not found".
            return 0;
        }

        /// <summary>
        /// To get secure message information for showing secure message list box
        /// </summary>
        /// <param name="bShowAllSecureMessages" >Show all secure messages as bool</param>
        /// <returns>DataSet that contains all secure message information of patient</returns>
        public DataSet GetByUserForMessageListBox(bool bShowAllSecureMessages)
        {
            // Builds the inbox of patient-originated, not-completed messages. TodayOrNextApptId
            // picks the earliest non-deleted, non-cancelled appointment dated after now minus one
            // day, so one from earlier today still counts. If there is none, it falls back to the
            // patient's latest such appointment, and to -1 when the patient has none at all. The
            // consent flag is 1 only when both Email and EmailOtherInfo are true, and 0 when no
            // consent row exists.
            string strSql = @"
                SELECT PatientSecureMessages.id, 
                    PatientSecureMessages.PatientId, 
                    PatientSecureMessages.ExternalId, 
                    PatientSecureMessages.Date, 
                    PatientSecureMessages.Subject, 
                    PatientSecureMessages.Message, 
                    PatientSecureMessages.FromPatient, 
                    PatientSecureMessages.FromPractice, 
                    PatientSecureMessages.UserId,
                    Patients.LastName, 
                    Patients.FirstName,
                    users.LastName AS UserLastName, 
                    users.FirstName AS UserFirstName,
                    users.UserName AS UserUserName,
                    PatientSecureMessages.UserName,
                    PatientSecureMessages.Viewed,
                    PatientSecureMessages.Completed,
                    PatientSecureMessages.AssignedUserId,
                    AssignedUser.LastName AS AssignedUserLastName, 
                    AssignedUser.FirstName AS AssignedUserFirstName,
                    AssignedUser.UserName AS AssignedUserName,
                    Patients.MyJaltaLioId,
                    IFNULL(
                      (SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.cancelled = 0 AND PatientId = PatientSecureMessages.PatientId AND ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) ORDER BY ApptDate LIMIT 1),
                      (IFNULL((SELECT ApptId FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.cancelled = 0 AND PatientId= PatientSecureMessages.PatientId ORDER BY ApptDate DESC LIMIT 1),-1))
                    ) AS TodayOrNextApptId,
                    PatientPersonalInfo.Email AS PatientEmail,
                    IFNULL((PatientConsent.Email AND PatientConsent.EmailOtherInfo), 0) AS PatientConsentEmailMedicalSchedule
                FROM PatientSecureMessages 
                LEFT JOIN Users ON Users.UserId = PatientSecureMessages.UserId
                LEFT JOIN Patients ON Patients.PatientId = PatientSecureMessages.PatientId
                LEFT JOIN PatientPersonalInfo ON Patients.PatientId = PatientPersonalInfo.PatientId
                LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId
                LEFT JOIN Users as AssignedUser ON AssignedUser.UserId = PatientSecureMessages.AssignedUserId
                WHERE PatientSecureMessages.FromPatient
                    AND NOT PatientSecureMessages.Completed ";

            // Without "show all", a message is listed if the logged-in user is either its assigned
            // user or its user.
            if (!bShowAllSecureMessages)
            {
                strSql += " AND (PatientSecureMessages.AssignedUserId = ?UserId OR PatientSecureMessages.UserId = ?UserId) ";
            }

            // Newest messages first.
            strSql += " ORDER BY PatientSecureMessages.Date DESC ";

            // The same ?UserId value fills both placeholders of the optional clause.
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?UserId", Client.LoggedUserId }
            };

            return Client.GetDataSet(strSql, dictParams);
        }

        /// <summary>
        /// Get SecureMessage list box for specific patient
        /// </summary>
        /// <param name="nPatientId" >PatientId as int</param>
        /// <param name="bShowAllSecureMessages" >Show all SecureMessages as bool</param>
        /// <returns>DataSet contains Secure Message Information</returns>
        public DataSet GetByPatientForMessageListBox(int nPatientId, bool bShowAllSecureMessages)
        {
            // Lists every message for one patient in both directions, including completed ones.
            // Unlike the per-user query, the consent expression here has no IFNULL, so it can be
            // null when the patient has no consent row.
            string strSql = @"
                SELECT PatientSecureMessages.id, 
                    PatientSecureMessages.PatientId, 
                    PatientSecureMessages.ExternalId, 
                    PatientSecureMessages.Date, 
                    PatientSecureMessages.Subject, 
                    PatientSecureMessages.Message, 
                    PatientSecureMessages.FromPatient, 
                    PatientSecureMessages.FromPractice, 
                    PatientSecureMessages.UserId,
                    Patients.LastName, 
                    Patients.FirstName,
                    users.LastName AS UserLastName, 
                    users.FirstName AS UserFirstName,
                    users.UserName AS UserUserName,
                    PatientSecureMessages.UserName,
                    PatientSecureMessages.Viewed,
                    PatientSecureMessages.AssignedUserId,
                    AssignedUser.LastName AS AssignedUserLastName, 
                    AssignedUser.FirstName AS AssignedUserFirstName,
                    AssignedUser.UserName AS AssignedUserName,
                    Patients.MyJaltaLioId,
                    PatientPersonalInfo.Email AS PatientEmail,
                    (PatientConsent.Email AND PatientConsent.EmailOtherInfo) AS PatientConsentEmailMedicalSchedule
                FROM PatientSecureMessages 
                LEFT JOIN Users ON Users.UserId = PatientSecureMessages.UserId
                LEFT JOIN Patients ON Patients.PatientId = PatientSecureMessages.PatientId
                LEFT JOIN PatientPersonalInfo ON Patients.PatientId = PatientPersonalInfo.PatientId
                LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId
                LEFT JOIN Users as AssignedUser ON AssignedUser.UserId = PatientSecureMessages.AssignedUserId
                WHERE PatientSecureMessages.PatientId = ?patientid ";

            // This filter checks only UserId, not AssignedUserId as the per-user list does.
            if (!bShowAllSecureMessages)
            {
                strSql += " AND PatientSecureMessages.UserId = ?UserId ";
            }

            strSql += " ORDER BY PatientSecureMessages.Date DESC ";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
                ,{ "?UserId", this.Client.LoggedUserId }
            };

            // The update runs before the select, so the returned rows already show Viewed = 1 for
            // the messages that were just marked.
            this.Client.PatientSecureMessages.UpdateAsViewedByPatient(nPatientId, bShowAllSecureMessages);

            return this.Client.GetDataSet(strSql, dictParams);
        }

        /// <summary>
        /// Returns the single COUNT(*) value via GetValue&lt;int&gt;, and 0 when nothing matches.
        /// </summary>
        public int CountNotViewedByAssignedUser(bool bShowAllSecureMessages)
        {
            // Uses the same FromPatient, not-completed and per-user conditions as
            // GetByUserForMessageListBox, so the count matches that list's not-viewed rows. It
            // also requires Viewed to be unset.
            string strSql = "SELECT COUNT(*) AS `count` FROM PatientSecureMessages WHERE FromPatient AND NOT Completed AND NOT Viewed";

            // With "show all" set, unviewed patient messages are counted for every user.
            if (!bShowAllSecureMessages)
            {
                strSql += " AND (AssignedUserId = ?UserId OR UserId = ?UserId)";
            }

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?UserId", Client.LoggedUserId }
            };

            return Client.GetValue<int>(strSql, dictParams);
        }
    }
}

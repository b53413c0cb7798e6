/*
 * Stores telehealth meeting records tied to patient appointments and keeps them in step with a
 * GoToMeeting client. Reads for one appointment, and the bulk read by a list of ids, are limited
 * to the logged-in practice through its membership user name. Inserts take the practice id,
 * creator and creation time from the session and the server clock. Creating a meeting inserts a
 * row only when the provider returns a meeting id. Starting a meeting fetches the host URL once
 * and stores it, and deleting removes the remote meeting before the row is flagged. A separate
 * path, across all practices, lists unfinalized meetings from the past week and writes their final
 * details back, keyed by practice, user and meeting id.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class PatientAppointmentTelehealth : DataAccessObject, IPatientAppointmentTelehealth
    {
        /// <summary>
        /// The practice name and Deleted = 0 sit in the ON clause of an INNER JOIN, so they filter
        /// rows like a WHERE would. Soft-deleted rows and rows from other practices are never
        /// returned. Most text and number columns are wrapped in IFNULL so callers can convert them
        /// without DBNull checks. StartTime, EndTime and DownloadUrlValidUntil are not wrapped and
        /// can come back as DBNull. Callers test the result for null to mean that no record exists.
        /// </summary>
        public DataRow GetByPatientAppointmentId(int nPatientAppointmentId)
        {
            string strSQL = @"SELECT 
                                Id,
                                PatientAppointmentId,
                                UserId,
                                ThirdPartyId,
                                ThirdPartyAppointmentId,
                                IFNULL(JoinURL, '') AS JoinURL,
                                {PracticesPrefix}patientappointmentstelehealth.CreatedDate,
                                {PracticesPrefix}patientappointmentstelehealth.CreatedUserId,
                                StartTime,
                                EndTime,
                                IFNULL(Duration,0) AS Duration,
                                IFNULL(Subject,'') AS Subject,
                                IFNULL(OrganizerId,0) AS OrganizerId,
                                IFNULL(OrganizerLastName,'') AS OrganizerLastName,
                                IFNULL(OrganizerFirstName,'') AS OrganizerFirstName,
                                IFNULL(hostURL,'') AS hostURL,
                                IFNULL(DownloadUrl,'') AS DownloadUrl,
                                DownloadUrlValidUntil,
                                IFNULL(ShareUrl,'') AS ShareUrl,
                                IFNULL(FileSize,0) AS FileSize
                            FROM {PracticesPrefix}patientappointmentstelehealth
                            INNER JOIN {PracticesPrefix}practices
                                ON ({PracticesPrefix}patientappointmentstelehealth.PracticeId = {PracticesPrefix}practices.PracticeId
                                AND {PracticesPrefix}practices.MembershipUserName = ?MembershipUserName
                                AND {PracticesPrefix}patientappointmentstelehealth.Deleted = 0)
                            WHERE PatientAppointmentId = ?nPatientAppointmentId;";

            var dictParam = new Dictionary<string, object>();
            dictParam.Add("?nPatientAppointmentId", nPatientAppointmentId);
            // This parameter ties the lookup to the practice of the current session, whatever
            // appointment id is passed.
            dictParam.Add("?MembershipUserName", Client.LoggedPracticeMembershipUserName);

            return Client.GetDataRow(strSQL, dictParam);
        }

        /// <summary>
        /// nUserId is the meeting owner (in CreateByPatientAppointmentId, the provider's user).
        /// CreatedUserId is always the logged-in user, and PracticeId always comes from the
        /// session, so a row can only be inserted for the current practice. Start and end times are
        /// stored exactly as given; CreateByPatientAppointmentId passes them already converted to
        /// universal time.
        /// </summary>
        public void Insert(int nUserId, int nPatientAppointmentId, int nThirdPartyId, string strThirdPartyAppointmentId, 
                            string strJoinURL, DateTime dtStartTime, DateTime dtEndTime, int nDuration, string strSubject)
        {
            string strSQL = @"INSERT INTO {PracticesPrefix}patientappointmentstelehealth
                (PracticeId, UserId, PatientAppointmentId, ThirdPartyId, ThirdPartyAppointmentId, JoinURL, CreatedDate, CreatedUserId, StartTime, EndTime, Duration, Subject)
                VALUES
                (?PracticeId, ?UserId, ?PatientAppointmentId, ?ThirdPartyId, ?ThirdPartyAppointmentId, ?JoinURL, ?CreatedDate, ?CreatedUserId, ?StartTime, ?EndTime, ?Duration, ?Subject);";

            var dictParam = new Dictionary<string, object>();
            dictParam.Add("?PracticeId", Client.LoggedPracticeId);
            dictParam.Add("?UserId", nUserId);
            dictParam.Add("?PatientAppointmentId", nPatientAppointmentId);
            dictParam.Add("?ThirdPartyId", nThirdPartyId);
            dictParam.Add("?ThirdPartyAppointmentId", strThirdPartyAppointmentId);
            dictParam.Add("?JoinURL", strJoinURL);
            // The creation time comes from the server clock, not from the caller, so every row is
            // stamped the same way.
            dictParam.Add("?CreatedDate", Client.JaltaLioClock.GetServerDateTime());
            dictParam.Add("?CreatedUserId", Client.LoggedUserId);
            dictParam.Add("?StartTime", dtStartTime);
            dictParam.Add("?EndTime", dtEndTime);
            dictParam.Add("?Duration", nDuration);
            dictParam.Add("?Subject", strSubject);
            
            Client.Execute(strSQL, dictParam);
        }

        /// <summary>
        /// Matches on Id alone, with no practice or Deleted filter. It changes only the schedule
        /// fields and subject; the join URL, host URL and third-party id stay as they are.
        /// </summary>
        public void Update(int nId, DateTime dtStartTime, DateTime dtEndTime, int nDuration, string strSubject)
        {
            string strSQL = "UPDATE {PracticesPrefix}patientappointmentstelehealth SET StartTime = ?StartTime, EndTime = ?EndTime, Duration = ?Duration, Subject = ?Subject WHERE Id = ?Id;";

            var dictParam = new Dictionary<string, object>();
            dictParam.Add("?StartTime", dtStartTime);
            dictParam.Add("?EndTime", dtEndTime);
            dictParam.Add("?Duration", nDuration);
            dictParam.Add("?Subject", strSubject);
            dictParam.Add("?Id", nId);

            Client.Execute(strSQL, dictParam);
        }

        /// <summary>
        /// Used only by StartByPatientAppointmentId, to cache the host URL so later starts reuse it
        /// instead of asking the provider again.
        /// </summary>
        private void UpdateHostURL(int nId, string strHostURL)
        {
            string strSQL = "UPDATE {PracticesPrefix}patientappointmentstelehealth SET hostURL = ?hostURL WHERE Id = ?Id";

            var dictParam = new Dictionary<string, object>();
            dictParam.Add("?hostURL", strHostURL);
            dictParam.Add("?Id", nId);

            Client.Execute(strSQL, dictParam);
        }

        /// <summary>
        /// This is a soft delete: the row stays, but the Deleted flag hides it from
        /// GetByPatientAppointmentId and GetDataFromPractice. The deleting user comes from the
        /// caller, while the date comes from the server clock.
        /// </summary>
        public void Delete(int nId, int nDeletedUserId)
        {
            string strSQL = "UPDATE {PracticesPrefix}patientappointmentstelehealth SET Deleted = 1, DeletedDate = ?DeletedDate, DeletedUserId = ?DeletedUserId WHERE Id = ?Id;";

            var dictParam = new Dictionary<string, object>();
            dictParam.Add("?DeletedUserId", nDeletedUserId);
            dictParam.Add("?DeletedDate", Client.JaltaLioClock.GetServerDateTime());
            dictParam.Add("?Id", nId);

            Client.Execute(strSQL, dictParam);
        }

        /// <summary>
        /// Returns a one-column row whose Result column holds the host URL. For example, if the
        /// first call finds an empty hostURL, it asks GoToMeeting to start the meeting and stores
        /// the URL. A second call then finds the stored URL and returns it without contacting the
        /// provider. It throws if the appointment has no visible telehealth row or if the row's
        /// third party is not GoToMeeting.
        /// </summary>
        public DataRow StartByPatientAppointmentId(int nPatientAppointmentId)
        {
            DataRow drPatientAppointmentTelehealth = GetByPatientAppointmentId(nPatientAppointmentId);
            if (drPatientAppointmentTelehealth == null)
                throw new Exception(string.Format("Appointment with id {0} not found", nPatientAppointmentId));

            // All fields are read before the provider check, so a row with a non-numeric Id,
            // ThirdPartyId or UserId fails here even for unsupported providers.
            int nId = Convert.ToInt32(drPatientAppointmentTelehealth["Id"]);
            ThirdParties eThirdParty = (ThirdParties)Convert.ToInt32(drPatientAppointmentTelehealth["ThirdPartyId"]);
            string strThirdPartyAppointmentId = Convert.ToString(drPatientAppointmentTelehealth["ThirdPartyAppointmentId"]);
            int nUserId = Convert.ToInt32(drPatientAppointmentTelehealth["UserId"]);

            if (eThirdParty == ThirdParties.GoToMeeting)
            {
                string strHostURL = Convert.ToString(drPatientAppointmentTelehealth["hostURL"]);
                // Because of the IFNULL in GetByPatientAppointmentId, a missing host URL arrives
                // as an empty string, and that means the meeting has not been started yet.
                if (String.IsNullOrEmpty(strHostURL))
                {
                    GoToMeetingInterface client = new GoToMeetingInterface(Client);
                    strHostURL = client.StartMeeting(Client.LoggedPracticeId, nUserId, strThirdPartyAppointmentId);
                    // The method throws before UpdateHostURL runs, so an empty URL is never stored
                    // and the next call will ask the provider again.
                    if (String.IsNullOrEmpty(strHostURL))
                        throw new Exception("Host URL not provided");

                    UpdateHostURL(nId, strHostURL);
                }
                return new { Result = strHostURL }.ToDataRow("Result");
            }
            else
            {
                throw new Exception("Telehealth third party not supported");
            }
        }

        /// <summary>
        /// Does nothing when the appointment is not found. The appointment's provider is looked up
        /// by name, and that provider's user becomes the meeting owner. For example, an apptdate of
        /// 09:00 practice-local with an apptduration of 30 gives a universal start and an end 30
        /// minutes after it. The inserted row always gets third-party id 1 and uses the appointment
        /// reason as its subject.
        /// </summary>
        public void CreateByPatientAppointmentId(int nApptId)
        {
            DataRow drAppt = Client.PatientAppointments.GetById(nApptId);
            if(drAppt != null)
            {
                string strThirdPartyAppointmentId = "";
                string strJoinURL = "";
                string strAppointmentReason = Convert.ToString(drAppt["reason"]);
                
                string strProvider = Convert.ToString(drAppt["provider"]);
                int nApptDuration = Convert.ToInt32(drAppt["apptduration"]);             
                // The stored appointment date is in the practice's time zone. It is converted to
                // universal time here, and both the meeting request and the inserted row use the
                // converted value.
                DateTime dtStartTime = Client.JaltaLioClock.GetDateTimeAsUniversalTime(Convert.ToDateTime(drAppt["apptdate"]), Client.LoggedPracticeTimeZone);
                DateTime dtEndTime = dtStartTime.AddMinutes(nApptDuration);
                int nProviderId = Client.Providers.GetIdByName(strProvider);
                int nUserId = Client.Providers.GetUserIdById(nProviderId);
                
                GoToMeetingInterface client = new GoToMeetingInterface(Client);
                strThirdPartyAppointmentId = client.CreateMeeting(Client.LoggedPracticeId, nUserId, strAppointmentReason, dtStartTime, dtEndTime, Client.LoggedPracticeTimeZone, out strJoinURL);
                // If the provider returns no meeting id, the method inserts nothing and reports
                // nothing, so the caller cannot tell whether a meeting was created.
                if (!string.IsNullOrEmpty(strThirdPartyAppointmentId))
                    Insert(nUserId, nApptId, 1, strThirdPartyAppointmentId, strJoinURL, dtStartTime, dtEndTime, nApptDuration, strAppointmentReason);                
            }
        }

        /// <summary>
        /// The caller supplies the GoToMeeting client. Nothing happens when the appointment has no
        /// visible telehealth row or the row belongs to another third party. The remote meeting is
        /// deleted first; if DeleteMeeting throws, Delete is never reached and the local row stays
        /// active.
        /// </summary>
        public void DeleteByPatientAppointmentId(GoToMeetingInterface client, int nApptId)
        {
            DataRow drPatientAppointmentTelehealth = GetByPatientAppointmentId(nApptId);
            if(drPatientAppointmentTelehealth != null)
            {
                int nId = Convert.ToInt32(drPatientAppointmentTelehealth["Id"]);
                int nThirdPartyId = Convert.ToInt32(drPatientAppointmentTelehealth["ThirdPartyId"]);
                if(nThirdPartyId == (int)ThirdParties.GoToMeeting)
                {
                    int nUserId = Convert.ToInt32(drPatientAppointmentTelehealth["UserId"]);
                    string strMeetingId = Convert.ToString(drPatientAppointmentTelehealth["ThirdPartyAppointmentId"]);

                    client.ClearToken();

                    client.DeleteMeeting(Client.LoggedPracticeId, nUserId, strMeetingId);
                    Delete(nId, Client.LoggedUserId);
                }
            }
        }

        /// <summary>
        /// Runs across all practices, not only the logged-in one. It returns one row per practice
        /// and user that has GoToMeeting meetings that are not deleted and not finalized, whose
        /// start date falls between a week before today and today (by the database clock). The
        /// practice's membership user must hold the 'Telehealth' role, and the user's GoToMeeting
        /// status must not be either disabled value. StartTime is the earliest start in the group.
        /// NotFinalizedAppts joins the meeting ids in sorted order, so meetings "b" and "a" give
        /// "a,b". The cluster connection strings come from a LEFT JOIN and are null when the
        /// practice has no matching cluster.
        /// </summary>
        public DataTable GetDataForHistoricaMeetings()
        {
            string strSql = @"SELECT PatientAppointmentsTelehealth.PracticeId, PatientAppointmentsTelehealth.UserId, Practices.MembershipUserName, MIN(PatientAppointmentsTelehealth.StartTime) As StartTime,
                            GROUP_CONCAT(PatientAppointmentsTelehealth.ThirdPartyAppointmentId ORDER BY PatientAppointmentsTelehealth.ThirdPartyAppointmentId SEPARATOR ',') As NotFinalizedAppts,
                            dbclusters.ConnectionStringParam, dbclusters.ReadOnlyConnectionStringParam
                            FROM {PracticesPrefix}PatientAppointmentsTelehealth
                            INNER JOIN {PracticesPrefix}UsersGoToMeeting ON PatientAppointmentsTelehealth.PracticeId = UsersGoToMeeting.PracticeId AND PatientAppointmentsTelehealth.UserId = UsersGoToMeeting.UserId
                            INNER JOIN {PracticesPrefix}Practices ON PatientAppointmentsTelehealth.PracticeId = Practices.PracticeId
                            INNER JOIN Membership.My_Aspnet_Users AS Users ON Users.Name = Practices.MembershipUserName
                            INNER JOIN Membership.My_Aspnet_UsersInRoles AS UsersRoles ON UsersRoles.UserId = Users.Id
                            INNER JOIN Membership.My_Aspnet_Roles AS Roles ON Roles.Id = UsersRoles.RoleId AND Roles.Name = 'Telehealth'
                            LEFT JOIN {PracticesPrefix}dbclusters ON (Practices.dbclusterid = dbclusters.id)
                            WHERE NOT PatientAppointmentsTelehealth.Deleted AND
                                  NOT PatientAppointmentsTelehealth.Finalized AND
                                  PatientAppointmentsTelehealth.ThirdPartyId = ?ThirdPartyId AND
                                  UsersGoToMeeting.Status NOT IN (?UserStatusDisabled, ?UserStatusDisabledPractice) AND                                  
                                  DATE(PatientAppointmentsTelehealth.StartTime) BETWEEN DATE(DATE_SUB(NOW(),INTERVAL 1 WEEK)) AND DATE(NOW())                                  
                            GROUP BY PatientAppointmentsTelehealth.PracticeId, PatientAppointmentsTelehealth.UserId, Practices.MembershipUserName";

            var dictParam = new Dictionary<string, object>()
            {
                { "?ThirdPartyId", (int)ThirdParties.GoToMeeting },
                { "?UserStatusDisabled", GoToMeetingUserStatus.Disabled },
                { "?UserStatusDisabledPractice", GoToMeetingUserStatus.DisabledPractice },
            };

            return Client.GetDataTable(strSql, dictParam);
        }

        /// <summary>
        /// Rows are matched by practice, user and third-party meeting id rather than by Id, with no
        /// Deleted filter, so every row sharing that meeting id is overwritten. Once Finalized is
        /// set true, the row stops appearing in GetDataForHistoricaMeetings. Subject and the URLs
        /// used for joining and hosting are left unchanged.
        /// </summary>
        public void UpdateHistoricalMeetings(DateTime dtStartTime, DateTime dtEndTime, int nDuration, string strOrganizerId, string strOrganizerLastName, string strOrganizerFirstName, int nPracticeId, int nUserId, string strMeetingId, bool bFinalized, bool bRecorded, string strDownloadUrl, DateTime dtDownloadUrlValidUntil, string strShareUrl, long nFileSize)
        {
            string strSQL = @"UPDATE {PracticesPrefix}PatientAppointmentsTelehealth SET StartTime = ?StartTime, EndTime = ?EndTime, 
                            Duration = ?Duration, OrganizerId = ?OrganizerId, OrganizerLastName = ?OrganizerLastName, OrganizerFirstName = ?OrganizerFirstName, 
                            Finalized = ?Finalized, Recorded = ?Recorded, DownloadUrl = ?DownloadUrl, DownloadUrlValidUntil = ?DownloadUrlValidUntil, ShareUrl = ?ShareUrl, FileSize = ?FileSize
                        WHERE PracticeId = ?PracticeId AND 
                            UserId = ?UserId AND
                            ThirdPartyAppointmentId = ?ThirdPartyAppointmentId";

            var dictParam = new Dictionary<string, object>()
            {
                { "?StartTime", dtStartTime },
                { "?EndTime", dtEndTime },
                { "?Duration", nDuration },
                { "?OrganizerId", strOrganizerId },
                { "?OrganizerLastName", strOrganizerLastName },
                { "?OrganizerFirstName", strOrganizerFirstName },
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId },
                { "?ThirdPartyAppointmentId", strMeetingId },
                { "?Finalized", bFinalized },
                { "?Recorded", bRecorded },
                { "?DownloadUrl", strDownloadUrl },
                { "?DownloadUrlValidUntil", dtDownloadUrlValidUntil },
                { "?ShareUrl", strShareUrl},
                { "?FileSize", nFileSize }
            };

            Client.Execute(strSQL, dictParam);
        }

        /// <summary>
        /// Resolves a third-party meeting to its appointment in two steps. First it reads the
        /// PatientAppointmentId stored for the practice, user and meeting id, ignoring the Deleted
        /// flag. Then it loads the full appointment through PatientAppointments.GetById. When
        /// several rows match, the value chosen depends on how Client.GetValue reads the result.
        /// </summary>
        public DataRow GetDataFromPatientAppointments(int nPracticeId, int nUserId, string strMeetingId)
        {
            string strSql = @"SELECT PatientAppointmentsTelehealth.PatientAppointmentId
                            FROM {PracticesPrefix}PatientAppointmentsTelehealth
                            WHERE PatientAppointmentsTelehealth.PracticeId = ?PracticeId AND
                                  PatientAppointmentsTelehealth.UserId = ?UserId AND
                                  PatientAppointmentsTelehealth.ThirdPartyAppointmentId = ?ThirdPartyAppointmentId";

            var dictParam = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
                { "?UserId", nUserId },
                { "?ThirdPartyAppointmentId", strMeetingId }
            };

            int nPatientAppointmentId = Client.GetValue<int>(strSql, dictParam);

            return Client.PatientAppointments.GetById(nPatientAppointmentId);
        }

        /// <summary>
        /// The whole id list is passed as the single ??Ids parameter for the IN clause, and Client
        /// is left to expand it. The filter on MembershipUserName in WHERE discards rows with no
        /// matching practice, so the LEFT JOIN acts like an inner join. JoinURL and HostURL are not
        /// wrapped in IFNULL here and can come back as DBNull.
        /// </summary>
        public DataSet GetDataFromPractice(List<int> lstIds)
        {
            string strSql = @"SELECT PatientAppointmentId,
                            JoinURL AS TeleHealthJoinURL,
                            HostURL AS TeleHealthHostURL
                        FROM {PracticesPrefix}patientappointmentstelehealth
                        LEFT JOIN {PracticesPrefix}Practices ON patientappointmentstelehealth.PracticeId = Practices.PracticeId
                        WHERE MembershipUserName = ?MembershipUserName AND patientappointmentstelehealth.Deleted = 0
                        AND PatientAppointmentId IN(??Ids);";

            var dictParam = new Dictionary<string, object>()
            {
                { "?MembershipUserName", Client.LoggedPracticeMembershipUserName },
                { "??Ids", lstIds }
            };

            return Client.GetDataSet(strSql, dictParam);
        }
    }
}

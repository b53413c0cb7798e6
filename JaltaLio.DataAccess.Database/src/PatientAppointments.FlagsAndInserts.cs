/// <summary>
/// Represents a PatientAppointments database object.
/// </summary>

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using System.Data.Common;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientAppointments : DataAccessObject, IPatientAppointments
    {
        /// <summary>
        /// Stamps the survey reminder time and the row's last-update time with the database clock,
        /// so both values come from the same NOW() and not from the calling machine's clock.
        /// </summary>
        public void UpdateSurveyReminderDate(int nApptId)
        {
            string strQuery = "UPDATE PatientAppointments SET SurveyReminderDate = NOW(), lastUpdatedDate = NOW() WHERE apptid = ?nApptID";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                {"?nApptID", nApptId}
            };

            Client.Execute(strQuery, dParams);
        }

        public void UpdatePatientTreatmentPlan(int nApptId, int nPatientTreatmentPlanId)
        {
            // Only PatientTreatmentPlanId is written. lastUpdatedDate is left as it was, so the
            // sync queries below, which filter on lastupdateddate, do not see this change unless
            // another update touches the row.
            string strQuery = "UPDATE PatientAppointments SET PatientTreatmentPlanId = ?nPatientTreatmentPlanId WHERE apptid = ?nApptID";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                {"?nApptID", nApptId},
                {"?nPatientTreatmentPlanId", nPatientTreatmentPlanId}
            };

            Client.Execute(strQuery, dParams);
        }

        /// <summary>
        /// Marks the appointment checked out by the logged-in user, then fires the checked-out
        /// trigger for the owning patient.
        /// </summary>
        public void CheckOut(int nApptId)
        {
            // The patient id is read before the update so the trigger call can be given both the
            // patient and the appointment id.
            var nPatientId = this.GetPatientIdById(nApptId);

            const string strQuery = @"UPDATE PatientAppointments SET CheckedOut = 1, CheckOutUserId = ?userid, CheckOutTime = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?apptid", nApptId}
            };
            Client.Execute(strQuery, parameters);
            // The trigger runs only after the row has been written, so anything it does sees
            // CheckedOut = 1.
            Client.Triggers.AppointmentCheckedOut(nPatientId, nApptId);
        }

        /// <summary>
        /// Checks the appointment in, records strApptFlow as the new workflow status and stamps
        /// LastWFChange. It then fires the checked-in trigger and sends a push notification to the
        /// provider's user.
        /// </summary>
        public void CheckIn(int nApptId, string strApptFlow)
        {
            var nPatientId = this.GetPatientIdById(nApptId);

            // CheckInTime, LastWFChange and lastUpdatedDate all take NOW() in one statement, so
            // they share the same database timestamp.
            const string strQuery = @"UPDATE PatientAppointments SET CheckedIn = 1, CheckInUserId = ?userid, CheckInTime = NOW(), WFStatus = ?wfstatus, LastWFChange = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?wfstatus", strApptFlow},
                {"?apptid", nApptId}
            };
            Client.Execute(strQuery, parameters);
            this.Client.Triggers.AppointmentCheckedIn(nPatientId, nApptId);
            // The notification is sent last. If it throws, the check-in update and the trigger
            // have already run.
            this.sendNotificationToAppointmentProvider(nApptId);
        }

        /// <summary>
        /// Builds and queues a "Checked In" push notification for the user linked to the
        /// appointment's provider. The patient name is shortened by MaskText, so the title carries
        /// only initial letters and the appointment time.
        /// </summary>
        private void sendNotificationToAppointmentProvider(int nApptId)
        {
            var dr = this.GetProviderAndPatientInfoByAppointmentId(nApptId);
            // No row from GetProviderAndPatientInfoByAppointmentId means no notification is sent,
            // and check-in still succeeds.
            if(dr == null)
            {
                return;
            }

            var appointmentId = Convert.ToString(dr["apptId"]);
            var providerId = Convert.ToString(dr["providerid"]);
            // userid is converted to int, unlike the other columns, because AddNotification takes
            // the recipient user as an int.
            var userId = Convert.ToInt32(dr["userid"]);

            var provider = Convert.ToString(dr["provider"]);
            // First and last names are trimmed before masking so padding from the column does not
            // turn into extra masked words.
            var patientFirstname = Convert.ToString(dr["firstname"]).Trim();
            var patientLastname = Convert.ToString(dr["lastname"]).Trim();
            var apptDate = Convert.ToDateTime(dr["apptdate"]);
            var apptDuration = Convert.ToString(dr["apptduration"]);
            var reason = Convert.ToString(dr["reason"]);
            var code = Convert.ToString(dr["code"]);
            var name = Convert.ToString(dr["name"]);
            var patientId = Convert.ToString(dr["patientid"]);

            // The data dictionary travels with the notification as its payload. "event" is fixed
            // to CHECKIN here.
            var data = new Dictionary<string, object>
            {
                {"apptId", appointmentId},
                {"providerId", providerId},
                {"provider", provider},
                {"patientFirstname", patientFirstname},
                {"patientLastname", patientLastname},
                {"patientId", patientId},
                {"apptDate", apptDate},
                {"reason", reason},
                {"eventTypeCode", code},
                {"eventTypeName", name},
                {"event", "CHECKIN" }
            };

            // The time is always formatted with en-US rules whatever the server culture, so 14:05
            // becomes "2:05 PM".
            var strTime = apptDate.ToString(@"h:mm tt", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            // For a patient named "John Smith" seen at 14:05, the title becomes "Jo** Sm** 2:05
            // PM".
            var title = this.MaskText(patientFirstname + " " + patientLastname) + " " + strTime;
            var body = name ?? "";
            var subtitle = "Checked In";

            this.Client.Notifications.AddNotification(userId, title, subtitle, body, "iOS", data);
        }

        /// <summary>
        /// Splits the text on single spaces and keeps at most the first two characters of each
        /// piece. It adds "**" after every piece and joins the pieces with one space.
        /// </summary>
        private string MaskText(string name)
        {
            // Split(' ') keeps empty pieces. "Ann  Lee" with two spaces gives "Ann", "" and "Lee",
            // which becomes "An** ** Le**". An empty name gives "**".
            var arr = name.Trim().Split(' ');
            var sb = new System.Text.StringBuilder();

            foreach (var value in arr)
            {
                // Pieces of one or two characters are kept whole, so "Al" becomes "Al**" and
                // "Alex" becomes "Al**". The visible length alone does not show which it was.
                if (value.Length <= 2)
                {
                    sb.Append(value);
                }
                else
                {
                    sb.Append(value.Substring(0, 2));
                }
                // The mask is always two asterisks, whatever the piece's real length.
                sb.Append("".PadLeft(2, '*'));
                sb.Append(" ");
            }

            // TrimEnd removes only the space added after the last piece.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Resets the appointment's email and text reminder dates to a fixed 2000-01-01 value
        /// instead of null. It then deletes the event-type reminder records and the reminder action
        /// tokens for the appointment, so those reminders are no longer recorded as sent.
        /// </summary>
        public void ClearRemindersSent(int nApptId)
        {
            String strQuery = "UPDATE PatientAppointments SET EmailReminderDate = ?dtDateTime, TextReminderDate = ?dtDateTime, lastUpdatedDate = NOW()  WHERE ApptId = ?ApptId";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                {"?dtDateTime", new System.DateTime(2000, 1, 1)},
                {"?ApptId", nApptId}
            };

            Client.Execute(strQuery, parameters);
            // The related records are removed after the date update. If the update throws, the
            // reminder history stays as it was.
            Client.EventTypeRemindersSent.Delete(nApptId);

            Client.ReminderActions.DeleteTokenByAppointmentId(nApptId);
        }

        /// <summary>
        /// Clears CheckedOut and CheckOutUserId through ClearFlag, then fires the clear-checked-out
        /// trigger.
        /// </summary>
        public void ClearCheckedOutFlag(int nApptId, string strComputerName, string strUserName)
        {
            var nPatientId = this.GetPatientIdById(nApptId);
            this.ClearFlag(nApptId, "CheckedOut", "CheckOutUserId", strComputerName, strUserName);
            Client.Triggers.AppointmentClearCheckedOut(nPatientId, nApptId);
        }

        /// <summary>
        /// Works out the practice's telehealth setting and whether the appointment's row is marked
        /// Telehealth, then delegates to the overload that takes both flags.
        /// </summary>
        public void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName)
        {
            bool IsEventTypeTelehealth = false;
            bool IsTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            // If no row comes back, the appointment is treated as not telehealth and no telehealth
            // record is created on restore.
            var dr = this.GetById(nApptId);
            if(dr != null)
            {
                IsEventTypeTelehealth = Convert.ToBoolean(dr["Telehealth"]);
            }
            this.ClearCancelledFlag(nApptId, strComputerName, strUserName, IsTelehealthEnabled, IsEventTypeTelehealth);
        }

        /// <summary>
        /// Restores a cancelled appointment. When the practice has telehealth on and the
        /// appointment is a telehealth type, the telehealth record is created again before the
        /// cancelled flag is cleared.
        /// </summary>
        public void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
        {
            var nPatientId = this.GetPatientIdById(nApptId);
            // Both flags must be true. A telehealth event type in a practice with telehealth off
            // gets no meeting record.
            if(IsTelehealthEnabled == true && IsEventTypeTelehealth == true)
            {
                this.Client.PatientAppointmentTelehealth.CreateByPatientAppointmentId(nApptId);
            }
            // Only Cancelled and CancelUserId are reset. NoShow is left unchanged here, unlike in
            // ClearNoShowFlag.
            this.ClearFlag(nApptId, "Cancelled", "CancelUserId", strComputerName, strUserName);
            Client.Triggers.AppointmentClearCancel(nPatientId, nApptId);
        }

        /// <summary>
        /// Same telehealth lookup as ClearCancelledFlag, then delegates to the overload below.
        /// </summary>
        public void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName)
        {
            bool IsEventTypeTelehealth = false;
            bool IsTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            var dr = this.GetById(nApptId);
            if(dr != null)
            {
                IsEventTypeTelehealth = Convert.ToBoolean(dr["Telehealth"]);
            }
            this.ClearNoShowFlag(nApptId, strComputerName, strUserName, IsTelehealthEnabled, IsEventTypeTelehealth);
        }

        /// <summary>
        /// Restores a no-show appointment. Cancel marks a no-show with Cancelled = 1 as well as
        /// NoShow, so both flags are cleared here.
        /// </summary>
        public void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
        {
            var nPatientId = this.GetPatientIdById(nApptId);
            if(IsTelehealthEnabled == true && IsEventTypeTelehealth == true)
            {
                this.Client.PatientAppointmentTelehealth.CreateByPatientAppointmentId(nApptId);
            }
            // Each ClearFlag call writes its own change-log entry and sync timestamp, so clearing
            // a no-show logs two changes.
            this.ClearFlag(nApptId, "Cancelled", "CancelUserId", strComputerName, strUserName);
            this.ClearFlag(nApptId, "NoShow", "CancelUserId", strComputerName, strUserName);
            Client.Triggers.AppointmentClearNoShow(nPatientId, nApptId);
        }

        /// <summary>
        /// Un-checks-in an appointment. CheckedOut is cleared as well, so the appointment cannot
        /// stay checked out once its check-in is removed.
        /// </summary>
        public void ClearCheckedInFlag(int nApptId, string strComputerName, string strUserName)
        {
            var nPatientId = this.GetPatientIdById(nApptId);

            this.ClearFlag(nApptId, "CheckedIn", "CheckInUserId", strComputerName, strUserName);
            this.ClearFlag(nApptId, "CheckedOut", "CheckOutUserId", strComputerName, strUserName);
            Client.Triggers.AppointmentClearCheckedIn(nPatientId, nApptId);
        }
        /// <summary>
        /// Same telehealth lookup as the other restore methods, then delegates to the overload that
        /// clears DeletedUserId.
        /// </summary>
        public void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName)
        {
            bool IsEventTypeTelehealth = false;
            bool IsTelehealthEnabled = Client.Practices.IsTelehealthEnabled();

            var dr = this.GetById(nApptId);
            if(dr != null)
            {
                IsEventTypeTelehealth = Convert.ToBoolean(dr["Telehealth"]);
            }
            this.ClearDeletedUserIdFlag(nApptId, strComputerName, strUserName, IsTelehealthEnabled, IsEventTypeTelehealth);
        }

        /// <summary>
        /// Clear the Deleted User ID flag and log the action in the Patient Changes table.
        /// </summary>
        public void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
        {
            // Delete marks an appointment deleted by writing the deleting user's id into
            // DeletedUserID. Setting it back to 0 restores the appointment, and only the user id
            // column changes, with DeletedDate left as it was.
            var nPatientId = this.GetPatientIdById(nApptId);
            if(IsTelehealthEnabled == true && IsEventTypeTelehealth == true)
            {
                this.Client.PatientAppointmentTelehealth.CreateByPatientAppointmentId(nApptId);
            }
            string strColumn = "DeletedUserId";
            // The column name is spliced into the statement text. Only the appointment id is a
            // bound parameter.
            string strQuery = "UPDATE PatientAppointments SET " + strColumn + " = 0, lastUpdatedDate = NOW() WHERE ApptId = ?apptid";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                {"?apptid", nApptId}
            };

            Client.Execute(strQuery, parameters);

            // The undelete is logged as a change, its sync time is bumped and then the undeleted
            // trigger fires, in that order.
            Client.PatientAppointmentChanges.Insert(nApptId, false, false, strComputerName, strUserName);
            Client.AppointmentSync.UpdateLastModified(nApptId);
            Client.Triggers.AppointmentUndeleted(nPatientId, nApptId);
        }

        /// <summary>
        /// Clear the given flag and log the action in the Patient Changes table.
        /// </summary>
        public void ClearFlag(int nApptId, string strFlag, string strUserIdField, string strComputerName, string strUserName)
        {
            // strFlag and strUserIdField become column names in the SQL text, not bound
            // parameters. The callers in this file pass fixed column name literals.
            string strQuery = "UPDATE PatientAppointments SET " + strFlag + " = 0, " + strUserIdField + " = 0, lastUpdatedDate = NOW() WHERE ApptId = ?apptid";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                {"?apptid", nApptId}
            };

            Client.Execute(strQuery, parameters);

            // Every flag clear logs a change for the appointment and updates its sync timestamp.
            // This happens once per call, even when one operation clears several flags.
            Client.PatientAppointmentChanges.Insert(nApptId, false , strComputerName, strUserName, false);
            Client.AppointmentSync.UpdateLastModified(nApptId);
        }

        /// <summary>
        /// Marks the appointment cancelled by the logged-in user and stores the no-show flag and
        /// cancel reason. It then fires either the no-show or the cancelled trigger, never both,
        /// and tells the Swell integration to remove it.
        /// </summary>
        public void Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled)
        {
            // The patient id is read before the update because both the trigger and SendDelete
            // need it.
            var nPatientId = this.GetPatientIdById(nApptId);
            const string strQuery = @"UPDATE PatientAppointments SET Cancelled = 1, CancelUserId = ?userid, CancelTime = NOW(), NoShow = ?noshow, ReasonApptCancelID = ?nReasonApptCancelID, lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?noshow", bNoShow},
                {"?apptid", nApptId},
                {
                    "?nReasonApptCancelID", nReasonApptCancelID
                }
            };
            Client.Execute(strQuery, parameters);
            // bNoShow decides which trigger fires. The row gets Cancelled = 1 in both cases.
            if(bNoShow)
            {
                Client.Triggers.AppointmentNoShow(nPatientId, nApptId);
            }
            else
            {
                Client.Triggers.AppointmentCancelled(nPatientId, nApptId);
            }
            // SendDelete is sent for a no-show as well as for a plain cancel.
            Client.SwellIntegration.SendDelete(nPatientId, nApptId);
        }

        /// <summary>
        /// Cancels the appointment without setting NoShow or a cancel reason. It fires the
        /// cancelled trigger and sends the Swell delete, as Cancel does.
        /// </summary>
        public void CancelHl7(int nApptId)
        {
            var nPatientId = this.GetPatientIdById(nApptId);
            const string strQuery = @"UPDATE PatientAppointments SET Cancelled = 1, CancelUserId = ?userid, CancelTime = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?apptid", nApptId}
            };
            this.Client.Execute(strQuery, parameters);
            this.Client.Triggers.AppointmentCancelled(nPatientId, nApptId);
            Client.SwellIntegration.SendDelete(nPatientId, nApptId);
        }

        /// <summary>
        /// Update the PatientAppointments table to mark it as cancelled by the logged in user.
        /// </summary>
        public void Clear(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled)
        {
            // Only the cancelled flag, the user and the time are written. No trigger, change log
            // or Swell call follows, unlike Cancel.
            const string strQuery = @"UPDATE PatientAppointments SET Cancelled = 1, CancelUserId = ?userid, CancelTime = NOW(), lastUpdatedDate = NOW() WHERE ApptId = ?apptid";
            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?noshow", bNoShow},
                {"?apptid", nApptId},
                {
                    "?nReasonApptCancelID", nReasonApptCancelID
                }
            };
            Client.Execute( strQuery, parameters );
        }

        /// <summary>
        /// Soft delete: the row stays in place, with the logged-in user's id in DeletedUserID and
        /// the time in DeletedDate. The deleted trigger and the Swell delete follow.
        /// </summary>
        public void Delete(int nApptId)
        {
            var nPatientId = this.GetPatientIdById(nApptId);
            const string strQuery = "UPDATE PatientAppointments SET DeletedUserID = ?nUserId, DeletedDate = NOW(), lastUpdatedDate = NOW() WHERE ApptID = ?apptid";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                {"?apptid", nApptId},
                {"?nUserId", Client.LoggedUserId}
            };

            Client.Execute(strQuery, parameters);
            Client.Triggers.AppointmentDeleted(nPatientId, nApptId);
            Client.SwellIntegration.SendDelete(nPatientId, nApptId);
        }

        /// <summary>
        /// Reads the event type id from the appointment row. bWithDeleted, true by default, is
        /// passed on to GetById.
        /// </summary>
        public int GetEventTypeIdById(int nApptId, bool bWithDeleted = true)
        {
            DataRow drAppointment = GetById(nApptId, bWithDeleted);
            if (drAppointment == null)
            {
                // A missing appointment gives 0, not an exception.
                return 0;
            }

            return Convert.ToInt32(drAppointment["eventtypeid"]);
        }

        /// <summary>
        /// Returns appointments changed since the last recorded upload time, for patients who are
        /// not deleted and have a linked cloud id. Rows come oldest change first, so a caller can
        /// stop and resume in order.
        /// </summary>
        public DataSet GetForSync()
        {
            // status takes the first flag that is set, in the order noshow 4, cancelled 3,
            // checkedout 2, checkedin 1, else 0. A row with both Cancelled and NoShow set, as
            // Cancel writes for a no-show, reports 4.
            string strQuery = @"
                SELECT DISTINCT 
                    pappt.apptId, pappt.patientid, pappt.apptDate, pappt.apptduration, pappt.reason, pappt.comments, 
                    IF(pappt.noshow, 4, IF(pappt.cancelled, 3, IF(pappt.checkedout, 2, IF(pappt.checkedin, 1, 0)))) AS status,
                    pappt.deleteduserid, pappt.eventtypeid, IFNULL(providers.apptresourceid, 0) AS apptresourceid, pappt.serviceFacilityId, pappt.lastupdateddate,
                    patients.myjaltalioid, pappt.myAppointmentNowId
                FROM patientappointments pappt
                    INNER JOIN patients ON (pappt.patientid = patients.patientid)
                    LEFT JOIN providers ON (pappt.provider = providers.provider)
                WHERE patients.deleteduserid = 0 
                    AND patients.myjaltalioid > 0 
                    AND pappt.lastupdateddate >= (SELECT MyJaltaLioMyAppointmentNowLastUploadDate FROM jaltaliocloud LIMIT 1)
                ORDER BY pappt.lastupdateddate ASC;";

            // The watermark comes from the first row of jaltaliocloud. If that table is empty, the
            // subquery gives NULL and the >= comparison matches no rows.
            return Client.GetDataSet(strQuery);
        }

        /// <summary>
        /// Same columns and status mapping as GetForSync, but for one patient. It does not filter
        /// out deleted patients or patients without a cloud id.
        /// </summary>
        public DataSet GetForSyncByPatientId(int nPatientId)
        {
            string strQuery = @"
                SELECT
                    apptId, patientappointments.patientid, apptDate, apptduration, reason, comments,
                    IF(noshow, 4, IF(cancelled, 3, IF(checkedout, 2, IF(checkedin, 1, 0)))) AS status,
                    patientappointments.deleteduserid, eventtypeid, IFNULL(providers.apptresourceid, 0) AS apptresourceid, serviceFacilityId, lastupdateddate,
                    patients.myjaltalioid, patientappointments.myAppointmentNowId
                FROM patientappointments
                    INNER JOIN patients ON (patientappointments.patientid = patients.patientid)
                    LEFT JOIN providers ON (patientappointments.provider = providers.provider)
                WHERE patientappointments.patientid = ?patientid 
                    AND patientappointments.lastupdateddate >= (SELECT MyJaltaLioMyAppointmentNowLastUploadDate FROM jaltaliocloud LIMIT 1)
                ORDER BY lastupdateddate ASC;";

            Dictionary<string, object> dParams = new Dictionary<string,object>();
            dParams.Add("?patientid", nPatientId);

            return Client.GetDataSet(strQuery, dParams);
        }

        /// <summary>
        /// Sets lastupdateddate to a fixed 2000-01-01 for the given appointment ids. This changes
        /// what the lastupdateddate &gt;= filter in the sync queries compares against.
        /// </summary>
        public void UpdateLastUpdatedDateByIds(string[] apptIds)
        {
            // A null array writes nothing.
            if (apptIds == null)
            {
                return;
            }

            Dictionary<string, object> dParams = new Dictionary<string, object>();
            List<string> listParamNames = new List<string>();
            // Each id gets its own numbered parameter. Three ids produce IN
            // (?apptid0,?apptid1,?apptid2), and the ids themselves are bound, not spliced into the
            // text.
            for (int i = 0; i < apptIds.Length; i++)
            {
                string strParamName = "?apptid" + i;
                listParamNames.Add(strParamName);
                dParams.Add(strParamName, apptIds[i]);
            }

            string apptStrIds = string.Join(",", listParamNames);
            
            string strQuery = "UPDATE patientappointments SET lastupdateddate = '2000-01-01' WHERE apptid IN (" + apptStrIds + ") ";
            
            Client.Execute(strQuery, dParams);
        }

        /// <summary>
        /// Inserts an appointment coming from another system. For a telehealth event type, it first
        /// creates a GoToMeeting meeting for the provider's user and then stores the meeting
        /// details against the new appointment id.
        /// </summary>
        public int InsertScheduled(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, int nServiceFacilityId, int nMyAppointmentNowId)
        {
            DataRow eventType = this.Client.EventType.GetById(nEventTypeId);
            // A missing event type counts as not telehealth, so no meeting is created.
            bool isTelehealth = eventType != null ? Convert.ToBoolean(eventType["Telehealth"]) : false;
            int nProviderId = 0;
            int nProviderUserId = 0;
            // These start and end values matter only in the telehealth branch. Otherwise the join
            // URL stays empty and they are never stored.
            DateTime dtEventStartTime = DateTime.Now;
            DateTime dtEventEndTime = DateTime.Now;
            string strJoinWebUrl = "";
            string strPhoneNumber = "";
            if(isTelehealth == true)
            {
                nProviderId = this.Client.Providers.GetIdByName(strProvider);
                nProviderUserId = this.Client.Providers.GetUserIdById(nProviderId);
                // The appointment time is local to the practice and is converted to universal time
                // with the practice time zone. The end is start plus nDuration minutes, so a
                // 30-minute visit at 09:00 ends at 09:30 before conversion.
                dtEventStartTime = this.Client.JaltaLioClock.GetDateTimeAsUniversalTime(dtAppt, Client.LoggedPracticeTimeZone);
                dtEventEndTime = dtEventStartTime.AddMinutes(nDuration);
                
                var gotoMeetingInterface = new GoToMeetingInterface(this.Client);
                // The meeting is created before the row is inserted. If CreateMeeting throws, no
                // appointment is written.
                strJoinWebUrl = gotoMeetingInterface.CreateMeeting(Client.LoggedPracticeId, nProviderUserId, strReason, dtEventStartTime, dtEventEndTime, Client.LoggedPracticeTimeZone, out strPhoneNumber);
            }

            const string strQuery = @"INSERT INTO PatientAppointments (PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, CreateUserID, CreateSystem, CreateDate, Comments, Facility, EventTypeId, ServiceFacilityId, MyAppointmentNowId, lastUpdatedDate) 
                                                    VALUES (?patientid, ?externalapptid, ?apptdt, ?duration, ?provider, ?reason, ?approved, ?userid, ?createsystem, NOW(), ?comments, ?facility, ?eventtypeid, ?ServiceFacilityId, ?MyAppointmentNowId, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?externalapptid", strExternalApptId},
                {"?apptdt", dtAppt},
                {"?duration", nDuration},
                {"?provider", strProvider},
                {"?reason", strReason},
                {"?approved", bApproved},
                {"?userid", Client.LoggedUserId},
                {"?createsystem", strCreateSystem},
                {"?comments", strComments},
                {"?facility", strFacility},
                {"?eventtypeid", nEventTypeId},
                {"?ServiceFacilityId", nServiceFacilityId },
                {"?MyAppointmentNowId", nMyAppointmentNowId}
            };
            // The value returned by Execute is used as the new appointment id for the trigger, the
            // telehealth row and the return value.
            int nApptId = this.Client.Execute(strQuery, parameters);
            Client.Triggers.AppointmentCreated(nPatientId, nApptId);
            // A telehealth row is written only when the meeting call gave back a non-empty join
            // URL.
            if(string.IsNullOrEmpty(strJoinWebUrl) == false)
            {
                this.Client.PatientAppointmentTelehealth.Insert(nProviderUserId, nApptId, 1, strJoinWebUrl, strPhoneNumber, dtEventStartTime, dtEventEndTime, nDuration, strReason);
            }
            // The Swell insert is sent after the telehealth row, so it runs once the appointment
            // and any meeting exist.
            Client.SwellIntegration.SendInsert(nPatientId, nApptId);
            return nApptId;
        }

        /// <summary>
        /// Returns the start and computed end of each appointment for one resource whose start
        /// falls between dtStart and dtEnd, including both ends. Deleted patients are always
        /// excluded, and deleted or cancelled appointments can be excluded too.
        /// </summary>
        public DataSet GetByDateAndResource(DateTime dtStart, DateTime dtEnd, int nApptResourceId, bool bInludeDeleted, bool bIncludeCancelled)
        {
            String strQuery = @"
                SELECT
                    ApptDate AS ApptDateStart,
                    (ApptDate + INTERVAL ApptDuration MINUTE) AS ApptDateEnd
                FROM PatientAppointments
                    INNER JOIN Patients ON (Patients.PatientID = PatientAppointments.PatientID AND Patients.DeletedUserID = 0)
                    INNER JOIN PatientApptResources ON (PatientAppointments.ApptID = PatientApptResources.PatientApptID)
                WHERE PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd
                    AND Patients.DeletedUserID = 0
                    AND PatientApptResources.ApptResourceID = ?nApptResourceId
                ORDER BY ApptDateStart, ApptDateEnd";

            // Replace changes every "WHERE" in the text, so the query must contain that word
            // exactly once.
            if (!bInludeDeleted)
            {
                strQuery = strQuery.Replace("WHERE", "WHERE NOT PatientAppointments.DeletedUserID AND ");
            }

            if (!bIncludeCancelled)
            {
                // With both exclusions on, this runs second and ends up first: WHERE NOT
                // PatientAppointments.Cancelled AND NOT PatientAppointments.DeletedUserID AND ...
                strQuery = strQuery.Replace("WHERE", "WHERE NOT PatientAppointments.Cancelled AND ");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?dtStart", dtStart},
                {"?dtEnd", dtEnd},
                {
                    "?nApptResourceId", nApptResourceId
                }
            };
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Moves each treatment plan linked to the appointment into the stage named by the event
        /// type's creationtriggerid, when that plan's treatment plan has that stage.
        /// </summary>
        public void UpdateCreatedTreatmentStage(int nApptId, string strComputerName, string strUserName)
        {
            // The -1 defaults mean a missing appointment or event type lets every later check
            // fail, so nothing is changed.
            int nPatientId = -1, nEventTypeId = -1, nTreatmentPlanId = -1,
                nPatientTreatmentPlanId = -1, nTreatmentPlanStageId = -1, nApptType = -1;

            DataRow drAppointment = GetById(nApptId);
            if (drAppointment != null)
            {
                nEventTypeId = Convert.ToInt32(drAppointment["eventtypeid"]);
                nPatientId = Convert.ToInt32(drAppointment["patientid"]);
            }

            // Only appointments with a real event type id reach the treatment plan loop.
            if (nEventTypeId > 0)
            {
                DataRow drEventType = Client.EventType.GetById(nEventTypeId);
                if (drEventType != null)
                {
                nTreatmentPlanStageId = Convert.ToInt32(drEventType["creationtriggerid"]);
                nApptType = Convert.ToInt32(drEventType["appttype"]);
                }

                // Treatment plans are found through the appointment's procedure-of-interest links,
                // and only the first table of the result is read.
                var dsPatientTreatmentPlans = Client.PatientAppointmentProcedureOfInterests.GetByPatientApptId(nApptId);
                foreach (DataRow drPatientTreatmentPlan in dsPatientTreatmentPlans.Tables[0].Rows)
                {
                    nPatientTreatmentPlanId = Convert.ToInt32(drPatientTreatmentPlan["PatientTreatmentPlanId"]);
                    // Link rows with a plan id below 1 are skipped.
                    if (nPatientTreatmentPlanId >= 1)
                    {
                        DataRow drPatientTreatmentPlanData = Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
                        if (drPatientTreatmentPlanData != null)
                        {
                            nTreatmentPlanId = Convert.ToInt32(drPatientTreatmentPlanData["treatmentplanid"]);
                            var nNextApptDateId = Convert.ToInt32(drPatientTreatmentPlanData["nextapptdateid"]);
                            var nProcedureDateId = Convert.ToInt32(drPatientTreatmentPlanData["proceduredateid"]);
                        }

                        // The stage is changed only when the event type names a stage (id above 0)
                        // and HasTreatmentPlanStage confirms it belongs to the plan.
                        if (nTreatmentPlanStageId > 0 && Client.TreatmentPlanStages.HasTreatmentPlanStage(nTreatmentPlanId, nTreatmentPlanStageId))
                        {
                            Client.PatientTreatmentPlans.ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTreatmentPlanStageId, true, false, strComputerName, strUserName, null, 0, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records this appointment as the next appointment or the next procedure on the linked
        /// patient treatment plan. Which one depends on the event type's appttype.
        /// </summary>
        public void updateNextAppointmentTreatmentPlan(int nPatientId, int nApptId, int nEventTypeId, int nNextAppointmentId, int nAppointmentPatientTreatmentPlanId)
        {
            // A plan id of 0 or less means no plan is linked, and nothing is written.
            if (nAppointmentPatientTreatmentPlanId > 0)
            {
                // save/update next appt
                if (nNextAppointmentId == -2)
                {
                    // -2 is a marker for "this appointment itself", so the new appointment's own
                    // id is used.
                    nNextAppointmentId = nApptId;
                }

                var dr = Client.EventType.GetById(nEventTypeId);
                if (dr != null)
                {
                    int nApptType = Convert.ToInt32(dr["appttype"]);
                    // appttype 0 updates the next appointment date link and 1 updates the next
                    // procedure date link. Any other value, or a missing event type, writes
                    // nothing.
                    if (nApptType == 0)
                    {
                        // update tied treatment plan w/ next appt date
                        Client.PatientTreatmentPlans.UpdateNextApptDateId(nPatientId, nAppointmentPatientTreatmentPlanId, nNextAppointmentId);
                    }
                    else if (nApptType == 1)
                    {
                        // update treatment physical visit flags
                        Client.PatientTreatmentPlans.UpdateNextProcDate(nPatientId, nAppointmentPatientTreatmentPlanId, nNextAppointmentId);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the practice telehealth setting, the event type's Telehealth flag and the
        /// provider's user id, then delegates to the full Insert overload.
        /// </summary>
        public int Insert(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId, int nConfirmedUserId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds, List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId)
        {
            bool IsTelehealthEnabled = this.Client.Practices.IsTelehealthEnabled();
            var event_row = this.Client.EventType.GetById(nEventTypeId);
            if (event_row == null)
            {
                // An unknown event type stops the insert before anything is written.
                throw new Exception("Appointment type not found");
            }
            bool IsEventTypeTelehealth = System.Convert.ToBoolean(event_row["Telehealth"]);
            int nProviderUserId = this.Client.Providers.GetUserIdById(nProviderId);

            return this.Insert(nPatientId, strExternalApptId, dtAppt, nDuration, strProvider, strReason, bApproved, strCreateSystem, strComments, strFacility, nEventTypeId, nPatientTreatmentPlanId, dtConfirmed, nReasonId, nServiceFacilityId, nConfirmedUserId, strComputerName, strUserName, nProviderId, dtJaltaLioClock, nCoordinatorId, bSettingProcAppt, nOldCoordinatorId, listAssignedApptResourcesIds, listProcedureCategoryIds, nFormPatientTreatmentPlanId, nNextAppointmentId, IsTelehealthEnabled, IsEventTypeTelehealth, nProviderUserId);
        }

        /// <summary>
        /// Inserts an appointment and everything that depends on it. In order: an optional
        /// telehealth meeting, the appointment row, the meeting record, the change log, resource
        /// assignments and procedures of interest, then the next-appointment link on the treatment
        /// plan.
        /// </summary>
        public int Insert(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId, int nConfirmedUserId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds, List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId, bool bIsTelehealthEnabled, bool bIsEventTypeTelehealth, int nProviderUserId)
        {
            string strJoinWebUrl = "";
            string strPhoneNumber = "";
            // The universal start and end are always computed, but they are used only when the
            // event type is telehealth.
            DateTime dtEventStartTime = this.Client.JaltaLioClock.GetDateTimeAsUniversalTime(dtAppt, Client.LoggedPracticeTimeZone);
            DateTime dtEventEndTime = dtEventStartTime.AddMinutes(nDuration);
            if(bIsEventTypeTelehealth == true)
            {
                // The telehealth check runs before the meeting is created. The returned value is
                // not used.
                this.IsValidForTelehealth(bIsTelehealthEnabled, dtEventStartTime, nProviderId, nProviderUserId);

                var gotoMeetingInterface = new GoToMeetingInterface(this.Client);
                strJoinWebUrl = gotoMeetingInterface.CreateMeeting(Client.LoggedPracticeId, nProviderUserId, strReason, dtEventStartTime, dtEventEndTime, this.Client.LoggedPracticeTimeZone, out strPhoneNumber);
            }

            // InsertInfo returns the new appointment id, which every later step keys on.
            int nApptId = this.InsertInfo(nPatientId, strExternalApptId, dtAppt, nDuration, strProvider, strReason, bApproved, strCreateSystem, strComments, strFacility, nEventTypeId, 0, dtConfirmed, nReasonId, nServiceFacilityId, nConfirmedUserId);
            if(string.IsNullOrEmpty(strJoinWebUrl) == false)
            {
                this.Client.PatientAppointmentTelehealth.Insert(nProviderUserId, nApptId, 1, strJoinWebUrl, strPhoneNumber, dtEventStartTime, dtEventEndTime, nDuration, strReason);
            }
            // The change log entry is written before resources and procedures of interest are
            // updated.
            Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
            Client.PatientApptResources.Update(nApptId, nProviderId, listAssignedApptResourcesIds);
            int nAppointmentPatientTreatmentPlanId;
            // Update sets nAppointmentPatientTreatmentPlanId as an out parameter. It must run
            // before updateNextAppointmentTreatmentPlan, which reads that value.
            Client.PatientProceduresOfInterest2.Update(nApptId, nFormPatientTreatmentPlanId, nEventTypeId, nPatientId, dtJaltaLioClock, nProviderId, nServiceFacilityId, nCoordinatorId, bSettingProcAppt, nOldCoordinatorId, listProcedureCategoryIds, strComputerName, strUserName, out nAppointmentPatientTreatmentPlanId);
            updateNextAppointmentTreatmentPlan(nPatientId, nApptId, nEventTypeId, nNextAppointmentId, nAppointmentPatientTreatmentPlanId);
            return nApptId;
        }

        /// <summary>
        /// Same lookups as the first Insert overload, with the same exception for an unknown event
        /// type. It then delegates to the Update overload that takes the telehealth flags and
        /// provider user id.
        /// </summary>
        public void Update(int nApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nPatientId, int nServiceFacilityId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds, List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId)
        {
            bool IsTelehealthEnabled = this.Client.Practices.IsTelehealthEnabled();
            var event_row = this.Client.EventType.GetById(nEventTypeId);
            if (event_row == null)
            {
                throw new Exception("Appointment type not found");
            }
            bool IsEventTypeTelehealth = System.Convert.ToBoolean(event_row["Telehealth"]);
            int nProviderUserId = this.Client.Providers.GetUserIdById(nProviderId);

            // The lookups happen here, so callers that already hold these values can call the
            // longer overload directly and skip them.
            this.Update(nApptId, dtAppt, nDuration, strProvider, strReason, bApproved, strComments, strFacility, nEventTypeId, nPatientTreatmentPlanId, dtConfirmed, nReasonId, nPatientId, nServiceFacilityId, strComputerName, strUserName, nProviderId, dtJaltaLioClock, nCoordinatorId, bSettingProcAppt, nOldCoordinatorId, listAssignedApptResourcesIds, listProcedureCategoryIds, nFormPatientTreatmentPlanId, nNextAppointmentId, IsTelehealthEnabled, IsEventTypeTelehealth, nProviderUserId);
        }
    }
}

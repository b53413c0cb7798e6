/*
 * Carries out the appointment edit actions (update, confirm, delete, cancel, check in and check
 * out) and keeps the related records in step with each one: the external telehealth meeting and
 * its row, the change log, the sync timestamp, the assigned resources and the treatment plan
 * stage. Most public actions take one of two paths. A positive appointment id acts on that
 * appointment. Otherwise a positive patient id plus a date acts on every appointment that
 * GetByPatientIdAndApptDate returns. The After* helpers run after the row has changed. They take
 * the trigger for the event from the event type and, for each treatment plan linked to the
 * appointment, move the plan to that stage when the plan defines it. The remaining members are
 * read helpers: phone and date string formatting, the context-menu status row, the add/edit
 * DataSet, resource lists, existence and telehealth checks, and the SwellPayload built from one
 * joined query.
 */
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Log;
using JaltaLio.MailExtension;
using JaltaLio.Storage;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Summary description for PatientAppointments.
    /// </summary>
    public partial class PatientAppointments : DataAccessObject, IPatientAppointments
    {

        /// <summary>
        /// Does all telehealth work before any database write, so a validation or meeting-service
        /// exception aborts the edit with the appointment row untouched. When the new event type is
        /// telehealth, the meeting is updated in place if the provider user is unchanged; otherwise
        /// it is deleted and re-created. When the new event type is not telehealth but the stored
        /// one was, the old meeting and its row are removed. After that the row, change log, sync
        /// time, resources and procedures of interest are updated, in that order.
        /// </summary>
        public void Update(int nApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, bool bApproved, string strComments, string strFacility, int nEventTypeId, int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nPatientId, int nServiceFacilityId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds, List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId, bool bIsTelehealthEnabled, bool bIsEventTypeTelehealth, int nProviderUserId)
        {
            int nPatientProcedureOfInterest2_nCoordinatorId;

            // bIsEventTypeTelehealth describes the event type being saved; the stored (old) event
            // type is only read in the else branch.
            if (bIsEventTypeTelehealth)
            {
                // The local appointment time is converted to universal time in the practice's time
                // zone, and the end is start plus the duration. For example, with a 30-minute
                // duration, a start of 15:00 UTC gives an end of 15:30 UTC.
                DateTime dtTelehealthStartTime = Client.JaltaLioClock.GetDateTimeAsUniversalTime(dtAppt, Client.LoggedPracticeTimeZone);
                DateTime dtTelehealthEndTime = dtTelehealthStartTime.AddMinutes(nDuration);
                // Throws if telehealth is off, the start is in the past, the provider or provider
                // user is missing, or the user is not enrolled. Nothing has been written at this
                // point.
                IsValidForTelehealth(bIsTelehealthEnabled, dtTelehealthStartTime, nProviderId, nProviderUserId);

                GoToMeetingInterface objTelehealthManager = new GoToMeetingInterface(Client);
                bool bCreateNewEvent = false;        

                // A missing telehealth row means the appointment had no meeting yet (for example,
                // it was switched to a telehealth type), so a new meeting must be created.
                var rowDtPatientAppointmentTelehealth = Client.PatientAppointmentTelehealth.GetByPatientAppointmentId(nApptId);
                if (rowDtPatientAppointmentTelehealth == null)
                {
                    bCreateNewEvent = true;
                }
                else
                {
                    int nPatientAppointmentTelehealthId = Convert.ToInt32(rowDtPatientAppointmentTelehealth["Id"]);
                    string strThirdPartyAppointmentId = Convert.ToString(rowDtPatientAppointmentTelehealth["ThirdPartyAppointmentId"]);
                    int nOldProviderUserId = Convert.ToInt32(rowDtPatientAppointmentTelehealth["UserId"]);

                    // The meeting belongs to a provider user. If the same user keeps the
                    // appointment, the existing meeting and row are updated in place with the new
                    // times and reason.
                    if (nOldProviderUserId == nProviderUserId)
                    {
                        objTelehealthManager.UpdateMeeting(Client.LoggedPracticeId, nProviderUserId, strThirdPartyAppointmentId, strReason, dtTelehealthStartTime, dtTelehealthEndTime);
                        Client.PatientAppointmentTelehealth.Update(nPatientAppointmentTelehealthId, dtTelehealthStartTime, dtTelehealthEndTime, nDuration, strReason);
                    }
                    else
                    {                        
                        // For a different provider user, the old meeting is deleted under the old
                        // user's id, and its row is deleted, before a new one is created for the
                        // new user.
                        objTelehealthManager.DeleteMeeting(Client.LoggedPracticeId, nOldProviderUserId, strThirdPartyAppointmentId);
                        Client.PatientAppointmentTelehealth.Delete(nPatientAppointmentTelehealthId, Client.LoggedUserId);

                        // The manager's token is cleared between the call made for the old
                        // provider user and the CreateMeeting call made for the new one.
                        objTelehealthManager.ClearToken();

                        bCreateNewEvent = true;
                    }
                }

                if (bCreateNewEvent == true)
                {
                    string strJoinUrl;

                    // CreateMeeting returns the external meeting id and, through strJoinUrl, the
                    // join link. An empty id means no telehealth row is inserted, and the rest of
                    // the update still goes ahead.
                    string strThirdPartyAppointmentId = objTelehealthManager.CreateMeeting(Client.LoggedPracticeId, nProviderUserId, strReason, dtTelehealthStartTime, dtTelehealthEndTime, Client.LoggedPracticeTimeZone, out strJoinUrl);
                    if (!string.IsNullOrEmpty(strThirdPartyAppointmentId))
                    {
                        Client.PatientAppointmentTelehealth.Insert(nProviderUserId, nApptId, (int)ThirdParties.GoToMeeting, strThirdPartyAppointmentId, strJoinUrl, dtTelehealthStartTime, dtTelehealthEndTime, nDuration, strReason);
                    }
                }
            }
            else
            {
                // Reads the event type currently stored on the appointment. This must run before
                // the row update below, which overwrites it with nEventTypeId.
                var nEventTypeIdById = GetEventTypeIdById(nApptId, true);
                var rowEventType = Client.EventType.GetById(nEventTypeIdById);
                if (rowEventType != null)
                {
                    // Only an appointment leaving a telehealth type reaches this block. It needs
                    // telehealth enabled and an existing telehealth row, and throws otherwise,
                    // before any write.
                    if (Convert.ToBoolean(rowEventType["telehealth"]))
                    {
                        if (bIsTelehealthEnabled == false)
                        {
                            throw new Exception("Telehealth is disabled");
                        }

                        var rowDtPatientAppointmentTelehealth = Client.PatientAppointmentTelehealth.GetByPatientAppointmentId(nApptId);
                        if (rowDtPatientAppointmentTelehealth == null)
                        {
                            throw new Exception("Telehealth appointment not found");
                        }

                        int nPatientAppointmentTelehealthId = Convert.ToInt32(rowDtPatientAppointmentTelehealth["Id"]);
                        string strThirdPartyAppointmentId = Convert.ToString(rowDtPatientAppointmentTelehealth["ThirdPartyAppointmentId"]);
                        int nOldProviderUserId = Convert.ToInt32(rowDtPatientAppointmentTelehealth["UserId"]);

                        GoToMeetingInterface objTelehealthManager = new GoToMeetingInterface(Client);
                        objTelehealthManager.DeleteMeeting(Client.LoggedPracticeId, nOldProviderUserId, strThirdPartyAppointmentId);
                        Client.PatientAppointmentTelehealth.Delete(nPatientAppointmentTelehealthId, Client.LoggedUserId);
                    }
                }
            }

            // The base row update receives 0 in the treatment plan position. The plan from the
            // form goes to PatientProceduresOfInterest2.Update below instead.
            Update(nApptId, dtAppt, nDuration, strProvider, strReason, bApproved, strComments, strFacility, nEventTypeId, 0, dtConfirmed, nReasonId, nPatientId, nServiceFacilityId);
            Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
            Client.AppointmentSync.UpdateLastModified(nApptId, 0);

            Client.PatientApptResources.Update(nApptId, nProviderId, listAssignedApptResourcesIds);
            // Returns the coordinator id it settled on through the out parameter.
            // updateNextAppointmentTreatmentPlan then uses that value, so these two calls must
            // stay in this order.
            Client.PatientProceduresOfInterest2.Update(nApptId, nFormPatientTreatmentPlanId, nEventTypeId, nPatientId, dtJaltaLioClock, nProviderId, nServiceFacilityId, nCoordinatorId, bSettingProcAppt, nOldCoordinatorId, listProcedureCategoryIds, strComputerName, strUserName, out nPatientProcedureOfInterest2_nCoordinatorId);
            updateNextAppointmentTreatmentPlan(nPatientId, nApptId, nEventTypeId, nNextAppointmentId, nPatientProcedureOfInterest2_nCoordinatorId);
        }

        /// <summary>
        /// Throws on the first rule that fails and returns normally only when all of them pass. The
        /// start time arrives in universal time and is compared with the current universal time.
        /// </summary>
        private void IsValidForTelehealth(bool bIsTelehealthEnabled, DateTime dtTelehealthStartTime, int nProviderId, int nProviderUserId)
        {
            // The cheap argument checks run before the database lookup of the user's enrolment.
            if (bIsTelehealthEnabled == false)
            {
                throw new Exception("Telehealth is disabled");
            }

            // Both sides are in universal time. A start even slightly in the past is rejected.
            if (dtTelehealthStartTime < System.DateTime.UtcNow)
            {
                throw new Exception("The appointment cannot be made retroactively");
            }

            if (nProviderId <= 0)
            {
                throw new Exception("Provider is required");
            }

            if (nProviderUserId <= 0)
            {
                throw new Exception("The selected provider is not linked to a user");
            }

            bool bIsEnrolled = false;
            // A missing enrolment row and a row whose Status is not Enrolled fail in the same way.
            DataRow rowUserGoToMeeting = Client.UsersGoToMeeting.GetByUserId(nProviderUserId);
            if (rowUserGoToMeeting != null)
            {
                int status = Convert.ToInt32(rowUserGoToMeeting["Status"]);
                if (status == (int)GoToMeetingUserStatus.Enrolled)
                {
                    bIsEnrolled = true;                        
                }
            }

            if (bIsEnrolled == false)
            {
                throw new Exception("The selected provider is not enrolled in GoToMeeting");
            }
        }

        /// <summary>
        /// Returns true only when at least one linked treatment plan had a stage for the event
        /// type's creation trigger and was moved to it. bSettingNextAppt, bSettingProcAppt and
        /// dtJaltaLioClock are not read here.
        /// </summary>
        public bool AfterCreated(int nAppointmentId, int nPatientCommunicationControl_nTreatmentPlanID, bool bSettingNextAppt, bool bSettingProcAppt, DateTime dtJaltaLioClock, string strComputerName, string strUserName, Dictionary<int, Tuple<int, string>> dictionary = null)
        {
            int nEventTypeId = -1;
            int nTreatmentPlanId = -1;
            int nPatientTreatmentPlanId = -1;
            int nTriggerId = -1;
            int patId = -1;
            var nAppointmentType = -1;

            bool bStageChanged = false;

            // If the appointment is not found, nEventTypeId stays -1 and the method returns false
            // without touching any plan.
            DataRow row = Client.PatientAppointments.GetById(nAppointmentId);
            if (row != null)
            {
                patId = Convert.ToInt32(row["patientid"]);

                DateTime dtAppt = Convert.ToDateTime(row["apptdate"]);
                var nId = Convert.ToInt32(row["eventtypeid"]);
                nEventTypeId = nId;
            }

            if (nEventTypeId > 0)
            {
                DataRow r = Client.EventType.GetById(nEventTypeId);
                if (r != null)
                {
                    // A creationtriggerid of 0 or less means the event type has no creation stage,
                    // so the loop below changes nothing.
                    nTriggerId = Convert.ToInt32(r["creationtriggerid"]);
                    nAppointmentType = Convert.ToInt32(r["appttype"]);
                }

                DataSet ds = Client.PatientAppointmentProcedureOfInterests.GetByPatientApptId(nAppointmentId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Each row's first column is a patient treatment plan id. Ids below 1 are
                    // skipped.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        nPatientTreatmentPlanId = Convert.ToInt32(dr[0]);
                        if (nPatientTreatmentPlanId >= 1)
                        {
                            DataRow p = Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
                            if (p != null)
                            {
                                // If the plan row is not found, nTreatmentPlanId keeps the value
                                // from the previous row (or -1 on the first row).
                                nTreatmentPlanId = Convert.ToInt32(p["treatmentplanid"]);
                            }

                            if (nTriggerId > 0)
                            {
                                if (Client.TreatmentPlanStages.HasTreatmentPlanStage(nTreatmentPlanId, nTriggerId))
                                {
                                    // The dictionary is passed, with the true flag, only for the
                                    // plan matching nPatientCommunicationControl_nTreatmentPlanID.
                                    // Every other plan gets false and null.
                                    if (nPatientCommunicationControl_nTreatmentPlanID == nPatientTreatmentPlanId)
                                    {
                                        Client.PatientTreatmentPlans.ChangePatientTreatmentStage(patId, nPatientTreatmentPlanId, nTriggerId, true, true, strComputerName, strUserName, dictionary);
                                    }
                                    else
                                    {
                                        Client.PatientTreatmentPlans.ChangePatientTreatmentStage(patId, nPatientTreatmentPlanId, nTriggerId, true, false, strComputerName, strUserName, null);
                                    }

                                    bStageChanged = true;
                                }
                            }
                        }
                    }
                }
            }

            return bStageChanged;
        }

        /// <summary>
        /// Removes a leading English weekday and its comma. For example, "Monday, March 3" becomes
        /// "March 3". Strings that do not start with one of the seven names are returned unchanged,
        /// and strData must not be null because StartsWith is called on it.
        /// </summary>
        public static string stripDayFromDate(string strData)
        {
            var strNewData = strData;

            if ((strData.StartsWith("Sunday,")) || (strData.StartsWith("Monday,")) || (strData.StartsWith("Tuesday,")) ||
                (strData.StartsWith("Wednesday,")) || (strData.StartsWith("Thursday,")) || (strData.StartsWith("Friday,")) ||
                (strData.StartsWith("Saturday,")))
            {
                // IndexOf finds the comma right after the day name, and TrimStart drops the space
                // after it.
                strNewData = strNewData.Substring(strNewData.IndexOf(",") + 1).TrimStart();
            }

            return strNewData;
        }

        /// <summary>
        /// GetPhoneFromString
        /// </summary>
        public static string getPhoneFromString(string phone, string strCulturePhoneFormat)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return "";
            }

            string formatted = "";

            try
            {
                // Because the phone is parsed as Int64, leading zeros are lost. Extra leading
                // digits go into the leading "#" slot: 15551234567 becomes "1 (555) 123-4567".
                formatted = Convert.ToInt64(phone).ToString(GetFormatPhone(strCulturePhoneFormat));
                // A short number leaves the bracketed slots empty. For example, 1234567 formats as
                // " () 123-4567", and removing "()" and trimming gives "123-4567".
                formatted = formatted.Replace("()", "").Trim();
            }
            catch
            {
            }

            return formatted;
        }

        /// <summary>
        /// GetFormatPhone
        /// </summary>
        public static string GetFormatPhone(string strCulturePhoneFormat)
        {
            return "# " + strCulturePhoneFormat.Replace("9", "#");
        }

        /// <summary>
        /// Collects the appointment flags for the context menu into a single DataRow built from an
        /// anonymous object by ToDataRow. If the appointment is not found, every flag stays false
        /// and the patient id stays -1.
        /// </summary>
        public DataRow GetStatusForContextMenu(int nAppointmentId, bool bSmsServiceEnabled)
        {
            int nPatientId = -1;
            bool bIsPatientConfirmed = false;
            bool bIsCheckedIn = false;
            bool bIsCheckedOut = false;
            bool bIsCancelled = false;
            bool bPatientNoteFilesExist = false;
            bool bIsDeleted = false;
            bool bIsNoShow = false;

            DataRow row = Client.PatientAppointments.GetById(nAppointmentId, true);
            if (row != null)
            {
                nPatientId = Convert.ToInt32(row["PatientId"]);
                // A Confirmed date with a year of 1911 or earlier counts as not confirmed.
                bIsPatientConfirmed = (Convert.ToDateTime(row["Confirmed"]).Year > 1911);
                bIsCheckedIn = Convert.ToBoolean(row["CheckedIn"]);
                bIsCheckedOut = Convert.ToBoolean(row["CheckedOut"]);
                bIsCancelled = Convert.ToBoolean(row["Cancelled"]);
                // Any positive DeletedUserID marks the appointment as deleted.
                bIsDeleted = ((Convert.ToInt32(row["DeletedUserID"]) > 0) ? true : false);
                bIsNoShow = Convert.ToBoolean(row["NoShow"]);
            }

            // Runs even when the appointment was not found, in which case it is called with
            // patient id -1.
            bPatientNoteFilesExist = Client.PatientPresentAddress.IsTextPageAvailable(nPatientId);

            var anon = new

            {
                nPatientId,
                bIsPatientConfirmed,
                bIsCheckedIn,
                bIsCheckedOut,
                bIsCancelled,
                bIsDeleted,
                bIsNoShow,
                bPatientNoteFilesExist
            };

            return anon.ToDataRow();
        }

        /// <summary>
        /// With a positive appointment id, confirms that one appointment. Otherwise, if a patient
        /// id and date are given, it confirms each appointment that GetByPatientIdAndApptDate
        /// returns. If neither applies, nothing happens. Every confirmation gets its own change-log
        /// row.
        /// </summary>
        public void UpdateConfirmed(int nApptId, int nReasonId, string strComputerName, string strUserName, int nPatientId = 0, DateTime? dtApptDate = null)
        {
            if (nApptId > 0)
            {
                UpdateConfirmed(nApptId, nReasonId);
                Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
            }
            else
            {
                if (nPatientId > 0 && dtApptDate != null)
                {
                    DataTable dtByPatientIdAndApptDate = Client.PatientAppointments.GetByPatientIdAndApptDate(nPatientId, (DateTime)dtApptDate);

                    foreach (DataRow dr in dtByPatientIdAndApptDate.Rows)
                    {
                        UpdateConfirmed(Convert.ToInt32(dr["ApptId"]), nReasonId);
                        Client.PatientAppointmentChanges.Insert(Convert.ToInt32(dr["ApptId"]), false, false, strComputerName, strUserName);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up whether the stored event type is telehealth and whether the practice has
        /// telehealth enabled, then passes both to the overload below. A missing appointment counts
        /// as non-telehealth.
        /// </summary>
        public void Delete(int nApptId, string strComputerName, string strUserName, int nPatientId = 0, DateTime? dtApptDate = null)
        {
            bool bIsTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            bool bIsEventTypeTelehealth = false;

            if (nApptId > 0)
            {
                DataRow row = GetById(nApptId, true);
                if (row != null)
                {
                    bIsEventTypeTelehealth = Convert.ToBoolean(row["Telehealth"]);
                }
            }

            Delete(nApptId, strComputerName, strUserName, bIsTelehealthEnabled, bIsEventTypeTelehealth, nPatientId, dtApptDate);
        }

        /// <summary>
        /// Deletes an appointment, or every appointment of a patient on a date, with the linked
        /// telehealth meeting, the next-appointment plan link, the tracing parameter, a change-log
        /// row and the sync time. In the single-appointment path, a telehealth appointment with
        /// telehealth disabled throws before anything is deleted.
        /// </summary>
        public void Delete(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth, int nPatientId = 0, DateTime? dtApptDate = null)
        {
            if (nApptId > 0)
            {
                if (IsEventTypeTelehealth == true)
                {
                    if (IsTelehealthEnabled == false)
                    {
                        throw new Exception("Telehealth is disabled");
                    }

                    GoToMeetingInterface objTelehealthManager = new GoToMeetingInterface(Client);
                    // The external meeting is removed before the row is deleted.
                    Client.PatientAppointmentTelehealth.DeleteByPatientAppointmentId(objTelehealthManager, nApptId);
                }

                Delete(nApptId);
                Client.PatientTreatmentPlans.RemoveNextAppointmentOrProcedure(nApptId);

                Client.TracingClient?.ResetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientAppointmentId);
                Client.PatientAppointmentChanges.Insert(nApptId, true, strComputerName, strUserName, false);
                Client.AppointmentSync.UpdateLastModified(nApptId, 0);
            }
            else
            {
                if (nPatientId > 0 && dtApptDate != null)
                {
                    // The manager is only created when telehealth is enabled. The per-row check
                    // also requires enabled, so DeleteByPatientAppointmentId is never handed the
                    // null manager.
                    GoToMeetingInterface objTelehealthManager = null;
                    if (IsTelehealthEnabled)
                    {
                        objTelehealthManager = new GoToMeetingInterface(Client);
                    }

                    DataTable dtByPatientIdAndApptDate = Client.PatientAppointments.GetByPatientIdAndApptDate(nPatientId, (DateTime)dtApptDate);

                    foreach (DataRow dr in dtByPatientIdAndApptDate.Rows)
                    {
                        // In this batch path, when telehealth is disabled, telehealth appointments
                        // are still deleted, but their meetings are left alone instead of causing
                        // an exception.
                        if ((Convert.ToBoolean(dr["TeleHealth"]) == true) && (IsTelehealthEnabled == true))
                        {
                            Client.PatientAppointmentTelehealth.DeleteByPatientAppointmentId(objTelehealthManager, Convert.ToInt32(dr["ApptId"]));
                        }

                        Delete(Convert.ToInt32(dr["ApptId"]));
                        Client.PatientTreatmentPlans.RemoveNextAppointmentOrProcedure(Convert.ToInt32(dr["ApptId"]));

                        Client.TracingClient?.ResetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientAppointmentId);
                        Client.PatientAppointmentChanges.Insert(Convert.ToInt32(dr["ApptId"]), true, false, strComputerName, strUserName);
                        Client.AppointmentSync.UpdateLastModified(Convert.ToInt32(dr["ApptId"]), 0);
                    }
                }
            }
        }

        /// <summary>
        /// Like the Delete wrapper, reads the telehealth flag from the stored row (false if
        /// missing) and the practice setting, then calls the overload below.
        /// </summary>
        public bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled, string strComputerName, string strUserName, int nPatientId, DateTime? dtApptDate = null)
        {
            bool bIsTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            bool bIsEventTypeTelehealth = false;

            if (nApptId > 0)
            {
                DataRow row = GetById(nApptId, true);
                if (row != null)
                {
                    bIsEventTypeTelehealth = Convert.ToBoolean(row["Telehealth"]);
                }
            }

            return Cancel(nApptId, bNoShow, nReasonApptCancelID, bRescheduled, strComputerName, strUserName, nPatientId, bIsTelehealthEnabled, bIsEventTypeTelehealth, dtApptDate);
        }

        /// <summary>
        /// Cancels one appointment or a patient's appointments on a date. For each one it removes
        /// the telehealth meeting, cancels the row, removes the next-appointment link, logs the
        /// change and updates the sync time. Unless the cancellation is a reschedule, it also
        /// applies the event type's cancel or no-show stage to the linked plans.
        /// </summary>
        public bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled, string strComputerName, string strUserName, int nPatientId, bool IsTelehealthEnabled, bool IsEventTypeTelehealth, DateTime? dtApptDate = null)
        {
            bool stageChanged = false;

            if (nApptId > 0)
            {
                if (IsEventTypeTelehealth == true)
                {
                    if (IsTelehealthEnabled == false)
                    {
                        throw new Exception("Telehealth is disabled");
                    }

                    GoToMeetingInterface objTelehealthManager = new GoToMeetingInterface(Client);
                    Client.PatientAppointmentTelehealth.DeleteByPatientAppointmentId(objTelehealthManager, nApptId);
                }

                Cancel(nApptId, bNoShow, nReasonApptCancelID, bRescheduled);
                Client.PatientTreatmentPlans.RemoveNextAppointmentOrProcedure(nApptId);
                Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
                // A reschedule skips the stage change, so a moved appointment does not push its
                // plans into the cancelled or no-show stage.
                if (!bRescheduled)
                {
                    stageChanged = AfterCancel(nPatientId, nApptId, bNoShow, strComputerName, strUserName);
                }

                Client.AppointmentSync.UpdateLastModified(nApptId, 0);
            }
            else
            {
                if (nPatientId > 0 && dtApptDate != null)
                {
                    // As in Delete, the manager exists only when telehealth is enabled, and the
                    // row check below also requires that.
                    GoToMeetingInterface objTelehealthManager = null;
                    if (IsTelehealthEnabled)
                    {
                        objTelehealthManager = new GoToMeetingInterface(Client);
                    }

                    DataTable dtByPatientIdAndApptDate = Client.PatientAppointments.GetByPatientIdAndApptDate(nPatientId, (DateTime)dtApptDate);

                    foreach (DataRow dr in dtByPatientIdAndApptDate.Rows)
                    {
                        if ((Convert.ToBoolean(dr["TeleHealth"]) == true) && (IsTelehealthEnabled == true))
                        {
                            Client.PatientAppointmentTelehealth.DeleteByPatientAppointmentId(objTelehealthManager, Convert.ToInt32(dr["ApptId"]));
                        }

                        Cancel(Convert.ToInt32(dr["ApptId"]), bNoShow, nReasonApptCancelID, bRescheduled);
                        Client.PatientTreatmentPlans.RemoveNextAppointmentOrProcedure(Convert.ToInt32(dr["ApptId"]));
                        Client.PatientAppointmentChanges.Insert(Convert.ToInt32(dr["ApptId"]), false, false, strComputerName, strUserName);
                        if (!bRescheduled)
                        {
                            // stageChanged is overwritten on every row, so the batch result is
                            // whatever the last appointment returned.
                            stageChanged = AfterCancel(nPatientId, Convert.ToInt32(dr["ApptId"]), bNoShow, strComputerName, strUserName);
                        }

                        Client.AppointmentSync.UpdateLastModified(Convert.ToInt32(dr["ApptId"]), 0);
                    }
                }
            }
            return stageChanged;
        }

        /// <summary>
        /// Chooses NoShowTriggerId or CancelTriggerId from the appointment's event type and applies
        /// it to each linked plan that defines that stage. The result is true once any plan id of 1
        /// or more is seen while the trigger is positive, whether or not that plan had the stage.
        /// </summary>
        private bool AfterCancel(int nPatientId, int nAppointmentId, bool bNoShow, string strComputerName, string strUserName)
        {
            bool bStateChange = false;

            int nEventTypeId = -1;
            int nPatientTreatmentPlanId = -1;
            int nTrigger = -1;

            DateTime dtJaltaLioClock = Client.JaltaLioClock.GetServerDateTime();
            string strProvider = "";
            DateTime dtAppt = dtJaltaLioClock;

            // If the row is missing, nEventTypeId stays -1 and the method returns false.
            DataRow row = Client.PatientAppointments.GetById(nAppointmentId);
            if (row != null)
            {
                nEventTypeId = Convert.ToInt32(row["eventtypeid"]);

                strProvider = Convert.ToString(row["provider"]);
                dtAppt = Convert.ToDateTime(row["apptdate"]);
            }

            if (nEventTypeId > 0)
            {
                DataRow r = Client.EventType.GetById(nEventTypeId);
                if (r != null)
                {
                    if (bNoShow)
                    {
                        // A no-show and a plain cancellation can move plans to different stages,
                        // so the trigger depends on bNoShow.
                        nTrigger = Convert.ToInt32(r["NoShowTriggerId"]);
                    }
                    else
                    {
                        nTrigger = Convert.ToInt32(r["CancelTriggerId"]);
                    }

                    Convert.ToInt32(r["DocumentTemplateId"]);
                }

                DataSet ds = Client.PatientAppointmentProcedureOfInterests.GetByPatientApptId(nAppointmentId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        nPatientTreatmentPlanId = Convert.ToInt32(dr[0]);
                        if (nPatientTreatmentPlanId >= 1)
                        {
                            // HasTreatmentPlanStage is checked against the plan template id, while
                            // the stage change is applied to the patient's own plan id.
                            int WorkingTreatmentPlanId = Client.PatientTreatmentPlans.GetTreatmentPlanIdById(nPatientTreatmentPlanId);

                            if (nTrigger > 0)
                            {
                                if (Client.TreatmentPlanStages.HasTreatmentPlanStage(WorkingTreatmentPlanId, nTrigger))
                                {
                                    // The appointment id is passed through here, unlike the
                                    // creation and check-in stage changes.
                                    Client.PatientTreatmentPlans.ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTrigger, true, false, strComputerName, strUserName, null, nAppointmentId, true);
                                }

                                bStateChange = true;
                            }
                        }
                    }
                }
            }

            return bStateChange;
        }

        /// <summary>
        /// Marks the appointment checked in with the given flow, logs the change, and then returns
        /// the row built by AfterCheckIn. The check-in must come first because AfterCheckIn reads
        /// the stored appointment.
        /// </summary>
        public DataRow CheckIn(int nPatientId, int nApptId, string strApptFlow, string strComputerName, string strUserName, int nSelectedPatientId, int nPatientCommunicationControl_nTreatmentPlanID, Dictionary<int, Tuple<int, string>> dictionary)
        {
            CheckIn(nApptId, strApptFlow);

            Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
            return AfterCheckIn(nPatientId, nApptId, strComputerName, strUserName, nSelectedPatientId, nPatientCommunicationControl_nTreatmentPlanID, dictionary);
        }

        /// <summary>
        /// Applies the event type's check-in stage to each linked plan and returns a single
        /// DataRow. The row holds the appointment id, the event type's document template id (0 if
        /// none), whether a stage trigger applied, the provider id and its user id, the appointment
        /// date, and the template's disabled flag.
        /// </summary>
        private DataRow AfterCheckIn(int nPatientId, int nAppointmentId, string strComputerName, string strUserName, int nSelectedPatientId, int nPatientCommunicationControl_nTreatmentPlanID, Dictionary<int, Tuple<int, string>> dictionary)
        {
            var bStateChanged = false;

            int nEventTypeId = -1;
            int nPatientTreatmentPlanId = -1;
            int nTrigger = -1;
            int nDocumentTemplateId = 0;

            DateTime dtJaltaLioClock = Client.JaltaLioClock.GetServerDateTime();

            string strProvider = "";
            DateTime dtAppt = dtJaltaLioClock;
            int providerId = 0;

            // If the row is missing, providerId stays 0 and dtAppt falls back to the server clock,
            // and both values still go into the returned row.
            DataRow row = Client.PatientAppointments.GetById(nAppointmentId, false, false, true);
            if (row != null)
            {
                nEventTypeId = Convert.ToInt32(row["eventtypeid"]);

                strProvider = Convert.ToString(row["provider"]);
                dtAppt = Convert.ToDateTime(row["apptdate"]);
                providerId = Convert.ToInt32(row["providerid"]);
            }
            int userId = Client.Providers.GetUserIdById(providerId);
            if (nEventTypeId > 0)
            {
                DataRow r = Client.EventType.GetById(nEventTypeId);
                if (r != null)
                {
                    nTrigger = Convert.ToInt32(r["checkintriggerid"]);
                    nDocumentTemplateId = Convert.ToInt32(r["DocumentTemplateId"]);
                }

                DataSet ds = Client.PatientAppointmentProcedureOfInterests.GetByPatientApptId(nAppointmentId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        nPatientTreatmentPlanId = Convert.ToInt32(dr[0]);
                        if (nPatientTreatmentPlanId >= 1)
                        {
                            int WorkingTreatmentPlanId = Client.PatientTreatmentPlans.GetTreatmentPlanIdById(nPatientTreatmentPlanId);

                            if (nTrigger > 0)
                            {
                                if (Client.TreatmentPlanStages.HasTreatmentPlanStage(WorkingTreatmentPlanId, nTrigger))
                                {
                                    // The dictionary goes only to the plan that matches the open
                                    // plan (nPatientCommunicationControl_nTreatmentPlanID) when
                                    // this patient is the selected one (nSelectedPatientId). Every
                                    // other plan gets false and null.
                                    if (nPatientId == nSelectedPatientId && nPatientCommunicationControl_nTreatmentPlanID == nPatientTreatmentPlanId)
                                    {
                                        Client.PatientTreatmentPlans.ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTrigger, true, true, strComputerName, strUserName, dictionary);
                                    }
                                    else
                                    {
                                        Client.PatientTreatmentPlans.ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTrigger, true, false, strComputerName, strUserName, null);
                                    }
                                }

                                // Set whenever the trigger is positive and a plan id of 1 or more
                                // exists, even if that plan lacked the stage.
                                bStateChanged = true;
                            }
                        }
                    }
                }
            }

            // Called even when nDocumentTemplateId is still 0.
            var isDisabled = Client.DocumentTemplates.GetDisabledById(nDocumentTemplateId);

            var anon = new { nAppointmentId, nDocumentTemplateId, bStateChanged, providerId, userId, dtAppt, isDisabled };

            return anon.ToDataRow();
        }

        /// <summary>
        /// Uses the same two modes as UpdateConfirmed: one appointment by id, or each appointment
        /// of a patient on a date. Each check-out gets a change-log row.
        /// </summary>
        public void CheckOut(int nApptId, string strComputerName, string strUserName, int nPatientId, DateTime? dtApptDate = null)
        {
            if (nApptId > 0)
            {
                Client.PatientAppointments.CheckOut(nApptId);
                Client.PatientAppointmentChanges.Insert(nApptId, false, strComputerName, strUserName, false);
            }
            else
            {
                if (nPatientId > 0 && dtApptDate != null)
                {
                    DataTable dtByPatientIdAndApptDate = Client.PatientAppointments.GetByPatientIdAndApptDate(nPatientId, (DateTime)dtApptDate);
                    foreach (DataRow dr in dtByPatientIdAndApptDate.Rows)
                    {
                        Client.PatientAppointments.CheckOut(Convert.ToInt32(dr["ApptId"]));
                        Client.PatientAppointmentChanges.Insert(Convert.ToInt32(dr["ApptId"]), false, false, strComputerName, strUserName);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the DataSet the add/edit form loads, with tables named PatientAppointments,
        /// LabelInfo, PatientTreatmentPlans, PatientAppointmentProcedureOfInterests and, if
        /// requested, the allowed and assigned resource lists.
        /// </summary>
        public DataSet GetInformationForAddEdit(int nApptId, int nPatientId, bool bAdding, bool bSettingNextAppt, bool bSettingProcAppt, int nTreatmentPlanID, bool bIncludeLabelPatientInfoText2, bool bShowConsentContactNumbers, bool bIncludePatientNumber, string strCulturePhoneFormat, bool bIncludePatApptResources, bool bIncludeProcedureOfInterestsByPatApptId)
        {
            int nPatientTreatmentPlanId = 0;
            // The treatment plan id is chosen as follows. When adding a next or procedure
            // appointment, the caller's nTreatmentPlanID is used unless it is -1. Any other add
            // uses 0. An edit reads the plan stored on the appointment. For example, adding with
            // bSettingNextAppt and plan 42 loads plan 42, and a plain add loads plan 0.
            if (bAdding)
            {
                if (bSettingNextAppt | bSettingProcAppt)
                {
                    if (nTreatmentPlanID != -1)
                    {
                        nPatientTreatmentPlanId = nTreatmentPlanID;
                    }
                }
            }
            else
            {
                nPatientTreatmentPlanId = Client.PatientAppointments.GetTreatmentPlanIdById(nApptId);
            }

            DataSet dsInfo = new DataSet();
            dsInfo.AddDataTables(GetById(nApptId, true), "PatientAppointments");
            dsInfo.AddDataTables(Client.Patients.GetForLabelById(nPatientId, bIncludeLabelPatientInfoText2, bShowConsentContactNumbers, bIncludePatientNumber, strCulturePhoneFormat), "LabelInfo");
            dsInfo.AddDataTables(Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId), "PatientTreatmentPlans");

            // Shows either only the procedures of interest tied to this appointment or all of the
            // patient's procedures of interest.
            if (bIncludeProcedureOfInterestsByPatApptId)
            {
                dsInfo.AddDataTables(Client.PatientAppointmentProcedureOfInterests.GetForListViewProceduresOfInterestByPatientAppointmentId(nPatientId, nApptId), "PatientAppointmentProcedureOfInterests");
            }
            else
            {
                dsInfo.AddDataTables(Client.PatientAppointmentProcedureOfInterests.GetForListViewProceduresOfInterest(nPatientId), "PatientAppointmentProcedureOfInterests");
            }
            if (bIncludePatApptResources)
            {
                // The false call returns the allowed (not yet assigned) resources and the true
                // call returns the assigned ones, so the two tables never share a resource.
                dsInfo.AddDataTables(Client.PatientAppointments.GetForListViewByPatientApptId(nApptId, false), "PatientApptResourcesAllowed");
                dsInfo.AddDataTables(Client.PatientAppointments.GetForListViewByPatientApptId(nApptId, true), "PatientApptResourcesAssigned");
            }

            return dsInfo;
        }

        /// <summary>
        /// Lists the enabled resources that the appointment's event type allows, split by bAssigned
        /// into those already in PatientApptResources for this appointment and those not yet
        /// assigned. The results are ordered by OrderNum and then by name.
        /// </summary>
        public DataSet GetForListViewByPatientApptId(int nPatientApptId, bool bAssigned)
        {
            // The appointment stores its provider as a string. That string is resolved to a
            // provider id by name and then to the provider's own resource id.
            string strProviderId = GetProviderById(nPatientApptId, true);
            int nProviderId = Client.Providers.GetIdByName(strProviderId);
            int nProviderApptResourceId = Client.Providers.GetApptResourceIdById(nProviderId);

            string strSql = "";

            if (bAssigned)
            {
                // Every result row also carries the provider's resource id as
                // apptresourceproviderid, so the caller can tell which listed resource is the
                // provider.
                strSql = @"SELECT ApptResources.*, ApptResources.resourcecolor as color, EventTypeResources.required, ?apptresourceid as apptresourceproviderid  
                            FROM patientappointments
                                INNER JOIN EventTypeResources ON EventTypeResources.eventtypeid = PatientAppointments.eventtypeid
                                INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE PatientAppointments.apptid = ?patientapptid AND
                                (ApptResources.ApptResourceId IN (SELECT ApptResourceId FROM PatientApptResources WHERE PatientApptId = ?patientapptid))
                                AND ApptResources.Disabled = 0
                            ORDER BY ApptResources.OrderNum, ApptResources.ResourceName;";
            }
            else
            {
                strSql = @"SELECT ApptResources.*, ApptResources.resourcecolor as color, EventTypeResources.required, ?apptresourceid as apptresourceproviderid 
                            FROM patientappointments
                                INNER JOIN EventTypeResources ON EventTypeResources.eventtypeid = PatientAppointments.eventtypeid
                                INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE PatientAppointments.apptid = ?patientapptid AND
                                (ApptResources.ApptResourceId NOT IN (SELECT ApptResourceId FROM PatientApptResources WHERE PatientApptId = ?patientapptid))
                                AND ApptResources.Disabled = 0
                            ORDER BY ApptResources.OrderNum, ApptResources.ResourceName;";
            }

            // Both values go in as MySQL parameters. ?patientapptid appears twice in the SQL and
            // is bound once.
            Dictionary<string, object> dicParamNameAndValues = new Dictionary<string, object>();
            dicParamNameAndValues.Add("?patientapptid", nPatientApptId);
            dicParamNameAndValues.Add("?apptresourceid", nProviderApptResourceId);

            return Client.GetDataSet(strSql, dicParamNameAndValues);
        }

        /// <summary>
        /// Wraps the patient's prepaid charge items in a DataSet under the table name PrepaidItems.
        /// </summary>
        public DataSet GetPrepaidItemsByPatientId(int nPatientId)
        {
            DataSet dsPrepaidItemsByPatientId = new DataSet();

            dsPrepaidItemsByPatientId.AddDataTables(Client.PatientChargeDetail.GetPrepaidItemsByPatientId(nPatientId), "PrepaidItems");

            return dsPrepaidItemsByPatientId;
        }

        /// <summary>
        /// True when a row with this ApptId exists. SELECT 1 avoids loading any columns.
        /// </summary>
        public bool Exists(int ApptId)
        {
            string strSql = "SELECT 1 FROM PatientAppointments WHERE ApptId = ?ApptId";

            Dictionary<string, object> dicParamNameAndValues = new Dictionary<string, object>();
            dicParamNameAndValues.Add("?ApptId", ApptId);

            DataRow row = Client.GetDataRow(strSql, dicParamNameAndValues);

            if (row != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the Telehealth flag from the stored row, and returns false if the appointment does
        /// not exist.
        /// </summary>
        public bool IsTelehealth(int ApptId)
        {
            var row = GetById(ApptId, true);
            if (row != null)
            {
                return Convert.ToBoolean(row["Telehealth"]);
            }

            return false;
        }

        /// <summary>
        /// Builds a SwellPayload from one query that matches both the patient and the appointment
        /// id. The LEFT JOINs keep the appointment even when the event type, provider, patient,
        /// contact or facility row is missing, and IFNULL turns those gaps into 0 or empty strings.
        /// </summary>
        public SwellPayload GetForSwell(int PatientId, int ApptId)
        {
            // EndTime is computed in SQL as the start plus ApptDuration minutes. For example,
            // 09:00 with 45 minutes gives 09:45. StatusUpdatedAt is the database's NOW() at query
            // time. The provider is joined by name because the appointment stores a provider
            // string.
            string strSQL = @"SELECT 
	                        ApptId, 
                            EventType.name AS AppointmentType, 
                            NOW() AS StatusUpdatedAt,
                            ApptDate AS StartTime, 
                            DATE_ADD(ApptDate, interval ApptDuration minute) AS EndTime, 
                            Comments AS Notes, 
                            IFNULL(Providers.ProviderId, 0) AS ProviderId, 
                            IFNULL(PatientAppointments.Provider, '') AS ProviderName, 
                            IFNULL(Patients.PatientId, 0) AS PatientId, 
                            IFNULL(CONCAT(Patients.FirstName, ' ', Patients.LastName), '') AS PatientName, 
	                        IFNULL(PatientPresentAddress.Cell, '') AS PatientMobilePhone, 
                            IFNULL(PatientPresentAddress.CellIntl, '0') AS PatientCountryCode, 
                            IFNULL(PatientPersonalInfo.email, '') AS PatientEmail, 
                            IFNULL(ServiceFacilities.ServiceFacilityId, 0) AS LocationId, 
                            IFNULL(ServiceFacilities.Name, '') AS LocationName
                        FROM PatientAppointments
                        LEFT JOIN EventType ON PatientAppointments.EventTypeId = EventType.EventTypeId
                        LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                        LEFT JOIN Patients ON PatientAppointments.PatientId = Patients.PatientId
                        LEFT JOIN PatientPersonalInfo ON PatientAppointments.PatientId = PatientPersonalInfo.PatientId
                        LEFT JOIN PatientPresentAddress ON PatientAppointments.PatientId = PatientPresentAddress.PatientId
                        LEFT JOIN ServiceFacilities ON PatientAppointments.ServiceFacilityId = ServiceFacilities.ServiceFacilityId
                        WHERE PatientAppointments.PatientId = ?PatientId
                          AND PatientAppointments.apptid = ?ApptId";

            Dictionary<string, object> dicParamNameAndValues = new Dictionary<string, object>();
            dicParamNameAndValues.Add("?PatientId", PatientId);
            dicParamNameAndValues.Add("?ApptId", ApptId);

            DataRow dr = Client.GetDataRow(strSQL, dicParamNameAndValues);

            SwellPayload objSwellPayload = new SwellPayload();

            objSwellPayload.ApptId = Convert.ToInt32(dr["ApptId"]);
            objSwellPayload.AppointmentType = Convert.ToString(dr["AppointmentType"]);
            objSwellPayload.StatusUpdatedAt = Convert.ToDateTime(dr["StatusUpdatedAt"]);
            objSwellPayload.StartTime = Convert.ToDateTime(dr["StartTime"]);
            objSwellPayload.EndTime = Convert.ToDateTime(dr["EndTime"]);
            objSwellPayload.Notes = Convert.ToString(dr["Notes"]);
            objSwellPayload.ProviderId = Convert.ToInt32(dr["ProviderId"]);
            objSwellPayload.ProviderName = Convert.ToString(dr["ProviderName"]);
            objSwellPayload.PatientId = Convert.ToInt32(dr["PatientId"]);
            objSwellPayload.PatientName = Convert.ToString(dr["PatientName"]);
            objSwellPayload.PatientMobilePhone = Convert.ToString(dr["PatientMobilePhone"]);
            // IFNULL in the SQL covers a NULL CellIntl. This check also maps an empty stored value
            // to "0", so the country code is never blank.
            objSwellPayload.PatientCountryCode = (string.IsNullOrEmpty(Convert.ToString(dr["PatientCountryCode"])) ? "0" : Convert.ToString(dr["PatientCountryCode"]));
            objSwellPayload.PatientEmail = Convert.ToString(dr["PatientEmail"]);
            objSwellPayload.LocationId = Convert.ToInt32(dr["LocationId"]);
            objSwellPayload.LocationName = Convert.ToString(dr["LocationName"]);

            return objSwellPayload;
        }
    }
}

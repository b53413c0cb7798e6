/*
 * Reads patient appointment data from MySQL through the shared Client, each method building one
 * SQL string and passing named ?-parameters in a dictionary to GetDataSet, GetDataRow or GetValue.
 * One group finds appointments due for outbound messages: scheduled reminders, the
 * MyAppointmentNow email and SMS notices, and checkout surveys. Another group feeds calendar sync:
 * GetForSync reads each user's calendar settings and resource list, then calls GetForSyncByUserId
 * here and its OfficeAppointments counterpart over three date windows, collecting every result
 * table into one DataSet. The rest look up single appointments, a patient's earlier visits, or the
 * providers booked on a day. No state is kept between calls besides Client.
 */
using MySql.Data.MySqlClient;
using JaltaLio.OAuthEmails;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public partial class PatientAppointments : DataAccessObject, IPatientAppointments {
        /// <summary>
        /// Returns one row per enabled reminder of each upcoming appointment, joined to the
        /// patient's contact details, consent flags and any matching unrevoked send record. The
        /// inner query keeps appointments that are not cancelled or deleted, whose patient is not
        /// deleted, dated after the start of today, created at least five minutes ago, and whose
        /// event type has an enabled, undeleted reminder. A CreateUserID that is NULL or not
        /// positive becomes 1. A send record only matches when its channel is switched on for the
        /// reminder, so a reminder sent by both text and email yields two rows.
        /// </summary>
        public DataSet GetToSendReminder(bool bIncludeConfirmedAppointments) {
            // Rows are visited in the inner ORDER BY order, and each expression reads the previous
            // row's @Last... values before the final three assignments overwrite them. OrderNum is
            // the reminder's order when unsent, else 0. NextReminder is 1 when the previous row
            // was sent, or this is the first row, and this one is unsent, or when an unsent
            // order-1 reminder begins a different appointment. ApptNum counts further appointments
            // of the same patient on the same date; HAVING ApptNum = 0 keeps only the first.
            // LastSent*Date2 hold the previous row's text or email send date for later reminders
            // of one appointment.
            string sQuery =
                @"
                    SELECT Temp.*,
                        @OrderNum := IF(EventTypeRemindersSentId = 0, EventTypeRemindersOrderNum, 0) AS OrderNum,
                        @NextReminder := (IFNULL(@LastOrderNum, 0) = 0 AND @OrderNum != 0) OR (@OrderNum = 1 AND ApptID != IFNULL(@LastApptId, 0)) AS NextReminder,
                        @LastOrderNum := @OrderNum AS LastOrderNum,

                        @ApptNum := IF(PatientId = @LastPatientId AND DATE(ApptDate) = @LastApptDate, @ApptNum + (ApptID != @LastApptId), 0) AS ApptNum,
                        @LastSentTextDate2 := DATE(IF(PatientId = @LastPatientId AND ApptID = @LastApptId AND EventTypeRemindersOrderNum > 1, @LastSentTextDate, NULL)) AS LastSentTextDate2,
                        @LastSentEmailDate2 := DATE(IF(PatientId = @LastPatientId AND ApptID = @LastApptId AND EventTypeRemindersOrderNum > 1, @LastSentEmailDate, NULL)) AS LastSentEmailDate2,

                        @LastSentTextDate := IF(SentType = 0, SentDateTime, IF(PatientId = @LastPatientId, @LastSentTextDate, NULL)) AS LastSentTextDate,
                        @LastSentEmailDate := IF(SentType = 1, SentDateTime, IF(PatientId = @LastPatientId, @LastSentEmailDate, NULL)) AS LastSentEmailDate,

                        @LastPatientId := PatientId AS LastPatientId,
                        @LastApptId := ApptID AS LastApptId,
                        @LastApptDate := DATE(ApptDate) AS LastApptDate
                    FROM
                    (
                        SELECT
                            PatientAppointments.ApptID AS ApptID,
                            PatientAppointments.ApptDate,
                            PatientAppointments.PatientId AS PatientId,
                            PatientAppointments.EventTypeId AS EventTypeId,
                            IFNULL(IF(PatientAppointments.CreateUserID <= 0, 1, PatientAppointments.CreateUserID),1) AS CreateUserID,
                            IFNULL(PatientAppointments.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId,
                            IFNULL(Providers.ProviderId, 0) AS ProviderId,
                            CONCAT(IFNULL(Users.FirstName, ''), ' ', IFNULL(Users.LastName, '')) AS UserFullName,
                            IFNULL(PatientConsent.TextPageReminder, 0) AS TextPageReminder,
                            IFNULL(PatientPresentAddress.Carrier, 0) AS PatientCarrier,
                            IFNULL(PatientPresentAddress.CellIntl, '') PatientCellIntl,
                            IFNULL(PatientPresentAddress.Cell, '') PatientCell,
                            IFNULL(PatientConsent.EmailReminder, 0) AS EmailReminder,
                            IFNULL(PatientPersonalInfo.Email, '') AS PatientEmail,
                            IFNULL(Patients.lastname, '') AS PatientLastName,
                            IFNULL(Patients.firstname, '') AS PatientFirstName,
                            DATE(IFNULL(Patients.dob, '1900-01-01')) AS PatientDob,
                            IFNULL(PatientConsent.TextPage, 0) AS TextPage,
                            IFNULL(PatientConsent.Email, 0) AS Email,
                            
                            EventTypeReminders.Id AS EventTypeRemindersId,
                            IFNULL(EventTypeReminders.SendText,0) AS SendText,
                            IFNULL(EventTypeReminders.SendEmail,0) AS SendEmail,
                            EventTypeReminders.OrderNum AS EventTypeRemindersOrderNum,
                            EventTypeReminders.TimePriorToSendDaysType,
                            EventTypeReminders.TimePriorToSendDaysValue,
                            EventTypeReminders.TimePriorToSendHoursValue,
                            EventTypeReminders.TimePriorToSendHoursType,
                            EventTypeReminders.TextComments,
                            EventTypeReminders.EmailDocumentTemplateId,
                            EventTypeReminders.EmailDocumentTemplatePackageId,

                            IFNULL(EventTypeRemindersSent.Id, 0) AS EventTypeRemindersSentId,
                            EventTypeRemindersSent.DeletedUserId,
                            EventTypeRemindersSent.SentDateTime,
                            EventTypeRemindersSent.IsError,
                            EventTypeRemindersSent.SentType

                        FROM PatientAppointments
                        INNER JOIN Patients ON PatientAppointments.PatientId = Patients.PatientId
                        INNER JOIN PatientConsent ON PatientAppointments.PatientId = PatientConsent.PatientId
                        LEFT JOIN PatientPersonalInfo ON PatientAppointments.PatientId = PatientPersonalInfo.PatientId
                        LEFT JOIN PatientPresentAddress ON PatientAppointments.PatientId = PatientPresentAddress.PatientId
                        LEFT JOIN Providers ON (PatientAppointments.Provider = Providers.Provider)
                        LEFT JOIN Users ON (PatientAppointments.CreateUserId = Users.UserID)
                        LEFT JOIN EventTypeReminders ON EventTypeReminders.Enabled = 1
                            AND EventTypeReminders.Deleted = 0
                            AND EventTypeReminders.EventTypeId = PatientAppointments.EventTypeId
                        LEFT JOIN EventTypeRemindersSent ON EventTypeReminders.Id = EventTypeRemindersSent.EventTypeReminderId
                            AND ((EventTypeRemindersSent.SentType = 0 AND EventTypeReminders.SendText) OR (EventTypeRemindersSent.SentType = 1 AND EventTypeReminders.SendEmail))
                            AND EventTypeRemindersSent.DeletedUserId = 0
                            AND EventTypeRemindersSent.PatientAppointmentId = PatientAppointments.ApptId
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.Cancelled = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND PatientAppointments.ApptDate > CURDATE()
                            AND PatientAppointments.CreateDate <= ADDDATE(NOW(), INTERVAL -5 MINUTE)
                            AND EventTypeReminders.Id IS NOT NULL
                            ?IncludeConfirmedAppointments 
                        ORDER BY PatientAppointments.PatientId, PatientAppointments.ApptDate, PatientAppointments.ApptID, EventTypeReminders.OrderNum
                        ) AS Temp
                    CROSS JOIN (SELECT @OrderNum := 0, @NextReminder := 0, @LastOrderNum := 0, @ApptNum := 0, @LastPatientId:= 0, @LastApptId:= 0, @LastApptDate:= 0,
                        @LastSentTextDate := NULL, @LastSentEmailDate := NULL, @LastSentTextDate2 := NULL, @LastSentEmailDate2 := NULL) AS vars
                    HAVING ApptNum = 0
                                ";

            // The placeholder is swapped as raw SQL text before the query runs, since it stands
            // for a whole condition rather than a value, and no parameters are passed. Without
            // confirmed appointments, only rows whose Confirmed year is 2000 or earlier stay.
            if (bIncludeConfirmedAppointments == true) {
                sQuery = sQuery.Replace("?IncludeConfirmedAppointments", "");
            } else {
                sQuery = sQuery.Replace("?IncludeConfirmedAppointments", "AND YEAR(PatientAppointments.Confirmed) <= 2000");
            }

            // Example: one appointment with reminder 1 already sent by text and reminder 2 unsent.
            // Row 1 gets OrderNum 0 and NextReminder 0 and stores its SentDateTime in
            // LastSentTextDate. Row 2 gets OrderNum 2; the previous OrderNum was 0, so
            // NextReminder is 1, and because it is the same patient and appointment with order
            // above 1, LastSentTextDate2 holds the date of row 1's text. A second appointment for
            // the same patient that day gets ApptNum 1 and is dropped.
            return this.Client.GetDataSet(sQuery);
        }

        /// <summary>
        /// Lists MyAppointmentNow appointments (MyAppointmentNowId above 0) created in the last
        /// eight hours and not deleted, whose email notice is not yet flagged as sent, with the
        /// patient's email consent and address and the creating user's name. Patients without a
        /// PatientConsent row are left out by the inner join.
        /// </summary>
        public DataSet GetToNotifyByEmail() {
            // The provider id comes from a scalar subquery with LIMIT 1, so several Providers rows
            // sharing one Provider value cannot raise MySQL's more-than-one-row error; no match
            // gives 0.
            string sQuery = @"SELECT PatAppt.ApptId, PatAppt.PatientId, IFNULL(PatAppt.CreateUserID, 0) AS CreateUserID,
                                            CONCAT(IFNULL(Users.FirstName, ''), ' ', IFNULL(Users.LastName, '')) AS UserFullName,
                                            IFNULL(PatCons.Email, 0) AS Email, IFNULL(PatPerInf.Email, '') AS PatientEmail,
                                            IFNULL((SELECT ProviderId FROM Providers WHERE Provider = PatAppt.Provider LIMIT 1), 0) AS ProviderId,
                                            IFNULL(Pat.lastname, '') AS PatientLastName,
                                            IFNULL(Pat.firstname, '') AS PatientFirstName,
                                            DATE(IFNULL(Pat.dob, '1900-01-01')) AS PatientDob,
                                            IFNULL(PatAppt.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                                        FROM PatientAppointments PatAppt
                                            INNER JOIN Patients AS Pat ON PatAppt.PatientId = Pat.PatientId
                                            INNER JOIN PatientConsent AS PatCons ON PatAppt.PatientId = PatCons.PatientId
                                            LEFT JOIN PatientPersonalInfo AS PatPerInf ON PatAppt.PatientId = PatPerInf.PatientId
                                            LEFT JOIN Users ON (PatAppt.CreateUserId = Users.UserID)
                                        WHERE PatAppt.MyAppointmentNowId > 0                                        
                                          AND PatAppt.DeletedUserId = 0
                                          AND PatAppt.CreateDate > DATE_ADD(NOW(), INTERVAL -8 HOUR)
                                          AND PatAppt.MyAppointmentNowEmailSent = 0";

            return this.Client.GetDataSet(sQuery);
        }

        /// <summary>
        /// SMS counterpart of GetToNotifyByEmail: the same appointment filters but keyed on
        /// MyAppointmentNowSmsSent, returning the patient's carrier and phone numbers instead of
        /// email fields. There is no PatientConsent join, so consent is not part of this selection.
        /// </summary>
        public DataSet GetToNotifyBySMS() {
            // Missing address and name fields become 0 or empty strings, so callers can read these
            // columns without DBNull checks.
            string sQuery = @"SELECT PatAppt.ApptId, PatAppt.PatientId, IFNULL(PatPresAdd.Carrier, 0) AS PatientCarrier, IFNULL(PatPresAdd.CellIntl, '') PatientCellIntl,
                                IFNULL(Pat.lastname, '') AS PatientLastName, IFNULL(Pat.firstname, '') AS PatientFirstName,
                                IFNULL(PatPresAdd.Cell, '') PatientCell, IFNULL(PatAppt.CreateUserID, 0) AS CreateUserID,
                                CONCAT(IFNULL(Users.FirstName, ''), ' ', IFNULL(Users.LastName, '')) AS UserFullName,
                                IFNULL(PatAppt.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                            FROM PatientAppointments PatAppt
                            INNER JOIN Patients AS Pat ON PatAppt.PatientId = Pat.PatientId
                            LEFT JOIN PatientPersonalInfo AS PatPerInf ON PatAppt.PatientId = PatPerInf.PatientId
                            LEFT JOIN PatientPresentAddress AS PatPresAdd ON PatAppt.PatientId = PatPresAdd.PatientId
                            LEFT JOIN Users ON (PatAppt.CreateUserId = Users.UserID)
                            WHERE PatAppt.MyAppointmentNowId > 0
                                AND PatAppt.DeletedUserId = 0
                                AND PatAppt.CreateDate > DATE_ADD(NOW(), INTERVAL -8 HOUR)
                                AND PatAppt.MyAppointmentNowSmsSent = 0";

            return this.Client.GetDataSet(sQuery);
        }

        /// <summary>
        /// Finds checked-out appointments whose checkout survey is due today and not yet sent, for
        /// patients who allow email and other-info email and have an email address. Only the
        /// time-of-day part of the two arguments is used. The query returns rows only while the
        /// server's current time falls between them, inclusive, and a window whose start is later
        /// than its end matches nothing.
        /// </summary>
        public DataSet GetToSendSurvey(DateTime dtSendingTimeFrom, DateTime dtSendingTimeTo) {
            // The due date is the appointment date plus a delay:
            // SurveyCheckOutTimePriorToSendValue days when the type is 2, otherwise that value
            // times 7. For example, value 2 with type 1 means 14 days after the visit. A survey
            // date on or before 2000-01-01 counts as not sent. The NOT IN subquery drops the
            // patient if any of their checked-out appointments due today under this row's
            // event-type delay already has a survey date, so that patient gets nothing more from
            // this list today. Rows come out oldest appointment first.
            string sQuery = @"SELECT
                                Patientappointments.ApptID,
                                patientappointments.PatientId,
                                Eventtype.surveycheckouttemplateid As TemplateId,
                                Patientpersonalinfo.Email AS PatientEmail,
                                  patientappointments.eventtypeid,
								  Users.UserID,
								  IFNULL(documenttemplates.tabvalue,'') as TabValue,
                                  IFNULL(documenttemplates.documenttype,'') as DocumentType,
                                  Eventtype.EmailSubject
                            FROM
                                patientappointments
                                INNER JOIN eventtype ON (patientappointments.eventtypeid = eventtype.eventtypeid)
                                INNER JOIN patientpersonalinfo ON (patientappointments.patientid = patientpersonalinfo.patientid)
								LEFT JOIN users ON (Users.UserID = patientappointments.createuserid)
								LEFT JOIN patientconsent ON (patientconsent.patientid = patientappointments.patientid)
								LEFT JOIN documenttemplates ON (Eventtype.surveycheckouttemplateid = documenttemplates.documenttemplateid)
                            WHERE 
                                patientappointments.cancelled = 0
                                AND patientappointments.deleteduserid = 0
                                AND patientappointments.checkedout = 1
                                AND eventtype.surveycheckouttemplateid != 0
                                AND DATE(patientappointments.surveyreminderdate) <= '2000-01-01'
								AND patientconsent.email = 1
								AND patientconsent.emailotherinfo = 1
                                AND Patientpersonalinfo.Email <> ''                                
                                AND CURTIME() BETWEEN TIME(?SendingTimeFrom) AND TIME(?SendingTimeTo)
                                AND CURDATE() = DATE_ADD(DATE(patientappointments.apptdate), INTERVAL (if(eventtype.SurveyCheckOutTimePriorToSendType = 2,
                                                                                                          eventtype.SurveyCheckOutTimePriorToSendValue,
                                                                                                          eventtype.SurveyCheckOutTimePriorToSendValue * 7)) DAY)
                                AND Patientappointments.PatientID NOT IN
                                                    (SELECT DISTINCT Patientappointments2.PatientID FROM Patientappointments Patientappointments2
                                                            WHERE Patientappointments2.checkedout = 1
                                                            AND Patientappointments2.PatientId = patientappointments.patientid
                                                            AND CURDATE() = DATE_ADD(DATE(patientappointments2.apptdate), INTERVAL (if(eventtype.SurveyCheckOutTimePriorToSendType = 2,
                                                                                                              eventtype.SurveyCheckOutTimePriorToSendValue,
                                                                                                              eventtype.SurveyCheckOutTimePriorToSendValue * 7)) DAY)
                                                        AND DATE(Patientappointments2.surveyreminderdate) > '2000-01-01')
                            ORDER BY patientappointments.apptdate";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                {
                    "?SendingTimeFrom",  dtSendingTimeFrom
                },
                {
                    "?SendingTimeTo",  dtSendingTimeTo
                }
            };

            return Client.GetDataSet(sQuery, dParams);
        }

        /// <summary>
        /// Returns true when no other live appointment of the same patient starts earlier on the
        /// same calendar day under an event type that has an enabled reminder. Appointments at the
        /// same start time do not count, since the comparison is strict, so two appointments at one
        /// time both return true. An unknown ApptID makes the subqueries NULL and the count 0, so
        /// the result is true.
        /// </summary>
        public bool IsTheEarliestPatApptOfTheDay(int nApptId) {
            bool bResult = true;
            // Each counted appointment must also have a non-deleted patient and a PatientConsent
            // row, and must not be cancelled or deleted. The one ?ApptID parameter is reused in
            // four places.
            var sQuery = @"SELECT COUNT(*) as count
                                FROM
                                    PatientAppointments AS PatAppt
                                    INNER JOIN Patients AS Pat ON PatAppt.PatientId = Pat.PatientId
                                    INNER JOIN PatientConsent AS PatCons ON PatAppt.PatientId = PatCons.PatientId
                                    INNER JOIN EventType ON PatAppt.EventTypeId = EventType.EventTypeId
                                WHERE
                                    PatAppt.PatientId = (SELECT PatientId FROM PatientAppointments WHERE ApptID = ?ApptID) AND
                                    Pat.DeletedUserId = 0 AND
                                    PatAppt.Cancelled = 0 AND
                                    PatAppt.DeletedUserId = 0 AND
                                    DATE(PatAppt.ApptDate) = (SELECT DATE(ApptDate) FROM PatientAppointments WHERE ApptID = ?ApptID) AND
                                    PatAppt.ApptDate < (SELECT ApptDate FROM PatientAppointments WHERE ApptID = ?ApptID) AND
                                    EventType.EventTypeId IN (select EventTypeId from eventtypereminders where eventtypeid = eventType.EventTypeId and enabled = 1) AND
                                    PatAppt.ApptID != ?ApptID";
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?ApptID",  nApptId
                }
            };

            // Any earlier counted appointment means this one is not the earliest.
            if (Client.GetValue<int>(sQuery, dParams) > 0)
                bResult = false;

            return bResult;
        }

        /// <summary>
        /// Builds the rows a user's calendar sync needs for appointments dated between dtStartDate
        /// and dtEndDate inclusive, one row per appointment after grouping its resource rows.
        /// Appointments with no PatientApptResources row are excluded by the inner join.
        /// </summary>
        public DataSet GetForSyncByUserId(int nUserId, List<int> lstUserApptResourcesIds, bool bSyncAdditionalFields, bool bSyncResource, DateTime dtStartDate, DateTime dtEndDate) {
            // AppointmentSyncId and Synced are 0 when this user has no sync record for the
            // appointment. Provider lists the appointment's distinct resource names, sorted and
            // comma-separated. Last name and phone are blank unless ?SyncAdditionalFields is set.
            // The phone is the employer phone for preferred method 1, the home phone for 2, and
            // the cell otherwise, including when there is no consent row. SyncResource is 1 when
            // any resource is in the user's list. Deleted is set for deleted or cancelled
            // appointments, or for synced ones that no longer have any of the user's resources.
            var sQuery =
                @"
                    SELECT
                      IFNULL(AppointmentSync.Id, 0) AS AppointmentSyncId,
                      ?UserId AS UserId,
                      PatientAppointments.ApptId AS PatientAppointmentId,
                      PatientAppointments.ApptDate AS StartDate,
                      PatientAppointments.ApptDuration AS Duration,
                      PatientAppointments.Facility,
                      PatientAppointments.Reason,
                      GROUP_CONCAT(DISTINCT ApptResources.ResourceName ORDER BY ApptResources.ResourceName SEPARATOR ', ') AS Provider,
                      Patients.PatientId,
                      Patients.FirstName,
                      IF(?SyncAdditionalFields, Patients.LastName, '') AS LastName,
                      IF(?SyncAdditionalFields,
                        CASE PatientConsent.PreferredContactMethod
	                        WHEN 1 THEN PatientEmployerAddress.Phone
  		                    WHEN 2 THEN PatientPresentAddress.HomePhone
                          ELSE PatientPresentAddress.Cell
                        END, '') AS PhoneNumber,
                      AppointmentSync.Id IS NOT NULL AS Synced,
                      SUM(ApptResources.ApptResourceId IN (??UserApptResourcesIds)) > 0 AS SyncResource,
                      (PatientAppointments.DeletedUserID > 0 || PatientAppointments.Cancelled || ((AppointmentSync.Id IS NOT NULL) AND !(SUM(ApptResources.ApptResourceId IN (??UserApptResourcesIds)) > 0))) AS Deleted
                    FROM PatientAppointments
                      INNER JOIN PatientApptResources ON PatientApptResources.PatientApptId = PatientAppointments.ApptId
                      LEFT JOIN ApptResources ON ApptResources.ApptResourceId = PatientApptResources.ApptResourceId
                      INNER JOIN Patients ON PatientAppointments.PatientId = Patients.PatientId
                      LEFT JOIN PatientConsent ON PatientConsent.PatientId = Patients.PatientId
                      LEFT JOIN PatientPresentAddress ON PatientPresentAddress.PatientId = Patients.PatientId
                      LEFT JOIN PatientEmployerAddress ON PatientEmployerAddress.PatientId = Patients.PatientId
                      LEFT JOIN AppointmentSync ON PatientAppointments.ApptId = AppointmentSync.PatientAppointmentId AND AppointmentSync.UserId = ?UserId
                    WHERE IFNULL(appointmentsync.LastModifiedDate, CURRENT_DATE()) > IFNULL(appointmentsync.LastSyncedDate, '2000-01-01')
                      AND patientappointments.apptdate BETWEEN ?StartDate AND ?EndDate
                    GROUP BY PatientAppointments.ApptId
                    HAVING Synced
                    ";

            // The WHERE keeps every appointment with no sync record, since today is later than the
            // 2000-01-01 fallback, and keeps synced ones only when LastModifiedDate is after
            // LastSyncedDate. HAVING Synced then limits the result to already-synced appointments.
            // Appending OR SyncResource also admits appointments that use one of the user's
            // resources even when not yet synced.
            if (bSyncResource) {
                sQuery += " OR SyncResource;";
            }

            // The resource list goes in under the ??UserApptResourcesIds key used by both IN (...)
            // clauses; GetForSync adds a 0 entry when the list would otherwise be empty.
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?UserId", nUserId
                },
                {
                    "??UserApptResourcesIds", lstUserApptResourcesIds
                },
                {
                    "?SyncAdditionalFields", bSyncAdditionalFields
                },
                {
                    "?StartDate", dtStartDate
                },
                {
                    "?EndDate", dtEndDate
                }
            };

            return Client.GetDataSet(sQuery, dParams);
        }

        /// <summary>
        /// For each user id, reads that user's calendar service rows and, for each row, gathers six
        /// tables: patient and office appointments for a near window, a later window and a past
        /// window. Tables are named by window plus the user id, for example
        /// PatientAppointmentsPastDate_7 for user 7. An empty user list, or users with no calendar
        /// rows, give an empty DataSet.
        /// </summary>
        public DataSet GetForSync(List<int> lstUserId) {
            DataSet results = new DataSet();

            foreach (int nUserId in lstUserId) {
                DataSet userSyncAppt = Client.Users.GetForCalendarService(nUserId);
                if (userSyncAppt != null && userSyncAppt.Tables.Count > 0) {
                    foreach (DataRow dr in userSyncAppt.Tables[0].Rows) {
                        // Convert.ToBoolean throws on DBNull, so these two columns must be present
                        // and non-null.
                        bool bSyncAdditionalFields = Convert.ToBoolean(dr["SyncAdditionalFields"]);
                        bool bSyncAllApptResources = Convert.ToBoolean(dr["AllSyncAppointmentResources"]);

                        List<int> lstUserSyncApptResourceId = new List<int>();
                        // With AllSyncAppointmentResources set, the user follows every appointment
                        // resource; otherwise only the ones listed for that user.
                        if (bSyncAllApptResources) {
                            lstUserSyncApptResourceId = Client.ApptResources.GetAllIds();
                        } else {
                            lstUserSyncApptResourceId = Client.UserSyncAppointmentResources.GetAllApptResourceIdsByUserId(nUserId);
                        }

                        // A lone 0 keeps the list given to GetForSyncByUserId non-empty for its IN
                        // (...) clauses.
                        if (lstUserSyncApptResourceId.Count <= 0) {
                            lstUserSyncApptResourceId.Add(0);
                        }

                        // All windows below are measured from the date part of this value, read
                        // once per calendar row.
                        DateTime dtCurrent = Client.JaltaLioClock.GetServerDateTime();

                        // With today as day 0: dtStartDatePatAppt is day 1, dtEndDatePatAppt is
                        // day 89, dtStartDateOffAppt is day 90 and dtEndDateOffAppt is day -90,
                        // each at midnight.
                        DateTime dtStartDatePatAppt, dtEndDatePatAppt, dtStartDateOffAppt, dtEndDateOffAppt;
                        dtStartDatePatAppt = dtCurrent.Date.AddDays(1);
                        dtEndDatePatAppt = dtStartDatePatAppt.AddDays(88);
                        dtStartDateOffAppt = dtEndDatePatAppt.AddDays(1);
                        dtEndDateOffAppt = dtCurrent.Date.AddDays(-90);

                        // The near window runs from today to day 89 with bSyncResource true, so
                        // appointments newly using the user's resources are picked up along with
                        // changed synced ones. The later window (day 89 to day 90) and the past
                        // window (day -90 to today) pass false for patient appointments and return
                        // only already-synced appointments that changed since their last sync.
                        results.AddDataTables(Client.PatientAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, bSyncAdditionalFields, true, dtCurrent.Date, dtEndDatePatAppt), "PatientAppointmentsNextTwoYears_" + nUserId);
                        results.AddDataTables(Client.OfficeAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, true, true, dtCurrent.Date, dtEndDatePatAppt), "OfficeAppointmentsNextTwoYears_" + nUserId);
                        results.AddDataTables(Client.PatientAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, bSyncAdditionalFields, false, dtEndDatePatAppt, dtStartDateOffAppt), "PatientAppointmentsAfterTwoYears_" + nUserId);
                        results.AddDataTables(Client.OfficeAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, false, false, dtEndDatePatAppt, dtStartDateOffAppt), "OfficeAppointmentsAfterTwoYears_" + nUserId);
                        results.AddDataTables(Client.PatientAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, bSyncAdditionalFields, false, dtEndDateOffAppt, dtCurrent.Date), "PatientAppointmentsPastDate_" + nUserId);
                        results.AddDataTables(Client.OfficeAppointments.GetForSyncByUserId(nUserId, lstUserSyncApptResourceId, false, false, dtEndDateOffAppt, dtCurrent.Date), "OfficeAppointmentsPastDate_" + nUserId);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns one appointment row by id in one of four shapes chosen by the flags. Each later
        /// if replaces the whole query string, so the last matching variant wins.
        /// </summary>
        public DataRow GetById(int nApptId, bool bWithDeleted = true, bool bShowFacilityAddress = false, bool bShowProvider = false) {
            string sQuery = @"SELECT PatientAppointments.*,
                                 IFNULL(EventType.TeleHealth, 0) AS TeleHealth
                          FROM PatientAppointments
                          LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                          WHERE ApptId=?apptid";

            // This filter attaches only to the base query. When either display flag is set the
            // string is replaced below, and then neither this deleted filter nor the TeleHealth
            // column is part of the query.
            if (!bWithDeleted)
                sQuery = sQuery + " AND PatientAppointments.DeletedUserID = 0";

            // Facility columns come from ServiceFacilities matched by name; a missing facility
            // still returns the appointment, with empty strings.
            if (bShowFacilityAddress)
                sQuery = @"SELECT pa.*,
                              IFNULL(sf.address,'') as address,
                              IFNULL(sf.city,'') as city,
                              IFNULL(sf.state,'') as state,
                              IFNULL(sf.zip,'') as zip,
                              IFNULL(sf.phone,'') as phone,
                              IFNULL(sf.fax,'') as fax,
                              IFNULL(sf.website,'') as website
                        FROM PatientAppointments pa
                        LEFT JOIN ServiceFacilities sf ON pa.facility = sf.Name
                        WHERE ApptId=?apptid";

            // Provider columns come from Providers matched on the Provider field; no match gives 0
            // and empty names.
            if (bShowProvider)
                sQuery = @"SELECT PatientAppointments.*,
                                 IFNULL(Providers.providerid, 0) AS providerid,
                                 IFNULL(Providers.external_Id, 0) AS external_Id,
                                 IFNULL(Providers.LastName, '') AS LastName,
                                 IFNULL(Providers.FirstName, '') AS FirstName,
                                 IFNULL(Providers.Middle, '') AS Middle
                        FROM PatientAppointments
                        LEFT JOIN Providers ON patientappointments.provider = Providers.provider
                        WHERE ApptId=?apptid";

            // With both flags, facility and provider columns come together, but the facility join
            // is inner, so an appointment whose facility name has no ServiceFacilities row returns
            // no row here.
            if (bShowProvider && bShowFacilityAddress)
                sQuery = @"SELECT PatientAppointments.*,
                                IFNULL(sf.address,'') as address,
                                IFNULL(sf.city,'') as city,
                                IFNULL(sf.state,'') as state,
                                IFNULL(sf.zip,'') as zip,
                                IFNULL(sf.phone,'') as phone,
                                IFNULL(sf.fax,'') as fax,
                                IFNULL(sf.website,'') as website,
                                IFNULL(Providers.providerid, 0) AS providerid,
                                IFNULL(Providers.external_Id, 0) AS external_Id,
                                IFNULL(Providers.LastName, '') AS LastName,
                                IFNULL(Providers.FirstName, '') AS FirstName,
                                IFNULL(Providers.Middle, '') AS Middle
                        FROM PatientAppointments
                        INNER JOIN ServiceFacilities sf ON PatientAppointments.facility = sf.Name
                        LEFT JOIN Providers ON patientappointments.provider = Providers.provider
                        WHERE ApptId=?apptid";

            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?apptid", nApptId
                }
            };

            return this.Client.GetDataRow(sQuery, dParams);
        }

        /// <summary>
        /// Returns 0 when the appointment does not exist. A NULL plan id also returns 0.
        /// </summary>
        public int GetTreatmentPlanIdById(int nApptId) {
            int nResult = 0;

            string sQuery = "SELECT PatientTreatmentPlanId FROM PatientAppointments WHERE ApptId=?apptid";
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?apptid", nApptId
                }
            };

            DataRow dr = this.Client.GetDataRow(sQuery, dParams);
            // Convert.ToInt32 throws on DBNull, so the NULL case is checked first.
            if (dr != null && dr["PatientTreatmentPlanId"] != DBNull.Value)
                nResult = Convert.ToInt32(dr["PatientTreatmentPlanId"]);

            return nResult;
        }

        /// <summary>
        /// Latest appointment strictly before today, so today's appointments are never returned;
        /// cancelled and deleted ones are skipped. Returns every column.
        /// </summary>
        public DataRow GetPreviousByPatientId(int nPatientId) {
            string sQuery =
                "SELECT * FROM PatientAppointments WHERE PatientId=?patientid AND DeletedUserID = 0 AND Cancelled = 0 AND ApptDate < CURDATE() ORDER BY ApptDate DESC LIMIT 1";
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?patientid", nPatientId
                }
            };

            return this.Client.GetDataRow(sQuery, dParams);
        }

        /// <summary>
        /// Same rule as GetPreviousByPatientId, but only checked-out appointments, and only ApptId
        /// and ApptDate are returned.
        /// </summary>
        public DataRow GetPreviousCheckedoutByPatientId(int nPatientId) {
            string sQuery =
                @"SELECT ApptId, ApptDate 
                      FROM PatientAppointments 
                      WHERE PatientId=?patientid 
                        AND DeletedUserID = 0 
                        AND Cancelled = 0 
                        AND ApptDate < CURDATE()
                        AND checkedout = 1 
                      ORDER BY ApptDate DESC LIMIT 1";
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?patientid", nPatientId
                }
            };

            return Client.GetDataRow(sQuery, dParams);
        }

        /// <summary>
        /// Latest checked-out, live appointment before dtLast and no earlier than midnight of
        /// dtLast's day minus nDaysLast days. Example: dtLast at 14:00 on day D with nDaysLast 30
        /// covers midnight of day D-30 up to, but not including, 14:00 on day D. With nDaysLast 0
        /// it covers only day D before dtLast.
        /// </summary>
        public DataRow GetPreviousCheckedoutByRangeDate(int nPatientId, DateTime dtLast, int nDaysLast) {
            string sQuery =
                @"SELECT ApptId, ApptDate
                    FROM PatientAppointments 
                    WHERE PatientId=?patientid 
                      AND DeletedUserID = 0 
                      AND Cancelled = 0 
                      AND ApptDate<?datelast 
                      AND ApptDate>=DATE_ADD(DATE(?datelast), INTERVAL -?dayslast DAY)
                      AND checkedout = 1
                    ORDER BY ApptDate DESC LIMIT 1";

            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?patientid", nPatientId
                },
                {
                    "?datelast", dtLast
                },
                {
                    "?dayslast", nDaysLast
                }
            };

            return Client.GetDataRow(sQuery, dParams);
        }

        /// <summary>
        /// Returns the distinct Provider names of approved, non-deleted appointments of non-deleted
        /// patients on the calendar day of dtAppts, in sorted order. The bounds are exclusive, so
        /// appointments at exactly 00:00:00 or 23:59:59 are left out.
        /// </summary>
        public List<string> GetUniqueProvidersByDate(DateTime dtAppts) {
            List<string> providers = new List<string>();
            DateTime d1 = new DateTime(dtAppts.Year, dtAppts.Month, dtAppts.Day, 0, 0, 0);
            DateTime d2 = new DateTime(dtAppts.Year, dtAppts.Month, dtAppts.Day, 23, 59, 59);
            string sQuery =
                "SELECT DISTINCT Provider FROM PatientAppointments, Patients WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.ApptDate>?date1 AND PatientAppointments.ApptDate<?date2 " +
                "AND PatientAppointments.Approved=1 AND Patients.PatientId=PatientAppointments.PatientID AND Patients.DeletedUserId=0 ORDER BY Provider";
            Dictionary<string, object> dParams = new Dictionary<string, object> {
                {
                    "?date1", d1
                },
                {
                    "?date2", d2
                }
            };

            DataSet ds = this.Client.GetDataSet(sQuery, dParams);
            // A null or table-less result gives an empty list.
            if (ds != null && ds.Tables.Count > 0) {
                foreach (DataRow dr in ds.Tables[0].Rows) {
                    // Convert.ToString turns a NULL Provider into an empty string rather than
                    // throwing.
                    providers.Add(Convert.ToString(dr["Provider"]));
                }
            }

            return providers;
        }
    }
}

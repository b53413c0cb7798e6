/*
 * Reads appointment-related patient data for list, grid, clinical-check and scheduler screens, and
 * returns each result as a DataSet from Client.GetDataSet. Most methods start from a constant SQL
 * string and add optional filters by string-replacing a marker ("WHERE", "WHERE 1=1" or "WHERE
 * 2=2") with that marker plus an extra condition, while the filter values go in a parameter
 * dictionary. The scheduler query then makes a second call through
 * Client.PatientAppointmentTelehealth and writes the telehealth URLs it returns into empty
 * placeholder columns of the first result. The methods share no state beyond Client and can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public partial class PatientAppointments : DataAccessObject, IPatientAppointments {
        /// <summary>
        /// Takes no arguments and returns one row per patient who has an approved, non-deleted
        /// appointment later than the start of the database's current date and earlier than the
        /// start of the next day, sorted by last name and then first name.
        /// </summary>
        public DataSet GetRangesForListView() {
            // The LEFT JOINs attach only to PatientPersonalInfo, which is the only earlier table
            // their ON clauses use. This matters because in MySQL an explicit JOIN binds more
            // tightly than the comma list, while the other table links are made in WHERE. DISTINCT
            // collapses a patient with several appointments that day into one row. EmptyField is a
            // constant blank column, and HasStickyNotes is 1 only when the sticky note text is
            // non-empty.
            const string query = @"SELECT DISTINCT
                                PatientAppointments.PatientId, 
                                '' AS EmptyField,
                                CONCAT(Patients.LastName, ', ',Patients.FirstName) as name, 
                                DATE_FORMAT(DOB,'%m/%d/%Y') as DOB,
                                PatientNumber,
                                IFNULL(PatientPersonalInfo.SSN, '') as ssn, 
                                IFNULL(PatientPersonalInfo.nickname, '') as nickname, 
                                IFNULL(providers.provider, '') as provider,
                                ChartId, 
                                IF(LENGTH(PatientStickyNotes.stickynotes) > 0, 1, 0) AS HasStickyNotes
                            FROM 
                                PatientAppointments, Patients, PatientPersonalInfo 
                                LEFT JOIN providers ON providers.providerid = patientpersonalinfo.mainproviderid
                                LEFT JOIN PatientStickyNotes ON (PatientPersonalInfo.PatientId = PatientStickyNotes.PatientId)
                            WHERE 
                                PatientAppointments.ApptDate > CURDATE()
                                AND PatientAppointments.ApptDate < ADDDATE(CURDATE(), INTERVAL 1 DAY) 
                                AND PatientAppointments.DeletedUserID = 0
                                AND PatientAppointments.Approved=1 
                                AND Patients.PatientId=PatientAppointments.PatientID 
                                AND PatientPersonalInfo.PatientId=PatientAppointments.PatientID 
                                AND Patients.DeletedUserId=0 
                            ORDER BY Patients.LastName, Patients.FirstName";
            // No parameters are passed because the query only compares against CURDATE().
            return Client.GetDataSet(query);
        }

        //Grid - Main
        public DataSet GetForGridView(DateTime dtDateFrom, string strProvider, string strFacility, int nPatientId, int nLimit) {
            // GROUP BY PatientId returns one row per patient. Columns that are not grouped come
            // from whichever of the patient's matching appointments the server picks, so ApptId
            // and ApptDate are not guaranteed to be the earliest ones. DATE() on both sides, plus
            // .Date on the argument, makes the time of day of dtDateFrom irrelevant.
            const string sql = @"SELECT PatientAppointments.PatientId,
                            Patients.FirstName, IFNULL(PatientPersonalInfo.MiddleInitial, '') AS MiddleInitial, Patients.LastName, Patients.DOB,
                            PatientAppointments.Provider, PatientAppointments.Facility,
                            PatientAppointments.ApptDate, IFNULL(EventType.Code, '') AS Code, IFNULL(EventType.Name, '') AS Name,
                            PatientAppointments.ApptId,
	                        IFNULL(PatientPhotos.StorageId, 0) AS PatientPhotoStorageId
                        FROM PatientAppointments
                            INNER JOIN Patients ON (PatientAppointments.PatientId = Patients.PatientId)
                            LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
	                        LEFT JOIN PatientPhotos ON (Patients.PatientId = PatientPhotos.PatientId)
                        WHERE Patients.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND PatientAppointments.Cancelled = 0
                            AND PatientAppointments.Approved = 1
                            AND DATE(PatientAppointments.ApptDate) >= DATE(?datefrom)
                        GROUP BY PatientAppointments.PatientId
                        ORDER BY ApptDate";

            // A mutable copy is needed because sql is a const and the filters below rebuild the
            // text.
            string query = sql;

            // A zero or negative nLimit means no row limit. The LIMIT goes after ORDER BY, and
            // appending it before the replacements is harmless because the Replace calls only look
            // for "WHERE".
            if (nLimit > 0) {
                query += " LIMIT " + nLimit.ToString() + ";";
            }

            // A null or empty provider leaves the query unfiltered by provider. Replace is
            // case-sensitive and the base text contains "WHERE" exactly once, so each condition is
            // added only to the main clause.
            if (strProvider != null && strProvider.Length > 0) {
                query = query.Replace("WHERE", "WHERE PatientAppointments.Provider = ?provider AND");
            }

            if (strFacility != null && strFacility.Length > 0) {
                // Each replacement puts its condition in front of the earlier ones. With both
                // provider and facility set, the clause becomes "WHERE
                // PatientAppointments.Facility = ?facility AND PatientAppointments.Provider =
                // ?provider AND Patients.DeletedUserId = 0 ...".
                query = query.Replace("WHERE", "WHERE PatientAppointments.Facility = ?facility AND");
            }

            // A patient id of zero or less returns appointments for all patients.
            if (nPatientId > 0) {
                query = query.Replace("WHERE", "WHERE PatientAppointments.PatientId = ?patientid AND");
            }

            // All four parameters are passed every time, including null provider or facility
            // values, whether or not their placeholders were added above.
            var param = new Dictionary<string, object>
            {
                {"?datefrom", dtDateFrom.Date},
                {"?provider", strProvider},
                {"?facility", strFacility},
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(query, param);
        }

        //Grid - Filter Facility - Provider
        //Grid - Filter Patient
        public DataSet GetDateRangeForGridView(DateTime dtDateFrom, DateTime dtDateTo, string strProvider, string strFacility, int nPatientId) {
            // Works like GetForGridView but keeps only appointments whose calendar date falls
            // between the two dates, inclusive at both ends. For example, a range from day 3 to
            // day 5 includes a day-5 appointment at any hour, because DATE() drops the column's
            // time and both bounds are truncated with .Date. There is no row limit here.
            const string sql = @"SELECT PatientAppointments.PatientId,
                                Patients.FirstName, IFNULL(PatientPersonalInfo.MiddleInitial, '') AS MiddleInitial, Patients.LastName, Patients.DOB,
                                PatientAppointments.Provider, PatientAppointments.Facility,
                                PatientAppointments.ApptDate, IFNULL(EventType.Code, '') AS Code, IFNULL(EventType.Name, '') AS Name,
                                PatientAppointments.ApptId,
                            IFNULL(PatientPhotos.StorageId, 0) AS PatientPhotoStorageId
                            FROM PatientAppointments
                                INNER JOIN Patients ON (PatientAppointments.PatientId = Patients.PatientId)
                                LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                                LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
	                            LEFT JOIN PatientPhotos ON (Patients.PatientId = PatientPhotos.PatientId)
                            WHERE Patients.DeletedUserId = 0
                                AND PatientAppointments.DeletedUserId = 0
                                AND PatientAppointments.Cancelled = 0
                                AND PatientAppointments.Approved = 1
                                AND DATE(PatientAppointments.ApptDate) BETWEEN ?datefrom AND ?dateto
                            GROUP BY PatientAppointments.PatientId
                            ORDER BY ApptDate";

            // Uses the same marker replacement as GetForGridView, so conditions added later end up
            // first in the WHERE clause.
            string sql2 = sql;
            if (strProvider != null && strProvider.Length > 0) {
                sql2 = sql2.Replace("WHERE", "WHERE PatientAppointments.Provider = ?provider AND");
            }


            if (strFacility != null && strFacility.Length > 0) {
                sql2 = sql2.Replace("WHERE", "WHERE PatientAppointments.Facility = ?facility AND");
            }

            if (nPatientId > 0) {
                sql2 = sql2.Replace("WHERE", "WHERE PatientAppointments.PatientId = ?patientid AND");
            }

            // The date bounds are passed as midnight values so they match the DATE() of the
            // column.
            var param = new Dictionary<string, object> {
                { "?datefrom", dtDateFrom.Date },
                { "?dateto", dtDateTo.Date },
                { "?provider", strProvider },
                { "?facility", strFacility},
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sql2, param);
        }

        /// <summary>
        /// Returns at most one row: the patient's most recent non-deleted, non-cancelled
        /// appointment dated today or earlier. Approval status is not checked. The row also holds
        /// counts of vital signs, medications and allergies entered on or after that appointment's
        /// date. A patient with no such appointment gets an empty table, not a row of zeros.
        /// </summary>
        public DataSet GetClinicalRecordsForCurrent(int nPatientId) {
            // Each count subquery compares calendar dates only. A vital sign entered earlier on
            // the same day as the appointment is therefore counted, and one from the day before is
            // not.
            const string sql = @"SELECT
                                PatientAppointments.ApptId,
                                PatientAppointments.ApptDate,
                                (SELECT COUNT(*) FROM ClinicalVitalSigns  WHERE PatientId = PatientAppointments.PatientId AND DATE(EntryDate) >= DATE(PatientAppointments.ApptDate) AND DeletedUserId = 0) AS ExistsVitalSign,
                                (SELECT COUNT(*) FROM ClinicalMedications WHERE PatientId = PatientAppointments.PatientId AND DATE(EntryDate) >= DATE(PatientAppointments.ApptDate) AND DeletedUserId = 0) AS ExistsMedication,
                                (SELECT COUNT(*) FROM ClinicalAllergies   WHERE PatientId = PatientAppointments.PatientId AND DATE(EntryDate) >= DATE(PatientAppointments.ApptDate) AND DeletedUserId = 0) AS ExistsAllergy
                            FROM PatientAppointments
                            WHERE PatientAppointments.PatientId = ?nPatientId
                                AND PatientAppointments.DeletedUserId = 0
                                AND PatientAppointments.Cancelled = 0
                                AND DATE(PatientAppointments.ApptDate) <= CURRENT_DATE
                            ORDER BY PatientAppointments.ApptDate DESC
                            LIMIT 1";
            // The parameter key must match the "?nPatientId" placeholder exactly, including its
            // prefix.
            var param = new Dictionary<string, object> {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(sql, param);
        }

        // Scheduler
        public DataSet GetResourceByDates(DateTime dtStart, DateTime dtEnd, bool bShowKeepApptCancel, bool bShowKeepApptDeleted) {
            // The comma join with PatientApptResources and ApptResources gives one row per
            // appointment and resource pair, so an appointment booked on two resources appears
            // twice, each row with its own ResourceName. HasMoreApptsOnDay is 1 when the patient
            // has another active appointment on the same calendar day inside the window. For
            // example, a 9:00 and a 14:00 visit both get 1. PatientAppointmentTodayOrNextId picks
            // the earliest active appointment after now minus one day, otherwise the latest active
            // one, otherwise 0. ApptResourcesIds is a comma-separated list, sorted ascending, of
            // the appointment's resources other than the provider's own.
            const string sql = @"
                        SELECT 
                            ApptId, PatientAppointments.PatientId, PatientAppointments.ApptDate, ApptDuration, patients.LastName, patients.FirstName, Cancelled,
                            CancelTime, CheckedIn, CheckInTime, CheckedOut, CheckOutTime, Facility, ApptResources.ResourceName, 
                            Reason, DOB, PatientAppointments.Comments, IFNULL(EventType.BackgroundColor, '') AS BackgroundColor, IFNULL(EventType.TextColor, '') AS TextColor,
                            PatientAppointments.Confirmed, IFNULL(EventType.Name,'') AS EventTypeName,
                            PatientAppointments.provider, IF(ReasonId > 0,'Yes','') AS ConfirmedYes, IFNULL(reasonapptconfirms.label,'') AS ConfirmedReason,
                            CONVERT (IF(year(confirmed)>2000,Confirmed,'')  , DATETIME) AS ConfirmedDate, NoShow, PatientAppointments.DeletedUserID,
                            IFNULL(reasonapptconfirms.color, '') AS ConfirmedColor,
                            emailreminderdate, textreminderdate, IFNULL(PatientPersonalInfo.nickname,'') AS Nickname, 
                            ConfirmationCleared, IFNULL(ReasonApptCancel.Label, '') AS CancelReason,
                            patientpersonalinfo.patientCareCreditStatus
                            ,MyJaltaLioId
                            ,MyAppointmentnowId
                            ,PatientAppointments.PatientTreatmentPlanId
                            ,(
                                SELECT COUNT(pa.PatientId) AS ApptsByDate FROM PatientAppointments pa
                                WHERE pa.DeletedUserID = 0
                                    AND pa.Cancelled = 0
                                    AND pa.ApptDate>=?datestart
                                    AND pa.ApptDate<=?dateend 
                                    AND Patients.Patientid = pa.PatientId
                                    AND pa.ApptDate >= DATE(PatientAppointments.ApptDate)
                                    AND pa.ApptDate <= (DATE(PatientAppointments.ApptDate) + interval 1 day - interval 1 second)) > 1 as HasMoreApptsOnDay
                            ,(SELECT COUNT(pb.PatientBillId) FROM patientbills pb WHERE pb.deleteduserid=0 AND pb.balancedue > 0 AND pb.PatientId = Patients.Patientid) > 0 AS HasOpenInvoiceDue
                            ,IFNULL(length(patients.FirstName) > 0 && length(patients.LastName) > 0 && Year(DOB) > 1900 && LENGTH(PatientPersonalInfo.Email) > 0 && INSTR(PatientPersonalInfo.Email, '@'), 0) AS HasValidNameDobAndEmail
                            ,IFNULL(patientconsent.TextPage && LENGTH(PatientPresentAddress.Cell) = 10 && patientconsent.TextMedicalAndScheduling, 0) AS SmsServiceEnabled
                            ,IFNULL(StorageId, 0) as PatientPhotoStorageId
                            ,'' as ToolTipText
                            ,PatientAppointments.EventTypeId
                            ,PatientPersonalInfo.Email
                            ,IFNULL(
                              IFNULL( (SELECT ApptId FROM PatientAppointments pas WHERE pas.PatientId = Patients.patientid AND pas.DeletedUserID = 0 AND pas.cancelled = 0 AND pas.ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) ORDER BY ApptDate limit 1)
                              ,(SELECT ApptId FROM PatientAppointments pas WHERE pas.PatientId= Patients.patientid  AND pas.DeletedUserID = 0 AND pas.cancelled = 0 ORDER BY pas.ApptDate Desc limit 1))
                            , 0) AS PatientAppointmentTodayOrNextId
                            ,IFNULL(
                                ( SELECT group_concat(ar.apptresourceid ORDER BY ar.apptresourceid) as apptresourceid FROM PatientAppointments pas
                                    LEFT JOIN PatientApptResources par ON par.PatientApptId = pas.ApptId
                                    LEFT JOIN ApptResources ar ON ar.ApptResourceId = par.ApptResourceId
                                    WHERE pas.ApptId = PatientAppointments.apptid
                                    AND ar.ApptResourceId != Providers.ApptResourceId), '') AS ApptResourcesIds
                            ,IF(patientconsent.Email = 1 AND patientconsent.EmailOtherInfo = 1, 1, 0) AS PatientConsentEmailMedicalSchedule
                            ,IFNULL(ReasonApptCancel.ReasonApptCancelId, 0) as ReasonApptCancelId
                            ,reasonid
                            ,PatientAppointments.CreateDate
                            ,DeathDate
                            ,PatientNumber
                            ,IFNULL(preferredcontactmethod, 0) as preferredcontactmethod
                            ,IFNULL(work, 0) as WORK
                            ,IFNULL(PatientConsent.cell, 0) as PatientConsentCell
                            ,IFNULL(home, 0) as home
                            ,IFNULL(workbtcid, 0) as workbtcid
                            ,IFNULL(homebtcid, 0) as homebtcid
                            ,IFNULL(cellbtcid, 0) as cellbtcid
                            ,IFNULL(PatientPresentAddress.homephone, '') as PatientPresentAddressHomePhone
                            ,IFNULL(PatientPresentAddress.cell, '') as PatientPresentAddressCell
                            ,IFNULL(PatientEmployerAddress.phone, '') as PatientEmployerAddressPhone
                            ,IFNULL(PatientEmployerAddress.Ext, '') as PatientEmployerAddressExt
                            ,IFNULL(PatientEmployerAddress.Fax, '') as PatientEmployerAddressFax
                            ,insurancebalancedue
                            ,patientbalancedue
                            ,delinquentbalancedue
                            ,thirdpartynote
                            ,IFNULL(PatientAspire.Enrolled, 0) AS AspireEnrolled
                            ,IFNULL(PatientAspire.Balance, 0) AS AspireBalance
                            ,IFNULL(EventType.TeleHealth, 0) AS TeleHealth
                            ,'' AS TeleHealthJoinURL
                            ,'' AS TeleHealthHostURL
                            ,IF(createsystem = 'Online Booking', 1, 0) AS IsOnlineBooking
                         FROM (PatientAppointments, Patients, PatientApptResources, ApptResources) 
                             LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
                             LEFT JOIN reasonapptconfirms ON reasonapptconfirms.reasonapptconfirmid = PatientAppointments.reasonid 
                             LEFT JOIN patientpersonalinfo ON patientpersonalinfo.patientid = patientappointments.patientid 
                             LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                             LEFT JOIN PatientsCareCredit ON Patients.PatientId = PatientsCareCredit.PatientId
                             LEFT JOIN PatientPresentAddress ON Patients.PatientId = PatientPresentAddress.PatientId
                             LEFT JOIN patientconsent ON patientconsent.patientid = PatientPresentAddress.patientid
                             LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = Patients.PatientId
                             LEFT JOIN Providers on patientappointments.Provider = Providers.provider
                             LEFT JOIN PatientEmployerAddress on PatientEmployerAddress.PatientId = Patients.PatientId
                             LEFT JOIN PatientAspire on PatientAspire.PatientId = Patients.PatientId
                         WHERE 1=1
                                AND PatientAppointments.ApptDate>=?datestart 
                                AND PatientAppointments.ApptDate<=?dateend 
                                AND PatientAppointments.Approved=1 
                                AND Patients.PatientId=PatientAppointments.PatientID 
                                AND Patients.DeletedUserId=0 
                                AND PatientApptResources.PatientApptId=PatientAppointments.ApptId 
                                AND ApptResources.ApptResourceId=PatientApptResources.ApptResourceId";

            // "WHERE 1=1" is an always-true anchor. It gives the deleted and cancelled filter
            // below a fixed place to attach its condition in front of the existing ones.
            string query = sql;
            // When both flags are true, no filter is added and every deleted and cancelled
            // appointment is kept. Otherwise, active appointments are always kept, plus either
            // deleted ones or cancelled ones. For example, with only bShowKeepApptDeleted set, a
            // cancelled appointment with DeletedUserID 0 fails both sides of the OR and is
            // dropped. MySQL treats a nonzero DeletedUserID as true.
            if (!(bShowKeepApptDeleted && bShowKeepApptCancel)) {
                if (bShowKeepApptDeleted) {
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientAppointments.DeletedUserID OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) ");
                } else if (bShowKeepApptCancel) {
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientAppointments.Cancelled OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) ");
                } else {
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.Cancelled) ");
                }
            }
            // ORDER BY is added only after the filter has been placed. Ordering ties by apptid
            // keeps the resource rows of one appointment next to each other and gives a repeatable
            // order for appointments at the same time.
            query += " ORDER BY ApptDate ASC,  apptid ASC";
            // Unlike the other methods, the start and end are passed with their time of day, so
            // the window is exact to the second rather than whole days.
            var param = new Dictionary<string, object> {
                { "?datestart", dtStart },
                { "?dateend", dtEnd },
                { "?MembershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            var ds = Client.GetDataSet(query, param);

            // The id list can repeat an appointment once for each of its resources, and it is
            // passed to the telehealth lookup as is.
            var appIds = ds.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row["ApptId"])).ToList();
            // When the schedule query returns no rows, the telehealth lookup is skipped and both
            // URL columns stay as the empty strings set by the query.
            if (appIds.Count > 0) {

                // The returned set is read below for the PatientAppointmentId, TeleHealthJoinURL
                // and TeleHealthHostURL columns of its first table.
                var telehealthSet = Client.PatientAppointmentTelehealth.GetDataFromPractice(appIds);

                // This guard protects against a lookup that returns no tables or an empty first
                // table. In that case the schedule rows keep their blank URLs.
                if (telehealthSet.Tables.Count > 0 && telehealthSet.Tables[0].Rows.Count > 0)
                    foreach (var tele in telehealthSet.Tables[0].Rows) {
                        int appId = Convert.ToInt32(((DataRow)tele)["PatientAppointmentId"]);
                        // Convert.ToString turns a database null into an empty string, so a
                        // missing URL is written as blank rather than null.
                        string joinUrl = Convert.ToString(((DataRow)tele)["TeleHealthJoinURL"]);
                        string hostJoinUrl = Convert.ToString(((DataRow)tele)["TeleHealthHostURL"]);
                        // The filter expression matches every row of the appointment, one per
                        // booked resource, so all of them get the same join and host URLs.
                        var appointmentTeleHealth = ds.Tables[0].Select($"ApptId={appId}");
                        foreach (DataRow row in appointmentTeleHealth) {
                            row["TeleHealthJoinURL"] = joinUrl;
                            row["TeleHealthHostURL"] = hostJoinUrl;
                        }
                    }
            }

            // The DataSet is the one from the first query, with the URL columns filled in place
            // for appointments that have telehealth data.
            return ds;
        }

        // Scheduler - Get Appointments by date
        public DataSet GetScheduledPatientsByDate(DateTime dtDate) {
            // Returns one row per patient with a non-deleted, non-cancelled appointment on the
            // given day, together with their home and cell numbers or blanks. Approval status is
            // not checked.
            const string sql = @"
                        SELECT
                            PA.PatientId,
                            IFNULL(PatientPresentAddress.HomePhone, '') AS PatientPresentAddressHomePhone,
                            IFNULL(PatientPresentAddress.Cell, '') AS PatientPresentAddressCell
                            FROM PatientAppointments AS PA
                        INNER JOIN Patients ON(Patients.PatientId = PA.PatientId)
                        LEFT JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId)
                        LEFT JOIN PatientPresentAddress ON(Patients.PatientId = PatientPresentAddress.PatientId)
                        WHERE PA.ApptDate >= ?datestart 
                            AND PA.ApptDate <= ?dateend 
                            AND PA.DeletedUserID = 0
                            AND PA.Cancelled = 0
                            AND Patients.DeletedUserId = 0
                        GROUP BY PA.PatientId";

            // The window runs from midnight to one second before the next midnight on the same
            // day. For example, an argument of 10:30 becomes 00:00:00 to 23:59:59 of that date, so
            // the time passed in has no effect.
            var param = new Dictionary<string, object> {
                { "?datestart", dtDate.Date },
                { "?dateend", dtDate.Date.AddDays(1).AddSeconds(-1) }
            };
            return Client.GetDataSet(sql, param);
        }

        // Scheduler - Get Appointments by date and service facility
        public DataSet GetScheduledPatientsByDate2(DateTime dtDate, int? nServiceFacilityId, bool bIncludeApptsCancelled, bool bIncludeApptsChecedkout, string strPatientNameFilter) {
            // Groups to one row per patient, and the appointment columns come from one of their
            // matching appointments that day. The CASE checks are evaluated in order, so a deleted
            // appointment is always "Deleted", and a cancelled no-show counts as "CancelledNoShow"
            // before the rescheduled check runs. The count subquery uses its own "WHERE 2=2"
            // marker, so replacing "WHERE 1=1" never changes it, and the two can be filtered
            // separately. A blank sex value is reported as 'F'.
            const string sql = @"
                        SELECT
                          Pat.PatientId AS PatientId,
                          Pat.FirstName AS PatientFirstName,
                          Pat.LastName AS PatientLastName,
                          CONCAT(Pat.FirstName, ' ', Pat.LastName) AS PatientFullName,
                          Pat.dob AS PatientDob,
                          TIMESTAMPDIFF(YEAR, Pat.dob, CURDATE()) AS PatientAge,
                          IFNULL(Pp.StorageId, 0) AS PatientPhotoStorageId,
                          IF(Ppi.Sex = '', 'F', Ppi.Sex) AS PatientSex,
                          Ppi.Transgender AS PatientTransgender,
                          IFNULL(Ppa.Cell, '') AS PatientCellPhone,
                          IFNULL(Ppa.HomePhone, '') AS PatientHomePhone,
                          IFNULL(Ppi.Email, '') AS PatientEmail,
                          IFNULL(PatRefSource.Label, '') AS PatientReferralSource,
                          FirstPatAppt.ApptId AS PatApptId,
                          FirstPatAppt.ApptDate AS PatApptDate,
                          FirstPatAppt.EventTypeId AS PatApptEventTypeId,
                          IFNULL(PatApptEventType.Name, '') AS PatApptEventTypeName,
                          PatApptEventType.AppointmentCategoryId AS PatApptCategoryId, 
                          IFNULL(PatApptCategories.Name, '') AS PatApptCategory,
                          FirstPatAppt.ServiceFacilityId AS PatApptServiceFacilityId,
                          IFNULL(PatApptServFac.LocationCode, '') AS PatApptServiceFacilityLocationCode,
                          IFNULL(PatApptServFac.Name, '') AS PatApptServiceFacilityName,
                          FirstPatAppt.Provider AS PatApptProvider,
                          FirstPatAppt.PatientTreatmentPlanId AS PatApptPatientTreatmentPlanId,
                          CASE
                            WHEN FirstPatAppt.DeletedUserID > 0 THEN 'Deleted'
                            WHEN FirstPatAppt.Cancelled = 1 AND FirstPatAppt.NoShow = 1 THEN 'CancelledNoShow'
                            WHEN FirstPatAppt.Cancelled = 1 AND LOWER(IFNULL(PatApptCancelReason.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
                            WHEN FirstPatAppt.Cancelled = 1 THEN 'Cancelled'
                            WHEN FirstPatAppt.CheckedOut = 1 THEN 'CheckedOut'
                            WHEN FirstPatAppt.CheckedIn = 1 THEN 'CheckedIn'
                            WHEN YEAR(FirstPatAppt.Confirmed) > 2000 THEN 'Confirmed'
                            ELSE ''
                          END AS PatApptStatus,
                          (SELECT COUNT(ApptId) FROM PatientAppointments WHERE 2=2 AND PatientId = Pat.PatientId AND ApptDate BETWEEN ?DateStart AND ?DateEnd AND DeletedUserId = 0) AS PatientAppointmentsCount
                        FROM PatientAppointments AS FirstPatAppt
                        INNER JOIN Patients AS Pat ON(Pat.PatientId = FirstPatAppt.PatientId)
                        INNER JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPresentAddress AS Ppa ON(Ppa.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPhotos AS Pp ON(Pp.PatientId = Pat.PatientId)
                        LEFT JOIN RefSource AS PatRefSource ON(PatRefSource.RefSourceId = Ppi.RefSourceID)
                        LEFT JOIN EventType AS PatApptEventType ON(PatApptEventType.EventTypeId = FirstPatAppt.EventTypeId)
                        LEFT JOIN AppointmentCategories AS PatApptCategories ON(PatApptEventType.AppointmentCategoryId = PatApptCategories.Id)
                        LEFT JOIN ServiceFacilities AS PatApptServFac ON(PatApptServFac.ServiceFacilityId = FirstPatAppt.ServiceFacilityId)
                        LEFT JOIN ReasonApptCancel AS PatApptCancelReason ON(PatApptCancelReason.ReasonApptCancelId = FirstPatAppt.ReasonApptCancelId)
                        WHERE 1=1 AND FirstPatAppt.ApptDate BETWEEN ?DateStart AND ?DateEnd
                          AND FirstPatAppt.DeletedUserId = 0
                          AND Pat.DeletedUserId = 0
                          AND CONCAT(Pat.FirstName, ' ', Pat.LastName) LIKE ?PatientNameFilter
                        GROUP BY FirstPatAppt.PatientId
                        ORDER BY FirstPatAppt.ApptDate";

            // A copy is needed because the const text is rebuilt by the optional filters below.
            string query = sql;
            // Excluding cancelled appointments changes both the main query and the count subquery,
            // so the per-patient count agrees with the rows shown. The subquery's unqualified
            // Cancelled column refers to its own PatientAppointments table.
            if (!bIncludeApptsCancelled) {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND FirstPatAppt.Cancelled = 0");
                query = query.Replace("WHERE 2=2", "WHERE 2=2 AND Cancelled = 0");
            }
            // Checked-out appointments are excluded in the same paired way as cancelled ones, and
            // the two filters stack.
            if (!bIncludeApptsChecedkout) {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND FirstPatAppt.CheckedOut = 0");
                query = query.Replace("WHERE 2=2", "WHERE 2=2 AND CheckedOut = 0");
            }

            // The name filter is wrapped in % wildcards so it matches anywhere in "First Last". A
            // null or empty filter concatenates to "%%", which matches every name.
            var param = new Dictionary<string, object> {
                { "?DateStart", dtDate.Date },
                { "?DateEnd", dtDate.Date.AddDays(1).AddSeconds(-1) },
                { "?PatientNameFilter", "%" + strPatientNameFilter + "%" }
            };
            // The facility condition is added last, so it ends up first in the clause, for example
            // "WHERE 1=1 AND FirstPatAppt.ServiceFacilityId = ?ServiceFacilityId AND
            // FirstPatAppt.CheckedOut = 0 AND ...". It only restricts the main query, so
            // PatientAppointmentsCount still counts the patient's appointments at every facility
            // that day.
            if (nServiceFacilityId.HasValue) {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND FirstPatAppt.ServiceFacilityId = ?ServiceFacilityId");
                param.Add("?ServiceFacilityId", nServiceFacilityId);
            }
            return Client.GetDataSet(query, param);
        }
    }
}

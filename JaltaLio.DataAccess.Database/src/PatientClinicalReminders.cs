/*
 * Stores and queries patient clinical reminders. Each reminder ties a patient to a type and record
 * pair, a due date, an assigned user and a status text. Every method builds SQL text and a
 * dictionary of ?-prefixed parameters, then hands both to Client to run. Status moves among '',
 * 'Completed' and 'Dismissed'. SaveClinicalReminder first inserts or updates the row and then
 * calls one of the three bulk status methods with the resulting id, so the row exists before its
 * status changes. Soft-deleted rows (DeletedUserId not 0) are left out by every read except
 * GetById.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class PatientClinicalReminders : DataAccessObject, IPatientClinicalReminders
    {
        /// <summary>
        /// Creation stamps CreatedUserId from Client.LoggedUserId and CreatedDate from the database
        /// clock, and ApptId defaults to 0 when no appointment is given. The value from
        /// Client.Execute is returned as is, and SaveClinicalReminder uses it as the new row's id.
        /// </summary>
        public int Insert(int nPatientId, int nTypeId, int nRecordId, DateTime dtDueDate, int nClinicalReminderUserId, string strSummary, int nClinicalReminderId, int nApptId = 0)
        {
            string strCommandText = "INSERT INTO PatientClinicalReminders(PatientId, TypeId, RecordId, DueDate, UserId, Summary, CreatedUserId, CreatedDate, ClinicalReminderId, ApptId) " +
                "VALUES (?PatientId, ?TypeId, ?RecordId, ?DueDate, ?UserId, ?Summary, ?CreatedUserId, NOW(), ?ClinicalReminderId, ?ApptId)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?TypeId", nTypeId },
                { "?RecordId", nRecordId },
                { "?DueDate", dtDueDate },
                { "?UserId", nClinicalReminderUserId },
                { "?Summary", strSummary },
                { "?CreatedUserId", Client.LoggedUserId },
                { "?ClinicalReminderId", nClinicalReminderId },
                { "?ApptId", nApptId }
            };
            return Client.Execute(strCommandText, dicParams);

        }

        /// <summary>
        /// Changes only the due date, assigned user and summary; patient, type, record and status
        /// are left as they are, so status changes go through the bulk methods below.
        /// </summary>
        public void Update(int nPatientClinicalReminderId, DateTime dtDueDate, int nClinicalReminderUserId, string strSummary)
        {
            string strCommandText = "UPDATE PatientClinicalReminders SET DueDate=?DueDate, UserId=?UserId, Summary=?Summary " +
                "WHERE PatientClinicalReminderId = ?PatientClinicalReminderId";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?PatientClinicalReminderId", nPatientClinicalReminderId },
                { "?DueDate", dtDueDate },
                { "?UserId", nClinicalReminderUserId },
                { "?Summary", strSummary }
            };
            Client.Execute(strCommandText, dicParams);
        }
        /// <summary>
        /// An empty list is a no-op, so no statement with an empty IN list is sent. The whole list
        /// goes under the ?? key, unlike the single-value ? keys elsewhere, and the closing user
        /// and time come from Client.LoggedUserId and NOW().
        /// </summary>
        public void UpdateAsCompleted(List<int> nPatientClinicalReminderIds)
        {
            if (nPatientClinicalReminderIds.Count > 0)
            {
                string strCommandText = "UPDATE PatientClinicalReminders SET Status = 'Completed', " +
                "CompletedUserId = ?UserId, CompletedDate = NOW() WHERE PatientClinicalReminderId IN (??PatientClinicalReminderId)";
                Dictionary<string, object> dicParams = new Dictionary<string, object>
                {
                    { "??PatientClinicalReminderId", nPatientClinicalReminderIds },
                    { "?UserId", Client.LoggedUserId }
                };
                Client.Execute(strCommandText, dicParams);
            }
        }
        /// <summary>
        /// Works like UpdateAsCompleted but sets Status to 'Dismissed'; dismissal still fills
        /// CompletedUserId and CompletedDate, so those columns record whoever closed the reminder
        /// either way.
        /// </summary>
        public void UpdateAsDimissed(List<int> nPatientClinicalReminderIds)
        {
            if (nPatientClinicalReminderIds.Count > 0)
            {
                string strCommandText = "UPDATE PatientClinicalReminders SET Status = 'Dismissed', " +
                "CompletedUserId = ?UserId, CompletedDate = NOW() WHERE PatientClinicalReminderId IN (??PatientClinicalReminderId)";
                Dictionary<string, object> dicParams = new Dictionary<string, object>
                {
                    { "??PatientClinicalReminderId", nPatientClinicalReminderIds },
                    { "?UserId", Client.LoggedUserId }
                };
                Client.Execute(strCommandText, dicParams);
            }
        }
        /// <summary>
        /// Returns rows to the open state (Status '') and sets CompletedUserId to 0, while
        /// CompletedDate is not reset; an empty list does nothing.
        /// </summary>
        public void UpdateClearAssignment(List<int> nPatientClinicalReminderIds)
        {
            if (nPatientClinicalReminderIds.Count > 0)
            {
                string strCommandText = "UPDATE PatientClinicalReminders SET Status='', CompletedUserId = 0 WHERE PatientClinicalReminderId IN (??PatientClinicalReminderId)";
                Dictionary<string, object> dicParams = new Dictionary<string, object>
                {
                    { "??PatientClinicalReminderId", nPatientClinicalReminderIds }
                };
                Client.Execute(strCommandText, dicParams);
            }
        }

        /// <summary>
        /// Reads by primary key without the DeletedUserId filter, so a soft-deleted reminder is
        /// still returned.
        /// </summary>
        public DataRow GetById(int nPatientClinicalReminderId)
        {
            string strCommandText = "SELECT * FROM PatientClinicalReminders WHERE PatientClinicalReminderId=?PatientClinicalReminderId";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?PatientClinicalReminderId", nPatientClinicalReminderId }
            };
            return Client.GetDataRow(strCommandText, dicParams);
        }

        /// <summary>
        /// Returns a single row for the type and record pair, looking only at rows that are not
        /// deleted.
        /// </summary>
        public DataRow GetByTypeRecord(int nTypeId, int nRecordId)
        {
            string strCommandText = "SELECT * FROM PatientClinicalReminders WHERE TypeId=?TypeId AND RecordId=?RecordId AND DeletedUserId = 0";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?TypeId", nTypeId },
                { "?RecordId", nRecordId }
            };
            return Client.GetDataRow(strCommandText, dicParams);
        }
        /// <summary>
        /// Entries that do not parse as integers become 0, and the numbers are written straight
        /// into the SQL text, e.g. ["12","x","7"] gives "IN ( 12,0,7 )".
        /// </summary>
        public DataTable GetByTypeRecord(int nTypeId, List<string> lstRecordId)
        {
            string ids = string.Join(",", lstRecordId.Select(s => { int n; return int.TryParse(s, out n) ? n : 0; }));
            // An empty list joins to "", which would leave "IN (  )"; substituting "0" keeps the
            // statement valid and matches no real record id above 0.
            if(ids == "")
            {
                ids = "0";
            }
            string strCommandText = "SELECT * FROM PatientClinicalReminders WHERE TypeId=?TypeId AND RecordId IN ( " + ids + " ) AND DeletedUserId = 0";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?TypeId", nTypeId }
            };
            return Client.GetDataTable(strCommandText, dicParams);
        }

        /// <summary>
        /// Builds the WHERE text from fragments that each end in " AND ", so they chain onto the
        /// fixed DeletedUserId=0 condition. Open reminders (Status '') are always included, and
        /// bIncludeCompleted and bIncludeDimissed add closed ones as OR terms inside one
        /// parenthesised group.
        /// </summary>
        public DataSet GetForListView(bool bIncludeCompleted, bool bIncludeDimissed, int nDateRange, DateTime dtStart, DateTime dtEnd, int nAssignedTSUserId)
        {
            string strWhereForStatus = "";
            string strWhereForAssigned = "";
            // With nDateRange 7 only rows due before today are kept, e.g. both flags true gives "(
            // Status='Completed' OR Status='Dismissed' OR  Status='') AND DATE(DueDate) <
            // CURDATE() AND ".
            if (nDateRange == 7)
            {
                if (bIncludeCompleted)
                {
                    strWhereForStatus = strWhereForStatus + "patientclinicalreminders.Status='Completed' OR ";
                }
                if (bIncludeDimissed)
                {
                    strWhereForStatus = strWhereForStatus + "patientclinicalreminders.Status='Dismissed' OR ";
                }
                strWhereForAssigned = strWhereForAssigned + " ( " + strWhereForStatus + " patientclinicalreminders.Status='') AND " +
                " DATE(patientclinicalreminders.DueDate) < CURDATE() AND ";
            }
            else if (nDateRange == 8)
            {
                /*all*/
                if (bIncludeCompleted)
                {
                    strWhereForStatus = strWhereForStatus + "patientclinicalreminders.Status='Completed' OR ";
                }
                if (bIncludeDimissed)
                {
                    strWhereForStatus = strWhereForStatus + "patientclinicalreminders.Status='Dismissed' OR ";
                }
                // With nDateRange 8 no date condition is added, only the status group.
                strWhereForAssigned = strWhereForAssigned + " ( " + strWhereForStatus + " patientclinicalreminders.Status='') AND ";
            }
            else
            {
                if (bIncludeCompleted)
                {
                    // Any other nDateRange applies the inclusive dtStart to dtEnd window to the
                    // date part of DueDate, repeated inside each status term.
                    strWhereForStatus = strWhereForStatus + "(patientclinicalreminders.Status='Completed' AND DATE(patientclinicalreminders.DueDate)>=?dtstart AND " +
                        "DATE(patientclinicalreminders.DueDate)<=?dtend) OR ";
                }
                if (bIncludeDimissed)
                {
                    strWhereForStatus = strWhereForStatus + "(patientclinicalreminders.Status='Dismissed' AND DATE(patientclinicalreminders.DueDate)>=?dtstart AND " +
                        "DATE(patientclinicalreminders.DueDate)<=?dtend) OR ";
                }
                strWhereForAssigned = strWhereForAssigned + " ( " + strWhereForStatus + " (patientclinicalreminders.Status='' AND " +
                    "DATE(patientclinicalreminders.DueDate)>=?dtstart AND DATE(patientclinicalreminders.DueDate)<=?dtend)) AND ";
            }
            // A positive nAssignedTSUserId restricts the list to that assigned user, and 0 or less
            // applies no user filter. The id is concatenated into the SQL text as an integer.
            if (nAssignedTSUserId > 0)
            {
                strWhereForAssigned = strWhereForAssigned + " patientclinicalreminders.UserId=" + nAssignedTSUserId.ToString() + " AND ";
            }
            // UserName shows "Last, First" when either name part is non-empty, otherwise the login
            // UserName. The two PatientConsent subqueries give the contact label and contact
            // value. A patient with no consent row gets 'Call Cell Phone' and an empty
            // PhoneNumber, and method 0 or NULL reads the cell number. Rows come newest due date
            // first, then by summary.
            string strCommandText = @"
                SELECT
	                patientclinicalreminders.PatientClinicalReminderId, 
	                CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName, 
	                Patients.DOB, 
	                patientclinicalreminders.DueDate, 
	                patientclinicalreminders.Summary, 
	                patientclinicalreminders.Status, 
	                IF(LENGTH(IFNULL(AUser.LastName,''))>0 OR LENGTH(IFNULL(AUser.FirstName,''))>0,
		                CONCAT(IFNULL(AUser.LastName,''), ', ', IFNULL(AUser.FirstName,'') ), 
		                IFNULL(AUser.UserName,'')) AS UserName,
	                IFNULL((
		                SELECT CASE PreferredContactMethod 
			                WHEN 1 THEN 'Call Work Number' 
			                WHEN 2 THEN 'Call Home Number' 
			                WHEN 3 THEN 'Send Email' 
			                ELSE 'Call Cell Phone' 
			                END
		                FROM PatientConsent 
		                WHERE PatientId = Patients.PatientID),'Call Cell Phone') AS PreferredMethodOfCommunication,
	                IFNULL((
		                SELECT CASE IFNULL(PreferredContactMethod, 0)
			                WHEN 0 THEN  CONCAT(PatientPresentAddress.CellIntl, PatientPresentAddress.Cell)
			                WHEN 1 THEN  CONCAT(PatientEmployerAddress.PhoneIntl, PatientEmployerAddress.Phone)
			                WHEN 2 THEN  CONCAT(PatientPresentAddress.HomePhoneIntl, PatientPresentAddress.HomePhone)
			                WHEN 3 THEN  PatientPersonalInfo.Email
			                END AS Phone
		                FROM PatientConsent
			                LEFT  JOIN PatientPersonalInfo ON (PatientConsent.PatientID = PatientPersonalInfo.PatientID)
			                LEFT  JOIN PatientPresentAddress ON (PatientConsent.PatientID = PatientPresentAddress.PatientID)
			                LEFT  JOIN PatientEmployerAddress ON (PatientConsent.PatientID = PatientEmployerAddress.PatientID)
		                WHERE PatientConsent.PatientId = Patients.PatientID),'') AS PhoneNumber,
                    Patients.PatientId AS Tag2
                FROM patientclinicalreminders
                    INNER JOIN Patients ON Patients.PatientId=patientclinicalreminders.PatientId 
	                LEFT JOIN Users AUser ON AUser.UserId=patientclinicalreminders.UserId 
                WHERE " + strWhereForAssigned + @" patientclinicalreminders.DeletedUserId=0 
                    AND Patients.PatientId=patientclinicalreminders.PatientId 
                    AND Patients.DeletedUserId = 0 
                ORDER BY patientclinicalreminders.DueDate Desc, patientclinicalreminders.Summary";
            // Both dates are always passed, even when nDateRange 7 or 8 leaves ?dtstart and ?dtend
            // out of the text.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };
            return Client.GetDataSet(strCommandText, dicParams);
        }

        /// <summary>
        /// True when a non-deleted reminder for the same patient, type and record was created
        /// within the past year, meaning CreatedDate on or after today minus one year; older ones
        /// do not count. The selected PatientId decides the result through the &gt; 0 test.
        /// </summary>
        public bool ExistsByPatientTypeRecord(int nPatientId, int nTypeId, int nRecordId)
        {
            string strCommandText = "SELECT PatientId FROM PatientClinicalReminders WHERE PatientId = ?PatientId AND TypeId = ?TypeId AND RecordId = ?RecordId AND DeletedUserId = 0 AND CreatedDate >= ADDDATE(CURDATE(), INTERVAL -1 YEAR)";
                Dictionary<string, object> dicParams = new Dictionary<string, object>
                { 
                { "?PatientId" , nPatientId},
                { "?TypeId" , nTypeId},
                { "?RecordId" , nRecordId},
                };
            return Client.GetValue<int>(strCommandText, dicParams) > 0;
        }

        /// <summary>
        /// Looks only at TypeId 0 rows and matches ClinicalReminderId against the RecordId column,
        /// not the ClinicalReminderId column that Insert fills.
        /// </summary>
        public bool ExistsByPatientIdAndApptId(int PatientId,  int ClinicalReminderId, int ApptId)
        {
            string strCommandText = "SELECT PatientId FROM PatientClinicalReminders WHERE PatientId=?PatientId AND TypeId=0 AND RecordId=?ClinicalReminderId AND ApptId=?ApptId AND DeletedUserId = 0";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
                {
                { "?PatientId" , PatientId},
                { "?ClinicalReminderId" , ClinicalReminderId},
                { "?ApptId" , ApptId},


                };
            return Client.GetValue<int>(strCommandText, dicParams) > 0;
        }
        public int CountPastDueWorkflow(DateTime dtStart, DateTime dtEnd)
        {
            // Counts open reminders due on or before dtEnd, because the OR covers dates before
            // dtStart and dates inside dtStart to dtEnd. With dtStart on day 10 and dtEnd on day
            // 14, due dates on day 3 and day 12 count while day 15 does not.
            string strStatus = " (patientclinicalreminders.Status='') AND ";
            strStatus = strStatus + " ((patientclinicalreminders.Status='' AND DATE(patientclinicalreminders.DueDate)<?dtstart) OR (patientclinicalreminders.Status = '' AND DATE(patientclinicalreminders.DueDate)>=?dtstart AND " +
                "DATE(patientclinicalreminders.DueDate)<=?dtend)) AND ";

            string strUser = "";
            // Limits the count to reminders assigned to the logged-in user when that id is
            // positive; otherwise reminders of all users are counted.
            if (Client.LoggedUserId > 0)
            {
                strUser = strUser + " patientclinicalreminders.UserId=" + Client.LoggedUserId.ToString() + " AND ";
            }
            // The comma join, with the Patients condition in WHERE, acts as an inner join, and
            // deleted patients are excluded.
            string strCommandText = @"
                SELECT COUNT(patientclinicalreminders.PatientClinicalReminderId)
                FROM (patientclinicalreminders, Patients) 
                WHERE " + strStatus + strUser + @" patientclinicalreminders.DeletedUserId=0 
                    AND Patients.PatientId=patientclinicalreminders.PatientId 
                    AND Patients.DeletedUserId = 0";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?dtstart", dtStart },
                { "?dtend", dtEnd }
            };
            return Client.GetValue<int>(strCommandText, dicParams);
        }

        public void SaveClinicalReminder(int nPatientId, int nTableType, int nRecordId, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            // An id below 1 means a new reminder. It is inserted with ClinicalReminderId 0 and no
            // appointment, and the returned value replaces the id for the status step; otherwise
            // the existing row is updated.
            if (nPatientClinicalReminderId < 1)
            {
                nPatientClinicalReminderId = Client.PatientClinicalReminders.Insert(nPatientId, nTableType, nRecordId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, 0);
            }
            else
            {
                Client.PatientClinicalReminders.Update(nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary);
            }

            List<int> nIds = new List<int>();
            nIds.Add(nPatientClinicalReminderId);
            // "Completed" and "Dismissed" close the reminder, and "None" leaves its status
            // unchanged. Any other value, including "" or null, reopens it through
            // UpdateClearAssignment.
            switch (strStatus)
            {
                case "Completed":
                    Client.PatientClinicalReminders.UpdateAsCompleted(nIds);
                    break;
                case "Dismissed":
                    Client.PatientClinicalReminders.UpdateAsDimissed(nIds);
                    break;
                case "None":
                    break;
                default:
                    Client.PatientClinicalReminders.UpdateClearAssignment(nIds);
                    break;
            }

        }
    }
}

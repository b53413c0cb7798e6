/*
 * Reads and writes an appointment's change history, where each change row is a snapshot of an
 * appointment row stamped with who made the change, from which computer and OS user, and when.
 * Insert copies the appointment row as it is stored at that moment into the history, using a
 * single INSERT ... SELECT. The four-argument Insert reaches that copy through Client. GetByApptId
 * returns the history together with patient label and treatment plan tables.
 * GetApptChangesByApptId returns only rows whose isSync is 0, with user, event type, cancel reason
 * and plan names joined in. The count and last-id readers work on the same rows by appointment id.
 */
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Summary description for PatientAppointmentChanges.
    /// </summary>
    public class PatientAppointmentChanges : DataAccessObject, IPatientAppointmentChanges
    {
        /// <summary>
        /// GetById.
        /// </summary>
        /// <param name="nApptId"> Id.</param>       
        public DataSet GetByApptId(int nApptId)
        {
            // The INNER JOINs drop any change row whose patient or appointment row no longer
            // matches. ORDER BY ChangeTime lists the history oldest first, and Patient is built as
            // "LastName, FirstName".
            string strSql = @"SELECT 
                                PatientAppointmentChanges.*, 
                                CONCAT(Patients.LastName,', ', Patients.FirstName) AS Patient,
                                PatientAppointments.MyAppointmentNowId
                        FROM 
                                PatientAppointmentChanges 
                                INNER JOIN Patients ON (PatientAppointmentChanges.PatientID = Patients.PatientID)
                                INNER JOIN PatientAppointments ON (PatientAppointments.apptid = PatientAppointmentChanges.apptid)
                        WHERE PatientAppointmentChanges.ApptId=?apptid ORDER BY ChangeTime";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?apptid"] = nApptId
            };

            // Both ids stay 0 when no appointment row is found, and those zeros are still passed
            // to the label and treatment plan lookups below.
            var patientId = 0;
            var patientTreatmentPlanId = 0;
            // The appointment row is read only to supply the patient id and treatment plan id used
            // for the second and third tables. The three boolean flags are passed as given.
            var dr = Client.PatientAppointments.GetById(nApptId, true, false, false);
            if (dr != null)
            {
                // Convert.ToInt32 throws on a DBNull value, so a NULL PatientId or
                // PatientTreatmentPlanId on the appointment row stops the whole method here.
                patientId = Convert.ToInt32(dr["PatientId"]);
                patientTreatmentPlanId = Convert.ToInt32(dr["PatientTreatmentPlanId"]);
            }
            // Builds one DataSet from three separate lookups, each added under the name given as
            // the second argument: PatientAppointmentChanges, LabelInfo and PatientTreatmentPlan,
            // in that order.
            DataSet set = new DataSet();
            set.AddDataTables(Client.GetDataSet(strSql, parameters), "PatientAppointmentChanges");
            set.AddDataTables(Client.Patients.GetForLabelById(patientId, false, false, false, "", false, false), "LabelInfo");
            set.AddDataTables(Client.PatientTreatmentPlans.GetById(patientTreatmentPlanId), "PatientTreatmentPlan");
            return set;
        }

        /// <summary>
        /// GetApptChangesById.
        /// </summary>
        /// <param name="nApptId"> Id.</param>       
        public DataSet GetApptChangesByApptId(int nApptId)
        {
            // LEFT JOINs keep every matching change row even when its patient, plan, cancel
            // reason, event type or any referenced user is missing, and IFNULL turns those missing
            // names into empty strings. Patient has no IFNULL, so it is NULL when the patient row
            // is missing, because CONCAT returns NULL if any argument is NULL. Users is joined
            // seven times under separate aliases, one per user id column. Only the
            // PatientAppointments join is INNER, so a change whose appointment row is gone is left
            // out.
            string strSql = @"SELECT PatientAppointmentChanges.apptchangeid, 
                            PatientAppointmentChanges.changeuserid,
                            IFNULL(ChangeUsers.FirstName,'') AS changeuserfirstname,
                            IFNULL(ChangeUsers.LastName,'') AS changeuserlastname,
                            PatientAppointmentChanges.computer, 
                            PatientAppointmentChanges.osuser, 
                            PatientAppointmentChanges.changetime, 
                            PatientAppointmentChanges.apptid, 
                            PatientAppointmentChanges.patientid, 
                            IFNULL(Patients.FirstName,'') AS patientfirstname,
                            IFNULL(Patients.LastName,'') AS patientlastname,
                            CONCAT(Patients.LastName,', ', Patients.FirstName) AS Patient,
                            PatientAppointmentChanges.external_apptid, 
                            PatientAppointmentChanges.apptdate, 
                            PatientAppointmentChanges.apptduration, 
                            PatientAppointmentChanges.provider, 
                            PatientAppointmentChanges.reason, 
                            PatientAppointmentChanges.approved, 
                            PatientAppointmentChanges.cancelled, 
                            PatientAppointmentChanges.checkedin, 
                            PatientAppointmentChanges.canceltime, 
                            PatientAppointmentChanges.checkintime, 
                            PatientAppointmentChanges.checkouttime, 
                            PatientAppointmentChanges.checkedout, 
                            PatientAppointmentChanges.createuserid, 
                            IFNULL(CreateUsers.FirstName,'') AS createuserfirstname,
                            IFNULL(CreateUsers.LastName,'') AS createuserlastname,
                            PatientAppointmentChanges.createsystem, 
                            PatientAppointmentChanges.createdate, 
                            PatientAppointmentChanges.canceluserid, 
                            IFNULL(CancelUsers.FirstName,'') AS canceluserfirstname,
                            IFNULL(CancelUsers.LastName,'') AS canceluserlastname,
                            PatientAppointmentChanges.checkinuserid,
                            IFNULL(CheckInUsers.FirstName,'') AS checkinuserfirstname,
                            IFNULL(CheckInUsers.LastName,'') AS checkinuserlastname, 
                            PatientAppointmentChanges.checkoutuserid, 
                            IFNULL(CheckOutUsers.FirstName,'') AS checkoutuserfirstname,
                            IFNULL(CheckOutUsers.LastName,'') AS checkoutuserlastname,
                            PatientAppointmentChanges.comments, 
                            PatientAppointmentChanges.facility, 
                            PatientAppointmentChanges.totalcharge, 
                            PatientAppointmentChanges.totalpaid, 
                            PatientAppointmentChanges.amountcollected, 
                            PatientAppointmentChanges.collectionmethod, 
                            PatientAppointmentChanges.transactionid, 
                            PatientAppointmentChanges.eventtypeid, 
                            IFNULL(EventType.Name,'') AS eventtypename,
                            PatientAppointmentChanges.patienttreatmentplanid, 
                            IFNULL(treatmentplans.Name,'') AS patienttreatmentplanname,
                            PatientAppointmentChanges.noshow, 
                            PatientAppointmentChanges.wfstatus, 
                            PatientAppointmentChanges.lastwfchange, 
                            PatientAppointmentChanges.confirmed, 
                            PatientAppointmentChanges.deleteduserid,
                            IFNULL(DeletedUsers.FirstName,'') AS deleteduserfirstname,
                            IFNULL(DeletedUsers.LastName,'') AS deleteduserlastname, 
                            PatientAppointmentChanges.deleteddate, 
                            PatientAppointmentChanges.confirmeduserid, 
                            IFNULL(ConfirmedUsers.FirstName,'') AS confirmeduserfirstname,
                            IFNULL(ConfirmedUsers.LastName,'') AS confirmeduserlastname, 
                            PatientAppointmentChanges.reasonapptcancelid, 
                            IFNULL(ReasonApptCancel.Label,'') AS reasonapptcancelname,
                            PatientAppointmentChanges.emailreminderdate, 
                            PatientAppointmentChanges.textreminderdate, 
                            PatientAppointmentChanges.isSync, 
                            PatientAppointmentChanges.MyAppointmentNowEmailSent, 
                            PatientAppointmentChanges.MyAppointmentNowSmsSent,
                            PatientAppointments.MyAppointmentNowId 
                        FROM PatientAppointmentChanges
                        LEFT JOIN Patients ON Patients.PatientId = PatientAppointmentChanges.PatientId
                        LEFT JOIN patienttreatmentplans ON patienttreatmentplans.patienttreatmentplanid = PatientAppointmentChanges.patienttreatmentplanid
                        LEFT JOIN treatmentplans ON treatmentplans.treatmentplanid = patienttreatmentplans.treatmentplanid
                        LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointmentChanges.reasonapptcancelid
                        LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointmentChanges.EventTypeId
                        LEFT JOIN Users AS ChangeUsers ON ChangeUsers.UserId = PatientAppointmentChanges.changeuserId
                        LEFT JOIN Users AS CreateUsers ON CreateUsers.UserId = PatientAppointmentChanges.createuserId
                        LEFT JOIN Users AS CancelUsers ON CancelUsers.UserId = PatientAppointmentChanges.canceluserId
                        LEFT JOIN Users AS CheckInUsers ON CheckInUsers.UserId = PatientAppointmentChanges.checkinuserId
                        LEFT JOIN Users AS CheckOutUsers ON CheckOutUsers.UserId = PatientAppointmentChanges.checkoutuserId
                        LEFT JOIN Users AS DeletedUsers ON DeletedUsers.UserId = PatientAppointmentChanges.DeletedUserId
                        LEFT JOIN Users AS ConfirmedUsers ON ConfirmedUsers.UserId = PatientAppointmentChanges.ConfirmedUserId
                        INNER JOIN PatientAppointments ON (PatientAppointments.apptid = PatientAppointmentChanges.apptid)
                        WHERE PatientAppointmentChanges.ApptId=?apptid AND PatientAppointmentChanges.isSync = 0 ORDER BY PatientAppointmentChanges.ChangeTime";

            // The same ?apptid value drives only the WHERE clause. The isSync = 0 filter is fixed
            // in the SQL and has no parameter.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?apptid"] = nApptId
            };

            // Returns the single query result as is; unlike GetByApptId, no label or treatment
            // plan tables are added.
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// GetCountByApptId.
        /// </summary>
        /// <param name="nApptId"> Id.</param>  
        /// <returns>int</returns>
        public int GetCountByApptId(int nApptId)
        {
            var count = 0;
            // Counts every change row for the appointment with no isSync filter, so the total can
            // be higher than the number of rows GetApptChangesByApptId returns.
            string strSql = "SELECT COUNT(*) as count FROM PatientAppointmentChanges WHERE ApptId=?apptid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?apptid"] = nApptId
            };

            // COUNT(*) always yields one row, so an appointment with no history gives 0 rather
            // than an empty result.
            count = Client.GetValue<int>(strSql, parameters);
            return count;
        }

        /// <summary>
        /// GetLastApptChange.
        /// </summary>
        /// <param name="nApptId"></param>
        /// <returns>int</returns>
        public int GetLastApptChangeIdByApptId(int nApptId)
        {
            // Sorting by ApptChangeId descending with LIMIT 1 returns the row with the highest id
            // for the appointment, which is not necessarily the one with the latest ChangeTime.
            string sql = "SELECT ApptChangeId FROM PatientAppointmentChanges WHERE ApptId = ?ApptId ORDER BY ApptChangeId DESC LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?apptid"] = nApptId
            };
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="nApptId"></param>
        /// <param name="bDeleted"></param>
        /// <returns>int</returns>
        public int Insert(int nApptId, bool bDeleted, bool bIsSync, string strComputerName, string strUserName)
        {
            // INSERT ... SELECT copies the appointment row in one statement. Columns pair by
            // position, so a column added to one list needs a matching entry in the same place in
            // the other. ChangeUserId, Computer, OSUser, ChangeTime and isSync come from
            // parameters and NOW() instead of the appointment row. If no appointment has this
            // ApptId, the SELECT yields no rows and nothing is inserted.
            string sql = "INSERT INTO PatientAppointmentChanges (ReasonApptCancelID, ConfirmedUserID, DeletedUserID, DeletedDate, ChangeUserId, Computer, OSUser, ChangeTime, ApptId, PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, Cancelled, CheckedIn, CancelTime, CheckInTime, CheckOutTime, CheckedOut, CreateUserID, CreateSystem, CreateDate, CancelUserId, CheckInUserId, CheckOutUserId, Comments, Facility, TotalCharge, TotalPaid, AmountCollected, CollectionMethod, TransactionId, EventTypeId, PatientTreatmentPlanId, NoShow, WFStatus, LastWFChange, Confirmed, EmailReminderDate, TextReminderDate, isSync) SELECT ReasonApptCancelID, ConfirmedUserID, DeletedUserID, DeletedDate, ?changeuserid, ?computer, ?osuser, NOW(), ApptId, PatientId, External_ApptId, ApptDate, ApptDuration, Provider, Reason, Approved, Cancelled, CheckedIn, CancelTime, CheckInTime, CheckOutTime, CheckedOut, CreateUserID, CreateSystem, CreateDate, CancelUserId, CheckInUserId, CheckOutUserId, Comments, Facility, TotalCharge, TotalPaid, AmountCollected, CollectionMethod, TransactionId, EventTypeId, PatientTreatmentPlanId, NoShow, WFStatus, LastWFChange, Confirmed, EmailReminderDate, TextReminderDate, ?isSync FROM PatientAppointments WHERE ApptId=?apptid";

            // The change user is whoever Client reports as logged in, not a caller argument. The
            // computer name, OS user and sync flag are stored exactly as passed.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?changeuserid"] = Client.LoggedUserId,
                ["?computer"] = strComputerName,
                ["?osuser"] = strUserName,
                ["?isSync"] = bIsSync,
                ["?apptid"] = nApptId
            };
            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// UpdatePatientTreatmentPlanId
        /// </summary>
        /// <param name="nApptChangeId"></param>
        /// <param name="nPatientTreatmentPlanId"></param>
        public void UpdatePatientTreatmentPlanId(int nApptChangeId, int nPatientTreatmentPlanId)
        {
            // Changes only the plan id on one history row, found by its own ApptChangeId rather
            // than by appointment, so other snapshots of the same appointment keep their plan id.
            string sql = "UPDATE PatientAppointmentChanges SET PatientTreatmentPlanId = ?PatientTreatmentPlanId WHERE ApptChangeId = ?ApptChangeId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientTreatmentPlanId"] = nPatientTreatmentPlanId,
                ["?ApptChangeId"] = nApptChangeId
            };
            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="nApptId"></param>
        /// <param name="bDeleted"></param>
        /// <param name="strComputerName"></param>
        /// <param name="strUserName"></param>
        /// <param name="bIsSync"></param>
        public void Insert(int nApptId, bool bDeleted, string strComputerName, string strUserName, bool bIsSync = false)
        {
            // Forwards through Client.PatientAppointmentChanges with bIsSync moved to the third
            // position. When the caller omits bIsSync, the new history row is written with isSync
            // false.
            Client.PatientAppointmentChanges.Insert(nApptId, bDeleted, bIsSync, strComputerName, strUserName);
        }
    }
}

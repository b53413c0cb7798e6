/*
 * Stores patient communication records in the PatientCommunications table and reads them back,
 * going through the inherited Client for SQL execution, the logged-in user id and audit logging.
 * Each write that changes a record also adds a clinical audit trail entry tagged with the patient
 * id, the communication id and an add or edit or delete action. Deletion is soft: it stamps
 * DeletedUserId, and the list, count and warning queries keep only rows where DeletedUserId is 0.
 * A task-style workflow runs on AssignedTo and TaskViewed: reassigning or editing marks the record
 * unread, viewing marks it read, and completing clears the assignee.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientCommunications : DataAccessObject, IPatientCommunications
    {
        /// <summary>
        /// Short form for callers with no related object and no SMS message: it passes None, a null
        /// related id and SMS id 0 to the full overload.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo, int nClinicalDocumentId = 0)
        {
            return Insert(nPatientId, dtCommunication, strCommunications, nCommunicationMethodId, strCommunicationMethod, nCommunicationTypeId, strSubject, nAssignedTo, nClinicalDocumentId, PatientCommunicationsRelatedToObjectType.None, null, 0);
        }

        /// <summary>
        /// Returns the id that Client.Execute yields for the insert, and uses that same id for the
        /// audit entry. UserId is always taken from Client.LoggedUserId, not from the caller.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo, int nClinicalDocumentId, PatientCommunicationsRelatedToObjectType eRelatedToObjectType, int? nRelatedToObjectId, int nSmsMessageId)
        {
            string strInsert = "INSERT INTO PatientCommunications (PatientId, CommunicationDate, Communications, CommunicationMethodId, CommunicationMethod, CommunicationTypeId, Subject, AssignedTo, UserId, ClinicalDocumentId, RelatedToObjectType, RelatedToObjectId, SmsMessageId) VALUES (?patientid,?communicationdt,?communications, ?CommunicationMethodId, ?CommunicationMethod, ?CommunicationTypeId,?subject,?assignedto,?userid, ?ClinicalDocumentId, ?RelatedToObjectType, ?RelatedToObjectId, ?SmsMessageId)";
            // When the type is None, null is bound instead of the enum value, so
            // RelatedToObjectType holds no value rather than the None member.
            object oPatientCommunicationsRelatedToObjectType = null;
            if (eRelatedToObjectType != PatientCommunicationsRelatedToObjectType.None)
            {
                oPatientCommunicationsRelatedToObjectType = eRelatedToObjectType;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?patientid", nPatientId }, { "?communicationdt", dtCommunication }, { "?communications", strCommunications }, { "?CommunicationMethodId", nCommunicationMethodId }, { "?CommunicationMethod", strCommunicationMethod }, { "?CommunicationTypeId", nCommunicationTypeId }, { "?subject", strSubject }, { "?assignedto", nAssignedTo }, { "?userid", Client.LoggedUserId }, { "?ClinicalDocumentId", nClinicalDocumentId }, { "?RelatedToObjectType", oPatientCommunicationsRelatedToObjectType }, { "?RelatedToObjectId", nRelatedToObjectId }, { "?SmsMessageId", nSmsMessageId }};

            int nNoteId = 0;

            // If the full insert throws for any reason, a second insert is tried without the
            // RelatedToObjectType, RelatedToObjectId and SmsMessageId columns. The values for
            // those columns are then not stored. If the retry also throws, the exception leaves
            // the method and no audit entry is written.
            try
            {
                nNoteId = Client.Execute(strInsert, parameters);
            }
            catch
            {
                strInsert = "INSERT INTO PatientCommunications (PatientId, CommunicationDate, Communications, CommunicationMethodId, CommunicationMethod, CommunicationTypeId, Subject, AssignedTo, UserId, ClinicalDocumentId) VALUES (?patientid,?communicationdt,?communications, ?CommunicationMethodId, ?CommunicationMethod, ?CommunicationTypeId,?subject,?assignedto,?userid, ?ClinicalDocumentId)";
                // These keys are removed so that the dictionary matches the shorter column list
                // used for the retry.
                parameters.Remove("?RelatedToObjectType");
                parameters.Remove("?RelatedToObjectId");
                parameters.Remove("?SmsMessageId");
                nNoteId = Client.Execute(strInsert, parameters);
            }

            // The audit entry is written only after an insert has succeeded. If both inserts fail,
            // the exception skips this line.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nNoteId, (int)Actions.ActionAdd);

            return nNoteId;
        }

        /// <summary>
        /// Writes SmsMessageId in a single attempt with no fallback. RelatedToObjectType and
        /// RelatedToObjectId are left out of the column list, so an exception from Client.Execute
        /// goes straight to the caller.
        /// </summary>
        public int InsertFromMessageServiceSms(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo, int nClinicalDocumentId = 0, int nSmsMessageId = 0)
        {
            string strInsert = "INSERT INTO PatientCommunications (PatientId, CommunicationDate, Communications, CommunicationMethodId, CommunicationMethod, CommunicationTypeId, Subject, AssignedTo, UserId, ClinicalDocumentId,SmsMessageId) VALUES (?patientid,?communicationdt,?communications, ?CommunicationMethodId, ?CommunicationMethod, ?CommunicationTypeId,?subject,?assignedto,?userid, ?ClinicalDocumentId,?SmsMessageId)";
            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?patientid", nPatientId }, { "?communicationdt", dtCommunication }, { "?communications", strCommunications }, { "?CommunicationMethodId", nCommunicationMethodId }, { "?CommunicationMethod", strCommunicationMethod }, { "?CommunicationTypeId", nCommunicationTypeId }, { "?subject", strSubject }, { "?assignedto", nAssignedTo }, { "?userid", Client.LoggedUserId }, { "?ClinicalDocumentId", nClinicalDocumentId }, { "?SmsMessageId", nSmsMessageId }};

            int nNoteId = Client.Execute(strInsert, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nNoteId, (int)Actions.ActionAdd);

            return nNoteId;
        }

        /// <summary>
        /// Rewrites the editable fields of an existing record and sets TaskViewed back to 0, so the
        /// assignee sees it as unread again. PatientId, UserId and ClinicalDocumentId are not
        /// changed. nPatientId is used only for the audit entry, not in the WHERE clause.
        /// </summary>
        public void Update(int nPatientId,int nCommunicationId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo)
        {
            string strUpdate = "UPDATE PatientCommunications SET CommunicationDate=?communicationdt, Communications=?communications, CommunicationMethodId = ?CommunicationMethodId, CommunicationMethod = ?CommunicationMethod, CommunicationTypeId = ?CommunicationTypeId, Subject=?subject, AssignedTo=?assignedto, TaskViewed=0 WHERE PatientCommunicationId=?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?communicationdt", dtCommunication }, { "?communications", strCommunications }, { "?CommunicationMethodId", nCommunicationMethodId }, { "?CommunicationMethod", strCommunicationMethod }, { "?CommunicationTypeId", nCommunicationTypeId }, { "?subject", strSubject }, { "?assignedto", nAssignedTo }, { "?communicationid", nCommunicationId }};

            Client.Execute(strUpdate, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with DeletedUserId and the database NOW() time
        /// set. Queries that filter on DeletedUserId=0 then hide it, but GetById and
        /// GetLastIdByPatientId still find it.
        /// </summary>
        public void Delete(int nPatientId, int nCommunicationId)
        {
            string strDelete = "UPDATE PatientCommunications SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientCommunicationId = ?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?userid", Client.LoggedUserId }, { "?communicationid", nCommunicationId }};

            Client.Execute(strDelete, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Reads every column of one record, including soft-deleted rows, and returns whatever
        /// Client.GetDataRow gives for an id with no match.
        /// </summary>
        public DataRow GetById(int nCommunicationId)
        {
            string strSql = "SELECT * FROM PatientCommunications WHERE PatientCommunicationId=?communicationid";

            Dictionary<string, object> parameters = new Dictionary<string, object> { {"?communicationid", nCommunicationId}};

            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Fetches only the two ids that UpdateCommunicationsBySmsMessageId needs. If several rows
        /// share the SMS message id, the single row that Client.GetDataRow returns is the one used.
        /// </summary>
        private DataRow GetBySmsMessageId(int nSmsMessageId)
        {
            const string strSql = "SELECT PatientCommunicationId, PatientId FROM PatientCommunications WHERE SmsMessageId = ?SmsMessageId";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?SmsMessageId", nSmsMessageId } };

            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Inbox for one assignee, newest first. The comma join with Patients, together with the
        /// PatientId equality in WHERE, works as an inner join, so communications whose patient is
        /// soft-deleted or missing are dropped. The LEFT JOINs keep rows that have no matching user
        /// or method.
        /// </summary>
        public DataSet GetByAssignedToUserForMessageListBox(int nAssignedTo)
        {
            // IFNULL shows the lookup table's method description when CommunicationMethodId
            // matches, and falls back to the free-text CommunicationMethod otherwise. The
            // {SharedTablesPrefix} token stays in the SQL exactly as written, because the string
            // has no $ prefix.
            string strSql = @"
                SELECT 
                    PatientCommunications.PatientCommunicationId, 
                    PatientCommunications.CommunicationDate, 
                    PatientCommunications.Communications, 
                    PatientCommunications.CommunicationTypeId, 
                    Users.Username, 
                    Users.FirstName, 
                    Users.LastName, 
                    IFNULL(ListCommunicationMethods.Description, PatientCommunications.CommunicationMethod) AS CommunicationMethod, 
                    PatientCommunications.Subject, 
                    PatientCommunications.TaskViewed, 
                    Patients.FirstName AS PatientFirstName, 
                    Patients.LastName AS PatientLastName, 
                    Patients.DOB,
                    PatientCommunications.AssignedTo,
                    Patients.PatientId
                FROM (PatientCommunications, Patients) 
                LEFT JOIN Users ON Users.UserId=PatientCommunications.UserId 
                LEFT JOIN {SharedTablesPrefix}ListCommunicationMethods ON ListCommunicationMethods.CommMethodId = PatientCommunications.CommunicationMethodId 
                WHERE PatientCommunications.AssignedTo=?assignedto 
                    AND PatientCommunications.DeletedUserId=0 
                    AND Patients.PatientId=PatientCommunications.PatientId 
                    AND Patients.DeletedUserId=0 
                ORDER BY PatientCommunications.CommunicationDate Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?assignedto", nAssignedTo }};

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// History for one patient, newest first. There is no Patients join here, so the patient's
        /// own deletion flag is not checked.
        /// </summary>
        public DataSet GetByPatientForMessageListBox(int nPatientId)
        {
            // When a row's own ClinicalDocumentId is 0 or negative, the query uses the highest
            // linked id from PatientCommunicationClinicalDocuments instead, or 0 if there are no
            // links. For example, a row holding 0 with linked documents 12 and 15 reports 15,
            // while a row holding 7 reports 7 whatever its links are.
            string strSql = @"
                SELECT 
                    PatientCommunications.PatientCommunicationId, 
                    PatientCommunications.CommunicationDate, 
                    PatientCommunications.Communications, 
                    PatientCommunications.CommunicationTypeId, 
                    Users.Username, 
                    Users.FirstName, 
                    Users.LastName, 
                    IFNULL(ListCommunicationMethods.Description, PatientCommunications.CommunicationMethod) AS CommunicationMethod, 
                    PatientCommunications.Subject,
                    IF(PatientCommunications.ClinicalDocumentId <= 0, (SELECT IFNULL(MAX(ClinicalDocumentId), 0) FROM PatientCommunicationClinicalDocuments WHERE PatientCommunicationClinicalDocuments.PatientCommunicationId=PatientCommunications.PatientCommunicationId), PatientCommunications.ClinicalDocumentId) AS ClinicalDocumentId,
                    PatientCommunications.NoteCreated,
                    PatientCommunications.CommunicationMethodId
                FROM PatientCommunications 
                LEFT JOIN Users ON Users.UserId=PatientCommunications.UserId 
                LEFT JOIN {SharedTablesPrefix}ListCommunicationMethods ON ListCommunicationMethods.CommMethodId = PatientCommunications.CommunicationMethodId 
                WHERE PatientCommunications.PatientId=?patientid 
                  AND PatientCommunications.DeletedUserId=0 
                ORDER BY PatientCommunications.CommunicationDate Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?patientid", nPatientId }};

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Returns 0 when GetById yields null, so callers cannot tell an unknown id from patient 0.
        /// </summary>
        public int GetPatientIdById(int nCommunicationId)
        {
            DataRow row = GetById(nCommunicationId);

            if (row != null)
            {
                    return Convert.ToInt32(row["PatientId"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts the logged-in user's assigned tasks whose patient is not deleted. With the flag
        /// true, only unviewed ones count, for example 3 assigned of which 1 has TaskViewed=0 gives
        /// 1. With the flag false, all 3 count.
        /// </summary>
        public int CountNotViewedByAssignedToUser(bool bShowIconForOnlyNewAlerts)
        {
            // ?ShowIconForOnlyNewAlerts is a text marker replaced in the SQL string before
            // execution, not a bound parameter. Both branches below must replace it so that it
            // never reaches the database.
            string strCount= "SELECT COUNT(*) AS `count` FROM PatientCommunications, Patients WHERE PatientCommunications.AssignedTo=?assignedto ?ShowIconForOnlyNewAlerts AND PatientCommunications.DeletedUserId=0 AND Patients.PatientId=PatientCommunications.PatientId AND Patients.DeletedUserId=0";
            if (bShowIconForOnlyNewAlerts)
            {
                strCount = strCount.Replace("?ShowIconForOnlyNewAlerts", "AND PatientCommunications.TaskViewed = 0");
            }
            else
            {
                strCount = strCount.Replace("?ShowIconForOnlyNewAlerts", string.Empty);
            }

            // The assignee is always the logged-in user. The method takes no user argument.
            Dictionary<string, object> parameters = new Dictionary<string, object> { {"?assignedto", Client.LoggedUserId}};

            return Client.GetValue<int>(strCount, parameters);
        }

        /// <summary>
        /// Sets NoteCreated to 1, which GetByPatientForMessageListBox returns alongside each row.
        /// Nothing here sets it back to 0.
        /// </summary>
        public void UpdateNoteCreated(int nPatientId, int nCommunicationId)
        {
            string strUpdate = "UPDATE PatientCommunications SET NoteCreated=1 WHERE PatientCommunicationId = ?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {{ "?communicationid", nCommunicationId }};

            Client.Execute(strUpdate, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Moves the task to another user and resets TaskViewed to 0, so it counts as new in that
        /// user's CountNotViewedByAssignedToUser.
        /// </summary>
        public void UpdateAssignedTo(int nPatientId, int nCommunicationId, int nAssignedUserId)
        {
            string strUpdate = "UPDATE PatientCommunications SET AssignedTo=?assigneduserid, TaskViewed=0 WHERE PatientCommunicationId=?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> { {"?assigneduserid", nAssignedUserId}, {"?communicationid", nCommunicationId}};

            Client.Execute(strUpdate, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionEdit);

            // After the database update and the audit entry, the same patient, user and
            // communication ids are handed to Client.SmsReceived.AssignThread, with 0 as its
            // second argument.
            Client.SmsReceived.AssignThread(nPatientId, 0, nAssignedUserId, nCommunicationId);
        }

        /// <summary>
        /// The patient id is looked up first, only for the audit entry, because callers pass just
        /// the communication id. An unknown id gives 0, and the update and audit entry still run.
        /// </summary>
        public void UpdateAsViewed(int nCommunicationId)
        {
            int nPatientId = GetPatientIdById(nCommunicationId);

            string strUpdate = "UPDATE PatientCommunications SET TaskViewed=1 WHERE PatientCommunicationId=?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> { {"?communicationid", nCommunicationId}};
            Client.Execute(strUpdate, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Completion clears AssignedTo to 0 and marks the task viewed. The record then drops out
        /// of the assignee queries and counts unless they are run for user id 0, while it stays in
        /// the patient's history.
        /// </summary>
        public void UpdateAsCompleted(int nPatientId, int nCommunicationId)
        {
            string strUpdate = "UPDATE PatientCommunications SET AssignedTo=0, TaskViewed=1 WHERE PatientCommunicationId=?communicationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?communicationid", nCommunicationId } };
            Client.Execute(strUpdate, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nCommunicationId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Replaces the text of the record linked to an SMS message. The patient and communication
        /// ids both come from the lookup, which keeps the audit entry consistent with the row that
        /// was updated.
        /// </summary>
        public void UpdateCommunicationsBySmsMessageId(int nSmsMessageId, string strCommunications)
        {
            DataRow dataRow = GetBySmsMessageId(nSmsMessageId);

            int nPatientCommunicationId = Convert.ToInt32(dataRow["PatientCommunicationId"]);
            int nPatientId = Convert.ToInt32(dataRow["PatientId"]);

            const string strSql = "UPDATE PatientCommunications SET Communications = ?Communications WHERE PatientCommunicationId = ?PatientCommunicationId";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?Communications", strCommunications }, { "?PatientCommunicationId", nPatientCommunicationId } };

            Client.Execute(strSql, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientCommunications, nPatientCommunicationId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// True when the patient has at least one non-deleted communication of either given type
        /// id. The caller supplies both ids. For example, two alert rows and no severe rows give a
        /// count of 2, so the result is true.
        /// </summary>
        public bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
        {
            const string strSql = @"SELECT COUNT(*) AS `warnings` FROM PatientCommunications WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND (CommunicationTypeId = ?Alert OR CommunicationTypeId = ?SevereAlert)";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?Alert", nCommunicationTypeIdAlert }, { "?SevereAlert", nCommunicationTypeIdSevereAlert }};

            return Client.GetValue<int>(strSql, parameters) > 0;
        }

        /// <summary>
        /// Runs the same count as HasWarning but returns the row, so the caller reads the number
        /// from its warnings column instead of getting a bool.
        /// </summary>
        public DataRow GetDataRowHasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
        {
            const string strSql = @"SELECT COUNT(*) AS `warnings` FROM PatientCommunications WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND (CommunicationTypeId = ?Alert OR CommunicationTypeId = ?SevereAlert)";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?Alert", nCommunicationTypeIdAlert }, { "?SevereAlert", nCommunicationTypeIdSevereAlert } };

            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Returns the highest PatientCommunicationId for the patient, soft-deleted rows included.
        /// What comes back when the patient has no rows depends on how Client.GetValue handles an
        /// empty result.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            const string strSql = @"SELECT PatientCommunicationId FROM PatientCommunications WHERE PatientId = ?PatientId ORDER BY PatientCommunicationId DESC LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?PatientId", nPatientId } };

            return Client.GetValue<int>(strSql, parameters);
        }

    }
}

/*
 * Stores and reads clinical follow-up tasks in the Tasks table through the shared Client, which
 * runs parameterized MySQL statements and gives access to the audit trail, task categories and the
 * logged-in user. Most writers pair their statement with a ClinicalAuditTrail entry keyed by
 * patient id, table and task id, so callers pass the patient id even when the SQL itself does not
 * use it. Status moves between Pending, Completed and Cleared. The list queries treat a Finished
 * year of 2000 or earlier as not finished, and UpdatePriorityDeadline resets Finished to
 * 2000-01-01 to reopen a task. Deletion is soft, and the list and count queries filter out rows
 * with DeletedUserId set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class Tasks : DataAccessObject, ITasks
    {
        /// <summary>
        /// Creates a task and returns its id. The category is registered first so it exists in the
        /// category list before the task refers to it. The value Client.Execute returns is used as
        /// the new TaskId for the audit entry and for the optional completion. With
        /// bMarkAsCompleted set, UpdateAsCompleted runs afterwards, so the trail gets an Add entry
        /// followed by an Edit entry.
        /// </summary>
        public Int32 Insert(Int32 nPatientId, String strCategory, String strMethod, Int32 nPriority, String strNotes, 
            Int32 nAssignedTo, DateTime dtStart, DateTime dtDeadline, String strEnteredBy, Int32 nApptId, Boolean bMarkAsCompleted) {
            Client.TaskCategories.InsertOrUpdate(strCategory);
			String strSql = "INSERT INTO Tasks " +
				"(PatientId, Category, Method, Priority, Notes, AssignedTo, StartDate, Deadline, CreatedUserId, CreatedDate, EnteredBy, PatientApptId) " +
				"VALUES " +
                "(?patientid, ?category, ?method, ?priority, ?notes, ?assignedto, ?startdate, ?deadline, ?createduserid, NOW(), ?enteredby, ?apptid)";

			// CreatedDate comes from the server's NOW(), and the creator is always the logged
			// user, not a parameter. strEnteredBy is stored separately as given.
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?patientid", nPatientId},
				{"?category", strCategory},
				{"?method", strMethod},
				{"?priority", nPriority},
				{"?notes", strNotes},
				{"?assignedto", nAssignedTo},
				{"?startdate", dtStart},
				{"?deadline", dtDeadline},
				{"?createduserid", Client.LoggedUserId},
				{"?enteredby", strEnteredBy},
                {"?apptid", nApptId}
			};

            Int32 nTaskId = Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionAdd, "");
            if (bMarkAsCompleted) 
            { 
                this.UpdateAsCompleted(nPatientId, nTaskId); 
            }
            return nTaskId;
		}
        
		/// <summary>
		/// Overwrites the editable fields of one task and leaves PatientId, Status, Finished, FaxId
		/// and the creation columns untouched. nPatientId is used only for the audit entry.
		/// </summary>
		public void Update(Int32 nPatientId, Int32 nTaskId, String strCategory, String strMethod, Int32 nPriority, String strNotes, 
            Int32 nAssignedTo, DateTime dtStart, DateTime dtDeadline, String strEnteredBy) {
			String strQry = "UPDATE Tasks SET Category=?category, Method=?method, Priority=?priority, Notes=?notes, AssignedTo=?assignedto, " +
				"StartDate=?startdate, Deadline=?deadline, EnteredBy=?enteredby WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?category", strCategory},
				{"?method", strMethod},
				{"?priority", nPriority},
				{"?notes", strNotes},
				{"?assignedto", nAssignedTo},
				{"?startdate", dtStart},
				{"?deadline", dtDeadline},
				{"?enteredby", strEnteredBy},
				{"?taskid", nTaskId}
			};
			Client.Execute(strQry, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
		}

        /// <summary>
        /// Soft delete: the row stays, stamped with the logged user and the server time. List
        /// queries exclude it because they require DeletedUserId=0, but GetById still returns it.
        /// </summary>
        public void Delete(Int32 nPatientId, Int32 nTaskId)
        {
			String strSql = "UPDATE Tasks SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE TaskId = ?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?userid", Client.LoggedUserId},
				{"?taskid", nTaskId}
			};
			Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionDelete, "");
		}

		/// <summary>
		/// Returns the whole row whatever its status or deletion state. GetPatientIdById tests the
		/// result for null when nothing matches.
		/// </summary>
		public DataRow GetById(Int32 nTaskId) {
            String strSql = "SELECT * FROM Tasks WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?taskid", nTaskId}
			};
			return Client.GetDataRow(strSql, parameters);
		}

        /// <summary>
        /// Reopens a task for a new fax attempt. It links the fax id, sets priority and deadline,
        /// puts Status back to Pending and sets Finished to 2000-01-01, which the list views read
        /// as unfinished. Every prefix that UpdateFaxFailed and UpdateFaxCanceled added is stripped
        /// from Notes, e.g. "Fax Failed! Fax Failed! Send labs" becomes "Send labs".
        /// </summary>
        public void UpdatePriorityDeadline(Int32 nTaskId, Int32 nPriority, DateTime dtDeadline, Int32 nFaxId) {
			String strQry = "UPDATE Tasks SET FaxId=?FaxId, Priority=?priority, Notes=REPLACE(REPLACE(Notes, 'Fax Failed! ', ''), 'Fax Canceled! ', ''), " +
				"Deadline=?deadline, Finished='2000-01-01', Status=" + (Byte)TaskStatus.Pending + " WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?FaxId", nFaxId},
				{"?priority", nPriority},
				{"?deadline", dtDeadline},
				{"?taskid", nTaskId}
			};
			Client.Execute(strQry, parameters);
        }

        /// <summary>
        /// The caller passes only the task id, so the patient id needed for the audit entry is
        /// looked up first with an extra query; an unknown task gives patient id 0. Setting
        /// TaskViewed clears the Bolded flag in the assigned-user list and drops the task from the
        /// new-only count.
        /// </summary>
        public void UpdateAsViewed(Int32 nTaskId) {
            Int32 nPatientId = this.GetPatientIdById(nTaskId);
			String strSql = "UPDATE Tasks SET TaskViewed=1 WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?taskid", nTaskId}
			};
			Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Stamps Finished with the server time. The list views then show the finish date and
        /// compare it with the deadline for red colouring.
        /// </summary>
        public void UpdateAsCompleted(Int32 nPatientId, Int32 nTaskId) {
			String strSql = "UPDATE Tasks SET Finished = NOW(), Status = " + (Byte)TaskStatus.Completed + " WHERE TaskId = ?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?taskid", nTaskId}
			};
			Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
        }
        
        /// <summary>
        /// Prefixes the notes and puts the task back to Pending with priority 2, which the list
        /// views show as High. Each call adds another prefix, and UpdatePriorityDeadline later
        /// removes all of them.
        /// </summary>
        public void UpdateFaxFailed(Int32 nPatientId, Int32 nTaskId) {
			String strSql = "UPDATE Tasks SET Notes=CONCAT('Fax Failed! ',Notes), Status=" + (Byte)TaskStatus.Pending + ", priority=2 WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?taskid", nTaskId}
			};
			Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
        }

        public void UpdateFaxCanceled(Int32 nPatientId, Int32 nTaskId)
        {
            // Marks the task Completed with priority 0 (Low) without touching Finished, so the
            // list views keep whatever Finished value the row already has.
            String strSql = "UPDATE Tasks SET Notes=CONCAT('Fax Canceled! ',Notes), Status=" + (Byte)TaskStatus.Completed + ", priority=0 WHERE TaskId=?taskid";
            Dictionary<String, Object> parameters = new Dictionary<String, Object>
            {
                {"?taskid", nTaskId}
            };
            Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// The assigned-user list only shows rows whose status equals the requested one, so cleared
        /// tasks drop out of both the pending and the completed views.
        /// </summary>
        public void UpdateAsCleared(Int32 nPatientId, Int32 nTaskId) {
			String strSql = "UPDATE Tasks SET Status=" + (Byte)TaskStatus.Cleared + " WHERE TaskId=?taskid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?taskid", nTaskId}
			};
			Client.Execute(strSql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableTasks, nTaskId, (int)Actions.ActionEdit, "");
        }

        public Int32 GetPatientIdById(Int32 nTaskId) {
            DataRow oRow = this.GetById(nTaskId);
            // Returns 0 when the task does not exist, so callers get patient id 0 instead of an
            // exception.
            return oRow == null ? 0 : Convert.ToInt32(oRow["PatientId"]);
		}
		
		/// <summary>
		/// Maps a fax id back to the task it was linked to by UpdatePriorityDeadline.
		/// </summary>
		public Int32 GetIdByFaxId(Int32 nFaxId)	{
			String strSql = "SELECT TaskId FROM Tasks WHERE FaxId=?FaxId";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?FaxId", nFaxId}
			};
			return(Client.GetValue<Int32>(strSql, parameters));
		}	

		public DataSet GetAllAsPending() {
            // Status 0 is the value GetByPatientForListView labels 'Pending'. Deleted rows are not
            // excluded here.
            String strSql = "SELECT taskid, patientid FROM Tasks WHERE status = 0";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>();			
			return Client.GetDataSet(strSql, parameters);
		}
		
		/// <summary>
		/// Builds the task list for the logged user's screen. Bolded marks tasks that are
		/// unfinished, assigned, pending and not yet viewed. Colored names the column to paint red:
		/// Finished when the task was done after its deadline, otherwise DeadLine when it is
		/// overdue. The Tag columns carry raw ids and flags unformatted.
		/// </summary>
		public DataSet GetByAssignedToUserForListView(Boolean bFilterByUser, Int32 nStatus, Int32 nTaskDateRange) {
			String strSql = @"
                SELECT 
	                Tasks.TaskId, 
	                CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientFullName, 
	                Patients.DOB, 
	                Tasks.Category, 
	                Tasks.Method, 
	                CASE Tasks.Priority 
		                WHEN 0 THEN 'Low'
		                WHEN 1 THEN 'Medium'
		                WHEN 2 THEN 'High'
		                ELSE ''
	                END AS Priority, 
	                Tasks.Notes, 
	                IF(LENGTH(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName))) = 0 ,
		                Users.Username,
		                TRIM(CONCAT(Users.FirstName, ' ', Users.LastName))) AS UserFullName,
	                DATE_FORMAT(Tasks.StartDate, '%m/%d/%Y %r') AS StartDate,
	                DATE_FORMAT(Tasks.DeadLine, '%m/%d/%Y %r') AS DeadLine,
	                IF(YEAR(Tasks.Finished) > 2000, DATE_FORMAT(Tasks.Finished, '%m/%d/%Y %r'), '') AS Finished,
	                Tasks.EnteredBy, 
	                IF(YEAR(Tasks.Finished) <= 2000 AND Tasks.`assignedto`>0 AND Tasks.`status` = 0 AND Tasks.TaskViewed = 0, 1, 0) AS Bolded,
	                IF(YEAR(Tasks.Finished) > 2000, 
		                IF(Tasks.DeadLine<Tasks.Finished, 'Finished:Red', ''), 
		                IF(Tasks.DeadLine<NOW(), 'DeadLine:Red', '')) AS Colored,
                    Tasks.AssignedTo AS Tag1,
                    Patients.PatientId AS Tag2,
                    Tasks.TaskViewed AS Tag3,
                    Tasks.FaxId AS Tag4
                FROM Tasks 
                INNER JOIN Users ON Users.UserId=Tasks.AssignedTo
                INNER JOIN Patients ON Patients.PatientId=Tasks.PatientId
                WHERE ";
            // Range 0 keeps tasks starting before today plus 8 days, i.e. through the seventh day
            // ahead. Range 1 extends this through the fourteenth day, and any other value applies
            // no date filter. The trailing AND is completed by the status condition that always
            // follows.
            if (nTaskDateRange == 0)
                strSql += " Tasks.StartDate < ADDDATE(CURDATE(), INTERVAL 8 DAY) AND ";
            else if (nTaskDateRange == 1)
                strSql += " Tasks.StartDate < ADDDATE(CURDATE(), INTERVAL 15 DAY) AND ";

            strSql += " Tasks.Status=?STATUS AND Tasks.DeletedUserId=0 AND Patients.DeletedUserId=0  ";
            // When false, ?assignedto is still supplied but not referenced, so tasks of all users
            // come back.
            if (bFilterByUser)
                strSql += "AND Tasks.AssignedTo=?assignedto ";

            strSql += " ORDER BY Tasks.DeadLine ";
            // Status 1 lists the latest deadlines first; every other status lists the earliest
            // first.
            if (nStatus == 1)
                strSql += " DESC";

			Dictionary<String, Object> parameters = new Dictionary<String, Object>{
                {"?assignedto", Client.LoggedUserId},
				{"?status", nStatus}
			};                        
			return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Lists all non-deleted tasks of one patient in every status, newest deadline first, with
        /// the status turned into a label and the same red-colouring rule as the assigned-user
        /// list. Unlike that list, it has no Bolded column and Tag1 is the fax id.
        /// </summary>
        public DataSet GetByPatientForListView(Int32 nPatientId) {
            String strQry = @"
                SELECT 
	                Tasks.TaskId, 
	                Tasks.Category, 
	                Tasks.Method, 
	                CASE Tasks.Priority 
		                WHEN 0 THEN 'Low'
		                WHEN 1 THEN 'Medium'
		                WHEN 2 THEN 'High'
		                ELSE ''
	                END AS Priority, 
	                Tasks.Notes, 
	                IF(LENGTH(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName))) = 0 ,
		                Users.Username,
		                TRIM(CONCAT(Users.FirstName, ' ', Users.LastName))) AS UserFullName,
	                DATE_FORMAT(Tasks.StartDate, '%m/%d/%Y %r') AS StartDate,
	                DATE_FORMAT(Tasks.DeadLine, '%m/%d/%Y %r') AS DeadLine,
	                IF(YEAR(Tasks.Finished) > 2000, DATE_FORMAT(Tasks.Finished, '%m/%d/%Y %r'), '') AS Finished,
	                Tasks.EnteredBy, 
	                CASE Tasks.Status
		                WHEN 0 THEN 'Pending'
		                WHEN 1 THEN 'Completed'
		                WHEN 2 THEN 'Cleared'
		                ELSE ''
	                END AS 'Status',
	                IF(YEAR(Tasks.Finished) > 2000, 
		                IF(Tasks.DeadLine<Tasks.Finished, 'Finished:Red', ''), 
		                IF(Tasks.DeadLine<NOW(), 'DeadLine:Red', '')) AS Colored,
                    Tasks.FaxId AS Tag1
                FROM Tasks
                INNER JOIN Users ON Users.UserId=Tasks.AssignedTo 
                WHERE Tasks.DeletedUserId=0
                  AND Tasks.PatientId=?patientid   
                ORDER BY Tasks.DeadLine DESC;";

			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?patientid", nPatientId}
			};
            return Client.GetDataSet(strQry, parameters);
		}

        /// <summary>
        /// Counts the logged user's pending tasks that start within the same 8-day window as range
        /// 0 of the list view. Deleted tasks and tasks of deleted patients are skipped.
        /// </summary>
        public Int32 CountTasksPendingByAssignedTo(Boolean bShowIconForOnlyNewAlerts)
        {
            String strQry = "SELECT COUNT(*) FROM Tasks, Patients " +
                "WHERE Tasks.StartDate < ADDDATE(CURDATE(), INTERVAL 8 DAY) " +
                "AND Tasks.Status = " + (Byte)TaskStatus.Pending + " " +
                "AND Tasks.AssignedTo = ?assignedto AND Tasks.DeletedUserId = 0 ?ShowIconForOnlyNewAlerts " +
                "AND Patients.PatientId = Tasks.PatientId " +
                "AND Patients.DeletedUserId = 0";
            // The ?ShowIconForOnlyNewAlerts token is replaced in the SQL text before execution and
            // is never bound as a parameter. True inserts the TaskViewed = 0 filter, and false
            // removes the token.
            if (bShowIconForOnlyNewAlerts)
                strQry = strQry.Replace("?ShowIconForOnlyNewAlerts", "AND Tasks.TaskViewed = 0");
            else
                strQry = strQry.Replace("?ShowIconForOnlyNewAlerts", String.Empty);

			Dictionary<String, Object> parameters = new Dictionary<String, Object>
			{
				{"?assignedto", Client.LoggedUserId}
			};
            return Client.GetValue<Int32>(strQry, parameters);
        }
    }
}

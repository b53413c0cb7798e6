/*
 * Reads and writes patient notes through the shared Client, which runs each parameterized SQL
 * statement. After each insert, edit or delete, an entry is added to ClinicalAuditTrail with the
 * patient id, the notes table, the note id and the action. Deletion is soft: it stamps
 * DeletedUserId and DeletedDate. The list and warning queries hide such rows by requiring
 * DeletedUserId = 0, while GetById does not filter them.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	public class PatientNotes: DataAccessObject, IPatientNotes
	{
		//  
		//  METHOD: Insert
		//  DESCRIPTION: Insert a new Note for the given Patient
		//  

		public int Insert(int nPatientId, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nImportId, string strExternalId, int nPatientTreatmentPlanId)
		{
			// The author is not passed in; UserId is filled from Client.LoggedUserId at insert
			// time.
			string strSQL = "INSERT INTO PatientNotes (PatientId, NoteDate, Notes, CommunicationTypeId, ImportId, ExternalId, UserId, PatientTreatmentPlanId) VALUES (?patientid,?notedt,?notes,?CommunicationTypeId,?importid,?externalid,?userid, ?patientTreatmentPlanId)";

			var objSQLParams = new Dictionary<String, Object> {
				{"?patientid",nPatientId},
				{"?notedt",dtNote},
				{"?notes",strNotes},
				{"?CommunicationTypeId",nCommunicationTypeId},
				{"?importid",nImportId},
				{"?externalid",strExternalId},
				{"?userid",Client.LoggedUserId},
				{"?patientTreatmentPlanId",nPatientTreatmentPlanId},
			};

			// The value Execute returns is taken as the new note's id, which is both written to
			// the audit trail and returned to the caller.
			int nRecordId = Client.Execute(strSQL, objSQLParams);

			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientNotes, nRecordId, (int)Actions.ActionAdd, "");

			return nRecordId;
		}

		//  
		//  METHOD: Update
		//  DESCRIPTION: Update the Patient Note
		//  

		public void Update(int nPatientId, int nNoteId, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nPatientTreatmentPlanId)
		{
			// PatientId, UserId, ImportId and ExternalId are left unchanged; nPatientId is used
			// only for the audit entry below.
			string strSQL = "UPDATE PatientNotes SET NoteDate=?notedt, Notes=?notes, CommunicationTypeId = ?CommunicationTypeId, PatientTreatmentPlanId=?patientTreatmentPlanId WHERE PatientNoteId=?noteid";

			var objSQLParams = new Dictionary<String, Object> {
				{"?notedt",dtNote},
				{"?notes",strNotes},
				{"?CommunicationTypeId",nCommunicationTypeId},
				{"?noteid",nNoteId},
				{"?patientTreatmentPlanId",nPatientTreatmentPlanId}
			};

			Client.Execute(strSQL, objSQLParams);

			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientNotes, nNoteId, (int)Actions.ActionEdit, "");
		}

		//  
		//  METHOD: Delete
		//  DESCRIPTION: Delete the given Patient Note
		//  

		public void Delete(int nPatientId, int nNoteId)
		{
			// The row stays in the table. Once DeletedUserId holds a non-zero user id, the
			// DeletedUserId = 0 filters in the list and warning queries stop returning it.
			string strSQL = "UPDATE PatientNotes SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientNoteId = ?noteid";

			var objSQLParams = new Dictionary<String, Object> {
				{"?userid",Client.LoggedUserId},
				{"?noteid",nNoteId}
			};

			Client.Execute(strSQL, objSQLParams);

			Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientNotes, nNoteId, (int)Actions.ActionDelete, "");
		}

		//  
		//  METHOD: GetById
		//  DESCRIPTION: Get the note by the given noteId
		//  

		public DataRow GetById(int nNoteId)
		{
			// There is no DeletedUserId filter, so a soft-deleted note is still returned here.
			string strSQL = "SELECT * FROM PatientNotes WHERE PatientNoteId=?noteid";

			var objSQLParams = new Dictionary<String, Object> {
				{"?noteid",nNoteId}
			};

			return Client.GetDataRow(strSQL, objSQLParams);
		}
		
		public DataSet GetByPatientForMessageListBox(int nPatientId)
		{
			// The comma join with Users acts as an inner join, so a note whose UserId has no Users
			// row is left out. Newest NoteDate comes first, and notes on the same date fall back
			// to descending id; for example, ids 12 and 9 on one date come back as 12 then 9.
			var strSQL = "SELECT PatientNotes.PatientNoteId, PatientNotes.NoteDate, PatientNotes.Notes, PatientNotes.CommunicationTypeId, Users.Username, Users.FirstName, Users.LastName FROM PatientNotes, Users WHERE PatientNotes.PatientId=?patientid AND PatientNotes.DeletedUserId=0 AND Users.UserId=PatientNotes.UserId ORDER BY PatientNotes.NoteDate Desc, PatientNotes.PatientNoteId DESC";
			
			var objSQLParams = new Dictionary<String, Object> {
				{"?patientid",nPatientId},
			};
			
			return Client.GetDataSet(strSQL, objSQLParams, DataAccessObject.DEFAULT_TIMEOUT);
		}


		public DataSet GetByPatientTreatmentPlanForMessageListBox(int nPatientId, int nPatientTreatmentPlanId)
		{
			// Uses the same columns, join and ordering as the per-patient list, narrowed to a
			// single treatment plan.
			var strSQL = "SELECT PatientNotes.PatientNoteId, PatientNotes.NoteDate, PatientNotes.Notes, PatientNotes.CommunicationTypeId, Users.Username, Users.FirstName, Users.LastName FROM PatientNotes, Users WHERE PatientNotes.PatientId=?patientid AND PatientNotes.PatientTreatmentPlanId = ?PatientTreatmentPlanId AND PatientNotes.DeletedUserId=0 AND Users.UserId=PatientNotes.UserId ORDER BY PatientNotes.NoteDate Desc, PatientNotes.PatientNoteId DESC";

			var objSQLParams = new Dictionary<String, Object> {
				{"?patientid",nPatientId},
				{"?PatientTreatmentPlanId",nPatientTreatmentPlanId}
			};

			return Client.GetDataSet(strSQL, objSQLParams, DataAccessObject.DEFAULT_TIMEOUT);
		}

		//  
		//  METHOD: HasWarning
		//  DESCRIPTION: Checks if there's a warning for the given Patient
		//  

		public bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
		{
			var strSQL = "SELECT COUNT(*) AS `warnings` FROM PatientNotes WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND (CommunicationTypeId = ?Alert OR CommunicationTypeId = ?SevereAlert)";
			
			var objSQLParams = new Dictionary<String, Object> {
				{"?patientid",nPatientId},
				{"?Alert",nCommunicationTypeIdAlert},
				{"?SevereAlert",nCommunicationTypeIdSevereAlert},
			};
			
			// COUNT(*) returns one row even when nothing matches, so x is 0 when there are no
			// alert notes. For example, one Alert note and two SevereAlert notes give 3, and the
			// method returns true.
			int x = Client.GetValue<int>(strSQL, objSQLParams);
			return x > 0;
		}

		public DataRow GetDataRowHasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
		{
			var strSQL = "SELECT COUNT(*) AS `warnings` FROM PatientNotes WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND (CommunicationTypeId = ?Alert OR CommunicationTypeId = ?SevereAlert)";

			var objSQLParams = new Dictionary<String, Object> {
				{"?patientid",nPatientId},
				{"?Alert",nCommunicationTypeIdAlert},
				{"?SevereAlert",nCommunicationTypeIdSevereAlert},
			};

			// Runs the same count as HasWarning, but the caller gets the row itself and reads the
			// number from its `warnings` column.
			return Client.GetDataRow(strSQL, objSQLParams);
		}

	}
}

/*
 * Reads and writes patient care plans in the clinicalcareplans table via Client, passing every
 * value as a named parameter. Deletion is soft: Delete flags the row and records who deleted it
 * and when. Both patient queries skip flagged rows, while GetById still returns them. Insert and
 * Delete take the user from Client.LoggedUserId and stamp their times with the database's NOW().
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalCarePlans : DataAccessObject, IClinicalCarePlans
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Date comes back as month/day/year text for display, and plans on the same day fall
            // back to descending Id, which keeps the order stable.
            var sSQL = @"SELECT Id,  
                                 DATE_FORMAT(Date,'%m/%d/%Y') as Date,
                                 Goal,
                                 SNOMED,
                                 Instruccions
                            FROM clinicalcareplans 
                            WHERE Deleted = 0 
                            AND PatientId=?patientid 
                            ORDER BY DATE(Date) DESC, Id DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId }
            };
            return Client.GetDataSet(sSQL, parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            // Unlike the list view query, this returns every column with raw Date values and
            // orders by Date alone.
            string sSQL = "SELECT * FROM clinicalcareplans WHERE Deleted = 0 AND PatientId=?patientid ORDER BY Date Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(sSQL, parameters);
        }

        public DataRow GetById(int Id)
        {
            // There is no Deleted filter here, so a soft-deleted plan is still found by its Id.
            string sSQL = "SELECT * FROM clinicalcareplans WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id }
            };
            return Client.GetDataRow(sSQL, parameters);
        }

        public int Insert(int PatientId, DateTime Date, string Goal, string Instruccions, string SNOMEDCode)
        {
            string sSQL = "INSERT INTO clinicalcareplans (PatientId, Date, Goal, Instruccions, SNOMED, CreateUserId, CreateDate) VALUES (?PatientId, ?Date, ?Goal, ?Instruccions, ?SNOMED, ?CreateUserId, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientId", PatientId },
                { "?Date", Date },
                { "?Goal", Goal },
                { "?Instruccions", Instruccions },
                { "?SNOMED", SNOMEDCode },
                { "?CreateUserId", Client.LoggedUserId }
            };
            // Returns whatever Client.Execute reports for the statement. CreateUserId and
            // CreateDate are set only here and are never changed by Update.
            return Client.Execute(sSQL, parameters);
        }
        public void Update(int Id, DateTime Date, string Goal, string Instruccions, string SNOMED)
        {
            // Patient and creation fields are left as they are, and the row is updated whether or
            // not it is marked deleted.
            string sSQL = "UPDATE clinicalcareplans SET Date = ?Date, Goal = ?Goal, Instruccions = ?Instruccions, SNOMED = ?SNOMED WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id },
                { "?Date", Date },
                { "?Goal", Goal },
                { "?Instruccions", Instruccions },
                { "?SNOMED", SNOMED }
            };
            Client.Execute(sSQL, parameters);
        }
        public void Delete(int Id)
        {
            // The row stays in the table, and setting Deleted to true hides it from both patient
            // queries.
            string sSQL = "UPDATE clinicalcareplans SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id },
                { "?Deleted", true },
                { "?DeletedUserId", Client.LoggedUserId }
            };
            Client.Execute(sSQL, parameters);
        }
    }
}

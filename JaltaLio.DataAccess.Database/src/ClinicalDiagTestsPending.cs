/*
 * Reads and writes a patient's pending clinical diagnostic test entries in the
 * clinicaldiagtestspending table. Each method builds one parameterised SQL statement and passes
 * it, with a dictionary of parameter names and values, to the inherited Client. Rows are never
 * physically removed: Delete sets the Deleted flag, and the two patient queries skip flagged rows.
 * GetById does not skip them, so a deleted row can still be fetched by its Id. Creation and
 * deletion record the acting user from Client.LoggedUserId and the time from the database's NOW().
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalDiagTestsPending : DataAccessObject, IClinicalDiagTestsPending
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Date comes back as month/day/four-digit-year text rather than as a date value.
            // Sorting uses DATE(Date), which drops the time part, so entries on the same day are
            // ordered by descending Id, with the latest insert first.
            string strSQL = "SELECT Id, DATE_FORMAT(Date,'%m/%d/%Y') as Date, Loinc, Description FROM clinicaldiagtestspending WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY DATE(Date) DESC, Id DESC";
            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };
            return Client.GetDataSet(strSQL, p, 30);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            // Unlike the list-view query, this returns every column and sorts on the raw Date,
            // including its time part.
            string strSQL = "SELECT * FROM clinicaldiagtestspending WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Date Desc";
            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };
            return Client.GetDataSet(strSQL, p, 30);
        }

        public DataRow GetById(int Id)
        {
            string strSQL =
                        "SELECT * FROM clinicaldiagtestspending WHERE Id=?Id";

            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?Id", Id }
            };
            return Client.GetDataRow(strSQL, p);
        }

        public int Insert(int PatientId, DateTime Date, string Loinc, string Description)
        {
            // CreateDate comes from the database clock at insert time, while the Date argument
            // holds the test's own date.
            string strSQL = @"INSERT INTO clinicaldiagtestspending (PatientId, Date, Loinc, Description, CreateUserId, CreateDate) VALUES (?PatientId, ?Date, ?Loinc, ?Description, ?CreateUserId, NOW())";
            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?PatientId", PatientId },
                { "?Date", Date },
                { "?Loinc", Loinc },
                { "?Description", Description },
                { "?CreateUserId", Client.LoggedUserId }
            };

            return Client.Execute(strSQL, p);
        }

        public void Update(int Id, DateTime Date, string Loinc, string Description)
        {
            // Only the three editable fields change; the creation and deletion columns keep their
            // values.
            string strSQL = "UPDATE clinicaldiagtestspending SET Date = ?Date, Loinc = ?Loinc, Description = ?Description WHERE Id=?Id";
            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?Id", Id },
                { "?Date", Date },
                { "?Loinc", Loinc },
                { "?Description", Description }
            };

            Client.Execute(strSQL, p);
        }

        public void Delete(int Id)
        {
            string strSQL =
                      "UPDATE clinicaldiagtestspending SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";

            Dictionary<string, object> p = new Dictionary<string, object>()
                {
                    { "?Id", Id },
                    { "?Deleted", true },
                    { "?DeletedUserId", Client.LoggedUserId }
                };

            Client.Execute(strSQL, p);
        }

    }
}

/*
 * Manages scheduled future tests for a patient in clinicalfuturescheduledtests, each with a date,
 * a test name, and Snomed, Loinc and Cpt code text. Delete hides a row by setting its Deleted flag
 * along with the deleting user and time, and the patient reads skip such rows. No method here
 * writes an audit trail entry.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalFutureScheduledTests : DataAccessObject, IClinicalFutureScheduledTests
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Formats Date as mm/dd/yyyy text. Ordering on DATE(Date) ignores the time of day, so
            // tests on the same day are ordered by Id, highest first.
            string strQuery = @"SELECT Id,  
                                 DATE_FORMAT(Date,'%m/%d/%Y') as Date,
                                 TestName,
                                 Snomed,
                                 Loinc,
                                 Cpt
                            FROM clinicalfuturescheduledtests 
                            WHERE Deleted = 0 
                            AND PatientId=?PatientId ORDER BY DATE(Date) DESC, Id DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            string strQuery = "SELECT * FROM clinicalfuturescheduledtests WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Date Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// There is no Deleted filter, so a deleted test can still be read by its id.
        /// </summary>
        public DataRow GetById(int Id)
        {
            string strQuery = "SELECT * FROM clinicalfuturescheduledtests WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?Id", Id}
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        public int Insert(int PatientId, DateTime Date, string TestName, string Snomed, string Loinc, string Cpt)
        {
            // CreateUserId comes from the logged-in user and CreateDate from the database clock.
            // The int from Execute is returned directly as the result.
            string strQuery = "INSERT INTO clinicalfuturescheduledtests (PatientId, Date, TestName, Snomed, Loinc, Cpt, CreateUserId, CreateDate) VALUES (?PatientId, ?Date, ?TestName, ?Snomed, ?Loinc, ?Cpt, ?CreateUserId, NOW())";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientId", PatientId},
                {"?Date", Date},
                {"?TestName", TestName},
                {"?Snomed", Snomed},
                {"?Loinc", Loinc},
                {"?Cpt", Cpt},
                {"?CreateUserId", Client.LoggedUserId}
            };

            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Leaves PatientId, the creation fields and the Deleted flag untouched, and matches the
        /// row by Id without checking whether it is deleted.
        /// </summary>
        public void Update(int Id, DateTime Date, string TestName, string Snomed, string Loinc, string Cpt)
        {
            // Date, TestName and the code columns are written.
            string strQuery = "UPDATE clinicalfuturescheduledtests SET Date = ?Date, TestName = ?TestName, Snomed = ?Snomed, Loinc = ?Loinc, Cpt = ?Cpt WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?Id", Id},
                {"?Date", Date},
                {"?TestName", TestName},
                {"?Snomed", Snomed},
                {"?Loinc", Loinc},
                {"?Cpt", Cpt}
            };

            Client.Execute(strQuery, parameters);

        }

        public void Delete(int Id)
        {
            // Deleted is bound to true as a parameter rather than written as a literal. There is
            // no live-row check, so repeating the call restamps DeletedUserId and DeletedDate.
            string strQuery = @"UPDATE clinicalfuturescheduledtests SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?Id", Id},
                { "?Deleted", true},
                { "?DeletedUserId", Client.LoggedUserId}
            };

            Client.Execute(strQuery, parameters);
        }

    }
}

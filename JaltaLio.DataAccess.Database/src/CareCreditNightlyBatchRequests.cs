/*
 * Records which patients have a nightly batch request for a given day, keyed by the
 * CreatedDateNewYorkTime value and PatientId. GetByDate lists one day's rows, Exists checks one
 * patient on one day, Insert adds a row with its prefill reference, and the two deletes remove one
 * patient's row or the whole table. None of these calls touch the data-set cache.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CareCreditNightlyBatchRequests : DataAccessObject, ICareCreditNightlyBatchRequests
    {
        public DataTable GetByDate(DateTime dtCreatedDateNewYorkTime)
        {
            // Matches the date by exact equality, so the DateTime passed in must equal the stored
            // value, time part included.
            string strSql = @"SELECT * FROM CareCreditNightlyBatchRequests WHERE CreatedDateNewYorkTime = ?CreatedDateNewYorkTime";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?CreatedDateNewYorkTime", dtCreatedDateNewYorkTime }
            };

            return Client.GetDataTable(strSql, dictionaryParams);
        }

        public bool Exists(DateTime dtCreatedDateNewYorkTime, int nPatientId)
        {
            // Counts the matching rows for this date and patient.
            string strSql = @"SELECT COUNT(*) FROM CareCreditNightlyBatchRequests WHERE CreatedDateNewYorkTime = ?CreatedDateNewYorkTime AND PatientId = ?PatientId";


            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?CreatedDateNewYorkTime", dtCreatedDateNewYorkTime },
                {"?PatientId", nPatientId}
            };

            // The COUNT(*) scalar is read through GetValue<bool>, so callers get a yes-or-no
            // answer rather than the count.
            return Client.GetValue<bool>(strSql, dictionaryParams);
        }

        public int Insert(DateTime dtCreatedDateNewYorkTime, int nPatientId, string strPrefillReferenceId)
        {
            string strSql = @"INSERT INTO CareCreditNightlyBatchRequests (CreatedDateNewYorkTime, PatientId, PrefillReferenceId) VALUES (?CreatedDateNewYorkTime, ?PatientId, ?PrefillReferenceId)";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?CreatedDateNewYorkTime", dtCreatedDateNewYorkTime },
                {"?PatientId", nPatientId},
                {"?PrefillReferenceId", strPrefillReferenceId}
            };

            return Client.Execute(strSql, dictionaryParams);
        }

        public void DeleteByPatientId(DateTime dtCreatedDateNewYorkTime, int nPatientId)
        {
            // Both date and patient must match; the same patient's rows on other dates stay.
            string strSql = @"DELETE FROM CareCreditNightlyBatchRequests WHERE CreatedDateNewYorkTime = ?CreatedDateNewYorkTime AND PatientId = ?PatientId";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?CreatedDateNewYorkTime", dtCreatedDateNewYorkTime },
                {"?PatientId", nPatientId}
            };

            Client.Execute(strSql, dictionaryParams);
        }

        public void DeleteAll()
        {
            string strSql = @"DELETE FROM CareCreditNightlyBatchRequests";

            // Uses the Execute overload without parameters and removes every row, whatever its
            // date.
            Client.Execute(strSql);
        }
    }
}

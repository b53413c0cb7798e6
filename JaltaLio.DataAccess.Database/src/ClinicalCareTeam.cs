/*
 * Keeps the providers on a patient's care team in clinicalcareteam, where each row links a patient
 * to one provider, and works through Client with named parameters. Rows are soft deleted by a
 * flag, so they drop out of the patient queries but are still returned by GetById. Insert and
 * Delete record Client.LoggedUserId along with the database's NOW().
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Web;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalCareTeam : DataAccessObject, IClinicalCareTeam
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // The left join keeps team rows whose ProviderId has no Providers match and shows an
            // empty name for them, which sorts ahead of named providers.
            var sSQL = "SELECT clinicalcareteam.Id, IFNULL(Providers.Provider, '') AS Provider FROM clinicalcareteam LEFT JOIN Providers ON(clinicalcareteam.ProviderId = Providers.ProviderId) WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Providers.Provider";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId }
            };
            return Client.GetDataSet(sSQL, parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            // Returns the newest rows first by Id, with raw columns only and no provider name.
            string sSQL = "SELECT * FROM clinicalcareteam WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Id Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientId", nPatientId }
            };
            return Client.GetDataSet(sSQL, parameters);
        }


        public DataRow GetById(int Id)
        {
            string sSQL = "SELECT * FROM clinicalcareteam WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id }
            };
            return Client.GetDataRow(sSQL, parameters);
        }

        /// <summary>
        /// Nothing stops the same provider being added twice for a patient, because each call adds
        /// a new row.
        /// </summary>
        public int Insert(int PatientId, int ProviderId)
        {
            string sSQL = "INSERT INTO clinicalcareteam (PatientId, ProviderId, CreateUserId, CreateDate) VALUES (?PatientId, ?ProviderId, ?CreateUserId, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientId", PatientId },
                { "?ProviderId", ProviderId },
                { "?CreateUserId", Client.LoggedUserId }
            };
            
            return Client.Execute(sSQL, parameters);
        }

        public void Update(int Id, int ProviderId)
        {
            // Only the provider changes, while the patient link, creation fields and Deleted flag
            // stay as they are.
            string sSQL = "UPDATE clinicalcareteam SET ProviderId = ?ProviderId WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id },
                { "?ProviderId", ProviderId }
            };
            Client.Execute(sSQL, parameters);
        }
        public void Delete(int Id)
        {
            // This is the same soft delete as for care plans: the row is kept and is only hidden
            // from the patient queries.
            string sSQL = "UPDATE clinicalcareteam SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Id", Id },
                { "?Deleted", true },
                { "?DeletedUserId", Client.LoggedUserId }
            };
            Client.Execute(sSQL, parameters);
        }

    }
}

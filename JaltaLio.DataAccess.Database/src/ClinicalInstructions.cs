/*
 * Stores dated free-text clinical instructions per patient. Each row carries a Deleted flag. The
 * patient-level reads skip flagged rows, and Delete sets the flag, the user and the time rather
 * than removing the row. None of these writes adds an audit-trail entry or touches any other
 * table.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalInstructions : DataAccessObject, IClinicalInstructions
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Dates come back as mm/dd/yyyy text for display. Sorting uses DATE(Date), so entries
            // on the same day order by Id, newest first, rather than by time of day.
            string sql = @"SELECT Id, DATE_FORMAT(Date,'%m/%d/%Y') as Date, ClinicalInstruccion 
                            FROM clinicalinstructions 
                            WHERE Deleted = 0 AND PatientId=?PatientId 
                            ORDER BY DATE(Date) DESC, Id DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            // Unlike the list-view query, this returns all columns and sorts on the full Date
            // value, so same-day rows follow their stored time.
            string sql = "SELECT * FROM clinicalinstructions WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Date Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataRow GetById(int Id)
        {
            // There is no Deleted filter, so a deleted instruction is still returned by id.
            string sql = "SELECT * FROM clinicalinstructions WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Id", Id }
            };

            return Client.GetDataRow(sql, parameters);

        }

        public int Insert(int PatientId, DateTime Date, string ClinicalInstruccion)
        {
            string sql = @"INSERT INTO clinicalinstructions (PatientId, Date, ClinicalInstruccion, CreateUserId, CreateDate) VALUES (?PatientId, ?Date, ?ClinicalInstruccion, ?CreateUserId, NOW())";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", PatientId },
                { "?Date", Date },
                { "?ClinicalInstruccion", ClinicalInstruccion },
                { "?CreateUserId", Client.LoggedUserId }
            };

            // CreateDate is stamped by the server with NOW(). The value Execute returns is handed
            // back as the new id.
            int nPosId = Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

            return nPosId;
        }

        public void Update(int Id, DateTime Date, string ClinicalInstruccion)
        {
            // Only the date and text change; the owning patient and the creation details stay as
            // inserted.
            string sql = @"UPDATE clinicalinstructions 
                            SET Date = ?Date, ClinicalInstruccion = ?ClinicalInstruccion 
                            WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Id", Id },
                { "?Date", Date },
                { "?ClinicalInstruccion", ClinicalInstruccion }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

        }

        public void Delete(int Id)
        {
            // Deleted is bound from true, and DeletedUserId and DeletedDate record who deleted the
            // row and when.
            string sql = "UPDATE clinicalinstructions SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Id", Id },
                { "?Deleted", true },
                { "?DeletedUserId", Client.LoggedUserId }
            };

            Client.Execute(sql, parameters, DataAccessObject.DEFAULT_TIMEOUT);

        }
    }
}

using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// this class encapsulates all database related operations for PatientPrescriptionDownloads entities.
    /// </summary>
    public class PatientPrescriptionDownloads : DataAccessObject, IPatientPrescriptionDownloads
    {
        /// <summary>
        /// for getting PatientPrescriptionDownloads data
        /// </summary>
        /// <returns></returns>
        public DataSet GetByDate()
        {
            // Pending downloads: rows whose DownloadDate is on or before the placeholder date,
            // which the class treats as "not downloaded yet", and whose entry date is within the
            // last 90 days. Older pending rows are never returned.
            string query = "SELECT * FROM patientprescriptiondownloads WHERE DATE(DownloadDate) <= '2000-01-01' AND DATE(EntryDate) > ADDDATE(CURDATE(), INTERVAL -90 DAY)";

            return this.Client.GetDataSet(query);
        }

        /// <summary>
        /// for inserting a PatientPrescriptionDownloads data in database
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="dtEntryDate"></param>
        public void Insert(int nPatientId, DateTime dtEntryDate)
        {
            // Skips the insert only when a row for the same patient and day is still pending. A
            // day that was already downloaded gets a new pending row.
            if (this.exists(nPatientId, dtEntryDate))
                return;

            string strQuery = "INSERT INTO PatientPrescriptionDownloads(PatientId, EntryDate) VALUES (?PatientId, ?EntryDate)";
            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId},
                {"?EntryDate", dtEntryDate}
            };

            this.Client.Execute(strQuery, paramValues);
        }

        /// <summary>
        /// for updating a PatientPrescriptionDownloads data in database
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="dtEntryDate"></param>
        public void Update(int nPatientId, DateTime dtEntryDate)
        {
            // The insert runs first so that a matching row always exists for the UPDATE below to
            // stamp.
            this.Insert(nPatientId, dtEntryDate);

            // Compares only the date part of EntryDate, so every row for that patient and day is
            // stamped, including ones downloaded earlier.
            string strQuery = "UPDATE patientprescriptiondownloads SET DownloadDate = NOW() WHERE PatientId = ?PatientId AND DATE(EntryDate) = ?EntryDate";
            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId},
                {"?EntryDate", dtEntryDate.Date}
            };

            this.Client.Execute(strQuery, paramValues);
        }

        /// <summary>
        /// Gets the min date of the PatientPrescriptionDownloads
        /// </summary>
        /// <returns></returns>
        public DateTime GetMinDate()
        {
            // Falls back to today's server date when the table is empty or holds no entry date.
            DateTime dtMinDate = this.Client.JaltaLioClock.GetServerDateTime().Date;
            string query = "SELECT MIN(EntryDate) as EntryDate FROM PatientPrescriptionDownloads";

            DataRow dr = this.Client.GetDataRow(query);

            if (dr != null)
                if (!dr.IsNull("EntryDate"))
                    dtMinDate = Convert.ToDateTime(dr["EntryDate"]);

            return dtMinDate;
        }

        /// <summary>
        /// Checks if the PatientPrescriptionDownload exists for the provieded patient and entry date
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="dtEntryDate"></param>
        /// <returns></returns>
        private bool exists(int nPatientId, DateTime dtEntryDate)
        {
            // Counts only pending rows, with DownloadDate on or before the placeholder date,
            // matched on the calendar day of EntryDate.
            string strQuery = "SELECT count(*) as count FROM PatientPrescriptionDownloads WHERE PatientId = ?PatientId AND DATE(EntryDate) = ?EntryDate AND DATE(DownloadDate) <= '2000-01-01'";
            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?EntryDate", dtEntryDate.Date }
            };

            int nCount = this.Client.GetValue<int>(strQuery, paramValues);
            return nCount > 0;
        }
    }
}

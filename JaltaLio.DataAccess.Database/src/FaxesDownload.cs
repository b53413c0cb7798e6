/*
 * Tracks received faxes in the faxesdownload table through two flags, Downloaded and Processed.
 * InsertNewFaxes records fax ids from an incoming DataTable that are not stored yet, and
 * GetPending and GetNotProcessedNotDownloaded list rows still to download. Update and
 * UpdateDownloaded set the Downloaded flag (Update also the file name), GetNotProcessed and
 * GetNotProcessedByFaxDownloadId return rows awaiting processing, and UpdateProcessed sets
 * Processed. Rows are matched by the string FaxId on insert and by the numeric FaxDownloadId
 * afterwards.
 */
using System.Data;
using System.Collections.Generic;
using System;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class FaxesDownload : DataAccessObject, IFaxesDownload
    {
        /// <summary>
        /// Inserts download fax
        /// </summary>
        /// <param name="strFaxId">Fax Id</param>
        /// <param name="dtReceivedDate">Received date</param>
        /// <param name="strSendingFax">Sending fax number</param>
        /// <returns>Number of rows affected</returns>
        public int Insert(string strFaxId, DateTime dtReceivedDate, string strSendingFax)
        {
            // Only the fax id, received time and sending number are written; FileName, Downloaded
            // and Processed are not set by this call.
            string strSQL = "INSERT INTO faxesdownload(FaxId, ReceivedDate, SendingFax) VALUES(?FaxId, ?ReceivedDate, ?SendingFax)";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxId", strFaxId},
                {"?ReceivedDate", dtReceivedDate},
                {"?SendingFax", strSendingFax}
            };
            return Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates the given fax download
        /// </summary>
        /// <param name="nFaxDownloadId">Fax download ID</param>
        /// <param name="strFileName">File name</param>
        /// <param name="bDownloaded">Downloaded check</param>
        public void Update(int nFaxDownloadId, string strFileName, bool bDownloaded)
        {
            // Sets the file name and the Downloaded flag together, so a row becomes visible to
            // GetNotProcessed once bDownloaded is true and Processed is still false.
            string strSQL = "UPDATE faxesdownload SET FileName=?FileName, Downloaded=?Downloaded WHERE FaxDownloadId=?FaxDownloadId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxDownloadId", nFaxDownloadId},
                {"?FileName", strFileName},
                {"?Downloaded", bDownloaded}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Updates if given fax download was processed or not
        /// </summary>
        /// <param name="nFaxDownloadId">Fax download ID</param>
        /// <param name="bProcessed">Processed</param>
        public void UpdateProcessed(int nFaxDownloadId, bool bProcessed)
        {
            string strSQL = "UPDATE faxesdownload SET Processed=?Processed WHERE FaxDownloadId=?FaxDownloadId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxDownloadId", nFaxDownloadId},
                {"?Processed", bProcessed}
            };
            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Gets all fax downloads not processed and all downloaded already
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetNotProcessed()
        {
            // Returns only rows that are downloaded and not processed. An empty FileName falls
            // back to the FaxId: FaxId 'A1' with FileName '' comes back as FileName 'A1'.
            string strSQL = "SELECT FaxId, CASE WHEN FileName = '' THEN FaxId ELSE FileName END As FileName, ReceivedDate, FaxDownloadId FROM faxesdownload WHERE NOT Processed AND Downloaded;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Gets the given fax download if not processed
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetNotProcessedByFaxDownloadId(int nFaxDownloadId)
        {
            // Returns an empty set once the row is marked processed or the id is unknown.
            string strSQL = "SELECT * FROM faxesdownload WHERE NOT Processed AND FaxDownloadId = ?FaxDownloadId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxDownloadId", nFaxDownloadId}
            };
            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Returns all fax downloads not downloaded
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetPending()
        {
            // Not filtered on Processed, unlike GetNotProcessedNotDownloaded, and not limited in
            // count.
            string strSQL = "SELECT * FROM faxesdownload WHERE NOT Downloaded";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Returns if fax download exists by fax Id
        /// </summary>
        /// <param name="nFaxId">Fax Id</param>
        /// <returns>Boolean</returns>
        public bool ExistsByFaxId(string nFaxId)
        {
            // Takes the fax id as a string; any matching row, whatever its flags, counts as
            // existing.
            string strSQL = "SELECT * FROM faxesdownload WHERE FaxId=?FaxId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxId", nFaxId}
            };
            return Client.GetDataRow(strSQL, parameters) != null;
        }

        /// <summary>
        /// Expects FaxID, ReceivedTime and SendingFax columns. Each row is checked just before its
        /// insert, so an id already stored, or repeated earlier in the same table, is skipped
        /// rather than inserted twice.
        /// </summary>
        public void InsertNewFaxes(DataTable dataTable)
        {
            foreach (DataRow dr in dataTable.Rows)
            {
                if (!ExistsByFaxId(Convert.ToString(dr["FaxID"])))
                    Insert(Convert.ToString(dr["FaxID"]), Convert.ToDateTime(dr["ReceivedTime"]), Convert.ToString(dr["SendingFax"]));
            }
        }

        public void UpdateDownloaded(int nFaxDownloadId, bool bDownloaded)
        {
            // Changes only the flag and leaves FileName as it was.
            string strSQL = "UPDATE faxesdownload SET Downloaded = ?Downloaded WHERE FaxDownloadId = ?FaxDownloadId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?FaxDownloadId", nFaxDownloadId},
                {"?Downloaded", bDownloaded}
            };
            Client.Execute(strSQL, parameters);
        }

        public DataSet GetNotProcessedNotDownloaded()
        {
            // Returns at most 10 rows, newest ReceivedDate first, and skips any FaxId containing a
            // hyphen; FileName falls back to FaxId as in GetNotProcessed.
            string strSQL = @"SELECT FaxId, CASE WHEN FileName = '' THEN FaxId ELSE FileName END As FileName, ReceivedDate, FaxDownloadId 
                            FROM faxesdownload WHERE NOT Processed AND NOT Downloaded AND INSTR(FaxId, '-') = 0
                            ORDER BY ReceivedDate DESC LIMIT 10;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return Client.GetDataSet(strSQL, parameters);
        }
    }
}

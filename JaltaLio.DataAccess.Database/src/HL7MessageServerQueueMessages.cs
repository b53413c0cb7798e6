using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Access methods for the HL7MessageServerQueueMessages table.
    /// </summary>
    public class HL7MessageServerQueueMessages : DataAccessObject, IHL7MessageServerQueueMessages
    {
        /// <summary>
        /// Gets the count of rows where HL7MessageServers.ServiceType = 9 and HL7MessageServerQueueMessages.LastUpdated &gt; HiddenDate.
        /// </summary>
        /// <returns></returns>
        public Int32 CountMyJaltaLioDownloadedPatients()
        {
            // Only service type 9 servers are counted, and an entry counts again once LastUpdated
            // moves past its HiddenDate, so a hidden entry reappears after a newer download
            // touches it.
            return this.Client.GetValue<Int32>(@"
                SELECT COUNT(*) AS Count
                FROM HL7MessageServers 
                    INNER JOIN HL7MessageServerQueueMessages ON HL7MessageServers.HL7MessageServerId = HL7MessageServerQueueMessages.HL7MessageServerId
                WHERE HL7MessageServers.ServiceType = 9 
                    AND HL7MessageServerQueueMessages.LastUpdated > HiddenDate;");
        }

        /// <summary>
        /// Get a DataSet containing all patients downloaded in a previous install of MyJaltaLio.
        /// </summary>
        /// <returns></returns>
        public DataSet GetMyJaltaLioDownloadedPatients()
        {
            // Patients and PatientPersonalInfo are left-joined, so a queue entry with no matching
            // patient still appears with null name and DOB; CONCAT returns null when any part
            // is null, so a missing middle initial is replaced with an empty string.
            return this.Client.GetDataSet(@"
                SELECT
                    HL7MessageServerQueueMessages.QueueMessageId, 
                    CONCAT(Patients.LastName, ', ', Patients.FirstName, ' ', IFNULL(PatientPersonalInfo.MiddleInitial, '')) AS PatientName,
                    Patients.DOB, 
                    DATE_FORMAT(HL7MessageServerQueueMessages.LastUpdated, '%m-%d-%Y %h:%i %p') AS LastUpdated,
                    Patients.PatientId AS Tag2
                FROM HL7MessageServers 
                    INNER JOIN HL7MessageServerQueueMessages ON HL7MessageServers.HL7MessageServerId = HL7MessageServerQueueMessages.HL7MessageServerId
                    LEFT JOIN Patients ON Patients.PatientId = HL7MessageServerQueueMessages.PatientId
                    LEFT JOIN PatientPersonalInfo ON PatientPersonalInfo.PatientId = patients.PatientId
                WHERE HL7MessageServers.ServiceType = 9 
                    AND HL7MessageServerQueueMessages.LastUpdated > HiddenDate;");
        }

        /// <summary>
        /// Downloads all patients from MyJaltaLio, then queries for the most recent Queue Message Id for the given patient.
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public DataRow GetMyJaltaLioDownloadedPatientByPatientId(Int32 nPatientId, Int32 nHL7MessageServerId)
        {
            // The download runs before the lookup so that the returned row reflects the latest
            // data; both the practice id and the last-download time are read from this server's
            // row, so a null in either column makes Convert throw here.
            DataRow hl7MessageServer = Client.HL7MessageServers.GetById(nHL7MessageServerId);
            Int32 nMyJaltaLioPracticeId = Convert.ToInt32(hl7MessageServer["MyJaltaLioPracticeId"]);
            DateTime dtMyJaltaLioLastPatientsDownload = Convert.ToDateTime(hl7MessageServer["MyJaltaLioLastPatientsDownload"]);

            // The download is given this server's own id, so this call may insert or update queue
            // entries before the query below runs.
            Client.MyJaltaLio.DownloadPatients(nMyJaltaLioPracticeId, dtMyJaltaLioLastPatientsDownload, nHL7MessageServerId);

            // get the queue message for this patient
            return Client.GetDataRow(@"
                SELECT HL7MessageServerQueueMessages.QueueMessageId
                FROM HL7MessageServerQueueMessages
                    INNER JOIN HL7MessageServers ON HL7MessageServers.Hl7MessageServerId = HL7MessageServerQueueMessages.Hl7MessageServerId
                WHERE HL7MessageServerQueueMessages.PatientId = ?PatientId 
                    AND HL7MessageServers.ServiceType = 9 
                    AND HL7MessageServers.Disabled = 0 
                ORDER BY HL7MessageServerQueueMessages.CreateDate DESC;", new Dictionary<String, Object>()
                {
                    { "?PatientId", nPatientId }
                });
        }

        /// <summary>
        /// Gets the StorageId by looking for the given Queue Message Id.
        /// </summary>
        /// <param name="nQueueMessageId">References HL7MessageServerQueueMessages.QueueMessageId.</param>
        /// <returns>Id in the Storage of JaltaLio.Storage.</returns>
        public Int32 GetStorageIdById(Int32 nQueueMessageId)
        {
            // The storage lookup is keyed on this table's QueueMessageId and StorageId columns,
            // with "txt" as the file type for stored message files.
            return Client.Storage.GetStorageIdBy("HL7MessageServerQueueMessages", "QueueMessageId", nQueueMessageId, "StorageId", "HL7MessageServerQueueMessages", true, "txt", null);
        }

        /// <summary>
        /// Attempts to get an existing queue message.
        /// </summary>
        /// <param name="nHL7MessageServerId"></param>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public Int32 GetIdByHL7MessageServerIdAndPatientId(Int32 nHL7MessageServerId, Int32 nPatientId)
        {
            // MAX returns the newest entry when one patient has several on the same server, and
            // returns NULL when there are none; how GetValue turns that NULL into an Int32 decides
            // what callers see for "not found".
            return this.Client.GetValue<Int32>("SELECT MAX(QueueMessageId) FROM Hl7MessageServerQueueMessages WHERE HL7MessageServerId = ?HL7MessageServerId AND PatientId = ?PatientId;", new Dictionary<string, object>
            {
                { "?HL7MessageServerId" , nHL7MessageServerId },
                { "?PatientId", nPatientId }
            });
        }

        /// <summary>
        /// Inserts a new queue message to download this patient from this server.
        /// </summary>
        /// <param name="nHl7MessageServerId"></param>
        /// <param name="iPatientID"></param>
        /// <param name="strPatientFirstName"></param>
        /// <param name="strPatientLastName"></param>
        /// <param name="dtPatientDob"></param>
        /// <param name="dtLastUpdated">The time this queue message was last updated for download.</param>
        /// <returns>The new Queue Message Id of the inserted queue message.</returns>
        public Int32 Insert(Int32 nHl7MessageServerId, Int32 iPatientID, String strPatientFirstName, String strPatientLastName, DateTime dtPatientDob, DateTime dtLastUpdated)
        {
            // The return value of Execute is passed back as the new queue message id. ApptDate
            // gets a fixed placeholder, and MessageText2 starts empty so the row is left out of
            // GetAllIdsWithMessageText2.
            Int32 nQueueMessageId = this.Client.Execute(@"
                INSERT INTO Hl7MessageServerQueueMessages
					 (Hl7MessageServerId,  CreateDate,  PatientID,PatientFirstName,  PatientLastName,  PatientDob,  ApptDate,  MessageText2, LastUpdated)
				VALUES
                    (?Hl7MessageServerId, NOW(), ?PatientID, ?PatientFirstName, ?PatientLastName, ?PatientDob, '1900-01-01', '', ?LastUpdated);", new Dictionary<String, Object>()
                    {
                        { "?Hl7MessageServerId", nHl7MessageServerId },
                        { "?PatientID", iPatientID },
                        { "?PatientFirstName", strPatientFirstName },
                        { "?PatientLastName", strPatientLastName },
                        { "?PatientDob", dtPatientDob },
                        { "?LastUpdated", dtLastUpdated }
                    });

            // update the total messages handled by this HL7MessageServer
            Client.HL7MessageServers.UpdateTotalMessagesById(nHl7MessageServerId, 1);
            
            // The server's total is bumped by one after every insert, even when the insert
            // re-downloads a patient who already has a queue entry.
            return nQueueMessageId;
        }

        /// <summary>
        /// Updates an existing queue message with a new LastUpdated date.
        /// </summary>
        /// <param name="nQueueMessageId"></param>
        /// <param name="dtLastUpdated"></param>
        public void Update(Int32 nQueueMessageId, DateTime dtLastUpdated)
        {
            // Clearing MessageText2 along with the new LastUpdated drops any stale payload, and
            // moving LastUpdated forward can push the entry past its HiddenDate so it shows in the
            // downloaded lists again.
            this.Client.Execute("UPDATE Hl7MessageServerQueueMessages SET messagetext2 = '', LastUpdated = ?LastUpdated WHERE QueueMessageId = ?QueueMessageId;", new Dictionary<String, Object>()
            {
                { "?LastUpdated", dtLastUpdated },
                { "?QueueMessageId", nQueueMessageId }
            });
        }

        /// <summary>
        /// Sets the hidden date for the given message to the current time.
        /// </summary>
        /// <param name="nQueueMessageId"></param>
        public void UpdateHiddenDateById(Int32 nQueueMessageId)
        {
            // NOW() uses the database server's clock, which is the same clock the list queries
            // compare LastUpdated against.
            Client.Execute("UPDATE HL7MessageServerQueueMessages SET HiddenDate = NOW() WHERE QueueMessageId = ?QueueMessageId", new Dictionary<String, Object>()
            {
                { "?QueueMessageId", nQueueMessageId }
            });
        }

        /// <summary>
        /// Deletes the row in HL7MessageServerQueueMessages table that matches the given parameters.
        /// </summary>
        /// <param name="nserverid"></param>
        /// <param name="nqueuemessageid"></param>
        public void DeleteByMessageServerIdAndQueueMessageId(Int32 nserverid, int nqueuemessageid)
        {
            // The stored file is removed first because its id is found through this row; once the
            // row is deleted the file can no longer be located.
            Int32 nStorageId = GetStorageIdById(nqueuemessageid);
            // A non-positive id means no stored file, so only the row is deleted.
            if (nStorageId > 0)
            {
                Client.Storage.Remove(nStorageId);
            }

            // Matching on the server id as well means a queue id belonging to another server
            // deletes no row, but its stored file has already been removed above.
            this.Client.Execute(@"
                DELETE FROM hl7messageserverqueuemessages 
                WHERE hl7messageserverid=?hl7messageserverid 
                    AND queuemessageid=?queuemessageid;", new Dictionary<String, Object>()
                    {
                        { "?hl7messageserverid", nserverid },
                        { "?queuemessageid", nqueuemessageid }
                    });
        }

        /// <summary>
        /// Gets a DataSet of all QueueMessageId that have MessageText2 != ''
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllIdsWithMessageText2()
        {
            String strSQL = "SELECT QueueMessageId FROM HL7MessageServerQueueMessages WHERE MessageText2 != ''";

            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Gets the MessageText2 by nQueueMessageId.
        /// </summary>
        /// <param name="nQueueMessageId"></param>
        /// <returns></returns>
        public Byte[] GetMessageText2ById(Int32 nQueueMessageId)
        {
            String strSQL = "SELECT MessageText2 FROM Hl7MessageServerQueueMessages WHERE QueueMessageId = ?nQueueMessageId;";

            Dictionary<String, Object> sqlParameters = new Dictionary<String, Object>()
            {
                { "?nQueueMessageId", nQueueMessageId }
            };

            // The blob is read as a string and re-encoded as ASCII, so any byte outside 0–127
            // comes back as '?'.
            String strEncoded = Client.GetValue<String>(strSQL, sqlParameters);

            // we have treated this property as a string up until now even though it is declared in the database as a blob type
            return Encoding.ASCII.GetBytes(strEncoded);
        }

        /// <summary>
        /// Updates the MessageText2 to equal an empty string by ID.
        /// </summary>
        /// <param name="nQueueMessageId"></param>
        public void DeleteMessageText2ById(Int32 nQueueMessageId)
        {
            // The row is kept and only its payload is blanked, which takes it out of
            // GetAllIdsWithMessageText2.
            String strSQL = "UPDATE Hl7MessageServerQueueMessages SET MessageText2 = '' WHERE QueueMessageId = ?nQueueMessageId;";

            Dictionary<String, Object> sqlParameters = new Dictionary<string, object>
            {
                { "?nQueueMessageId", nQueueMessageId }
            };

            Client.Execute(strSQL, sqlParameters);
        }
    }
}

/*
 * Stores and reads records of processed HL7 messages per server. Insert is the write path: it
 * calls DeleteAfterDay to prune that server's old rows by its removeprocessedmessage settings,
 * then adds the row, updates the patient's MyJaltaLioId and bumps the server's total through
 * Client.HL7MessageServers. The read side lists rows by date range, by single day, or by date
 * range for enabled type 10 servers (GetPelraToMessagesSent) and type 11 servers
 * (GetPelraToMessagesReceived). The MessageText helpers find, read and clear stored text.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Data;
    using System.Text;
    using System.Collections.Generic;

    public class HL7MessageServerProcessedMessages : DataAccessObject, IHL7MessageServerProcessedMessages
    {
        public DataSet Get(int hl7messageserverid, DateTime dtStart, DateTime dtEnd)
        {
            // BETWEEN compares full datetimes here, with no .Date applied, so the times in dtStart
            // and dtEnd count: an end at midnight leaves out the rest of that day. Both bounds are
            // inclusive.
            string strSQL = @"SELECT * FROM hl7messageserverprocessedmessages WHERE hl7messageserverid = ?hl7messageserverid AND createdate BETWEEN ?dtDateStart AND ?dtDateEnd ORDER BY processedmessageid;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?hl7messageserverid", hl7messageserverid },
                { "?dtDateStart", dtStart },
                { "?dtDateEnd", dtEnd }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        public DataSet GetForListView(int hl7messageserverid, DateTime dtDate)
        {
            // DATE(createdate) is compared with dtDate as passed, with no .Date applied, so a
            // value whose time of day is not midnight matches no rows.
            string strSQL = @"SELECT processedmessageid, createdate, messagetext FROM hl7messageserverprocessedmessages WHERE hl7messageserverid = ?hl7messageserverid AND DATE(createdate) = ?dtDate ORDER BY createdate DESC;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?hl7messageserverid", hl7messageserverid },
                { "?dtDate", dtDate }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        public DataRow GetById(Int32 nProcessedMessageId)
        {
            string strSQL = "SELECT * FROM Hl7MessageServerProcessedMessages WHERE ProcessedMessageId = ?ProcessedMessageId;";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?ProcessedMessageId", nProcessedMessageId }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        public DataSet GetPelraToMessagesSent(DateTime dtStart, DateTime dtEnd)
        {
            // Differs from GetPelraToMessagesReceived only in ServiceType 10. Whole days are
            // matched at both ends, and at most the oldest 100 rows are returned.
            string strSQL = @"SELECT ProcMsgs.ProcessedMessageId, ProcMsgs.CreateDate, ProcMsgs.MessageText
                                FROM Hl7MessageServerProcessedMessages AS ProcMsgs
                                    INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = ProcMsgs.Hl7MessageServerId
                                WHERE Servers.ServiceType = 10 AND Servers.Disabled = 0 AND DATE(ProcMsgs.CreateDate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd)
                                ORDER BY ProcMsgs.CreateDate ASC
                                LIMIT 100";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?DateStart", dtStart.Date },
                { "?DateEnd", dtEnd.Date }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        public DataSet GetPelraToMessagesReceived(DateTime dtStart, DateTime dtEnd)
        {
            // Same query with ServiceType 11.
            string strSQL = @"SELECT ProcMsgs.ProcessedMessageId, ProcMsgs.CreateDate, ProcMsgs.MessageText
                                FROM Hl7MessageServerProcessedMessages AS ProcMsgs
                                    INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = ProcMsgs.Hl7MessageServerId
                                WHERE Servers.ServiceType = 11 AND Servers.Disabled = 0 AND DATE(ProcMsgs.CreateDate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd)
                                ORDER BY ProcMsgs.CreateDate ASC
                                LIMIT 100";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?DateStart", dtStart.Date },
                { "?DateEnd", dtEnd.Date }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        public Int32 GetStorageIdById(Int32 nProcessedMessageId)
        {
            return Client.Storage.GetStorageIdBy("HL7MessageServerProcessedMessages", "ProcessedMessageId", nProcessedMessageId, "StorageId", "HL7MessageServerProcessedMessages", true, "txt");
        }

        public DataSet GetAllIdsWithMessageText()
        {
            // The != '' test also skips rows whose MessageText is NULL.
            string strSQL = @"SELECT ProcessedMessageId FROM Hl7MessageServerProcessedMessages WHERE MessageText != ''";

            return Client.GetDataSet(strSQL, null, 500);
        }

        public byte[] GetMessageTextById(Int32 nProcessedMessageId)
        {
            string strCommand = @"SELECT MessageText FROM Hl7MessageServerProcessedMessages WHERE ProcessedMessageId = ?nProcessedMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nProcessedMessageId", nProcessedMessageId }
            };

            string strResult = Client.GetValue<string>(strCommand, parameters);

            // Returns UTF-8 bytes, so characters outside ASCII survive the conversion.
            return Encoding.UTF8.GetBytes(strResult);
        }

        public void DeleteMessageTextById(Int32 nProcessedMessageId)
        {
            // Blanks the text instead of removing the row, which takes the row out of
            // GetAllIdsWithMessageText.
            string strCommand = @"UPDATE Hl7MessageServerProcessedMessages SET MessageText = '' WHERE ProcessedMessageId = ?nProcessedMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nProcessedMessageId", nProcessedMessageId }
            };

            Client.Execute(strCommand, parameters);
        }

        /// <summary>
        /// Prunes old rows first, then inserts a row without message text and sets the patient's
        /// MyJaltaLioId. Finally it adds one to the server's message total.
        /// </summary>
        public Int32 Insert(Int32 nHl7MessageServerId, Int32 nPatientId, Int32 nMyJaltaLioId)
        {
            // Pruning runs before the insert, so the new row, dated NOW(), is never removed by
            // this call.
            DeleteAfterDay(nHl7MessageServerId);

            string strSQL = @"INSERT INTO Hl7MessageServerProcessedMessages (Hl7MessageServerId,  CreateDate) VALUES (?Hl7MessageServerId, NOW());";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?Hl7MessageServerId", nHl7MessageServerId }
            };

            // result holds what Client.Execute returns for this insert and is the method's return
            // value. The later patient and total updates do not change it.
            int result = Client.Execute(strSQL, parameters);

            // The patient update is a separate statement keyed only by nPatientId; a patient id
            // with no matching row changes nothing.
            strSQL = "UPDATE patients SET MyJaltaLioId = ?MyJaltaLioId WHERE patientId = ?patientId;";

            parameters = new Dictionary<string, Object>() {
                { "?MyJaltaLioId", nMyJaltaLioId },
                { "?patientId", nPatientId }
            };

            Client.Execute(strSQL, parameters);

            Client.HL7MessageServers.UpdateTotalMessagesById(nHl7MessageServerId, 1);

            return result;
        }

        public void DeleteAfterDay(Int32 nHl7MessageServerId)
        {
            // Defaults of false and 0 mean nothing is deleted when the server row is missing.
            bool bRemoveProcessedMessage = false;
            int nRemoveProcessedMessageAfterDays = 0;

            DataRow dtRow = Client.HL7MessageServers.GetById(nHl7MessageServerId);

            if (dtRow != null)
            {
                bRemoveProcessedMessage = Convert.ToBoolean(dtRow["removeprocessedmessage"]);
                nRemoveProcessedMessageAfterDays = Convert.ToInt32(dtRow["removeprocessedmessageafterdays"]);
            }

            // Both the flag and a positive day count are needed. With the flag on and 30 days,
            // rows whose createdate plus 30 days is at or before SYSDATE() go, so a row created
            // exactly 30 days ago is removed. A count of 0 or less deletes nothing even with the
            // flag on.
            if (bRemoveProcessedMessage && nRemoveProcessedMessageAfterDays > 0)
            {
                // Only rows of this server are removed; other servers keep their rows under their
                // own settings.
                string strSQL = @"DELETE FROM Hl7MessageServerProcessedMessages WHERE Hl7MessageServerId = ?Hl7MessageServerId AND DATE_ADD(createdate, INTERVAL ?RemoveProcessedMessageAfterDays DAY) <= SYSDATE();";

                Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                    { "?Hl7MessageServerId", nHl7MessageServerId },
                    { "?RemoveProcessedMessageAfterDays", nRemoveProcessedMessageAfterDays }
                };

                Client.Execute(strSQL, parameters);
            }
        }
    }
}

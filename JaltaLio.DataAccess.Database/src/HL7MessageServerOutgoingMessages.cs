/*
 * Queues outgoing HL7 messages and reads them back: one insert, one row by id, a listing and a
 * count for enabled type 10 servers, and a storage-id lookup. The listing and the count share the
 * same join and server filter. A message counted as older than a minute therefore also qualifies
 * for the listing, though the listing stops at 100 rows.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Data;

    public class HL7MessageServerOutgoingMessages : DataAccessObject, IHL7MessageServerOutgoingMessages
    {
        public Int32 Insert(Int32 hl7messageserverid, String messagetext)
        {
            // SUBSTRING is 1-based, so only the first 80 characters are stored: a 200-character
            // message keeps characters 1 to 80. CreateDate comes from the database clock.
            string strSQL = @"INSERT INTO hl7messageserveroutgoingmessages (hl7messageserverid, createdate, messagetext) VALUES (?hl7messageserverid, NOW(), SUBSTRING(?messagetext, 1, 80));";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?hl7messageserverid", hl7messageserverid },
                { "?messagetext", messagetext }
            };

            return Client.Execute(strSQL, parameters);
        }

        public DataRow GetById(Int32 nOutgoingMessageId)
        {
            string strSQL = "SELECT * FROM Hl7MessageServerOutgoingMessages WHERE OutgoingMessageId = ?OutgoingMessageId;";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?OutgoingMessageId", nOutgoingMessageId }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        public DataSet GetPelraToMessages()
        {
            // The text is cut to its first 100 characters, and '...' is appended to every row,
            // even one shorter than that.
            string strSQL = @"SELECT OutMsgs.OutgoingMessageId, OutMsgs.CreateDate, CONCAT(SUBSTR(OutMsgs.MessageText, 1, 100), '...') AS MessageText
                                FROM Hl7MessageServerOutgoingMessages AS OutMsgs
                                    INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = OutMsgs.Hl7MessageServerId
                                WHERE Servers.ServiceType = 10 AND Servers.Disabled = 0
                                ORDER BY OutMsgs.CreateDate ASC LIMIT 100;";

            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Counts queued messages older than one minute on enabled type 10 servers.
        /// </summary>
        public Int32 CountPelraToMessagesOlderThanOneMinute()
        {
            // The cutoff uses the database clock and a strict <, so a message exactly one minute
            // old is not counted yet.
            string strSQL = @"SELECT COUNT(OutMsgs.OutgoingMessageId) AS Total 
                                FROM Hl7MessageServerOutgoingMessages AS OutMsgs
                                    INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = OutMsgs.Hl7MessageServerId
                                WHERE Servers.ServiceType = 10 AND Servers.Disabled = 0 AND OutMsgs.CreateDate < NOW() - INTERVAL 1 MINUTE;";

            return Client.GetValue<Int32>(strSQL);
        }

        public Int32 GetStorageIdById(Int32 nOutgoingMessageId)
        {
            return Client.Storage.GetStorageIdBy("HL7MessageServerOutgoingMessages", "OutgoingMessageId", nOutgoingMessageId, "StorageId", "HL7MessageServerOutgoingMessages", true, "txt");
        }
    }
}

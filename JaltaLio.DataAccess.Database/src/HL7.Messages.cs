/*
 * Writes and reads the HL7.Messages and HL7.MessageResponses rows that CreateMessage and
 * CreateResponse store alongside the text files. A new message starts with Processed 0, and
 * UpdateMessageProcessed marks it once it has been answered.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Generic;

using JaltaLio.HL7.Default.Incoming;

namespace JaltaLio.DataAccess.Database
{
    public partial class HL7
    {
        private int InsertMessage(DateTime dtCreateDate, int nSenderPracticeId, int nReceiverPracticeId)
        {
            string strQuery =
           @"
                INSERT INTO HL7.Messages (CreateDate, Processed, SenderPracticeId, ReceiverPracticeId) values (?CreateDate, 0, ?SenderPracticeId, ?ReceiverPracticeId)
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?CreateDate", dtCreateDate}, {"?SenderPracticeId", nSenderPracticeId}, {"?ReceiverPracticeId", nReceiverPracticeId}
            };

            // CreateMessage uses this return value as the new message id and as the file name.
            return Client.Execute(strQuery, parameters);
        }
        private void UpdateMessageProcessed(int nId, bool bProcessed)
        {
            string strQuery =
            @"
                UPDATE HL7.Messages SET Processed = ?Processed WHERE Id = ?id
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Processed", bProcessed}, {"?id", nId}
            };

            Client.Execute(strQuery, parameters);
        }
        
        /// <summary>
        /// Returns all columns, including the ReceiverPracticeId, Processed and CreateDate values
        /// that CreateResponse checks.
        /// </summary>
        private DataRow GetMessageById(int nid)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.Messages WHERE Id = ?Id
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Id", nid}
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// Deletes messages whose CreateDate is more than nDays whole days before now. With 30, a
        /// message 30 days old stays and one 31 days old is removed.
        /// </summary>
        public void DeleteMessagesOlderThan(int nDays)
        {
            string strQuery =
            @"DELETE FROM HL7.Messages WHERE DATEDIFF(Now(), CreateDate) > ?Days";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Days", nDays}
            };

            Client.Execute(strQuery, parameters, 1800);
        }
        private int InsertMessageResponse(int nMessageId, string strResponseText)
        {
            string strQuery =
           @"
                INSERT INTO HL7.MessageResponses (MessageId, ResponseText) values (?MessageId, ?ResponseText)
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MessageId", nMessageId}, {"?ResponseText", strResponseText}
            };

            // CreateResponse uses this return value as the response id and file name.
            return Client.Execute(strQuery, parameters);
        }

    }
}

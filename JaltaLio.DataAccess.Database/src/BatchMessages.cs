/*
 * Stores scheduled batch messages, each an email or an SMS built from a document template. Status
 * moves from 'Not Started' through 'Sending' to 'Completed', 'Error' or 'Cancelled'. Insert
 * creates a batch as 'Not Started', and GetByToday picks due batches still open for sending.
 * Per-patient outcomes live in BatchMessageDetails, which GetCountByBatchMessageId and
 * GetSmsPendingToSend aggregate. Cancel sets both the status and CancelUserId, and the
 * cancellation checks read the CancelUserId > 0 test.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BatchMessages : DataAccessObject, IBatchMessages
    {
        public DataSet GetByAnyDate()
        {
            // A type of 0 is shown as Email and every other value as SMS.
            const string sql = @"SELECT batchmessageid, entrydate, startdate, documenttemplatename, subject, IF(type = 0, 'Email', 'SMS') AS type, status FROM batchmessages ORDER BY startdate;";

            return Client.GetDataSet(sql);
        }

        public DataSet GetByToday(DateTime dt)
        {
            // Returns batches whose start time has passed, including overdue ones, as long as
            // their status is still open; finished and cancelled batches are left out.
            const string sql = @"SELECT BatchMessages.BatchMessageId, BatchMessages.CreateUserId, BatchMessages.Subject,
                            BatchMessages.Type, BatchMessages.Message, DocumentTemplateId
                        FROM BatchMessages
                        WHERE StartDate <= ?dt
                            AND BatchMessages.Status IN ('Not Started', 'Sending')";

            var parameters = new Dictionary<string, object> { { "?dt", dt } };
            return Client.GetDataSet(sql, parameters);
        }

        public DataSet GetByStartDateEndDate(DateTime dtStart, DateTime dtEnd)
        {
            // DATE() drops the time from startdate, so with midnight bounds every batch starting
            // on either end day is included.
            const string sql = @"SELECT batchmessageid, entrydate, startdate, documenttemplatename, subject, IF(type = 0, 'Email', 'SMS') AS type, status FROM batchmessages WHERE DATE(startdate) BETWEEN ?dtStart AND ?dtEnd ORDER BY startdate;";

            var parameters = new Dictionary<string, object> { { "?dtStart", dtStart }, { "?dtEnd", dtEnd } };

            return Client.GetDataSet(sql, parameters);
        }

        public DataRow GetById(int nBatchMessageId)
        {
            const string sql = @"SELECT startdate, documenttemplatename, subject, type, DocumentTemplateId, StorageId FROM batchmessages WHERE batchmessageid = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };

            return Client.GetDataRow(sql, parameters);
        }

        public bool IsCancelledById(int nBatchMessageId)
        {
            // A batch counts as cancelled when CancelUserId is above 0, which Cancel sets to the
            // logged user.
            const string sql = @"SELECT IF(BatchMessages.CancelUserId > 0, 1, 0) AS Cancelled FROM BatchMessages WHERE BatchMessageId = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };

            return Client.GetValue<bool>(sql, parameters);
        }

        public void GetCountByBatchMessageId(int nBatchMessageId, out int nPendings, out int nErrors, out bool bBatchCancelled)
        {
            // These defaults are what the caller gets when no row comes back.
            nPendings = 0;
            nErrors = 0;
            bBatchCancelled = false;

            // Each SUM adds up true comparisons as 1, so details that are completed, failed,
            // pending and pending give Pendings 2 and Errors 1. Without GROUP BY, the query
            // returns one row even when the batch has no details. In that case the sums are NULL,
            // IFNULL turns them to 0, and BatchCancelled reads 0.
            const string sql = @"SELECT IF(BatchMessages.CancelUserId > 0, 1, 0) AS BatchCancelled,
                            IFNULL(SUM(Completed = 0 AND Error = 0), 0) AS Pendings,
                            IFNULL(SUM(Error = 1), 0) AS Errors
                          FROM BatchMessageDetails
                          LEFT JOIN BatchMessages ON (BatchMessages.BatchMessageId = BatchMessageDetails.BatchMessageId)
                          WHERE BatchMessageDetails.BatchMessageId = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };
            var dr = Client.GetDataRow(sql, parameters);
            if (dr != null)
            {
                nPendings = Convert.ToInt32(dr["Pendings"]);
                nErrors = Convert.ToInt32(dr["Errors"]);
                bBatchCancelled = Convert.ToBoolean(dr["BatchCancelled"]);
            }
        }

        public int GetStorageIdById(int nBatchMessageId)
        {
            // Hands Client.Storage the table, key column, id and storage column, together with the
            // prefix, the encryption flag and the file extension to use.
            return Client.Storage.GetStorageIdBy(
                tableName: "BatchMessages",
                nameIdColumn: "BatchMessageId",
                nValueId: nBatchMessageId,
                columnToGet: "StorageId",
                prefix: "BatchMessages",
                encrypted: true,
                fileExtension: "rtf");
        }

        public int Insert(DateTime dtStart, string strSubject, int nTemplateId, string strTemplateName, bool bType)
        {
            // bType goes into type, which the other queries read as 0 for Email and 1 for SMS, so
            // false means Email and true means SMS. The creating user comes from
            // Client.LoggedUserId.
            const string sql = @"INSERT INTO BatchMessages (entrydate, startdate, createuserid, subject, documenttemplateid, documenttemplatename, type, status) VALUES (NOW(), ?dtStart, ?userId, ?subject, ?nTemplateId, ?templateName, ?bType, 'Not Started')";

            var parameters = new Dictionary<string, object> {
                {"?dtStart", dtStart},
                {"?userId", Client.LoggedUserId},
                {"?subject", strSubject},
                {"?nTemplateId", nTemplateId},
                {"?templateName", strTemplateName},
                {"?bType", bType}
            };

            return Client.Execute(sql, parameters);
        }

        public void Cancel(int nBatchMessageId)
        {
            // Leaves the detail rows as they are. Because CancelUserId is now set,
            // UpdateStatusByBatchMessageId stops changing this batch's status.
            const string sql = @"UPDATE BatchMessages SET status = 'Cancelled', CancelUserId = ?nCancelUserId Where batchmessageid = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nCancelUserId", Client.LoggedUserId }, { "?nBatchMessageId", nBatchMessageId } };
            Client.Execute(sql, parameters);
        }

        public DataSet GetAllIdsWithMessage()
        {
            // After DeleteMessageById, a batch no longer appears in this list.
            const string sql = @"SELECT batchmessageid FROM batchmessages WHERE !ISNULL(Message)";

            return Client.GetDataSet(sql);
        }

        public byte[] GetMessageById(int nBatchMessageId)
        {
            const string sql = @"SELECT message FROM BatchMessages WHERE batchmessageid = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };
            return Client.GetValue<byte[]>(sql, parameters);
        }

        public void DeleteMessageById(int nBatchMessageId)
        {
            // Clears only the stored message; the batch row and its details remain.
            const string sql = @"UPDATE BatchMessages SET message = NULL WHERE batchmessageid = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };
            Client.Execute(sql, parameters);
        }

        public int GetSmsPendingToSend(DateTime startDate, DateTime endDate)
        {
            // Counts pending detail rows of SMS batches (Type = 1) that are still 'Not Started' or
            // 'Sending' and start within the range.
            const string sql = @"SELECT COUNT(BatchMessageDetails.BatchMessageDetailId) TotalPending 
                          FROM BatchMessages
                          INNER JOIN BatchMessageDetails ON BatchMessages.BatchMessageId = BatchMessageDetails.BatchMessageId
                          WHERE BatchMessages.StartDate BETWEEN ?StartDate AND ?EndDate
                          AND BatchMessages.Status IN ('Not Started', 'Sending') AND BatchMessages.Type = 1
                          AND BatchMessageDetails.Completed = 0 AND BatchMessageDetails.Error = 0";

            // Widens the range to whole days, since BETWEEN includes both ends. A startDate at
            // 14:30 becomes midnight of its day, and endDate becomes 23:59:59 of its day.
            var parameters = new Dictionary<string, object>
            {
                {
                    "?StartDate", startDate.Date
                },
                {
                    "?EndDate", endDate.Date.AddDays(1).AddSeconds(-1)
                }
            };

            return Client.GetValue<int>(sql, parameters);
        }
    }
}

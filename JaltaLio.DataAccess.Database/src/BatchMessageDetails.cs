/*
 * Keeps one detail row per patient for a batch message and records each patient's send outcome in
 * the Completed, Error, Attempts and ErrorDetail columns. A row counts as pending while both
 * Completed and Error are 0, and every pending query here uses that same test.
 * UpdateStatusByBatchMessageId takes the pending and error counts from
 * BatchMessages.GetCountByBatchMessageId and writes the matching batch status, leaving cancelled
 * batches alone. GetByBatchMessageId turns the same flags into readable status text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class BatchMessageDetails : DataAccessObject, IBatchMessageDetails
    {
        /// <summary>
        /// Adds a single detail row without checking that the patient exists, unlike the list
        /// overload.
        /// </summary>
        private int Insert(int nBatchMessageId, int nPatientId)
        {
            const string sql = @"INSERT INTO BatchMessageDetails(batchmessageid, patientid) VALUES (?nBatchMessageId, ?nPatientId);";
            var parameters = new Dictionary<string, object>
            {
                { "?nBatchMessageId", nBatchMessageId },
                { "?nPatientId", nPatientId },
            };
            return Client.Execute(sql, parameters);
        }

        public void Insert(int nBatchMessageId, List<int> lstPatientId)
        {
            // A null or empty list returns before any statement is built, so no query with an
            // empty IN list is sent.
            if (lstPatientId == null)
            {
                return;
            }
            if (!lstPatientId.Any())
            {
                return;
            }
            // Takes the ids from the patients table rather than from the list, so ids with no
            // patient row are skipped and an id listed twice still yields one detail row. The
            // ??nPatientId key is given the whole list as its value.
            const string sql = @"INSERT INTO BatchMessageDetails(batchmessageid, patientid) 
                        SELECT ?nBatchMessageId, patientid
                        FROM patients 
                        WHERE patientid in (??nPatientId);";
            var parameters = new Dictionary<string, object>
            {
                { "?nBatchMessageId", nBatchMessageId },
                { "??nPatientId", lstPatientId },
            };
            Client.Execute(sql, parameters);
        }

        public void UpdateCompleted(int nBatchMessageDetailId, int nBatchMessageId)
        {
            // Marks the row done, which takes it out of the pending counts and out of
            // GetPendingsByBatchMessageId.
            const string sql =
                @"UPDATE BatchMessageDetails SET Completed = 1, DatePerformed = NOW() WHERE BatchMessageDetailId = ?nBatchMessageDetailId";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageDetailId", nBatchMessageDetailId } };
            Client.Execute(sql, parameters);
        }

        public void UpdateError(int nBatchMessageDetailId, int nBatchMessageId)
        {
            const string sql =
                @"UPDATE BatchMessageDetails SET Error = 1, DatePerformed = NOW() WHERE BatchMessageDetailId = ?nBatchMessageDetailId";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageDetailId", nBatchMessageDetailId } };
            Client.Execute(sql, parameters);
        }

        public void UpdateAttempts(int nBatchMessageDetailId, string strErrorDetail, bool bUpdateError)
        {
            // Each call adds one attempt, stamps the time and overwrites ErrorDetail with the
            // latest text.
            var sql =
                "UPDATE BatchMessageDetails SET Attempts = Attempts + 1, DatePerformed = NOW(), ErrorDetail = ?strErrorDetail, Error = 1 WHERE BatchMessageDetailId = ?nBatchMessageDetailId";

            // With bUpdateError false, the ", Error = 1" fragment is cut from the statement. A
            // failed attempt is then logged but the row stays pending for another try; with true,
            // the row also leaves the pending set.
            if (!bUpdateError)
            {
                sql = sql.Replace(", Error = 1", "");
            }
            var parameters = new Dictionary<string, object> { { "?nBatchMessageDetailId", nBatchMessageDetailId }, { "?strErrorDetail", strErrorDetail } };
            Client.Execute(sql, parameters);
        }

        public void UpdatePendingAsErrorByBatchMessageId(int nBatchMessageId, string strErrorDetail)
        {
            // Only rows that are still pending are marked, so completed rows and rows that already
            // failed keep their own status and error text.
            const string sql = "UPDATE BatchMessageDetails SET Error = 1, ErrorDetail = ?ErrorDetail, DatePerformed = NOW() WHERE BatchMessageId = ?BatchMessageId AND Completed = 0 AND Error = 0";

            var parameters = new Dictionary<string, object> { { "?ErrorDetail", strErrorDetail }, { "?BatchMessageId", nBatchMessageId } };
            Client.Execute(sql, parameters);
        }

        public DataSet GetByBatchMessageId(int nBatchMessageId)
        {
            // Status is chosen in this order: Completed, then Error, then Cancelled when
            // CancelUserId is above 0, else Not Sent, so a failed row in a cancelled batch still
            // shows Error. ErrorDetail is blank for completed rows and holds the stored text for
            // errors that have one. Otherwise it names the cancelling user if the batch was
            // cancelled. Patients are LEFT joined, so a missing patient gives a NULL name rather
            // than dropping the row.
            const string sql = @"SELECT BatchMessageDetails.PatientId, CONCAT(Patients.firstname, ' ', Patients.lastname) AS patientname, DATE_FORMAT(Patients.dob,'%m-%d-%Y') AS dob,
                                IF(BatchMessageDetails.Completed, 'Completed', IF(BatchMessageDetails.Error, 'Error', IF(BatchMessages.CancelUserId > 0, 'Cancelled', 'Not Sent'))) AS Status,
                                IF(BatchMessageDetails.Completed, '', IF(BatchMessageDetails.Error = 1 AND BatchMessageDetails.ErrorDetail != '', BatchMessageDetails.ErrorDetail,
                                    IF(BatchMessages.CancelUserId > 0, CONCAT('Batch cancelled by ', CancelUsers.FirstName, ' ', CancelUsers.LastName), ''))) AS ErrorDetail
                            FROM BatchMessageDetails
	                            INNER JOIN BatchMessages ON (BatchMessageDetails.BatchMessageId = BatchMessages.BatchMessageId)
	                            LEFT JOIN Patients ON (BatchMessageDetails.PatientId = Patients.PatientId)
                                LEFT JOIN Users AS CancelUsers ON (CancelUsers.UserId = BatchMessages.CancelUserId)
                            WHERE BatchMessages.BatchMessageId = ?nBatchMessageId;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };
            return Client.GetDataSet(sql, parameters);
        }

        public DataSet GetPendingsByBatchMessageId(int nBatchMessageId)
        {
            // Returns only pending rows, each with its attempt count.
            const string sql = @"SELECT BatchMessageDetails.BatchMessageDetailId, BatchMessageDetails.PatientId, BatchMessageDetails.Attempts
                        FROM BatchMessageDetails
                        WHERE BatchMessageDetails.BatchMessageId = ?nBatchMessageId
                            AND BatchMessageDetails.Completed = 0
                            AND BatchMessageDetails.Error = 0";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId } };
            return Client.GetDataSet(sql, parameters);
        }

        public string GetErrorDetails(int nBatchMessageId, int nPatientId)
        {
            // A patient can have more than one row in a batch; ordering by detail id descending
            // with LIMIT 1 picks the one inserted last.
            const string sql = @"SELECT ErrorDetail FROM BatchMessageDetails WHERE BatchMessageId = ?nBatchMessageId AND PatientId = ?nPatientId ORDER BY batchmessagedetailid DESC LIMIT 1;";

            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId }, { "?nPatientId", nPatientId } };
            return Client.GetValue<string>(sql, parameters);
        }

        public void UpdateStatusByBatchMessageId(int nBatchMessageId)
        {
            Client.BatchMessages.GetCountByBatchMessageId(nBatchMessageId, out int nPendings, out int nErrors, out bool bBatchCancelled);
            // A cancelled batch keeps the status set by Cancel and is never moved to Completed,
            // Error or Sending here.
            if (bBatchCancelled)
            {
                return;
            }

            // Any pending row means Sending, even if some rows have already failed; with none
            // pending, a single error makes the batch Error. For example, 3 pending and 2 errors
            // gives Sending, and 0 pending and 2 errors gives Error. A batch with no detail rows
            // counts as 0 and 0 and becomes Completed.
            if (nPendings == 0)
            {
                if (nErrors == 0)
                {
                    updateStatus(nBatchMessageId, "Completed");
                }
                else
                {
                    updateStatus(nBatchMessageId, "Error");
                }
            }
            else
            {
                updateStatus(nBatchMessageId, "Sending");
            }
        }

        public void updateStatus(int nBatchMessageId, string strStatus)
        {
            // Writes the status text as given, with no check. GetByToday and GetSmsPendingToSend
            // only pick batches in 'Not Started' or 'Sending', so writing 'Completed' or 'Error'
            // takes a batch out of both.
            const string sql = "UPDATE BatchMessages SET Status = ?strStatus WHERE batchmessageid = ?nBatchMessageId";
            var parameters = new Dictionary<string, object> { { "?nBatchMessageId", nBatchMessageId }, { "?strStatus", strStatus } };
            Client.Execute(sql, parameters);
        }
    }
}

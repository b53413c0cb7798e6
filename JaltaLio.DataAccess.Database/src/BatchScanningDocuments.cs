/*
 * Manages the documents of batch scanning runs and the storage entries behind them. Insert adds a
 * document row for a batch, and GetAll lists the current user's documents joined to their storage
 * path. GetStorageId resolves a document's storage ID through Client.Storage after checking that
 * the row exists. Delete removes each document's stored file and row, then removes every
 * BatchScanning row left with no documents, so a batch disappears once its last document goes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    public class BatchScanningDocuments : DataAccessObject, IBatchScanningDocuments
    {
        public int Insert(int nBatchScanningId)
        {
            string qry = "INSERT INTO BatchScanningDocuments (BatchScanningId) VALUES (?BatchScanningId)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?BatchScanningId", nBatchScanningId }
            };
            return Client.Execute(qry, param);
        }

        /// <summary>
        /// Only IDs whose StorageId lookup gives a value above 0 are processed; rows without a
        /// storage ID stay in the table.
        /// </summary>
        public void Delete(List<int> nIds)
        {
            foreach (int id in nIds)
            {
                int storageId = this.getStorageIdById(id);
                if (storageId > 0)
                {
                    // A failing storage delete is logged with the document and storage IDs, and
                    // the finally block still removes the database row, so one bad file neither
                    // stops the loop nor keeps its row.
                    try
                    {
                        this.Client.Storage.Delete(storageId);
                    }
                    catch (Exception exc)
                    {
                        this.logger.Error(exc, $"Error encountered when deleting BatchScanningDocument - Id:{id}, StorageId:{storageId}");
                    }
                    finally
                    {
                        string qry = "DELETE FROM BatchScanningDocuments WHERE Id = ?Id;";
                        var param = new Dictionary<string, object>
                        {
                            {"?Id", id }
                        };

                        this.Client.Execute(qry, param);
                    }
                }
            }

            // Check and delete Empty BatchScanning if any
            string qryBatchIds = "SELECT BatchScanningId FROM BatchScanning WHERE BatchScanningId NOT IN (SELECT BatchScanningId FROM BatchScanningDocuments);";
            // This cleanup runs after the loop and covers all batches, not just those touched
            // here: it selects every BatchScanning row that no document refers to any more.
            List<int> batchIds = this.Client.GetList<int>(qryBatchIds, null, true);
            if (batchIds.Count > 0)
            {
                // The whole ID list is bound as one parameter under the ??batchIds name, and the
                // statement runs only when the list is not empty.
                string qry = "DELETE FROM BatchScanning WHERE BatchScanningId IN (??batchIds);";
                var param = new Dictionary<string, object>
                {
                    {"??batchIds", batchIds }
                };

                this.Client.Execute(qry, param);
            }
        }

        /// <summary>
        /// Returns 0 when no document row has this ID, without calling Client.Storage.
        /// </summary>
        public int GetStorageId(int nId)
        {
            if (this.getById(nId) == null)
            {
                return 0;
            }

            return this.Client.Storage.GetStorageIdBy("BatchScanningDocuments", "Id", nId, "StorageId", "BatchScanningDocuments", true, "jpg", null);
        }

        /// <summary>
        /// Reads the StorageId column straight from the document row for Delete; unlike
        /// GetStorageId, it does not go through Client.Storage.
        /// </summary>
        private int getStorageIdById(int nId)
        {
            string qry = "SELECT StorageId FROM BatchScanningDocuments WHERE Id = ?nId;";
            var param = new Dictionary<string, object>
            {
                {"?nId", nId }
            };

            return this.Client.GetValue<int>(qry, param);
        }
        private DataRow getById(int nId)
        {
            string qry = "SELECT * FROM BatchScanningDocuments WHERE Id = ?nId;";
            var param = new Dictionary<string, object>
            {
                {"?nId", nId }
            };

            return this.Client.GetDataRow(qry, param);
        }

        /// <summary>
        /// The inner joins drop documents with no matching Storage or BatchScanning row. The result
        /// holds the logged-in user's batches plus batches with CreatedUserId 0, which every user
        /// sees, in document ID order.
        /// </summary>
        public DataSet GetAll()
        {
            string qry = @"
                SELECT BatchScanningDocuments.Id, Storage.Id AS StorageId, Storage.Path, Storage.Extension, Storage.Timestamp
                FROM BatchScanningDocuments
                    INNER JOIN Storage ON BatchScanningDocuments.StorageId = Storage.Id
                    INNER JOIN BatchScanning ON BatchScanning.BatchScanningId = BatchScanningDocuments.BatchScanningId
                WHERE BatchScanning.CreatedUserId = ?CreatedUserId OR BatchScanning.CreatedUserId = 0
                ORDER BY BatchScanningDocuments.Id;
            ";
            var param = new Dictionary<string, object>
            {
                { "?CreatedUserId", this.Client.LoggedUserId }
            };
            return Client.GetDataSet(qry, param);
        }
    }


}

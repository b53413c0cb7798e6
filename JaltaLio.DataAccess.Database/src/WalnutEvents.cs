/*
 * Works through a queue of incoming payment events in Walnut.WalnutEvents in two passes. Process
 * takes rows with no practice yet, reads the JSON eventType and, for invoice.paid, stores the
 * bill's practice id on the row while leaving it unprocessed. GetPendingWithPracticeId then lists
 * each practice that has such rows, with its cluster connection strings, and ProcessPractice,
 * scoped to Client.LoggedPracticeId, checks the bill status and marks the row processed. A failure
 * marks the row processed with Error and the message, so it is not picked up again.
 */
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;

namespace JaltaLio.DataAccess.Database
{
    public class WalnutEvents : DataAccessObject
    {
        public DataTable GetPendingWithoutPracticeId()
        {
            string sqlStatement = "SELECT * FROM Walnut.WalnutEvents WHERE Processed = 0 AND PracticeId = 0;";

            return Client.GetDataTable(sqlStatement, null, null, true);
        }

        public DataTable GetPendingWithPracticeId()
        {
            // DISTINCT gives one row per practice that has assigned, unprocessed events, rather
            // than one row per event.
            string sqlStatement = @"SELECT DISTINCT 
	                            WalnutEvents.PracticeId,
                                Practices.MembershipUserName,
	                            DBClusters.ConnectionStringParam, 
                                DBClusters.ReadOnlyConnectionStringParam
                            FROM Walnut.WalnutEvents
                            INNER JOIN {PracticesPrefix}Practices ON WalnutEvents.PracticeId = Practices.PracticeId
                            INNER JOIN {PracticesPrefix}DBClusters ON Practices.DBClusterId = DBClusters.Id
                            WHERE WalnutEvents.Processed = 0 AND WalnutEvents.PracticeId > 0;";

            return Client.GetDataTable(sqlStatement, null, null, true);
        }

        public DataTable GetPendingByLoggedPractice()
        {
            string sqlStatement = "SELECT * FROM Walnut.WalnutEvents WHERE Processed = 0 AND PracticeId = ?practiceId;";

            var parameters = new Dictionary<string, object>
            {
                { "?practiceId", Client.LoggedPracticeId }
            };

            return Client.GetDataTable(sqlStatement, parameters, null, true);
        }

        public int Insert(String content)
        {
            // New rows start with Processed 0. ProcessedDate is also stamped here and is
            // overwritten when the row is processed or fails.
            string sqlStatement = "INSERT INTO Walnut.WalnutEvents (Content, CreatedDate, Processed, ProcessedDate) VALUES (?Content, NOW(), 0, NOW())";

            var parameters = new Dictionary<string, object>
            {
                { "?content", content }
            };

            return Client.Execute(sqlStatement, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void UpdatePracticeId(int id, int practiceId)
        {
            string sqlStatement = "UPDATE Walnut.WalnutEvents SET PracticeId = ?practiceId WHERE Id = ?id";

            var parameters = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?id", id }
            };

            Client.Execute(sqlStatement, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void UpdateAsProcessed(int id)
        {
            string sqlStatement = "UPDATE Walnut.WalnutEvents SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?id";

            var parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };

            Client.Execute(sqlStatement, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void UpdateAsError(int id, string errorMessage)
        {
            string sqlStatement = "UPDATE Walnut.WalnutEvents SET Processed = 1, ProcessedDate = NOW(), Error = 1, ErrorMessage = ?errorMessage  WHERE Id = ?id";

            var parameters = new Dictionary<string, object>
            { 
                { "?id", id },
                { "?errorMessage", errorMessage }
            };

            Client.Execute(sqlStatement, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void Delete()
        {
            string sqlStatement = "DELETE FROM Walnut.WalnutEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)";
            // Uses 1800 in place of DEFAULT_TIMEOUT for this bulk purge, and unprocessed rows are
            // kept however old they are.
            Client.Execute(sqlStatement, null, 1800, false, null, true);
        }


        #region Centro Service operations

        public void Process()
        {
            var pendings = GetPendingWithoutPracticeId();

            foreach (DataRow dr in pendings.Rows)
            {
                int id = Convert.ToInt32(dr["Id"]);
                string content = Convert.ToString(dr["Content"]);

                try
                {
                    // Content is parsed into an ExpandoObject so its fields can be read
                    // dynamically. Invalid JSON or a missing eventType member throws and ends in
                    // the catch below.
                    dynamic data = JsonConvert.DeserializeObject<ExpandoObject>(content);
                    string eventType = Convert.ToString(data.eventType);

                    if (eventType == "invoice.paid")
                    {
                        processPayment(id, data);
                    }
                    else
                    {
                        throw new Exception($"Event type {eventType} not supported.");
                    }
                }
                catch (Exception ex)
                {
                    // Records the failure on the row, which also sets Processed 1, so one bad
                    // event neither stops the loop nor gets retried.
                    UpdateAsError(id, ex.Message);
                }
            }
        }

        /// <summary>
        /// Only assigns the practice. The row stays at Processed 0 so that ProcessPractice handles
        /// it later under that practice.
        /// </summary>
        private void processPayment(int id, dynamic data)
        {
            string billExternalID = Convert.ToString(data.billExternalID);

            int practiceId = Client.Walnut.GetWalnutBillPracticeIdByWalnutId(billExternalID);
            // A result of zero or less means no matching bill, and UpdateAsError stores the thrown
            // message.
            if(practiceId <= 0)
            {
                throw new Exception($"Walnut payment with id {billExternalID} not found or not associated to a practice.");
            }

            Client.WalnutEvents.UpdatePracticeId(id, practiceId);
        }

        /// <summary>
        /// Follows the same flow as Process, but for rows already assigned to
        /// Client.LoggedPracticeId.
        /// </summary>
        public void ProcessPractice()
        {
            var pendings = GetPendingByLoggedPractice();

            foreach (DataRow dr in pendings.Rows)
            {
                int id = Convert.ToInt32(dr["Id"]);
                string content = Convert.ToString(dr["Content"]);

                try
                {
                    dynamic data = JsonConvert.DeserializeObject<ExpandoObject>(content);
                    string eventType = Convert.ToString(data.eventType);

                    if (eventType == "invoice.paid")
                    {
                        processPracticePayment(id, data);
                    }
                    else
                    {
                        throw new Exception($"Event type {eventType} not supported.");
                    }
                }
                catch (Exception ex)
                {
                    UpdateAsError(id, ex.Message);
                }
            }
        }

        private void processPracticePayment(int id, dynamic data)
        {
            string billExternalID = Convert.ToString(data.billExternalID);

            DataRow drBill = Client.Walnut.GetBillByWalnutIdForCheckStatus(billExternalID);
            if (drBill == null)
            {
                throw new Exception($"Walnut payment with id {billExternalID} not found.");
            }

            // The status check runs before the row is marked processed, so an exception here
            // leaves the row to be marked as an error instead.
            Client.Walnut.CheckBillStatusByDataRow(drBill);

            UpdateAsProcessed(id);
        }

        #endregion
    }
}

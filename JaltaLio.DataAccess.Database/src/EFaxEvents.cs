/*
 * Stores raw eFax event JSON in the EFaxEvents table and moves each row through two stages.
 * Process takes rows whose PracticeId is 0, reads the JSON to find the practice and a direction
 * type, and writes them back without closing the row. ProcessPractice then takes the logged
 * practice's open rows and applies each event to fax downloads, faxes and tasks before marking it
 * processed. Any failure closes the row with an error message, so it is not retried.
 * GetPendingWithPracticeId lists the practices that still have open rows, with their cluster
 * connection parameters, and Delete purges old closed rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;
using JaltaLio.DataAccess.Database.Common;
using System.Dynamic;

namespace JaltaLio.DataAccess.Database
{
    public class EFaxEvents : DataAccessObject, IEFaxEvents
    {
        #region Public Methods
        /// <summary>
        /// The new row starts with Processed 0 and ProcessedDate set to now; the result is whatever
        /// Client.Execute returns.
        /// </summary>
        public int Insert(string content)
        {
            string sql = @"INSERT INTO {PracticesPrefix}EFaxEvents (Content, CreatedDate, Processed, ProcessedDate) VALUES (?Content, NOW(), 0, NOW())";

            Dictionary<string, object> ps = new Dictionary<string, object>
            {
                { "?Content", content }
            };

            return Client.Execute(sql, ps);
        }

        public void Process()
        {
            // Each row is caught on its own, so one bad event does not stop the rest of the loop.
            foreach (DataRow row in GetPendingWithoutPracticeId().Rows)
            {
                int sourceId = Convert.ToInt32(row["Id"]);
                string sourceContent = Convert.ToString(row["Content"]);

                try
                {
                    dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(sourceContent);

                    int practiceId = 0;
                    int type = 0;

                    // The direction match is case-sensitive; any other value leaves practiceId at
                    // 0, and the row is closed with "Could not get PracticeId".
                    string direction = json.direction;

                    if (direction == "INBOUND")
                    {
                        string receivingFaxNumber = json.receiving_fax_number;
                        practiceId = Client.EFax.GetPracticeIdByFaxNumber(receivingFaxNumber);
                        
                        // If the receiving fax number resolves to 0 or less, the user id is tried
                        // as a fallback.
                        if (practiceId <= 0)
                        {
                            string userId = json.user_id;
                            practiceId = Client.EFax.GetPracticeIdByUserId(userId);
                        }
                    }
                    else if (direction == "OUTBOUND")
                    {
                        // Type 1 marks an outbound event and type 0 an inbound one;
                        // ProcessPractice branches on this stored value.
                        type = 1;
                        // Reading a member the JSON lacks on an ExpandoObject throws, so a missing
                        // client_id lands in the catch below.
                        practiceId = Convert.ToInt32(json.client_data.client_id);
                    }

                    if (practiceId > 0)
                    {
                        // Processed stays 0 here, so the row moves on to GetPendingWithPracticeId
                        // and GetPendingByLoggedPractice.
                        UpdatePracticeId(sourceId, practiceId, type);
                    }
                    else
                    {
                        UpdateAsError(sourceId, "Could not get PracticeId");
                    }
                }
                catch (Exception e)
                {
                    // UpdateAsError also sets Processed to 1, which keeps the row out of every
                    // pending query.
                    UpdateAsError(sourceId, e.Message);
                }
            }    
        }

        public DataTable GetPendingWithoutPracticeId()
        {
            string sql = @"SELECT * FROM {PracticesPrefix}EFaxEvents WHERE Processed = 0 AND PracticeId = 0;";

            return Client.GetDataTable(sql);
        }

        public DataTable GetPendingWithPracticeId()
        {
            // DISTINCT gives one row per practice with open events; the inner joins drop practices
            // that have no Practices or DBClusters match.
            string sql = @"SELECT DISTINCT 
	                            EFaxEvents.PracticeId,
                                Practices.MembershipUserName,
	                            DBClusters.ConnectionStringParam, 
                                DBClusters.ReadOnlyConnectionStringParam
                            FROM {PracticesPrefix}EFaxEvents
                            INNER JOIN {PracticesPrefix}Practices ON EFaxEvents.PracticeId = Practices.PracticeId
                            INNER JOIN {PracticesPrefix}DBClusters ON Practices.DBClusterId = DBClusters.Id
                            WHERE EFaxEvents.Processed = 0 AND EFaxEvents.PracticeId > 0;";

            return Client.GetDataTable(sql);
        }

        public DataTable GetPendingByLoggedPractice()
        {
            // Rows still at PracticeId 0 never match, so Process must run before they can reach
            // ProcessPractice.
            string sql = @"SELECT * FROM {PracticesPrefix}EFaxEvents WHERE Processed = 0 AND PracticeId = ?practiceId;";

            var ps = new Dictionary<string, object>
            {
                { "?practiceId", Client.LoggedPracticeId }
            };

            return Client.GetDataTable(sql, ps);
        }

        public void UpdatePracticeId(int id, int practiceId, int type)
        {
            string sql = @"UPDATE {PracticesPrefix}EFaxEvents SET PracticeId = ?practiceId, Type = ?type WHERE Id = ?id";

            var ps = new Dictionary<string, object>
            {
                { "?practiceId", practiceId },
                { "?type", type },
                { "?id", id }
            };

            Client.Execute(sql, ps);
        }

        public void UpdateAsError(int id, string errorMessage)
        {
            string sql = @"UPDATE {PracticesPrefix}EFaxEvents SET Processed = 1, ProcessedDate = NOW(), Error = 1, ErrorMessage = ?errorMessage  WHERE Id = ?id";

            var ps = new Dictionary<string, object>
            {
                { "?id", id },
                { "?errorMessage", errorMessage }
            };

            Client.Execute(sql, ps);
        }

        public void UpdateAsProcessed(int id)
        {
            string sql = @"UPDATE {PracticesPrefix}EFaxEvents SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?id";

            var ps = new Dictionary<string, object>
            {
                { "?id", id }
            };

            Client.Execute(sql, ps);
        }

        public void ProcessPractice()
        {
            foreach (DataRow row in GetPendingByLoggedPractice().Rows)
            {
                int sourceId = Convert.ToInt32(row["Id"]);
                // This is the type written by Process: 0 for inbound and 1 for outbound.
                int type = Convert.ToInt32(row["type"]);
                string sourceContent = Convert.ToString(row["Content"]);
                                
                try
                {
                    dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(sourceContent);

                    string faxId = json.fax_id;

                    DateTime completedTimestamp = Convert.ToDateTime(json.completed_timestamp);

                    if (type == 0)
                    {
                        string faxFrom = json.sending_fax_number;

                        // A sender number such as "123" is stored as "+123", while numbers that
                        // already start with "+" are kept as they are.
                        if (!faxFrom.StartsWith("+"))
                        {
                            faxFrom = faxFrom.Insert(0, "+");
                        }

                        // This check stops a repeated inbound event for the same fax_id from
                        // adding a second download row.
                        if (!Client.FaxesDownload.ExistsByFaxId(faxId))
                        {
                            Client.FaxesDownload.Insert(faxId, completedTimestamp, faxFrom);
                        }
                    }
                    else
                    {
                        string status = json.status;

                        int faxFileId = Client.Faxes.GetIdByFax_Id(faxId);

                        int taskId = Client.Tasks.GetIdByFaxId(faxFileId);

                        // Outbound practice ids are read from client_reference_id here, while
                        // Process read client_id.
                        int practiceId = Convert.ToInt32(json.client_data.client_reference_id);

                        // Status is compared in lower case; any status other than complete or
                        // error changes nothing, but the row is still marked processed below.
                        if (status.ToLower() == "complete")
                        {
                            Client.Faxes.UpdateAsSent(faxFileId, completedTimestamp);

                            Client.Tasks.UpdateAsCompleted(practiceId, taskId);
                        }
                        else if (status.ToLower() == "error")
                        {
                            Client.Faxes.UpdateAsError(faxFileId, "Error sending fax");

                            Client.Tasks.UpdateFaxFailed(practiceId, taskId);
                        }
                    }
                    
                    // The row is closed only after every update above succeeds; an exception
                    // before this point goes to UpdateAsError instead.
                    UpdateAsProcessed(sourceId);
                }
                catch (Exception e)
                {
                    UpdateAsError(sourceId, e.Message);                    
                }
            }
        }

        public void Delete()
        {
            // Only closed rows, error rows included, are deleted, once their CreatedDate is more
            // than 15 days old.
            string sql = @"DELETE FROM {PracticesPrefix}EFaxEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)";

            Client.Execute(sql, null, 1800);
        }
        #endregion
    }
}

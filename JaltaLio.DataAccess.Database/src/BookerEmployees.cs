/*
 * Keeps the BookerEmployees table in step with an employee list. Each incoming row is matched by
 * its EmployeeId, updated if found or inserted if not, and then every touched row is tagged with
 * one ApptResourceId. The batch Insert drives this through GetIdByEmployeeId, the single-row
 * Update or Insert, and UpdateDetails, all reached through Client.BookerEmployees. UpdateDetails,
 * Delete and the batch Insert refresh the "BookerEmployees" data set and clear its cache entry
 * afterwards; the single-row Insert and Update do not.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BookerEmployees : DataAccessObject, IBookerEmployees
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerEmployees");
        }

        /// <summary>
        /// The int that Client.Execute returns is passed back unchanged, and the batch Insert below
        /// stores it as the new row's Id.
        /// </summary>
        public int Insert(int nEmployeeId, string strEmployeeFirstName, string strEmployeeLastName)
        {
            string strSql =
                @"INSERT INTO BookerEmployees (EmployeeId, EmployeeFirstName, EmployeeLastName) VALUES (?nEmployeeId, ?strEmployeeFirstName, ?strEmployeeLastName)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nEmployeeId", nEmployeeId},
                {"?strEmployeeFirstName", strEmployeeFirstName},
                {"?strEmployeeLastName", strEmployeeLastName}
            };

            return Client.Execute(strSql, dictionaryParams);
        }

        public void Update(int nId, int nEmployeeId, string strEmployeeFirstName, string strEmployeeLastName)
        {
            string strSql =
                @"UPDATE BookerEmployees SET EmployeeId = ?nEmployeeId, EmployeeFirstName = ?strEmployeeFirstName, EmployeeLastName = ?strEmployeeLastName WHERE Id = ?nId";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nEmployeeId", nEmployeeId},
                {"?strEmployeeFirstName", strEmployeeFirstName},
                {"?strEmployeeLastName", strEmployeeLastName},
                {"?nId", nId},
            };

            Client.Execute(strSql, dictionaryParams);
        }

        public void UpdateDetails(List<int> nIds, int nApptResourceId)
        {
            // The whole id list is bound to the IN (...) placeholder under the single "??nId" key,
            // so one statement sets ApptResourceId on every listed row.
            string strSql = @"UPDATE BookerEmployees SET ApptResourceId = ?nApptResourceId WHERE Id in (??nId)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?nApptResourceId", nApptResourceId},
                {"??nId", nIds}
            };

            Client.Execute(strSql, dictionaryParams);
            // The data-set refresh comes before the cache clear; the null-conditional skips the
            // clear when the client has no cache client.
            Client.DataSetCaching.Update("BookerEmployees");
            Client.CacheClient?.ClearCache("BookerEmployees");
        }

        public void Delete(List<int> nIds)
        {
            string strSql = @"DELETE FROM BookerEmployees WHERE Id in (??nId)";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"??nId", nIds}
            };

            Client.Execute(strSql, dictionaryParams);
            Client.DataSetCaching.Update("BookerEmployees");
            Client.CacheClient?.ClearCache("BookerEmployees");
        }

        public int GetApptResourceIdByBookerId(int bookerId)
        {
            // Matches on EmployeeId, not on the table's own Id column.
            string strSql = @"SELECT ApptResourceId FROM BookerEmployees WHERE EmployeeId = ?bookerId";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?bookerId", bookerId},
            };

            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        public int GetIdByEmployeeId(int nEmployeeId)
        {
            string strSql = @"SELECT Id FROM BookerEmployees WHERE EmployeeId = ?EmployeeId";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?EmployeeId", nEmployeeId}
            };

            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        /// <summary>
        /// Returns the Id of the last row handled, or 0 when the table has no rows. Example: a row
        /// with ID 7 already stored as Id 3 and a row with ID 9 inserted as Id 12 give nIds [3,
        /// 12]; both rows get nApptResourceId, and 12 is returned.
        /// </summary>
        public int Insert(int nApptResourceId, DataTable dataTable)
        {
            int nId = 0;
            List<int> nIds = new List<int>();

            foreach (DataRow row in dataTable.Rows)
            {
                // Convert.ToInt32 throws on a DBNull "ID" cell, which ends the loop before
                // UpdateDetails and the cache refresh run.
                nId = Client.BookerEmployees.GetIdByEmployeeId(Convert.ToInt32(row["ID"]));
                // Only an Id above zero counts as an existing row; any other result turns the row
                // into a fresh insert.
                if (nId > 0)
                {
                    Client.BookerEmployees.Update(nId, Convert.ToInt32(row["ID"]), Convert.ToString(row["FirstName"]),
                        Convert.ToString(row["LastName"]));
                }
                else
                {
                    nId = Client.BookerEmployees.Insert(Convert.ToInt32(row["ID"]), Convert.ToString(row["FirstName"]),
                        Convert.ToString(row["LastName"]));
                }

                nIds.Add(nId);
            }

            if (nIds.Count > 0)
            {
                Client.BookerEmployees.UpdateDetails(nIds, nApptResourceId);
            }

            // Runs even when the table was empty, so the cache is refreshed in every case.
            Client.DataSetCaching.Update("BookerEmployees");
            Client.CacheClient?.ClearCache("BookerEmployees");

            return nId;
        }
    }
}

/*
 * Keeps the procedure list attached to a commission rule, one row per commission id and procedure
 * id. Insert adds the given procedures, InsertHistory copies a commission's procedures onto
 * another commission id, and Delete clears them. UserCommissions calls these during create,
 * snapshot and rewrite of a rule. Each write refreshes the cached dataset by table name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserCommissionProcedures : DataAccessObject, IUserCommissionProcedures
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserCommissionProcedures");
        }

        public int Insert(int nUserCommissionId, List<int> listProcedureIds)
        {
            string sql = "INSERT INTO UserCommissionProcedures (UserCommissionId, ProcedureId) VALUES (?UserCommissionId, ?ProcedureId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            // Placeholder value so the loop can assign through the indexer while reusing one
            // dictionary.
            parameters.Add("?ProcedureId", 0);

            // One statement per procedure id, so [10, 11] runs two; with an empty list no SQL runs
            // but the cache refresh still happens.
            foreach (int nProcedureId in listProcedureIds)
            {
                parameters["?ProcedureId"] = nProcedureId;
                Client.Execute(sql, parameters);
            }

            Client.DataSetCaching.Update("UserCommissionProcedures");
            Client.CacheClient?.ClearCache("UserCommissionProcedures");

            // Hands back the commission id it received, regardless of what Execute returned.
            return nUserCommissionId;
        }

        public int InsertHistory(int nOriginalUserCommissionId, int nUserCommissionId)
        {
            // Duplicates every procedure row of the original id under the new id in one statement;
            // none are copied if the original has none.
            string sql =
                @"INSERT INTO UserCommissionProcedures (UserCommissionId, ProcedureId) 
                            SELECT ?UserCommissionId, ProcedureId FROM UserCommissionProcedures
                                WHERE UserCommissionID = ?OriginalUserCommissionId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            parameters.Add("?OriginalUserCommissionId", nOriginalUserCommissionId);
            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionProcedures");
            Client.CacheClient?.ClearCache("UserCommissionProcedures");

            return nUserCommissionId;
        }

        public void Delete(int nUserCommissionId)
        {
            string sql = "DELETE FROM UserCommissionProcedures WHERE UserCommissionId = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionProcedures");
            Client.CacheClient?.ClearCache("UserCommissionProcedures");
        }
    }
}

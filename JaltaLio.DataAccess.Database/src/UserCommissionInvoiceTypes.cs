/*
 * Keeps the invoice-type list attached to a commission rule, one row per commission id and invoice
 * type id. Insert adds the given types, InsertHistory duplicates an existing commission's types
 * under another commission id, and Delete removes every type of a commission. UserCommissions
 * drives all three when it creates, snapshots or rewrites a rule. Each write refreshes the cached
 * dataset by table name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserCommissionInvoiceTypes : DataAccessObject, IUserCommissionInvoiceTypes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserCommissionInvoiceTypes");
        }

        public int Insert(int nUserCommissionId, List<int> listInvoiceTypeIds)
        {
            string sql = "INSERT INTO UserCommissionInvoiceTypes (UserCommissionId, InvoiceTypeId) VALUES (?UserCommissionId, ?InvoiceTypeId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            // The zero is only a placeholder so the key exists; each loop pass replaces it before
            // the statement runs.
            parameters.Add("?InvoiceTypeId", 0);

            // Runs one INSERT per id, so [2, 5, 8] gives three rows; an empty list inserts
            // nothing, yet the cache is still refreshed.
            foreach (int nInvoiceTypeId in listInvoiceTypeIds)
            {
                parameters["?InvoiceTypeId"] = nInvoiceTypeId;
                Client.Execute(sql, parameters);
            }

            Client.DataSetCaching.Update("UserCommissionInvoiceTypes");
            Client.CacheClient?.ClearCache("UserCommissionInvoiceTypes");

            // The result is the commission id passed in, not a value from Execute.
            return nUserCommissionId;
        }

        public int InsertHistory(int nOriginalUserCommissionId, int nUserCommissionId)
        {
            // Copies all invoice-type rows of the original id to the new id in one statement; an
            // original with no rows yields no copies.
            string sql =
                @"INSERT INTO UserCommissionInvoiceTypes (UserCommissionId, InvoiceTypeId) 
                            SELECT ?UserCommissionId, InvoiceTypeId
                                FROM UserCommissionInvoiceTypes WHERE UserCommissionID = ?OriginalUserCommissionId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            parameters.Add("?OriginalUserCommissionId", nOriginalUserCommissionId);
            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionInvoiceTypes");
            Client.CacheClient?.ClearCache("UserCommissionInvoiceTypes");

            return nUserCommissionId;
        }

        public void Delete(int nUserCommissionId)
        {
            string sql = "DELETE FROM UserCommissionInvoiceTypes WHERE UserCommissionId = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionInvoiceTypes");
            Client.CacheClient?.ClearCache("UserCommissionInvoiceTypes");
        }
    }
}

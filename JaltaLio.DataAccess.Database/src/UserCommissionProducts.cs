/*
 * Keeps the product list attached to a commission rule, one row per commission id and product id.
 * Insert adds the given products, InsertHistory copies one commission's products to another
 * commission id, and Delete clears them. UserCommissions calls these when it creates, snapshots or
 * rewrites a rule. Each write refreshes the cached dataset by table name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserCommissionProducts : DataAccessObject, IUserCommissionProducts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserCommissionProducts");
        }

        public int Insert(int nUserCommissionId, List<int> listProductIds)
        {
            string sql = "INSERT INTO UserCommissionProducts (UserCommissionId, ProductId) VALUES (?UserCommissionId, ?ProductId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            // The zero only makes the key exist; the loop sets the real product id before each
            // Execute.
            parameters.Add("?ProductId", 0);

            // Each product id gets its own INSERT, so [6, 9] runs two; an empty list runs none yet
            // still refreshes the cache.
            foreach (int nProductId in listProductIds)
            {
                parameters["?ProductId"] = nProductId;
                Client.Execute(sql, parameters);
            }

            Client.DataSetCaching.Update("UserCommissionProducts");
            Client.CacheClient?.ClearCache("UserCommissionProducts");

            // Returns the commission id that was passed in, not the Execute result.
            return nUserCommissionId;
        }

        public int InsertHistory(int nOriginalUserCommissionId, int nUserCommissionId)
        {
            // Copies all product rows of the original id under the new id in one statement; none
            // are copied if the original has none.
            string sql =
                @"INSERT INTO UserCommissionProducts(UserCommissionId, ProductId) 
                            SELECT ?UserCommissionId, ProductId FROM UserCommissionProducts
                                WHERE UserCommissionID = ?OriginalUserCommissionId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            parameters.Add("?OriginalUserCommissionId", nOriginalUserCommissionId);
            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionProducts");
            Client.CacheClient?.ClearCache("UserCommissionProducts");

            return nUserCommissionId;
        }

        public void Delete(int nUserCommissionId)
        {
            string sql = "DELETE FROM UserCommissionProducts WHERE UserCommissionId = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionProducts");
            Client.CacheClient?.ClearCache("UserCommissionProducts");
        }
    }
}

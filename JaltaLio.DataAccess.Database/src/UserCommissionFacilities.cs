/*
 * Keeps the facility list attached to a commission rule, one row per commission id and facility
 * id. Insert adds the given facilities, InsertHistory copies one commission's facilities onto
 * another commission id, and Delete clears them all. UserCommissions makes these calls when it
 * creates, snapshots or rewrites a commission. Each write refreshes the cached dataset by table
 * name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserCommissionFacilities : DataAccessObject, IUserCommissionFacilities
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserCommissionFacilities");
        }

        public int Insert(int nUserCommissionId, List<int> listFacilityIds)
        {
            string sql = "INSERT INTO UserCommissionFacilities (UserCommissionId, FacilityId) VALUES (?UserCommissionId, ?FacilityId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            // Placeholder so the key exists; the loop overwrites it through the indexer and reuses
            // the one dictionary for every row.
            parameters.Add("?FacilityId", 0);

            // One INSERT per id, so [3, 7] runs two statements; an empty list runs none but still
            // refreshes the cache.
            foreach (int nFacilityId in listFacilityIds)
            {
                parameters["?FacilityId"] = nFacilityId;
                Client.Execute(sql, parameters);
            }

            Client.DataSetCaching.Update("UserCommissionFacilities");
            Client.CacheClient?.ClearCache("UserCommissionFacilities");

            // Returns the commission id it was given, not a count or key from Execute.
            return nUserCommissionId;
        }

        public int InsertHistory(int nOriginalUserCommissionId, int nUserCommissionId)
        {
            // INSERT ... SELECT copies every facility row of the original id under the new id in
            // one statement; nothing is copied if the original has none.
            string sql =
                @"INSERT INTO UserCommissionFacilities (UserCommissionId, FacilityId) 
                            SELECT ?UserCommissionId, FacilityId
                                FROM UserCommissionFacilities WHERE UserCommissionID = ?OriginalUserCommissionId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);
            parameters.Add("?OriginalUserCommissionId", nOriginalUserCommissionId);
            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionFacilities");
            Client.CacheClient?.ClearCache("UserCommissionFacilities");

            return nUserCommissionId;
        }

        public void Delete(int nUserCommissionId)
        {
            string sql = "DELETE FROM UserCommissionFacilities WHERE UserCommissionId = ?UserCommissionId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?UserCommissionId", nUserCommissionId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserCommissionFacilities");
            Client.CacheClient?.ClearCache("UserCommissionFacilities");
        }
    }
}

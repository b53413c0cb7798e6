/*
 * Reads and writes the ListCommunicationMethods table. Get returns it whole by name, and
 * GetPageByLastUpdate pages it in SQL by CommMethodId. Insert writes one row and then refreshes
 * the caches, and GetIdByDescription looks up an id by its description.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListCommunicationMethods : DataAccessObject, IListCommunicationMethods
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListCommunicationMethods");
        }

        /// <summary>
        /// Returns a page without the cache
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // Page 3 with pageSize 25 gives LIMIT 75, 25. A null lastUpdate cuts the WHERE clause
            // out but leaves the parameter in the dictionary.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListCommunicationMethods " +
                           $"WHERE LastUpdate >= ?lastUpdate " +
                           $"ORDER BY CommMethodId LIMIT {page * pageSize}, {pageSize}";

            if (lastUpdate == null)
            {
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", ""); // remove last update filter
            }
            var parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            // Execute
            return Client.GetDataSet(query, parameters);
        }

        public void Insert(int nCommunicationMethodId, string strDescription, bool bDisabled, DateTime? dtLastUpdate)
        {
            // REPLACE removes any row with the same key before writing this one, so an existing id
            // is overwritten, not rejected. LastUpdate comes from the caller rather than NOW() and
            // may be null.
            var query = @"REPLACE {SharedTablesPrefix}listcommunicationmethods
                                (CommMethodId, Description, Disabled, LastUpdate)
                            VALUES
                                (?CommMethodId, ?Description, ?Disabled, ?LastUpdate)";

            var parameters = new Dictionary<string, object>
            {
                {"?CommMethodId", nCommunicationMethodId},
                {"?Description", strDescription},
                {"?Disabled", bDisabled},
                {"?LastUpdate", dtLastUpdate}
            };

            Client.Execute(query, parameters);
            // Unlike the writes in the other lists here, this calls DataSetCaching, not
            // SharedDataSetCaching.
            Client.DataSetCaching.Update("ListCommunicationMethods");

            Client.CacheClient?.ClearCache("ListCommunicationMethods");
        }

        public int GetIdByDescription(string strDescription)
        {
            // Description must match exactly, with no LIKE or wildcard.
            var query = @"SELECT CommMethodId FROM {SharedTablesPrefix}listcommunicationmethods WHERE Description = ?strDescription";
            var parameters = new Dictionary<string, object>
            {
                {"?strDescription", strDescription}
            };

            return Client.GetValue<int>(query, parameters);
        }
    }
}

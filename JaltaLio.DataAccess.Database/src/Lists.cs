/*
 * Keeps a LastUpdate time per ListId in the shared Lists table. It reads all rows or those up to a
 * maximum id, stamps a list's time with the database clock, and reads one list's time back. After
 * stamping, it refreshes SharedDataSetCaching and clears the CacheClient entry, as the other list
 * classes do on write.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
    public class Lists : DataAccessObject, ILists {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}Lists");
        }

        /// <summary>
        /// The maximum itself is included: a value of 5 returns ListId 5 and every lower ListId
        /// present.
        /// </summary>
        public DataSet GetAll(int maximunListId) {
            var sql = @"SELECT * FROM {SharedTablesPrefix}Lists WHERE ListId <= ?maximunListId";

            var parameters = new Dictionary<string, object> {
                { "?maximunListId", maximunListId }
            };
            return Client.GetDataSet(sql, parameters);
        }

        public void UpdateLastUpdate(int nListId) {
            // REPLACE inserts the row, or, if it collides with an existing row on a unique key,
            // deletes that row and inserts again, so any columns not listed take their defaults.
            var sql = @"REPLACE INTO {SharedTablesPrefix}Lists(ListId, LastUpdate) VALUES(?ListId, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?ListId", nListId }
            };

            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("Lists");
            Client.CacheClient?.ClearCache("Lists");
        }

        public DateTime? GetLastUpdateById(int id) {
            DateTime? lastUpdate = null;

            var sql = @"SELECT LastUpdate FROM {SharedTablesPrefix}Lists WHERE listid = ?ListId";
            var parameters = new Dictionary<string, object> {
                { "?ListId", id }
            };
            var dr = Client.GetDataRow(sql, parameters);

            // Returns null both when no row exists for the id and when its LastUpdate is NULL.
            if(dr != null && !dr.IsNull("LastUpdate")) {
                lastUpdate = Convert.ToDateTime(dr["LastUpdate"]);
            }

            return lastUpdate;
        }
    }
}

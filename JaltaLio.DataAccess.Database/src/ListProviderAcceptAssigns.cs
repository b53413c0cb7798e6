/*
 * Reads and writes the shared ListProviderAcceptAssigns table through the inherited Client. Reads
 * return a whole DataSet, a row count, a code for an id, a filtered and sorted page cut in memory,
 * or a LIMIT-paged set of rows changed since a given time. Writes go through Execute and are then
 * followed, in that order, by a SharedDataSetCaching update and a CacheClient clear keyed by the
 * table name, so cached copies do not outlive the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListProviderAcceptAssigns : DataAccessObject, IListProviderAcceptAssigns {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListProviderAcceptAssigns");
        }

        public int GetCount() {
            string sql = @"SELECT Count(*) FROM {SharedTablesPrefix}ListProviderAcceptAssigns";
            return Client.GetValue<int>(sql);
        }        

        public string GetCodeById(int id) {
            var sql = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListProviderAcceptAssigns
                            WHERE ProviderAcceptAssignId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetValue<string>(sql, parameters);
        }
        
        /// <summary>
        /// The caller gets one page in a new DataSet and, through filterCount, how many rows
        /// matched overall.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true) {
            string filterWhere = string.Empty;
            Dictionary<string, object> parameters = null;

            // A non-null filter is matched anywhere in Code or Description, since it is wrapped as
            // "%filter%"; characters such as % and _ inside it keep their LIKE meaning.
            if (filter != null) {
                filterWhere = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            var sortColumn = "Code";

            // Unknown indexes, including the default 0, sort by Code just as index 1 does.
            switch (nSortColumnIndex) {
                case 1:
                    sortColumn = "Code";
                    break;
                case 2:
                    sortColumn = "Description";
                    break;
                case 3:
                    sortColumn = "Disabled";
                    break;
            }
            
            // Descending order appends " DESC" to one of the three fixed column names.
            if(!orderAscending) {
                sortColumn = sortColumn + " DESC";
            }

            string sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListProviderAcceptAssigns 
                            " + filterWhere + @"
                            ORDER BY " + sortColumn;

            // The whole filtered result is loaded here, so memory use grows with the number of
            // matching rows rather than with page size.
            DataTable t = Client.GetDataTable(sql, parameters);

            filterCount = t.Rows.Count;

            // When fewer rows exist than one page, every row comes back for any page. Otherwise
            // this skips page*pageSize rows, so page 0 size 10 gives rows 0 to 9. An empty slice
            // gives an empty table with the same columns.
            var pageRows = t.AsEnumerable().Skip(page * pageSize).Take(pageSize);
            // pageRows is enumerated twice. Any checks for rows first because CopyToDataTable
            // throws on none, and an empty page becomes an empty Clone with the same columns.
            DataTable paginatedTable = filterCount >= pageSize ? (pageRows.Any() ? pageRows.CopyToDataTable() : t.Clone()) : t.Copy();
            DataSet ds = new DataSet {
                Tables = { paginatedTable }
            };

            return ds;
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate) {
            // page * pageSize forms the LIMIT offset, so page 2 with size 10 gives LIMIT 20, 10.
            // Ordering by ProviderAcceptAssignId keeps the split consistent across calls.
            var sql = string.Format("SELECT * FROM {{SharedTablesPrefix}}ListProviderAcceptAssigns WHERE LastUpdate >= ?lastUpdate ORDER BY ProviderAcceptAssignId LIMIT {0}, {1}", page * pageSize, pageSize);
            // With no cutoff, the exact WHERE text, trailing space included, is removed; any edit
            // to the format string has to be mirrored here.
            if (!lastUpdate.HasValue) {
                sql = sql.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            var parameters = new Dictionary<string, object> {
                { "?lastUpdate", lastUpdate }
            };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// The database stamps LastUpdate with NOW(), while the id comes from the caller.
        /// </summary>
        public void Insert(int nProviderAcceptAssignId, string strCode, string strDescription, bool bDisabled) {
            var sql = @"INSERT INTO {SharedTablesPrefix}listprovideracceptassigns
                                (ProviderAcceptAssignId, Code, Description, Disabled, LastUpdate)
                            VALUES
                                (?ProviderAcceptAssignId, ?Code, ?Description, ?Disabled, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?ProviderAcceptAssignId", nProviderAcceptAssignId },
                { "?Code", strCode },
				{ "?Description", strDescription },
				{ "?Disabled", bDisabled }
            };

            Client.Execute(sql, parameters);

            // Caches refresh only after Execute returns, so a failed write leaves them as they
            // were.
            Client.SharedDataSetCaching.Update("ListProviderAcceptAssigns");
            Client.CacheClient?.ClearCache("ListProviderAcceptAssigns");
        }

        public void Update(int nId, string strColumnName, object columnValue) {
            // The column name is quoted in backticks with inner backticks doubled, and null
            // becomes empty. The value and id go as parameters, never into the SQL text.
            var sql = @"UPDATE {SharedTablesPrefix}listprovideracceptassigns SET `" + (strColumnName ?? string.Empty).Replace("`", "``") + @"`= ?columnValue WHERE ProviderAcceptAssignId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue},
                { "?id", nId }
            };
            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("ListProviderAcceptAssigns");
            Client.CacheClient?.ClearCache("ListProviderAcceptAssigns");
        }
    }
}

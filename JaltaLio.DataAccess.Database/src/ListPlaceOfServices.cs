/*
 * Serves the shared ListPlaceOfServices lookup table through the inherited Client with whole-table
 * and count reads, a code lookup by id, an in-memory page of filtered and sorted rows, and a
 * SQL-paged read of rows changed since a time. Insert and Update write a row, then refresh
 * SharedDataSetCaching and clear the CacheClient entry named for the table, so later cached reads
 * see the write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListPlaceOfServices : DataAccessObject, IListPlaceOfServices {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListPlaceOfServices");
        }

        public int GetCount() {
            string sql = @"SELECT Count(*) FROM {SharedTablesPrefix}ListPlaceOfServices";
            return Client.GetValue<int>(sql);
        }
        
        public string GetCodeById(int id) {
            var sql = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListPlaceOfServices
                            WHERE PlaceOfServiceId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// Every matching row is fetched and ordered in the database, and only the page slice
        /// happens in memory; filterCount carries the full match count back.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true) {
            string filterWhere = string.Empty;
            Dictionary<string, object> parameters = null;

            // With a filter, "ab" becomes the pattern "%ab%", matched against Code or Description;
            // with none, no WHERE clause and null parameters are sent.
            if (filter != null) {
                filterWhere = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            var sortColumn = "Code";

            // Indexes 1 to 3 choose Code, Description or Disabled; 0 and any other value keep the
            // Code default.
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
            
            if(!orderAscending) {
                sortColumn = sortColumn + " DESC";
            }

            // An empty filterWhere leaves FROM followed directly by ORDER BY.
            string sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListPlaceOfServices 
                            " + filterWhere + @"
                            ORDER BY " + sortColumn;

            DataTable t = Client.GetDataTable(sql, parameters);

            filterCount = t.Rows.Count;

            // With fewer rows than pageSize, every row comes back regardless of page. Otherwise
            // rows page*pageSize onward are taken, for example page 1 size 25 gives rows 25 to 49.
            // An out-of-range page gives an empty table with the same columns.
            var pageRows = filterCount >= pageSize ? t.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList() : null;
            // pageRows is null only when the table is shorter than one page, which selects a full
            // Copy. An empty list falls back to Clone because CopyToDataTable throws when given no
            // rows.
            DataTable paginatedTable = pageRows == null ? t.Copy() : pageRows.Count > 0 ? pageRows.CopyToDataTable() : t.Clone();
            // Tables from Copy, Clone and CopyToDataTable belong to no DataSet yet, so adding the
            // table to this fresh one succeeds.
            DataSet ds = new DataSet {
                Tables = { paginatedTable }
            };

            return ds;
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate) {
            // LIMIT takes offset then count, so page 0 with size 100 gives LIMIT 0, 100. Rows come
            // in PlaceOfServiceId order, so pages follow one another.
            var sql = string.Format("SELECT * FROM {{SharedTablesPrefix}}ListPlaceOfServices WHERE LastUpdate >= ?lastUpdate ORDER BY PlaceOfServiceId LIMIT {0}, {1}", page * pageSize, pageSize);
            // A null lastUpdate removes the filter text by exact match, returning every row in the
            // page range. The parameter is still supplied but has no placeholder left.
            if (!lastUpdate.HasValue) {
                sql = sql.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            var parameters = new Dictionary<string, object> {
                { "?lastUpdate", lastUpdate }
            };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// LastUpdate comes from NOW() rather than the caller, so the new row is found by any
        /// GetPageByLastUpdate call whose cutoff is not later than the insert.
        /// </summary>
        public void Insert(int nPlaceOfServiceId, string strCode, string strDescription, bool bDisabled) {
            var sql = @"INSERT INTO {SharedTablesPrefix}listplaceofservices
                                (PlaceOfServiceId, Code, Description, Disabled, LastUpdate)
                            VALUES
                                (?PlaceOfServiceId, ?Code, ?Description, ?Disabled, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?PlaceOfServiceId", nPlaceOfServiceId },
                { "?Code", strCode },
				{ "?Description", strDescription },
				{ "?Disabled", bDisabled }
            };

            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("ListPlaceOfServices");
            Client.CacheClient?.ClearCache("ListPlaceOfServices");
        }

        public void Update(int nId, string strColumnName, object columnValue) {
            // Backticks inside the column name are doubled so the name cannot close the quoting
            // early, and a null name is sent as an empty identifier. LastUpdate is not set here.
            var sql = @"UPDATE {SharedTablesPrefix}listplaceofservices SET `" + (strColumnName ?? string.Empty).Replace("`", "``") + @"`= ?columnValue WHERE PlaceOfServiceId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue},
                { "?id", nId }
            };
            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("ListPlaceOfServices");
			Client.CacheClient?.ClearCache("ListPlaceOfServices");
		}
    }
}

/*
 * Reads and writes the shared ListPatientReleaseInformations lookup table through the inherited
 * Client, offering whole-table, count, single-row and paged reads. GetPage pulls every row that
 * matches the filter, in the chosen order, and slices one page in memory; it reports the match
 * count through an out parameter. GetPageByLastUpdate pages inside the SQL with LIMIT instead.
 * Insert and Update run their statement, then refresh SharedDataSetCaching and clear the
 * CacheClient entry under the table name, so cached copies follow the write. Each table name keeps
 * the {SharedTablesPrefix} token exactly as written when it reaches Client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListPatientReleaseInformations : DataAccessObject, IListPatientReleaseInformations {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListPatientReleaseInformations");
        }

        public int GetCount() {
            string sql = @"SELECT Count(*) FROM {SharedTablesPrefix}ListPatientReleaseInformations";
            return Client.GetValue<int>(sql);
        }        

        public string GetCodeById(int id) {
            var sql = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListPatientReleaseInformations
                            WHERE PatientReleaseInformationId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetValue<string>(sql, parameters);
        }

        public DataRow GetByCode(string strCode) {
            var sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListPatientReleaseInformations
                            WHERE Code = ?Code";
            var parameters = new Dictionary<string, object> {
                { "?Code", strCode }
            };
            return Client.GetDataRow(sql, parameters);
        }

        public DataRow GetById(int id) {
            var sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListPatientReleaseInformations
                            WHERE PatientReleaseInformationId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// filterCount reports every row that matches the filter, not just those on the returned
        /// page, so a caller can work out the page total from it.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true) {
            string filterWhere = string.Empty;
            Dictionary<string, object> parameters = null;

            // A null filter adds no WHERE clause and leaves parameters null. Any other value is
            // wrapped in % so it matches as a substring of Code or Description: "ab" becomes
            // "%ab%".
            if (filter != null) {
                filterWhere = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            var sortColumn = "Code";

            // Index 0, 1 and any unlisted value all sort by Code; for example, index 7 falls
            // through and keeps Code.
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
            
            // Only the fixed names above ever reach ORDER BY, with " DESC" appended for descending
            // order.
            if(!orderAscending) {
                sortColumn = sortColumn + " DESC";
            }

            string sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListPatientReleaseInformations 
                            " + filterWhere + @"
                            ORDER BY " + sortColumn;

            DataTable t = Client.GetDataTable(sql, parameters);

            filterCount = t.Rows.Count;

            // Fewer rows than one page returns the whole table, whatever the page number.
            // Otherwise the page is zero-based: page 2 with size 10 skips 20 rows and takes 10. A
            // page past the end has no rows and returns an empty table with the same columns.
            var pageRows = t.AsEnumerable().Skip(page * pageSize).Take(pageSize);
            // CopyToDataTable throws on an empty sequence of rows, which is why an empty slice
            // falls back to Clone.
            DataTable paginatedTable = filterCount >= pageSize ? (pageRows.Any() ? pageRows.CopyToDataTable() : t.Clone()) : t.Copy();
            // Copy, Clone and CopyToDataTable each yield a table that no DataSet holds yet, and a
            // table must be unowned before it can be added to this one.
            DataSet ds = new DataSet {
                Tables = { paginatedTable }
            };

            return ds;
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate) {
            // The doubled braces leave a literal {SharedTablesPrefix} after formatting. Paging
            // happens in SQL as LIMIT offset, count: page 3 with size 50 becomes LIMIT 150, 50,
            // ordered by id so consecutive pages do not overlap while rows are unchanged.
            var sql = string.Format("SELECT * FROM {{SharedTablesPrefix}}ListPatientReleaseInformations WHERE LastUpdate >= ?lastUpdate ORDER BY PatientReleaseInformationId LIMIT {0}, {1}", page * pageSize, pageSize);
            // Without a lastUpdate, the WHERE clause is cut out by exact text match, so this
            // string must match the format string character for character, trailing space
            // included. The unused ?lastUpdate parameter is still passed.
            if (!lastUpdate.HasValue) {
                sql = sql.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            var parameters = new Dictionary<string, object> {
                { "?lastUpdate", lastUpdate }
            };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// The caller supplies the id, and LastUpdate is set by the database clock with NOW(); that
        /// is the value GetPageByLastUpdate later compares against.
        /// </summary>
        public void Insert(int nPatientReleaseInformationId, string strCode, string strDescription, bool bDisabled) {
            var sql = @"INSERT INTO {SharedTablesPrefix}listpatientreleaseinformations
                    (PatientReleaseInformationId, Code, Description, Disabled, LastUpdate)
                VALUES
                    (?PatientReleaseInformationId, ?Code, ?Description, ?Disabled, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?PatientReleaseInformationId", nPatientReleaseInformationId },
                { "?Code", strCode },
				{ "?Description", strDescription },
				{ "?Disabled", bDisabled }
            };

            Client.Execute(sql, parameters);

            // Both caches are told only after Execute returns; if it throws, neither is touched.
            Client.SharedDataSetCaching.Update("ListPatientReleaseInformations");
            Client.CacheClient?.ClearCache("ListPatientReleaseInformations");
        }

        public void Update(int nId, string strColumnName, object columnValue) {
            // The caller's column name is backtick-quoted with inner backticks doubled, so it
            // stays one identifier, and a null name becomes an empty one. Only that column
            // changes, so LastUpdate keeps its value unless it is the column named.
            var sql = @"UPDATE {SharedTablesPrefix}listpatientreleaseinformations SET `" + (strColumnName ?? string.Empty).Replace("`", "``") + @"`= ?columnValue WHERE PatientReleaseInformationId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue},
                { "?id", nId }
            };
            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("ListPatientReleaseInformations");
            Client.CacheClient?.ClearCache("ListPatientReleaseInformations");
        }
    }
}

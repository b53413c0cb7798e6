/*
 * Serves the shared ListClaimNoteReferenceCodes table, whose SQL carries the {SharedTablesPrefix}
 * token. GetPage filters and sorts the whole table in SQL and then slices one page in memory.
 * GetPageByLastUpdate slices with LIMIT at the database and can keep only rows with LastUpdate at
 * or after a given time, which Insert sets with NOW(). Insert and the single-column Update then
 * call SharedDataSetCaching.Update and CacheClient.ClearCache with the table name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListClaimNoteReferenceCodes : DataAccessObject, IListClaimNoteReferenceCodes
    {
        #region Query Methods
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}" + nameof(ListClaimNoteReferenceCodes));
        }

        public int GetCount()
        {
            string query = @"SELECT Count(*) FROM {SharedTablesPrefix}ListClaimNoteReferenceCodes";
            // Counts every row in the table, with no filter.
            return Client.GetValue<int>(query);
        }

        /// <summary>
        /// Looks up the Code of the row with ClaimNoteReferenceCodeId equal to id, bound as ?Id,
        /// and reads it as a string.
        /// </summary>
        public string GetCodeById(int id)
        {
            string query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListClaimNoteReferenceCodes
                            WHERE ClaimNoteReferenceCodeId = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?Id", id } };

            return Client.GetValue<string>(query, parameters);
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // The doubled braces leave {SharedTablesPrefix} in the text. With page 1 and pageSize
            // 100, LIMIT 100, 100 returns rows 101 to 200 ordered by ClaimNoteReferenceCodeId.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListClaimNoteReferenceCodes WHERE LastUpdate >= ?lastUpdate ORDER BY ClaimNoteReferenceCodeId LIMIT {page * pageSize}, {pageSize}";

            //handle first case w/ no lastUpdate
            if (!lastUpdate.HasValue)
            {
                // Dropping the clause depends on this exact text, including its trailing space.
                // Without lastUpdate, every row is paged.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            // The parameter is supplied whether or not the clause that uses it is still in the
            // query.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            return Client.GetDataSet(query, parameters);
        }

        /// <summary>
        /// page counts from zero, and filterCount is set to the total number of matching rows
        /// before paging.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string filterSubquery = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // A row matches when either Code or Description contains the filter text.
                filterSubquery = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                // The filter is wrapped in % on both sides, so "CO" is sent as "%CO%". An empty
                // string still produces a WHERE clause that matches any non-null value.
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            // Index 0 and any unlisted index sort by Code; index 3 sorts by the Disabled flag.
            string orderByColumn = "Code";
            switch (nSortColumnIndex)
            {
                case 1:
                    orderByColumn = "Code";
                    break;
                case 2:
                    orderByColumn = "Description";
                    break;
                case 3:
                    orderByColumn = "Disabled";
                    break;
            }

            if (!orderAscending) // if orderAscending is false, do sort DESC.  Otherwise leave alone to do non specified or ASC sort
            {
                orderByColumn += " DESC";
            }

            // ORDER BY receives only a column name picked from the fixed list above.
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListClaimNoteReferenceCodes 
                            " + filterSubquery + @"
                            ORDER BY " + orderByColumn;

            DataTable dt = Client.GetDataTable(query, parameters);
            // The full filtered result is read before paging. With 30 matches and pageSize 20,
            // page 1 skips 20 and returns 10.
            filterCount = dt.Rows.Count;

            // Under pageSize the whole table is returned for any page; a page past the end gives an
            // empty table with the same columns.
            var pageRows = dt.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
            // CopyToDataTable throws when there are no rows, so an out-of-range page falls back to
            // dt.Clone, which gives an empty table with the same columns.
            var dtNew = filterCount >= pageSize
                            ? (pageRows.Count > 0 ? pageRows.CopyToDataTable() : dt.Clone())
                            : dt.Copy();

            return new DataSet { Tables = { dtNew } };
        }
        #endregion

        #region Internal Methods
        public void Insert(int nClaimNoteReferenceCodeId, string strCode, string strDescription, bool bDisabled)
        {
            // The id comes from the caller, and LastUpdate is stamped with NOW() so that
            // GetPageByLastUpdate can see the new row.
            string query = @"INSERT INTO {SharedTablesPrefix}listclaimnotereferencecodes
                    (ClaimNoteReferenceCodeId, Code, Description, Disabled, LastUpdate)
                VALUES
                    (?ClaimNoteReferenceCodeId, ?Code, ?Description, ?Disabled, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?ClaimNoteReferenceCodeId", nClaimNoteReferenceCodeId },
                { "?Code", strCode },
                { "?Description", strDescription },
                { "?Disabled", bDisabled }
            };

            Client.Execute(query, parameters);
            // SharedDataSetCaching is used here because the table is shared; per-practice tables
            // use DataSetCaching.
            Client.SharedDataSetCaching.Update(nameof(ListClaimNoteReferenceCodes));
            Client.CacheClient?.ClearCache(nameof(ListClaimNoteReferenceCodes));
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // The column name is quoted with backticks after doubling any backticks inside it, so
            // it stays one identifier; the value is bound as ?columnValue.
            string query = @"UPDATE {SharedTablesPrefix}listclaimnotereferencecodes SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE ClaimNoteReferenceCodeId=?id";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?columnValue", columnValue },
                { "?id", nId }
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update(nameof(ListClaimNoteReferenceCodes));
            Client.CacheClient?.ClearCache(nameof(ListClaimNoteReferenceCodes));
        }
        #endregion
    }
}

/*
 * Reads and writes the ClaimStatusCategories list through the inherited Client. Get and GetCount
 * cover the whole table. GetPageByLastUpdate pages in SQL by ClaimStatusCategoryId. GetPage
 * filters on Code, Description and Notes and sorts in SQL, but cuts the page in memory. Insert and
 * Update run their statement and then call SharedDataSetCaching.Update and, if a CacheClient is
 * set, ClearCache, both keyed by the list name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListClaimStatusCategories : DataAccessObject, IListClaimStatusCategories
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListClaimStatusCategories");
        }

        public int GetCount()
        {
            // Counts every row in the table, with no GetPage filter applied, so it can exceed the
            // filterCount that GetPage reports.
            var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListClaimStatusCategories";
            return Client.GetValue<int>(query, null);
        }

        /// <summary>
        /// Returns a page without the cache
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // The doubled braces keep {SharedTablesPrefix} as literal text, while page and
            // pageSize go in as numbers. LIMIT takes offset then count, and pages start at 0, so
            // page 2 with pageSize 50 gives LIMIT 100, 50.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListClaimStatusCategories " +
                           $"WHERE LastUpdate >= ?lastUpdate " +
                           $"ORDER BY ClaimStatusCategoryId LIMIT {page * pageSize}, {pageSize}";

            if (lastUpdate == null)
            {
                // With no date every row is paged, and the ?lastUpdate entry below is still sent
                // but unused. The removed text must match the clause above exactly, including its
                // trailing space.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", ""); // remove last update filter
            }
            var parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            // Execute
            return Client.GetDataSet(query, parameters);
        }

        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0,
                               bool orderAscending = true)
        {
            // Apply the filter
            var filters = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // One ?filter value serves all three tests, and the % on each side makes each a
                // contains match.
                filters = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter OR
                                Notes LIKE ?filter";
                parameters = new Dictionary<string, object>
                {
                    {"?filter", "%" + filter + "%"}
                };
            }

            // Append the sorting
            var sortName = "Code";
            // Indexes with no case here, such as 0, 5 and anything above 6, keep the Code default.
            switch (nSortColumnIndex)
            {
                case 1:
                    sortName = "Code";
                    break;

                case 2:
                    sortName = "Description";
                    break;

                case 3:
                    sortName = "EffectiveDate";
                    break;

                case 4:
                    sortName = "DeactivationDate";
                    break;

                case 6:
                    sortName = "Notes";
                    break;
            }

            if (!orderAscending)
                sortName += " DESC";

            var strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListClaimStatusCategories " +
                            filters + @"
                            ORDER BY " + sortName;

            // Every matching row is fetched, so filterCount is the full match count and paging
            // happens below in memory.
            var dtAll = Client.GetDataTable(strSql, parameters);
            filterCount = dtAll.Rows.Count;
            // When fewer rows match than one page holds, all of them are returned whatever page
            // was asked for. A page past the end gives an empty table with the same columns.
            var pageRows = dtAll.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
            // CopyToDataTable throws on an empty sequence, hence the Clone fallback. Example: with
            // 120 matches and pageSize 50, page 2 skips 100 rows and keeps 20.
            var dtPage = filterCount < pageSize
                ? dtAll.Copy()
                : pageRows.Count > 0 ? pageRows.CopyToDataTable() : dtAll.Clone();

            return new DataSet { Tables = { dtPage } };
        }

        public void Insert(int nClaimStatusCategoryId, string strCode, string strDescription, DateTime? dtEffectiveDate, DateTime? dtDeactivationDate, string strNotes)
        {
            // The server stamps LastUpdate with NOW(), and that is the column GetPageByLastUpdate
            // filters on. Both dates may be null.
            var query = @"INSERT INTO {SharedTablesPrefix}listclaimstatuscategories
                                    (ClaimStatusCategoryId, Code, Description, EffectiveDate, DeactivationDate, Notes, LastUpdate)
                                VALUES
                                    (?ClaimStatusCategoryId, ?Code, ?Description, ?EffectiveDate, ?DeactivationDate, ?Notes, NOW())";
            var parameters = new Dictionary<string, object>
            {
                {"?ClaimStatusCategoryId", nClaimStatusCategoryId},
                {"?Code", strCode},
                {"?Description", strDescription},
                {"?EffectiveDate", dtEffectiveDate},
                {"?DeactivationDate", dtDeactivationDate},
                {"?Notes", strNotes}
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListClaimStatusCategories");

            Client.CacheClient?.ClearCache("ListClaimStatusCategories");
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // A column name can't be a parameter, so it is backtick-quoted with inner backticks
            // doubled. Only that column changes, and LastUpdate keeps its old value.
            var query = $"UPDATE {{SharedTablesPrefix}}listclaimstatuscategories SET `{strColumnName?.Replace("`", "``")}`= ?columnValue WHERE ClaimStatusCategoryId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue },
                { "?id", nId }
            };
            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListClaimStatusCategories");

            Client.CacheClient?.ClearCache("ListClaimStatusCategories");
        }
    }
}

/*
 * Reads and writes the ListInjuryTypes table. Get and GetCount cover the whole table. GetPage
 * filters on Code and Description and sorts in SQL before paging in memory, and
 * GetPageByLastUpdate pages in SQL by InjuryTypeId. Insert and Update write one row, then call
 * SharedDataSetCaching.Update and, if a CacheClient is set, ClearCache under the list name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListInjuryTypes : DataAccessObject, IListInjuryTypes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListInjuryTypes");
        }

        public int GetCount()
        {
            var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListInjuryTypes";
            return Client.GetValue<int>(query, null);
        }

        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0,
                               bool orderAscending = true)
        {
            // Apply the filter
            var filters = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // One ?filter value serves both tests, and the % on each side makes them contains
                // matches.
                filters = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                parameters = new Dictionary<string, object>
                {
                    {"?filter", "%" + filter + "%"}
                };
            }

            // Append the sorting
            var sortName = "Code";
            // Index 3 sorts on Disabled, and 0 or any unlisted index keeps Code.
            switch (nSortColumnIndex)
            {
                case 1:
                    sortName = "Code";
                    break;

                case 2:
                    sortName = "Description";
                    break;

                case 3:
                    sortName = "Disabled";
                    break;
            }

            if (!orderAscending)
                sortName += " DESC";

            var strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListInjuryTypes " +
                            filters + @"
                            ORDER BY " + sortName;

            // The whole filtered set is fetched, so filterCount is the total match count and the
            // page is cut below in memory.
            var dtAll = Client.GetDataTable(strSql, parameters);
            filterCount = dtAll.Rows.Count;
            // Fewer matches than pageSize return a full copy for any page. Otherwise an empty
            // Clone with the same columns is made and filled below.
            var dtPage = filterCount < pageSize
                ? dtAll.Copy()
                : dtAll.Clone();
            // This test must mirror the one above, or a short result would get its rows loaded
            // twice. Example: with 75 matches and pageSize 25, page 1 skips 25 rows and loads rows
            // 26 to 50 into the clone. OverwriteChanges loads them as unchanged rows.
            if (filterCount >= pageSize)
                dtAll.AsEnumerable().Skip(page * pageSize).Take(pageSize).CopyToDataTable(dtPage, LoadOption.OverwriteChanges);

            return new DataSet { Tables = { dtPage } };
        }

        /// <summary>
        /// Returns a page without the cache
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // Page 4 with pageSize 10 gives LIMIT 40, 10. A null lastUpdate drops the WHERE clause
            // but leaves the parameter in place.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListInjuryTypes " +
                           $"WHERE LastUpdate >= ?lastUpdate " +
                           $"ORDER BY InjuryTypeId LIMIT {page * pageSize}, {pageSize}";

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

        public void Insert(int nInjuryTypeId, string strCode, string strDescription, bool bDisabled)
        {
            // NOW() stamps LastUpdate, the column GetPageByLastUpdate filters on.
            var query = @"INSERT INTO {SharedTablesPrefix}listinjurytypes
                                (InjuryTypeId, Code, Description, Disabled, LastUpdate)
                            VALUES
                                (?InjuryTypeId, ?Code, ?Description, ?Disabled, NOW())";
            var parameters = new Dictionary<string, object>
            {
                {"?InjuryTypeId", nInjuryTypeId},
                {"?Code", strCode},
                {"?Description", strDescription},
                {"?Disabled", bDisabled}
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListInjuryTypes");

            Client.CacheClient?.ClearCache("ListInjuryTypes");
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // The column name is backtick-quoted with inner backticks doubled, since identifiers
            // can't be parameters. The value and id are bound as parameters.
            var query = $"UPDATE {{SharedTablesPrefix}}listinjurytypes SET `{strColumnName?.Replace("`", "``")}`= ?columnValue WHERE InjuryTypeId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue },
                { "?id", nId }
            };
            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListInjuryTypes");

            Client.CacheClient?.ClearCache("ListInjuryTypes");
        }
    }
}

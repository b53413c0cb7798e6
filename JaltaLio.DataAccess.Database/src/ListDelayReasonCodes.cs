/*
 * Reads and writes the ListDelayReasonCodes table. Get and GetCount cover the whole table, and
 * GetCodeById returns one Code by DelayReasonCodeId. GetPage filters on Code and Description and
 * sorts in SQL, then pages in memory, while GetPageByLastUpdate pages in SQL by DelayReasonCodeId.
 * Insert and Update write one row, then call SharedDataSetCaching.Update and, if a CacheClient is
 * set, ClearCache under the list name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListDelayReasonCodes : DataAccessObject, IListDelayReasonCodes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListDelayReasonCodes");
        }

        public int GetCount()
        {
            var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListDelayReasonCodes";
            return Client.GetValue<int>(query, null);
        }

        public string GetCodeById(int id)
        {
            var strSql = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListDelayReasonCodes
                            WHERE DelayReasonCodeId = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        {"?Id", id}
                                                    };

            return Client.GetValue<string>(strSql, parameters);
        }

        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0,
                               bool orderAscending = true)
        {
            // Apply the filter
            var filters = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // Both tests share one ?filter value wrapped in %, so filter 7 matches any Code or
                // Description containing 7.
                filters = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                parameters = new Dictionary<string, object>
                {
                    {"?filter", "%" + filter + "%"}
                };
            }

            // Append the sorting
            var sortName = "Code";
            // Index 3 sorts on Disabled, and 0 or any other unlisted index keeps Code.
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

            // Only the filter value is bound. The clause and sortName are concatenated, and
            // sortName can only be one of the fixed names above, with DESC optionally appended.
            var strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListDelayReasonCodes " +
                            filters + @"
                            ORDER BY " + sortName;

            // All matching rows are fetched, so filterCount counts the whole filtered set before
            // paging.
            var dtAll = Client.GetDataTable(strSql, parameters);
            filterCount = dtAll.Rows.Count;
            var pageRows = dtAll.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
            // Fewer matches than pageSize come back whole for any page. Example: with 130 matches
            // and pageSize 50, page 2 skips 100 rows and keeps 30. Page 3 has no rows and gets an
            // empty Clone, since CopyToDataTable throws on an empty sequence.
            var dtPage = filterCount < pageSize
                ? dtAll.Copy()
                : pageRows.Count > 0 ? pageRows.CopyToDataTable() : dtAll.Clone();

            return new DataSet { Tables = { dtPage } };
        }

        /// <summary>
        /// Returns a page without the cache
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // Page 1 with pageSize 100 gives LIMIT 100, 100. The doubled braces keep
            // {SharedTablesPrefix} literal.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListDelayReasonCodes " +
                           $"WHERE LastUpdate >= ?lastUpdate " +
                           $"ORDER BY DelayReasonCodeId LIMIT {page * pageSize}, {pageSize}";

            if (lastUpdate == null)
            {
                // The removed text must match the clause above exactly, trailing space included.
                // The ?lastUpdate parameter is still passed but unused.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", ""); // remove last update filter
            }
            var parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            // Execute
            return Client.GetDataSet(query, parameters);
        }

        public void Insert(int nDelayReasonCodeId, string strCode, string strDescription, bool bDisabled)
        {
            // NOW() stamps LastUpdate, which is the column GetPageByLastUpdate filters on. The
            // caller supplies the id.
            var query = @"INSERT INTO {SharedTablesPrefix}listdelayreasoncodes
                                (DelayReasonCodeId, Code, Description, Disabled, LastUpdate)
                            VALUES
                                (?DelayReasonCodeId, ?Code, ?Description, ?Disabled, NOW())";
            var parameters = new Dictionary<string, object>
            {
                {"?DelayReasonCodeId", nDelayReasonCodeId},
                {"?Code", strCode},
                {"?Description", strDescription},
                {"?Disabled", bDisabled}
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListDelayReasonCodes");

            Client.CacheClient?.ClearCache("ListDelayReasonCodes");
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // The column name is backtick-quoted with inner backticks doubled, since only values
            // can be parameters. This statement leaves LastUpdate unchanged.
            var query = $"UPDATE {{SharedTablesPrefix}}listdelayreasoncodes SET `{strColumnName?.Replace("`", "``")}`= ?columnValue WHERE DelayReasonCodeId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue },
                { "?id", nId }
            };
            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListDelayReasonCodes");

            Client.CacheClient?.ClearCache("ListDelayReasonCodes");
        }
    }
}

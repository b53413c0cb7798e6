/*
 * Reads and writes the ListInsurancePlanClassifications table. Get and GetCount cover the whole
 * table, while GetCodeById and GetById fetch by InsurancePlanClassificationId. GetPage filters on
 * Code and Description and sorts in SQL before paging in memory, and GetPageByLastUpdate pages in
 * SQL. Insert and Update write one row, then call SharedDataSetCaching.Update and, if a
 * CacheClient is set, ClearCache under the list name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListInsurancePlanClassifications : DataAccessObject, IListInsurancePlanClassifications
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListInsurancePlanClassifications");
        }

        public int GetCount()
        {
            var query = "SELECT Count(*) FROM {SharedTablesPrefix}ListInsurancePlanClassifications";
            return Client.GetValue<int>(query, null);
        }

        public string GetCodeById(int id)
        {
            // Returns only the Code column of the row with this id.
            var strSql = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListInsurancePlanClassifications
                            WHERE InsurancePlanClassificationId = ?Id";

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
                // The single ?filter value, wrapped in %, makes both tests contains matches, so
                // filter PP matches any Code or Description holding PP.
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

            // The clause and sortName are concatenated, and only the filter value is bound.
            // sortName can only be one of the fixed names above, optionally followed by DESC.
            var strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListInsurancePlanClassifications " +
                            filters + @"
                            ORDER BY " + sortName;

            // All matches are fetched, so filterCount is the full filtered count and paging
            // happens below in memory.
            var dtAll = Client.GetDataTable(strSql, parameters);
            filterCount = dtAll.Rows.Count;
            // Fewer matches than pageSize come back whole for any page. Otherwise the page's rows
            // are imported one by one into an empty Clone that Aggregate carries as its seed, so a
            // page past the end returns that empty clone. Example: with 60 matches and pageSize
            // 20, page 2 imports rows 41 to 60.
            var dtPage = filterCount < pageSize
                ? dtAll.Copy()
                : dtAll.AsEnumerable().Skip(page * pageSize).Take(pageSize).Aggregate(dtAll.Clone(), (dt, r) => { dt.ImportRow(r); return dt; });

            return new DataSet { Tables = { dtPage } };
        }

        /// <summary>
        /// Returns a page without the cache
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // Page 0 with pageSize 200 gives LIMIT 0, 200, the first 200 rows by id. The doubled
            // braces keep {SharedTablesPrefix} literal.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListInsurancePlanClassifications " +
                           $"WHERE LastUpdate >= ?lastUpdate " +
                           $"ORDER BY InsurancePlanClassificationId LIMIT {page * pageSize}, {pageSize}";

            if (lastUpdate == null)
            {
                // The removed text must equal the clause above, trailing space included. The
                // ?lastUpdate parameter is still sent but unused.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", ""); // remove last update filter
            }
            var parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            // Execute
            return Client.GetDataSet(query, parameters);
        }

        public DataRow GetById(int id)
        {
            // Same lookup as GetCodeById, but returns the whole row through GetDataRow.
            var strSql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListInsurancePlanClassifications
                            WHERE InsurancePlanClassificationId = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        {"?Id", id}
                                                    };
            return Client.GetDataRow(strSql, parameters);
        }

        public void Insert(int nInsurancePlanClassificationId, string strCode, string strDescription, bool bDisabled)
        {
            // NOW() stamps LastUpdate, the column GetPageByLastUpdate compares, and the id comes
            // from the caller.
            var query = @"INSERT INTO {SharedTablesPrefix}listinsuranceplanclassifications
                    (InsurancePlanClassificationId, Code, Description, Disabled, LastUpdate)
                VALUES
                    (?InsurancePlanClassificationId, ?Code, ?Description, ?Disabled, NOW())";
            var parameters = new Dictionary<string, object>
            {
                {"?InsurancePlanClassificationId", nInsurancePlanClassificationId},
                {"?Code", strCode},
                {"?Description", strDescription},
                {"?Disabled", bDisabled}
            };

            Client.Execute(query, parameters);
            // If Execute throws, neither cache call is reached.
            Client.SharedDataSetCaching.Update("ListInsurancePlanClassifications");

            Client.CacheClient?.ClearCache("ListInsurancePlanClassifications");
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // Backtick quoting with inner backticks doubled keeps the caller's column name a
            // single identifier. Only that column changes, and LastUpdate keeps its old value.
            var query = $"UPDATE {{SharedTablesPrefix}}listinsuranceplanclassifications SET `{strColumnName?.Replace("`", "``")}`= ?columnValue WHERE InsurancePlanClassificationId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue },
                { "?id", nId }
            };
            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update("ListInsurancePlanClassifications");

            Client.CacheClient?.ClearCache("ListInsurancePlanClassifications");
        }
    }
}

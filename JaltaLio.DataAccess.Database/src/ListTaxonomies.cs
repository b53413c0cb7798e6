/*
 * Reads and writes the shared ListTaxonomies table through the inherited Client, keeping
 * {SharedTablesPrefix} in each query's table name. GetPage loads every matching row and then pages
 * in memory, while GetPageByLastUpdate pages in SQL ordered by TaxonomyId. Insert and Update run
 * their statement first. They then refresh the shared cached data set and clear the ListTaxonomies
 * cache entry.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListTaxonomies : DataAccessObject, IListTaxonomies
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}ListTaxonomies");
        }
        public int GetCount()
        {
            string query = "SELECT Count(*) FROM {SharedTablesPrefix}ListTaxonomies";
            return this.Client.GetValue<int>(query);
        }

        public string GetCodeById(int id)
        {
            string query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListTaxonomies
                            WHERE TaxonomyId = ?Id";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?Id", id } };
            return this.Client.GetValue<string>(query, parameters);
        }

        public DataRow GetById(int id)
        {
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListTaxonomies
                            WHERE TaxonomyId = ?Id";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?Id", id } };
            return this.Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// page is zero-based, so the first row taken is page * pageSize. filterCount receives the
        /// number of rows matching the filter across all pages, not the number returned. A null
        /// filter matches every row.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string filterClause = "";
            if (filter != null)
            {
                filterClause = @"WHERE Code LIKE ?filter OR
                                Type LIKE ?filter OR
                                Classification LIKE ?filter OR
                                Specialization LIKE ?filter OR
                                Definition LIKE ?filter OR
                                Notes LIKE ?filter";
            }

            // The ORDER BY column is always one of the fixed names from _GetOrderClause, never
            // caller text. For example, index 2 with orderAscending false gives "Type DESC".
            string strOrderClause = _GetOrderClause(nSortColumnIndex);
            if (!orderAscending)
                strOrderClause += " DESC";

            // Doubled braces come out of interpolation as {SharedTablesPrefix}, so the placeholder
            // stays in the query text.
            string query = $@"SELECT * 
                            FROM {{SharedTablesPrefix}}listtaxonomies 
                            {filterClause}
                            ORDER BY {strOrderClause}";

            // The filter is wrapped for a contains match, so "flu" becomes "%flu%". The parameter
            // is always passed, but it is only read when the WHERE clause is present.
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?filter", "%" + filter + "%" } };
            var dt = this.Client.GetDataTable(query, parameters);
            // Example with 25 matches and pageSize 10: page 2 skips 20 rows and returns the last
            // 5, page 3 returns an empty clone, and filterCount is 25 for both.
            filterCount = dt.Rows.Count;

	        // When fewer rows match than one page holds, all of them are returned unpaged.
	        // An empty page, for example when page * pageSize is at or past filterCount, gives an
	        // empty table with the same columns.
	        DataTable results = filterCount >= pageSize 
                ? (page * pageSize < filterCount ? dt.AsEnumerable().Skip(page * pageSize).Take(pageSize).CopyToDataTable() : dt.Clone())
                : dt.Copy();

            return new DataSet
            {
                Tables = { results }
            };
        }

        /// <summary>
        /// Maps a grid column index to a column name: 1 Code, 2 Type, 3 Classification, 4
        /// Specialization, 5 Definition and 8 Notes. Index 0, 6, 7 and any other value fall back to
        /// Code.
        /// </summary>
        private string _GetOrderClause(int nSortColumnIndex)
        {
            string selectClause;
            switch (nSortColumnIndex)
            {
                case 1:
                    selectClause = "Code";
                    break;
                case 2:
                    selectClause = "Type";
                    break;
                case 3:
                    selectClause = "Classification";
                    break;
                case 4:
                    selectClause = "Specialization";
                    break;
                case 5:
                    selectClause = "Definition";
                    break;
	            case 8:
                    selectClause = "Notes";
                    break;
                default:
                    selectClause = "Code";
                    break;
            }

	    return selectClause;
        }

        /// <summary>
        /// Paging uses LIMIT offset, count with offset page * pageSize, so page 3 with pageSize 50
        /// reads rows 150 to 199 in TaxonomyId order. A null lastUpdate drops the date condition.
        /// </summary>
        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            var query = $"SELECT * FROM {{SharedTablesPrefix}}ListTaxonomies WHERE LastUpdate >= ?lastUpdate " +
                        $"ORDER BY TaxonomyId LIMIT {page * pageSize}, {pageSize}";

            // The Replace text must match the WHERE fragment above exactly, trailing space
            // included. Otherwise the condition stays and compares LastUpdate against a null
            // parameter.
            if (!lastUpdate.HasValue)
            {
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?lastUpdate", lastUpdate}
            };

            return this.Client.GetDataSet(query, parameters);
        }

        /// <summary>
        /// LastUpdate is set by the database with NOW(), so a new row is picked up by
        /// GetPageByLastUpdate for any cutoff before the insert.
        /// </summary>
        public void Insert(int nTaxonomyId, string strCode, string strType, string strClassification, string strSpecialization, 
            string strDefinition, DateTime? dtEffectiveDate, DateTime? dtDeactivationDate, string strNotes)
        {
            const string query = @"INSERT INTO {SharedTablesPrefix}listtaxonomies 
                                (TaxonomyId, Code, Type, Classification, Specialization, Definition, EffectiveDate, DeactivationDate, Notes, LastUpdate)
                            VALUES 
                                (?TaxonomyId, ?Code, ?Type, ?Classification, ?Specialization, ?Definition, ?EffectiveDate, ?DeactivationDate, ?Notes, NOW())";

            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?TaxonomyId", nTaxonomyId},
                {"?Code", strCode},
                {"?Type", strType},
                {"?Classification", strClassification},
                {"?Specialization", strSpecialization},
                {"?Definition", strDefinition},
                {"?EffectiveDate", dtEffectiveDate},
                {"?DeactivationDate", dtDeactivationDate},
                {"?Notes", strNotes}
            };


            this.Client.Execute(query, parameters);
            this.Client.SharedDataSetCaching.Update("ListTaxonomies");
            this.Client.CacheClient?.ClearCache($"ListTaxonomies", null);
        }

        /// <summary>
        /// Sets one column on one row. A column name cannot be bound as a parameter, so it is
        /// wrapped in backticks with each inner backtick doubled: a`b becomes `a``b`. This keeps it
        /// a single identifier, and the value is bound as ?columnValue.
        /// </summary>
        public void Update(int nId, string strColumnName, object columnValue)
        {
            string query = @"UPDATE {SharedTablesPrefix}listtaxonomies SET `" + (strColumnName ?? "").Replace("`", "``") + "`= ?columnValue WHERE TaxonomyId=?id";

            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?columnValue", columnValue},
                {"?id", nId}
            };

            // Update
            this.Client.Execute(query, parameters);
            this.Client.SharedDataSetCaching.Update("ListTaxonomies");
            this.Client.CacheClient?.ClearCache($"ListTaxonomies", null);
        }
    }
}

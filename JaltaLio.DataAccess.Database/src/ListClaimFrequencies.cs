/*
 * Serves the shared ListClaimFrequencies table, whose queries carry the {SharedTablesPrefix}
 * token. Reads cover the whole table, a row count, one Code by id, a filtered and sorted page cut
 * from the full result in memory, and a database-side LIMIT page that can be limited to rows
 * changed since a time. Insert stamps LastUpdate with NOW(). Insert and the one-column Update then
 * call SharedDataSetCaching.Update and CacheClient.ClearCache with the table name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListClaimFrequencies : DataAccessObject, IListClaimFrequencies
    {
        #region Query Methods
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}" + nameof(ListClaimFrequencies));
        }

        public int GetCount()
        {
            string query = @"SELECT Count(*) FROM {SharedTablesPrefix}ListClaimFrequencies";
            // Counts all rows, regardless of any filter a GetPage call would apply.
            return Client.GetValue<int>(query);
        }

        /// <summary>
        /// Returns the Code column of the row whose ClaimFrequencyId equals id, read as a string.
        /// </summary>
        public string GetCodeById(int id)
        {
            string query = @"SELECT Code 
                            FROM {SharedTablesPrefix}ListClaimFrequencies
                            WHERE ClaimFrequencyId = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?Id", id } };

            return Client.GetValue<string>(query, parameters);
        }

        /// <summary>
        /// page is zero-based, and filterCount reports how many rows matched the filter in total,
        /// not how many were returned.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string filterSubquery = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // Code and Description are joined with OR, so a match in either column is enough.
                filterSubquery = @"WHERE Code LIKE ?filter OR
                                Description LIKE ?filter";
                // The filter becomes a contains pattern: "7" is sent as "%7%". An empty string,
                // unlike null, still adds the WHERE clause.
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            // Index 0 and any index not listed here sort by Code; index 3 sorts by the Disabled
            // flag.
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

            // Only the fixed column names chosen above reach ORDER BY, so caller input never
            // becomes part of the sort clause.
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListClaimFrequencies 
                            " + filterSubquery + @"
                            ORDER BY " + orderByColumn;

            DataTable dt = Client.GetDataTable(query, parameters);
            // All matching rows are loaded first. With 40 matches and pageSize 15, page 2 skips 30
            // and returns 10.
            filterCount = dt.Rows.Count;

            // Below pageSize the whole table is returned whatever the page; a page past the end
            // gives an empty table with the same columns.
            var pageRows = dt.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
            // CopyToDataTable throws on an empty sequence, so dt.Clone supplies the empty,
            // same-column table when the page is past the end.
            var dtNew = filterCount >= pageSize
                            ? (pageRows.Count > 0 ? pageRows.CopyToDataTable() : dt.Clone())
                            : dt.Copy();

            return new DataSet { Tables = { dtNew } };
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // The doubled braces produce the literal {SharedTablesPrefix} token, and LIMIT uses
            // the offset page * pageSize: page 3 with pageSize 10 gives LIMIT 30, 10, which
            // returns rows 31 to 40 ordered by ClaimFrequencyId.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListClaimFrequencies WHERE LastUpdate >= ?lastUpdate ORDER BY ClaimFrequencyId LIMIT {page * pageSize}, {pageSize}";

            //handle first case w/ no lastUpdate
            if (!lastUpdate.HasValue)
            {
                // The removal only works if this text matches the query exactly, trailing space
                // included.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            return Client.GetDataSet(query, parameters);
        }
        #endregion

        #region Internal Methods
        public void Insert(int nClaimFrequencyId, string strCode, string strDescription, bool bDisabled)
        {
            // The caller supplies ClaimFrequencyId. LastUpdate is set by NOW(), which makes the
            // new row visible to GetPageByLastUpdate.
            string query = @"INSERT INTO {SharedTablesPrefix}listclaimfrequencies
                            (ClaimFrequencyId, Code, Description, Disabled, LastUpdate)
                        VALUES
                            (?ClaimFrequencyId, ?Code, ?Description, ?Disabled, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?ClaimFrequencyId", nClaimFrequencyId },
                { "?Code", strCode },
                { "?Description", strDescription },
                { "?Disabled", bDisabled }
            };

            Client.Execute(query, parameters);
            // Shared tables refresh through SharedDataSetCaching, not the per-practice
            // DataSetCaching.
            Client.SharedDataSetCaching.Update(nameof(ListClaimFrequencies));
            Client.CacheClient?.ClearCache(nameof(ListClaimFrequencies));
        }

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // Any backtick in the column name is doubled before the name is placed between
            // backticks, so `x` is written as ```x```. Only the value is bound as a parameter.
            string query = @"UPDATE {SharedTablesPrefix}listclaimfrequencies SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE ClaimFrequencyId=?id";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?columnValue", columnValue },
                { "?id", nId }
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update(nameof(ListClaimFrequencies));
            Client.CacheClient?.ClearCache(nameof(ListClaimFrequencies));
        }
        #endregion
    }
}

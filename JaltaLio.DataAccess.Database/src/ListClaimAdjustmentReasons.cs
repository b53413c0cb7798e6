/*
 * Serves the shared ListClaimAdjustmentReasons table, whose SQL keeps the literal
 * {SharedTablesPrefix} token. Get, GetCount and GetPage read the whole table, a count, or a
 * filtered and sorted page sliced in memory. GetPageByLastUpdate pages at the database with LIMIT
 * and can keep only rows changed since a given time. Insert stamps LastUpdate with NOW(). Insert
 * and the single-column Update then call SharedDataSetCaching.Update and CacheClient.ClearCache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ListClaimAdjustmentReasons : DataAccessObject, IListClaimAdjustmentReasons
    {
        #region Query Methods
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}" + nameof(ListClaimAdjustmentReasons));
        }

        public int GetCount()
        {
            string query = @"SELECT Count(*) FROM {SharedTablesPrefix}ListClaimAdjustmentReasons";
            // Counts every row, including rows that a GetPage filter would leave out.
            return Client.GetValue<int>(query);
        }

        /// <summary>
        /// page is zero-based, and filterCount is set to the number of rows that match the filter,
        /// not the number in the returned page.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string filterSubquery = "";
            Dictionary<string, object> parameters = null;
            if (filter != null)
            {
                // Every reason is matched against four text columns with OR, so a hit in any one
                // of them is enough.
                filterSubquery = @"WHERE GroupCode LIKE ?filter OR
                                Code LIKE ?filter OR
                                Description LIKE ?filter OR
                                Notes LIKE ?filter";
                // The filter is wrapped as a contains match: "abc" becomes "%abc%". An empty
                // string still adds the WHERE clause, and "%%" matches any non-null value.
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            // Index 0 and any index not listed here fall back to Code; index 7 sorts by Notes.
            string orderByColumn = "Code";
            switch (nSortColumnIndex)
            {
                case 1:
                    orderByColumn = "GroupCode";
                    break;
                case 2:
                    orderByColumn = "Code";
                    break;
                case 3:
                    orderByColumn = "Description";
                    break;
                case 7:
                    orderByColumn = "Notes";
                    break;
            }

            if (!orderAscending) // if orderAscending is false, do sort DESC.  Otherwise leave alone to do non specified or ASC sort
            {
                orderByColumn += " DESC";
            }

            // The ORDER BY column comes only from the fixed names chosen above, never from caller
            // text.
            string query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListClaimAdjustmentReasons 
                            " + filterSubquery + @"
                            ORDER BY " + orderByColumn;

            DataTable dt = Client.GetDataTable(query, parameters);
            // The whole filtered result is loaded before paging. For example, with 60 matches and
            // pageSize 25, page 2 skips 50 rows and keeps the last 10.
            filterCount = dt.Rows.Count;

            // With fewer rows than pageSize the whole table is returned for any page.
            // A page past the end gives an empty table with the same columns.
            var pageRows = dt.AsEnumerable().Skip(page * pageSize).Take(pageSize).ToList();
            // Clone is used for the empty case because CopyToDataTable throws when given no rows.
            var dtNew = filterCount >= pageSize
                            ? (pageRows.Count > 0 ? pageRows.CopyToDataTable() : dt.Clone())
                            : dt.Copy();

            return new DataSet { Tables = { dtNew } };
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate)
        {
            // The doubled braces in the interpolated string leave a literal {SharedTablesPrefix}
            // token. LIMIT takes the offset first: page 2 with pageSize 25 gives LIMIT 50, 25,
            // which returns rows 51 to 75 in id order.
            string query = $"SELECT * FROM {{SharedTablesPrefix}}ListClaimAdjustmentReasons WHERE LastUpdate >= ?lastUpdate ORDER BY ClaimAdjustmentReasonId LIMIT {page * pageSize}, {pageSize}";

            //handle first case w/ no lastUpdate
            if (!lastUpdate.HasValue)
            {
                // The text removed must match the query exactly, including the trailing space, or
                // the WHERE clause stays and compares against a null parameter.
                query = query.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            // The parameter is added even when it is null and the clause using it has been
            // removed.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?lastUpdate", lastUpdate}
            };

            return Client.GetDataSet(query, parameters);
        }
        #endregion

        #region Internal Methods
        public void Insert(int nClaimAdjustmentReasonId, string strGroupCode, string strCode, string strDescription, DateTime? dtEffectiveDate, DateTime? dtDeactivationDate, string strNotes)
        {
            // LastUpdate is set to NOW() at insert time, which is the column GetPageByLastUpdate
            // filters on. The caller supplies ClaimAdjustmentReasonId, so the id is not generated
            // here.
            string query = @"INSERT INTO {SharedTablesPrefix}listclaimadjustmentreasons
                            (ClaimAdjustmentReasonId, GroupCode, Code, Description, EffectiveDate, DeactivationDate, Notes, LastUpdate)
                        VALUES
                            (?ClaimAdjustmentReasonId, ?GroupCode, ?Code, ?Description, ?EffectiveDate, ?DeactivationDate, ?Notes, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?ClaimAdjustmentReasonId", nClaimAdjustmentReasonId },
                { "?GroupCode", strGroupCode },
                { "?Code", strCode },
                { "?Description", strDescription },
                { "?EffectiveDate", dtEffectiveDate },
                { "?DeactivationDate", dtDeactivationDate },
                { "?Notes", strNotes }
            };

            Client.Execute(query, parameters);
            // This shared table is refreshed through SharedDataSetCaching rather than
            // DataSetCaching.
            Client.SharedDataSetCaching.Update(nameof(ListClaimAdjustmentReasons));
            Client.CacheClient?.ClearCache(nameof(ListClaimAdjustmentReasons));
        }   

        public void Update(int nId, string strColumnName, object columnValue)
        {
            // The column name goes into the SQL between backticks, and any backtick inside it is
            // doubled so the name stays one quoted identifier. For example, a`b becomes `a``b`.
            // The new value itself is bound as ?columnValue.
            string query = @"UPDATE {SharedTablesPrefix}listclaimadjustmentreasons SET `" + strColumnName?.Replace("`", "``") + "`= ?columnValue WHERE ClaimAdjustmentReasonId=?id";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?columnValue", columnValue },
                { "?id", nId }
            };

            Client.Execute(query, parameters);
            Client.SharedDataSetCaching.Update(nameof(ListClaimAdjustmentReasons));
            Client.CacheClient?.ClearCache(nameof(ListClaimAdjustmentReasons));
        }
        #endregion
    }
}

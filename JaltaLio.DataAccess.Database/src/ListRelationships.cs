/*
 * Reads and writes the shared ListRelationships table through the inherited Client. Beyond
 * whole-table and count reads, it maps a Description to its RelationshipId and a RelationshipId to
 * its Description or PatientInsuredRelationshipCode. GetPage loads every row matching a filter on
 * Description or PatientInsuredRelationshipCode, in one of eight sort orders, and slices a page in
 * memory; GetPageByLastUpdate pages in SQL by RelationshipId. Insert and Update write, then
 * refresh SharedDataSetCaching and clear the CacheClient entry named ListRelationships.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListRelationships : DataAccessObject, IListRelationships {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListRelationships");
        }

        public int GetCount() {
            string sql = @"SELECT Count(*) FROM {SharedTablesPrefix}ListRelationships";
            return Client.GetValue<int>(sql);
        }        

        /// <summary>
        /// The lookup uses exact Description equality; the result when no row matches, or when
        /// several share the description, is whatever GetValue returns.
        /// </summary>
        public int GetIdByDescription(string strDescription) {
            var sql = @"SELECT RelationshipId 
                            FROM {SharedTablesPrefix}ListRelationships
                            WHERE Description = ?Description";
            var parameters = new Dictionary<string, object> {
                { "?Description", strDescription }
            };
            return Client.GetValue<int>(sql, parameters);
        }

        public string GetDescriptionById(int id) {
            var sql = @"SELECT Description 
                            FROM {SharedTablesPrefix}ListRelationships
                            WHERE RelationshipId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// Returns PatientInsuredRelationshipCode for the id, the same column GetPage also filters
        /// on.
        /// </summary>
        public string GetCodeById(int id) {
            var sql = @"SELECT PatientInsuredRelationshipCode 
                            FROM {SharedTablesPrefix}ListRelationships
                            WHERE RelationshipId = ?Id";
            var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };
            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// filterCount returns the number of matching rows before paging. The DataSet holds only
        /// the requested page, or every row when they fit on one page.
        /// </summary>
        public DataSet GetPage(int page, int pageSize, out int filterCount, string filter = null, int nSortColumnIndex = 0, bool orderAscending = true) {
            string filterWhere = string.Empty;
            Dictionary<string, object> parameters = null;

            // The filter here searches Description and PatientInsuredRelationshipCode, each as a
            // substring, so "ab" becomes "%ab%".
            if (filter != null) {
                filterWhere = @"WHERE Description LIKE ?filter OR
                                PatientInsuredRelationshipCode LIKE ?filter";
                parameters = new Dictionary<string, object> {
                    { "?filter", "%" + filter + "%" }
                };
            }

            var sortColumn = "Description";

            // Indexes 1 to 8 pick a column; 0 and any value outside that range sort by
            // Description, the same as 1.
            switch (nSortColumnIndex) {
                case 1:
                    sortColumn = "Description";
                    break;
                case 2:
                    sortColumn = "Disabled";
                    break;
                case 3:
                    sortColumn = "ShowFamilyHistory";
                    break;
                case 4:
                    sortColumn = "ShowEmergencyContact";
                    break;
                case 5:
                    sortColumn = "ShowFamilyMembers";
                    break;
                case 6:
                    sortColumn = "ShowPatientInsured";
                    break;
                case 7:
                    sortColumn = "PatientInsuredRelationshipCode";
                    break;
                case 8:
                    sortColumn = "ShowResponsibleParty";
                    break;
            }
            
            // Only one of the eight fixed names, plus " DESC" if requested, is placed into ORDER
            // BY.
            if(!orderAscending) {
                sortColumn = sortColumn + " DESC";
            }

            string sql = @"SELECT * 
                            FROM {SharedTablesPrefix}ListRelationships 
                            " + filterWhere + @"
                            ORDER BY " + sortColumn;

            // All matching rows load at once, and the paging below works on this in-memory table.
            DataTable t = Client.GetDataTable(sql, parameters);

            filterCount = t.Rows.Count;

            // When fewer rows exist than pageSize, the whole table comes back. Otherwise page 1
            // size 20 gives rows 20 to 39. A page past the end gives an empty table with the same columns.
            IEnumerable<DataRow> pageRows = t.AsEnumerable().Skip(page * pageSize).Take(pageSize);
            // Any guards CopyToDataTable, which throws on an empty sequence; an empty page returns
            // a Clone that keeps the columns but has no rows.
            DataTable paginatedTable = filterCount >= pageSize ? (pageRows.Any() ? pageRows.CopyToDataTable() : t.Clone()) : t.Copy();
            // The new table is not in any DataSet yet, so it can be added to this one.
            DataSet ds = new DataSet {
                Tables = { paginatedTable }
            };

            return ds;
        }

        public DataSet GetPageByLastUpdate(int page, int pageSize, DateTime? lastUpdate) {
            // The doubled braces keep {SharedTablesPrefix} literal. Page 4 with size 25 gives
            // LIMIT 100, 25, in RelationshipId order.
            var sql = string.Format("SELECT * FROM {{SharedTablesPrefix}}ListRelationships WHERE LastUpdate >= ?lastUpdate ORDER BY RelationshipId LIMIT {0}, {1}", page * pageSize, pageSize);
            // A null lastUpdate strips the WHERE text by exact match so every row qualifies; the
            // leftover parameter is passed but unused.
            if (!lastUpdate.HasValue) {
                sql = sql.Replace("WHERE LastUpdate >= ?lastUpdate ", "");
            }

            var parameters = new Dictionary<string, object> {
                { "?lastUpdate", lastUpdate }
            };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// Every column is written in one statement: the caller picks the id, and LastUpdate takes
        /// the database time from NOW().
        /// </summary>
        public void Insert(int nRelationshipId, string strDescription, bool bDisabled, bool bShowFamilyHistory, bool bShowEmergencyContact, bool bShowFamilyMembers, bool bShowPatientInsured, string strPatientInsuredRelationshipCode, bool bShowResponsibleParty) {
            var sql = @"INSERT INTO {SharedTablesPrefix}listrelationships
                                (RelationshipId, Description, Disabled, ShowFamilyHistory, ShowEmergencyContact, ShowFamilyMembers, ShowPatientInsured, PatientInsuredRelationshipCode, ShowResponsibleParty, LastUpdate)
                            VALUES
                                (?RelationshipId, ?Description, ?Disabled, ?ShowFamilyHistory, ?ShowEmergencyContact, ?ShowFamilyMembers, ?ShowPatientInsured, ?PatientInsuredRelationshipCode, ?ShowResponsibleParty, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?RelationshipId", nRelationshipId },
                { "?Description", strDescription },
				{ "?Disabled", bDisabled },
				{ "?ShowFamilyHistory", bShowFamilyHistory },
				{ "?ShowEmergencyContact", bShowEmergencyContact },
				{ "?ShowFamilyMembers", bShowFamilyMembers },
				{ "?ShowPatientInsured", bShowPatientInsured },
				{ "?PatientInsuredRelationshipCode", strPatientInsuredRelationshipCode },
				{ "?ShowResponsibleParty", bShowResponsibleParty }
            };

            Client.Execute(sql, parameters);

            // The refresh follows the write, so a failing Execute leaves both caches as they were.
            Client.SharedDataSetCaching.Update("ListRelationships");
            Client.CacheClient?.ClearCache("ListRelationships");
        }

        public void Update(int nId, string strColumnName, object columnValue) {
            // Any single column can be set by name. Backticks in the name are doubled so it stays
            // one quoted identifier, null becomes empty, and LastUpdate is unchanged unless it is
            // the column named.
            var sql = @"UPDATE {SharedTablesPrefix}listrelationships SET `" + (strColumnName ?? string.Empty).Replace("`", "``") + @"`= ?columnValue WHERE RelationshipId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?columnValue", columnValue},
                { "?id", nId }
            };
            Client.Execute(sql, parameters);

            Client.SharedDataSetCaching.Update("ListRelationships");
            Client.CacheClient?.ClearCache("ListRelationships");
        }
    }
}

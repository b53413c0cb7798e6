/*
 * Reads and writes snippet rows, each keyed by a SnippetCategory value and a CategoryObjectId,
 * through the inherited Client. Reads can take the whole named "Snippets" data set, fetch rows for
 * four category and id-list pairs in one query, or fetch one row by category and object id. Two
 * helpers pull a single column out of that row. Insert, Update and Delete each run their statement
 * first. Each then refreshes the "Snippets" entry in DataSetCaching and clears it from CacheClient
 * when one is set, so the named set that Get reads follows the table.
 */
namespace JaltaLio.DataAccess.Database {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;


    public class Snippets : DataAccessObject, ISnippets {
        public DataSet Get() {
            return this.Client.GetDataSetByName("Snippets");
        }

        /// <summary>
        /// Returns rows from four categories at once. A row matches when its category is one of the
        /// four SnippetCategory values and its CategoryObjectId is in that category's list. Results
        /// are sorted by category, then by object id. The lists must not be null, and empty ones
        /// are changed in place.
        /// </summary>
        public DataSet GetByCategoriesAndByIds(List<int> lstDataPointSnippets, List<int> lstChiefComplaintSnippets, List<int> lstNoteTemplateSnippets, List<int> lstUserSnippets) {
            // An empty list would leave "IN()" with nothing inside. Adding 0 keeps each IN list
            // filled, so that branch matches only rows whose CategoryObjectId is 0. The caller's
            // list keeps that added 0 afterwards.
            if (lstDataPointSnippets.Count <= 0)
                lstDataPointSnippets.Add(0);

            if (lstChiefComplaintSnippets.Count <= 0)
                lstChiefComplaintSnippets.Add(0);

            if (lstNoteTemplateSnippets.Count <= 0)
                lstNoteTemplateSnippets.Add(0);

            if (lstUserSnippets.Count <= 0)
                lstUserSnippets.Add(0);

            string query = @"SELECT SnippetCategory, CategoryObjectId, SnippetText, InsertLineBreak 
                        FROM Snippets 
                        WHERE 
                            (SnippetCategory = ?SnippetCategoryDataPoint AND CategoryObjectId IN(??DataPointSnippets)) OR 
                            (SnippetCategory = ?SnippetCategoryChiefComplaint AND CategoryObjectId IN(??ChiefComplaintSnippets)) OR 
                            (SnippetCategory = ?SnippetCategoryNoteTemplate AND CategoryObjectId IN(??NoteTemplateSnippets)) OR 
                            (SnippetCategory = ?SnippetCategoryUser AND CategoryObjectId IN(??UserSnippets))
                        ORDER BY SnippetCategory, CategoryObjectId 
                        ";

            // Names starting with "??" are bound to whole lists for the IN clauses, while names
            // starting with "?" carry single category values.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            { {"?SnippetCategoryDataPoint", SnippetCategory.DataPoint },
              {"??DataPointSnippets", lstDataPointSnippets },
              {"?SnippetCategoryChiefComplaint", SnippetCategory.ChiefComplaint },
              {"??ChiefComplaintSnippets", lstChiefComplaintSnippets },

              {"?SnippetCategoryNoteTemplate", SnippetCategory.NoteTemplate },
              {"??NoteTemplateSnippets", lstNoteTemplateSnippets },

              {"?SnippetCategoryUser", SnippetCategory.User },
              {"??UserSnippets", lstUserSnippets },
            };

            return this.Client.GetDataSet(query, parameters);
        }

        /// <summary>
        /// Returns whatever Client.Execute reports for the insert. If Execute throws, the cache
        /// refresh after it does not run.
        /// </summary>
        public int Insert(int nSnippetCategory, int nCategoryObjectId, string strSnippetName, string strSnippetText, bool bInsertLineBreak) {
            string query = "INSERT INTO Snippets (SnippetCategory, CategoryObjectId, SnippetName, SnippetText, InsertLineBreak) VALUES (?snippetcategory,?categoryobjectid,?snippetname,?snippettext, ?InsertLineBreak)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            { {"?snippetcategory", nSnippetCategory }, {"?categoryobjectid", nCategoryObjectId },
              {"?snippetname", strSnippetName}, {"?snippettext",strSnippetText }, {"?InsertLineBreak", bInsertLineBreak }
            };

            var result = this.Client.Execute(query, parameters);

            this.Client.DataSetCaching.Update("Snippets");
            this.Client.CacheClient?.ClearCache("Snippets");

            return result;
        }

        /// <summary>
        /// Changes the name, text and line-break flag of the row with this SnippetId; its category
        /// and object id stay as they were. An id with no row changes nothing in the table, but the
        /// cache is still refreshed.
        /// </summary>
        public void Update(int nSnippetID, string strSnippetName, string strSnippetText, bool bInsertLineBreak) {
            string query = "UPDATE Snippets SET SnippetName=?snippetname, SnippetText=?snippettext, InsertLineBreak = ?InsertLineBreak WHERE SnippetId=?snippetid";

            // Like Insert, Update stores the text as a string, so characters outside ASCII are
            // kept.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            { { "?snippetname", strSnippetName}, {"?snippettext",strSnippetText }, {"?snippetid", nSnippetID }, { "?InsertLineBreak", bInsertLineBreak }
            };

            this.Client.Execute(query, parameters);

            this.Client.DataSetCaching.Update("Snippets");
            this.Client.CacheClient?.ClearCache("Snippets");
        }

        /// <summary>
        /// Removes the row by SnippetId outright, then refreshes the cache as the other writes do.
        /// </summary>
        public void Delete(int nSnippetID) {
            string query = "DELETE FROM Snippets WHERE SnippetId=?snippetid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            { {"?snippetid", nSnippetID }
            };

            this.Client.Execute(query, parameters);

            this.Client.DataSetCaching.Update("Snippets");
            this.Client.CacheClient?.ClearCache("Snippets");
        }

        /// <summary>
        /// Returns one row that matches both category and object id; the helpers below treat a null
        /// result as no match.
        /// </summary>
        public DataRow GetByCategoryAndCategoryObjectId(int nSnippetCategory, int nCategoryObjectId) {
            string query = "SELECT * FROM snippets WHERE SnippetCategory = ?SnippetCategory && CategoryObjectId = ?CategoryObjectId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            { { "?SnippetCategory", nSnippetCategory}, {"?CategoryObjectId", nCategoryObjectId },
            };


            return this.Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Gives the trimmed SnippetText of that row, or an empty string when no row matches. A
        /// DBNull text also comes back as an empty string through Convert.ToString.
        /// </summary>
        public string GetSnippetTextByCategoryAndCategoryObjectId(int nSnippetCategory, int nCategoryObjectId) {
            DataRow drSnippet = this.GetByCategoryAndCategoryObjectId(nSnippetCategory, nCategoryObjectId);
            if (drSnippet != null) {
                return Convert.ToString(drSnippet["SnippetText"]).Trim();
            }
            return "";
        }

        /// <summary>
        /// Gives the row's InsertLineBreak flag, or false when no row matches. A DBNull in that
        /// column would make Convert.ToBoolean throw.
        /// </summary>
        public bool GetInsertLineBreakByCategoryAndCategoryObjectId(int nSnippetCategory, int nCategoryObjectId) {
            DataRow drSnippet = this.GetByCategoryAndCategoryObjectId(nSnippetCategory, nCategoryObjectId);
            if (drSnippet != null) {
                return Convert.ToBoolean(drSnippet["InsertLineBreak"]);
            }
            return false;
        }
    }
}

/*
 * Wraps the Snippets resource with Get, Insert, Update and Delete, all addressed to the same
 * "Snippets" name, with the HTTP verb choosing the action. Each write clears the "Snippets" cache
 * entry after its Execute returns. That key matches the name Get reads by, so the cached copy is
 * dropped whenever a cache client exists.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Snippets : DataAccessObject, ISnippets, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets Snippets.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Snippets");
        }

        /// <summary>
        /// Creates a new Snippets.
        /// </summary>
        /// <param name="nSnippetCategory"></param>
        /// <param name="nCategoryObjectId"></param>
        /// <param name="strSnippetName"></param>
        /// <param name="strSnippetText"></param>
        /// <param name="bInsertLineBreak"></param>
        /// <returns></returns>
        public int Insert(int nSnippetCategory, int nCategoryObjectId, string strSnippetName, string strSnippetText, bool bInsertLineBreak)
        {
            // Category and category object id are sent only here. Update sends neither, so a
            // snippet's category cannot be changed through Update.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSnippetCategory", nSnippetCategory},
                    {"nCategoryObjectId", nCategoryObjectId},
                    {"strSnippetName", strSnippetName},
                    {"strSnippetText", strSnippetText},
                    {"bInsertLineBreak", bInsertLineBreak}
                };
            // The int reply is held so it can be returned after the cache clear.
            int result = this.Client.Execute<int>("Snippets", "POST", param);
            this.Client.CacheClient?.ClearCache("Snippets");
            return result;
        }

        /// <summary>
        /// Updates an existing Snippets.
        /// </summary>
        /// <param name="nSnippetID"></param>
        /// <param name="strSnippetName"></param>
        /// <param name="strSnippetText"></param>
        /// <param name="bInsertLineBreak"></param>
        public void Update(int nSnippetID, string strSnippetName, string strSnippetText, bool bInsertLineBreak)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSnippetID", nSnippetID},
                    {"strSnippetName", strSnippetName},
                    {"strSnippetText", strSnippetText},
                    {"bInsertLineBreak", bInsertLineBreak}
                };
            this.Client.Execute("Snippets", "PUT", param);
            this.Client.CacheClient?.ClearCache("Snippets");
        }

        /// <summary>
        /// Deletes an existing Snippets.
        /// </summary>
        /// <param name="nSnippetID"></param>
        public void Delete(int nSnippetID)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSnippetID", nSnippetID}
                };
            // As in the other writes, the clear follows Execute, so a failed delete throws before
            // the cache is touched. The ?. operator skips the clear when no cache client exists.
            this.Client.Execute("Snippets", "DELETE", param);
            this.Client.CacheClient?.ClearCache("Snippets");
        }
    }
}

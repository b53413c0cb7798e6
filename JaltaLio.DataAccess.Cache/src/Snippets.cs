/*
 * Looks up cached snippets either by the pair of SnippetCategory and CategoryObjectId or by
 * primary key. The two list methods filter on that pair and sort by SnippetName. The text and
 * line-break helpers go through GetByCategoryAndCategoryObjectId or GetById, and fall back to an
 * empty string or false when nothing is found.
 */
#region using...

using System.Linq;
using System.Data;
using System;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    ///Contains all extensions related to the Snippets object
    /// </summary>
    public static class Snippets
    {
        #region Get...

        public static DataSet GetForMenu
        (
            this ISnippets obj,
            int nSnippetCategory,
            int nCategoryObjectId
        )
        {
            // Both list methods use the same filter and ordering and differ only in the projected
            // columns: id and label for a menu, versus name and full text for a list view.
            var q = from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["SnippetCategory"]) == nSnippetCategory && Convert.ToInt32(row["CategoryObjectId"]) == nCategoryObjectId
                    orderby row["SnippetName"]
                    select new
                    {
                        id = Convert.ToInt32(row["snippetid"]),
                        label = Convert.ToString(row["snippetname"])
                    };

            return q.ToDataSet();
        }

        public static DataSet GetForListView
        (
            this ISnippets obj,
            int nSnippetCategory,
            int nCategoryObjectId
        )
        {
            var q = from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["SnippetCategory"]) == nSnippetCategory && Convert.ToInt32(row["CategoryObjectId"]) == nCategoryObjectId
                    orderby row["SnippetName"]
                    select new
                    {
                        SnippetId = Convert.ToInt32(row["snippetid"]),
                        SnippetName = Convert.ToString(row["snippetname"]),
                        SnippetText = Convert.ToString(row["snippettext"])
                    };

            return q.ToDataSet();
        }

        public static string GetSnippetTextByCategoryAndCategoryObjectId
        (
            this ISnippets obj,
            int nSnippetCategory,
            int nCategoryObjectId
        )
        {
            DataRow dr = obj.GetByCategoryAndCategoryObjectId(nSnippetCategory, nCategoryObjectId);
            if (dr != null)
                return Convert.ToString(dr["SnippetText"]).Trim();

            // A missing snippet gives "". A found one is trimmed, so whitespace-only text also
            // ends up as "". GetSnippetTextById, by contrast, does not trim.
            return ""; // Empty snippet.
        }

        public static bool GetInsertLineBreakByCategoryAndCategoryObjectId
        (
            this ISnippets obj,
            int nSnippetCategory,
            int nCategoryObjectId
        )
        {
            var r = obj.GetByCategoryAndCategoryObjectId(nSnippetCategory, nCategoryObjectId);
            // Returns false when no snippet matches, so callers cannot tell a missing row from one
            // whose InsertLineBreak is false.
            return (r != null && Convert.ToBoolean(r["InsertLineBreak"]));
        }

        /// <summary>
        /// Retrieve a specific Snippet using:
        /// SnippetCategory
        /// CategoryObjectId
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="nSnippetCategory"></param>
        /// <param name="nCategoryObjectId"></param>
        /// <returns></returns>
        public static DataRow GetByCategoryAndCategoryObjectId
        (
            this ISnippets obj,
            int nSnippetCategory,
            int nCategoryObjectId
        )
        {
            var q = from row in obj.GetCacheDataRows()
                    where
                        Convert.ToInt32(row["SnippetCategory"]) == nSnippetCategory &&
                        Convert.ToInt32(row["CategoryObjectId"]) == nCategoryObjectId
                    select row;

            // There is no orderby, so when several rows share the pair, whichever the cache yields
            // first is returned; when none match, the result is null.
            return q.FirstOrDefault();
        }

        public static string GetSnippetTextById
        (
            this ISnippets obj,
            int id
        )
        {
            // GetById returns null for an unknown id, so an unknown id produces an empty string
            // here rather than an exception.
            DataRow dr = obj.GetById(id);
            if (dr != null)
                return Convert.ToString(dr["SnippetText"]);

            return "";
        }

        public static DataRow GetById
        (
            this ISnippets obj,
            int id
        )
        {
            DataTable dt = obj.GetCacheDataTable();
            // Rows.Find searches by the table's primary key and returns null when no row has that
            // key. A null or empty table also gives null.
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }
        #endregion Get...
    };
};

/*
 * Declares snippet insert, update and delete, also extending IDataAccessCacheObject.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ISnippets : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The category and category object id are set only at insert, because Update takes just
        /// the name, text and line-break flag.
        /// </summary>
        int Insert(int nSnippetCategory, int nCategoryObjectId, string strSnippetName, string strSnippetText, bool bInsertLineBreak);
        void Update(int nSnippetID, string strSnippetName, string strSnippetText, bool bInsertLineBreak);
        void Delete(int nSnippetID);
    }
}

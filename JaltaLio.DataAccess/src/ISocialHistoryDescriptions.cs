/*
 * Declares insert, update and delete of social history descriptions, each carrying a description,
 * comments, a smoking-status flag and a disabled flag.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ISocialHistoryDescriptions : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strDescription, string strComments, bool bIsSmokingStatus, bool bDisabled);
        /// <summary>
        /// Update takes the same four values as Insert after the id.
        /// </summary>
        void Update(int nSocialHistoryDescriptionId, string strDescription, string strComments, bool bIsSmokingstatus, bool bDisabled);
        void Delete(int nSocialHistoryDescriptionId);
    }
}

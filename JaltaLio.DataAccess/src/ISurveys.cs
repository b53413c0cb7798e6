/*
 * Declares one update that sets a survey's document type and tab value strings.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ISurveys : IDataAccessObject, IDataAccessCacheObject
    {
        void Update(int nSurveyId, string strDocumentType, string strTabValue);
    }
}

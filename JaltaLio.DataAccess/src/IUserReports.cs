/*
 * Declares user report inserts and an update of report values keyed by object type and object id
 * rather than by report.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserReports : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nReportType, string strReportName, int nObjectId, int nObjectType, bool bValue);
        void UpdateAllUserReportValuesByObjectId(int nObjectType, int nObjectId, int nObjectValue);
    }
}

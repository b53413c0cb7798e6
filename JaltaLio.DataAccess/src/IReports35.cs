/*
 * Declares writes for report definitions: Insert and Update set name, type, subtype, help, sort
 * SQL, language and disabled flag together, while the report SQL and the report bytes each have
 * their own update, and two lookups map a report id to storage ids.
 */
using JaltaLio.DataAccess;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	public interface IReports35 : IDataAccessObject, IDataAccessCacheObject
	{
		int Insert(
			string strName,
			int nReportType,
			int nReportSubType,
			string strRptHelp,
			string strRptSortSql,
			string strLanguageCode,
			bool bDisabled);

		void Update(
			int nReportId, 
			string strName, 
			int nReportType, 
			int nReportSubType, 
			string strRptHelp, 
			string strRptSortSql,
			string strLanguageCode,
			bool bDisabled);

		void UpdateRptSql(
			int nReportId, 
			string strRptSql);

		void UpdateReport(
			int nReportId, 
			byte[] bufferReport);

		int GetReportStorageIdById(
            int nReportId);

		int GetReportSqlStorageIdById(
			int nReportId);

	}
}

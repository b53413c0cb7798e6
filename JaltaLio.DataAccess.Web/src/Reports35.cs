/*
 * Reads and maintains Reports35 records through the web service. Get fetches them with the
 * Client's by-name lookup. Insert, Update, UpdateRptSql and UpdateReport each clear the cache
 * entry stored under that same name after their request, when a cache client exists. The two
 * storage-id lookups are GET reads and leave the cache alone.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web

{
	public class Reports35 : DataAccessObject, IReports35
	{
		public DataSet Get()
		{
            return Client.GetDataSetByName("Reports35");
        }

		public int Insert(string strName, int nReportType, int nReportSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
		{
            var dict = new Dictionary<string, object>
            {
                { "strName", strName },
                { "nReportType", nReportType },
                { "nReportSubType", nReportSubType },
                { "strRptHelp", strRptHelp },
                { "strRptSortSql", strRptSortSql },
                { "strLanguageCode", strLanguageCode },
                { "bDisabled", bDisabled },
            };
            // The new id is held in result so the cache can be cleared before returning. If
            // Execute throws, the clear is never reached.
            var result = Client.Execute<int>("Reports35", "POST", dict);
            // The ?. skips clearing when CacheClient is null. The key is the same string Get
            // passes to GetDataSetByName.
            Client.CacheClient?.ClearCache("Reports35");
            return result;
		}

		/// <summary>
		/// Update sends no strRptSql and no report body. Those two go only through UpdateRptSql and
		/// UpdateReport, each on its own route.
		/// </summary>
		public void Update(int nReportId, string strName, int nReportType, int nReportSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
		{
            var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "strName", strName },
                { "nReportType", nReportType },
                { "nReportSubType", nReportSubType },
                { "strRptHelp", strRptHelp },
                { "strRptSortSql", strRptSortSql },
                { "strLanguageCode", strLanguageCode },
                { "bDisabled", bDisabled },
            };
            Client.Execute("Reports35", "PUT", dict);
            Client.CacheClient?.ClearCache("Reports35");
        }

		public void UpdateRptSql(int nReportId, string strRptSql)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "strRptSql", strRptSql }
            };
            Client.Execute("Reports35/UpdateRptSql", "PUT", dict);
            Client.CacheClient?.ClearCache("Reports35");
        }

		/// <summary>
		/// The byte array is put in the dictionary as a single value, so how the body is encoded is
		/// up to Client.
		/// </summary>
		public void UpdateReport(int nReportId, byte[] bufferReport)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "bufferReport", bufferReport }
            };
            Client.Execute("Reports35/UpdateReport", "PUT", dict);
            Client.CacheClient?.ClearCache("Reports35");
        }

		/// <summary>
		/// These lookups return an int from Execute&lt;int&gt; and touch no cache.
		/// </summary>
		public int GetReportStorageIdById(int nReportId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId }
            };
            return Client.Execute<int>("Reports35/GetReportStorageIdById", "GET", dict);
        }

		public int GetReportSqlStorageIdById(int nReportId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId }
            };
            return Client.Execute<int>("Reports35/GetReportSqlStorageIdById", "GET", dict);
        }
	}
}

/*
 * Reads and writes the Reports35 table: report metadata, a binary Report column and a ReportSql
 * text column. Insert and the three update methods refresh Client.DataSetCaching and clear the
 * CacheClient entry for the table after the statement runs, so Get, which loads the whole table by
 * name, sees the change; the null-conditional lets this run when no cache client is set. The two
 * delete methods clear a column and keep the row. The GetAllIds queries test for exactly those
 * cleared states: NULL for Report and '' for ReportSql.
 */
using System;
using System.Data;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Business Access Object - Reports35 table
	/// </summary>
	public class Reports35 : DataAccessObject, IReports35
	{
		// SELECT Reports
		public DataSet Get()
		{
			// Loads the whole table by the same name that the writers refresh in DataSetCaching
			// and CacheClient.
			return Client.GetDataSetByName("Reports35");
		}

		public DataRow GetById( int id )
		{
			string sql = @"SELECT * FROM Reports35 WHERE ReportId = ?ReportId";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", id }
			};

			return Client.GetDataRow( sql, parameters );
		}

		// SELECT Reports by Type
		public DataRow GetByNameAndType(string name, int type)
		{
			// Name and type must both match, so the same ReportName under another ReportType is a
			// different report.
			string sql = "SELECT * FROM Reports35 WHERE ReportName = ?ReportName AND ReportType = ?ReportType";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportName", name },
				{ "?ReportType", type }
			};

			return Client.GetDataRow( sql, parameters );
		}

		// INSERT Report
		public int Insert(string strName, int nReportType, int nReportSubType,
							  string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled)
		{
			string strInsert = "INSERT INTO Reports35 (ReportName, ReportType, ReportSubType, ReportHelp, ReportSortSql, ReportLanguage, Disabled) "
										+ "VALUES (?name, ?reporttype, ?reportsubtype, ?reporthelp, ?reportsortsql, ?reportlanguage, ?disabled)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?name", strName },
				{ "?reporttype", nReportType },
				{ "?reportsubtype", nReportSubType },
				{ "?reporthelp", strRptHelp },
				{ "?reportsortsql", strRptSortSql },
				{ "?reportlanguage", strLanguageCode },
				{ "?disabled", bDisabled }
			};

			// The caches are refreshed only after Execute returns, so an insert that throws leaves
			// them untouched; the value Execute returns is passed back.
			int id = Client.Execute( strInsert, parameters );
			Client.DataSetCaching.Update("Reports35");
			Client.CacheClient?.ClearCache("Reports35");

			return id;
		}

		// UPDATE Report
		public void Update( int nReportId, string strName, int nReportType, int nReportSubType,
							string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled )
		{
			// Leaves Report and ReportSql alone; only UpdateReport and UpdateRptSql change those
			// columns.
			string strUpdate = "UPDATE Reports35 SET ReportName=?name, ReportType=?reporttype, ReportSubType=?reportsubtype, "
								+ "ReportHelp=?reporthelp, ReportSortSql=?reportsortsql, ReportLanguage=?reportlanguage, Disabled=?disabled "
								+ "WHERE ReportId=?reportid";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?name", strName },
				{ "?reporttype", nReportType },
				{ "?reportsubtype", nReportSubType },
				{ "?reporthelp", strRptHelp },
				{ "?reportsortsql", strRptSortSql },
				{ "?reportlanguage", strLanguageCode },
				{ "?disabled", bDisabled },
				{ "?reportid", nReportId }
			};

			Client.Execute( strUpdate, parameters );
			Client.DataSetCaching.Update( "Reports35" );
			Client.CacheClient?.ClearCache("Reports35");
		}

        // UPDATE ReportSql
        public void UpdateRptSql(int nReportId, string strRptSql)
        {
            // Stores the SQL text as given; an empty string drops the report from
            // GetAllIdsWithReportSql, the same state DeleteReportSqlById produces.
            string strUpdate = "UPDATE Reports35 SET reportsql = ?strRptSql WHERE ReportId=?reportid";

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "?reportid", nReportId },
				{ "?strRptSql", strRptSql }
			};

			Client.Execute( strUpdate, parameters );
			Client.DataSetCaching.Update("Reports35");
			Client.CacheClient?.ClearCache("Reports35");
		}

		// UPDATE Report
		public void UpdateReport(int nReportId, byte[] bufferReport)
		{
			// The byte array is bound as a parameter and replaces the Report column in full.
			string strUpdate = "UPDATE Reports35 SET Report=?bufferReport WHERE ReportId=?reportid";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?reportid", nReportId },
				{ "?bufferReport", bufferReport }
			};

			Client.Execute( strUpdate, parameters );
			Client.DataSetCaching.Update("Reports35");
			Client.CacheClient?.ClearCache("Reports35");
		}

		// GET ReportStorageId by ReportId
		public int GetReportStorageIdById(int nReportId)
		{
			// Passes the table, key column, id, storage-id column and a "Reports35/Report" label
			// to Client.Storage; the ReportSql variant differs only in the column and the label.
			return Client.Storage.GetStorageIdBy("Reports35", "ReportId", nReportId, "ReportStorageId", "Reports35/Report", false);
		}
		// GET ReportSqlStorageId by ReportId
		public int GetReportSqlStorageIdById(int nReportId)
		{
			return Client.Storage.GetStorageIdBy("Reports35", "ReportId", nReportId, "ReportSqlStorageId", "Reports35/ReportSql", false);
		}

		public DataSet GetAllIdsWithReport()
		{
			// MySQL-style test that matches rows whose Report is set, which excludes rows cleared
			// by DeleteReportById.
			string sql = "SELECT ReportId FROM Reports35 WHERE !ISNULL(Report)";

			return Client.GetDataSet( sql );
		}

		public DataSet GetAllIdsWithReportSql()
		{
			// Rows whose ReportSql is NULL are excluded too, since NULL != '' is not true in SQL.
			string sql = "SELECT ReportId FROM Reports35 WHERE ReportSql != ''";

			return Client.GetDataSet( sql );
		}

		public byte[] GetReportById(int nReportId)
		{
			string sql = "SELECT Report FROM Reports35 WHERE ReportId = ?ReportId;";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", nReportId }
			};

			// Returns the Report column as raw bytes.
			return Client.GetValue<byte[]>( sql, parameters );
		}

		public byte[] GetReportSqlById(int nReportId)
		{
			string sql = "SELECT ReportSql FROM Reports35 WHERE ReportId = ?ReportId;";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", nReportId }
			};

			// The value can be null when no row matches; UTF8.GetBytes throws on a null string,
			// so callers should check first with GetAllIdsWithReportSql.
			string maybeNullreportSql = Client.GetValue<string>(sql, parameters);

			// UTF-8 encoding keeps every character, so the bytes round-trip to the stored text.
			return System.Text.Encoding.UTF8.GetBytes(maybeNullreportSql);
		}

		public void DeleteReportById( int nReportId )
		{
			// Keeps the row and its metadata; only the binary column becomes NULL, which is the
			// state GetAllIdsWithReport filters out.
			string sql = "UPDATE Reports35 SET Report = NULL WHERE ReportId = ?ReportId;";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", nReportId }
			};

			Client.Execute( sql, parameters );
		}

		public void DeleteReportSqlById(int nReportId)
		{
			// Sets ReportSql to '' rather than NULL, which matches the != '' test in
			// GetAllIdsWithReportSql.
			string sql = "UPDATE Reports35 SET ReportSql = '' WHERE ReportId = ?ReportId;";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?ReportId", nReportId }
			};

			Client.Execute( sql, parameters );
		}
	}
}

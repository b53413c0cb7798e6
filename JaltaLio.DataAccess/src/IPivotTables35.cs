/*
 * Declares pivot-table definitions under the cache contract. Insert and Update share the
 * descriptive fields, while the report SQL and the table bytes each have their own update. Two
 * getters return storage ids by table id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Pivot tables 3.5</c> DAO interface
	/// </summary>
	public interface IPivotTables35 : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Select Methods
		int GetPivotTableStorageIdById(int nPivotTableId);
		int GetPivotTableSqlStorageIdById(int nPivotTableId);
		#endregion

		#region Insert Methods
		int Insert(string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled);
		#endregion

		#region Update Methods
		void Update(int nPivotTableId, string strName, int nPivotTableType, int nPivotTableSubType, string strRptHelp, string strRptSortSql, string strLanguageCode, bool bDisabled);
		/// <summary>
		/// The SQL text is not part of Insert or Update and is written only through this call.
		/// </summary>
		void UpdateRptSql(int nPivotTableId, string strRptSql);
		/// <summary>
		/// Takes a raw byte array whose size the signature does not bound.
		/// </summary>
		void UpdatePivotTable(int nPivotTableId, byte[] bufferPivotTable);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}

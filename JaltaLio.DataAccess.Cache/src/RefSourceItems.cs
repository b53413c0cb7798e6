/*
 * Provides list, combo-box and lookup results for reference source items held in the cache, as
 * extension methods on IRefSourceItems. Each method filters the cached item rows by parent
 * RefSourceId, disabled flag or name and orders them. It then either projects id and name into a
 * DataSet or returns a single row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class RefSourceItems
	{
		/// <summary>
		/// Lists every item of one source ordered by OrderNum and then ItemName, with disabled
		/// items included and flagged.
		/// </summary>
		public static DataSet GetForListView(this IRefSourceItems obj, int nRefSourceId)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToInt32(row["RefSourceId"]) == nRefSourceId)
				.OrderBy(row => row["OrderNum"]).ThenBy(row => row["ItemName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["refsourceitemid"]),
					Name = Convert.ToString(row["itemname"]),
					OrderNum = Convert.ToString(row["ordernum"]),
					Disabled = Convert.ToBoolean(row["disabled"])
				})
				.ToDataSet();
		}
 
		/// <summary>
		/// strRefSourceId is a comma-separated id list such as "3,7", which gives the enabled items
		/// of those sources. An empty string instead gives every enabled item with refsourceitemid
		/// above 0. int.Parse throws on a blank or non-numeric part, such as the empty part in
		/// "3,,7".
		/// </summary>
		public static DataSet GetForListView(this IRefSourceItems obj, string strRefSourceId)
		{
			List<int> listRefSourceIds = null;
			if (strRefSourceId.Length > 0)
			{
				listRefSourceIds = strRefSourceId.Split(',').Select(int.Parse).ToList();
			}
 
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => !Convert.ToBoolean(row["Disabled"]) && (strRefSourceId.Length > 0 ? listRefSourceIds.Contains(Convert.ToInt32(row["RefSourceId"])) : Convert.ToInt32(row["refsourceitemid"]) > 0))
				.OrderBy(row => row["ItemName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["refsourceitemid"]),
					Name = Convert.ToString(row["itemname"])
				})
				.ToDataSet();
		}
 
		/// <summary>
		/// Keeps the enabled items of the source, plus any item of that source named
		/// strSelectedItem even if it is disabled, so a saved choice still shows.
		/// </summary>
		public static DataSet GetForComboBox(this IRefSourceItems obj, int nRefSourceId, string strSelectedItem = "")
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => (!Convert.ToBoolean(row["Disabled"]) && Convert.ToInt32(row["RefSourceId"]) == nRefSourceId) || (Convert.ToInt32(row["RefSourceId"]) == nRefSourceId && Convert.ToString(row["itemname"]) == strSelectedItem))
				.OrderBy(row => row["OrderNum"]).ThenBy(row => row["ItemName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["refsourceitemid"]),
					Name = Convert.ToString(row["itemname"])
				})
				.ToDataSet();
		}
 
		public static DataRow GetById(this IRefSourceItems obj, int id)
		{
			DataTable data = DataAccessCacheObject.GetCacheDataTable(obj);
			if (data != null && data.Rows.Count > 0)
			{
				return data.Rows.Find(id);
			}
 
			return null;
		}
 
		public static int GetIdByRefSourceIdAndItemName(this IRefSourceItems obj, int nRefSourceId, string strItemName)
		{
			DataRow row = GetByRefSourceIdAndItemName(obj, nRefSourceId, strItemName);
 
			return row != null ? Convert.ToInt32(row["refsourceitemid"]) : 0;
		}
 
		public static DataRow GetByRefSourceIdAndItemName(this IRefSourceItems obj, int nRefSourceId, string strItemName)
		{
			// Returns the first item matching both the source and the exact name, or null.
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToInt32(row["RefSourceId"]) == nRefSourceId && Convert.ToString(row["ItemName"]) == strItemName)
				.FirstOrDefault();
		}
	}
}

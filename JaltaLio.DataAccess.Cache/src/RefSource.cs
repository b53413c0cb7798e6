/*
 * Builds grid, combo-box and lookup results for reference sources from rows cached through
 * DataAccessCacheObject, as static extension methods on IRefSource. The list methods filter and
 * sort the cached rows and project each one into an anonymous record. ToDataSet or ToDataTable
 * then turns that sequence into the result. Lookups by id go through the cached DataTable's
 * primary key, while lookups by label scan the rows. The two ramp-related methods also read the
 * items reached through obj.Client.RefSourceItems and join them to their parent sources by
 * RefSourceId, merging source entries and item entries into one list ordered by Name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class RefSource
	{
		/// <summary>
		/// When bShowDisabled is false, only rows whose disabled flag is false are kept. DataRow
		/// column lookup by name ignores case, so "Label" and "label" read the same column.
		/// </summary>
		public static DataSet GetForListView(this IRefSource obj, bool bShowDisabled)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => bShowDisabled || !Convert.ToBoolean(row["disabled"]))
				.OrderBy(row => row["Label"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["refsourceid"]),
					Name = Convert.ToString(row["label"]),
					Description = Convert.ToString(row["description"]),
					Disabled = Convert.ToBoolean(row["disabled"])
				})
				.ToDataSet();
		}
 
		/// <summary>
		/// Keeps the enabled sources plus the one whose id is nSelectedId, even if it is disabled,
		/// so a combo box can still show an existing selection. With the default 0, only enabled
		/// rows remain unless a source has id 0.
		/// </summary>
		public static DataSet GetForComboBox(this IRefSource obj, int nSelectedId = 0)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => (!Convert.ToBoolean(row["disabled"]) || Convert.ToInt32(row["refsourceid"]) == nSelectedId))
				.OrderBy(row => row["Label"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["refsourceid"]),
					Name = Convert.ToString(row["label"])
				})
				.ToDataSet();
		}
 
		public static DataRow GetById(this IRefSource obj, int id)
		{
			DataTable data = DataAccessCacheObject.GetCacheDataTable(obj);
			// A missing or empty table gives null before Find is tried.
			if (data != null && data.Rows.Count > 0)
			{
				// Rows.Find searches the table's primary key and returns null when no row has that
				// id.
				return data.Rows.Find(id);
			}
 
			return null;
		}
 
		public static DataRow GetByLabel(this IRefSource obj, string strLabel)
		{
			// Enabled rows sort before disabled ones because false orders before true. So when an
			// enabled and a disabled source share a label, the enabled one is returned; no match
			// gives null.
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToString(row["Label"]) == strLabel)
				.OrderBy(row => row["disabled"])
				.FirstOrDefault();
		}
 
		public static int GetIdByLabel(this IRefSource obj, string strLabel)
		{
			DataRow row = GetByLabel(obj, strLabel);
			// 0 means no source has that label.
			return row != null ? Convert.ToInt32(row["refsourceid"]) : 0;
		}
 
		public static int GetTypeById(this IRefSource obj, int id)
		{
			DataRow row = GetById(obj, id);
			return row != null ? Convert.ToInt32(row["refsourcetype"]) : 0;
		}
 
		public static string GetLabelById(this IRefSource obj, int id)
		{
			DataRow row = GetById(obj, id);
			return row != null ? Convert.ToString(row["Label"]) : "";
		}
 
		public static DataSet GetForRampListView(this IRefSource obj)
		{
			// Only sources whose refsourcetype is one of these two values enter either half of the
			// list.
			int[] arRefSourceTypes = new int[] { 4, 5 };
			var jaltaLio = DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(delegate (DataRow rowRefSources)
				{
					// A disabled source is still listed when it is marked to sync. Source entries
					// carry refsourceitemid 0, which keeps them distinct from item entries.
					if (Convert.ToBoolean(rowRefSources["disabled"]) && !Convert.ToBoolean(rowRefSources["synctoramp"]))
						return false;
 
					return arRefSourceTypes.Contains(Convert.ToInt32(rowRefSources["refsourcetype"]));
				})
				.OrderBy(rowRefSources => rowRefSources["Label"])
				.Select(rowRefSources => new
				{
					refsourceid = Convert.ToInt32(rowRefSources["refsourceid"]),
					refsourceitemid = 0,
					Name = Convert.ToString(rowRefSources["label"]),
					synctoramp = Convert.ToBoolean(rowRefSources["SyncToRamp"])
				});
 
			var rampNow = DataAccessCacheObject.GetCacheDataRows(obj.Client.RefSourceItems)
				.Join(DataAccessCacheObject.GetCacheDataRows(obj), rowRefSourceItems => Convert.ToInt32(rowRefSourceItems["RefSourceId"]), rowRefSources => Convert.ToInt32(rowRefSources["RefSourceId"]), (rowRefSourceItems, rowRefSources) => new { rowRefSourceItems, rowRefSources })
				.Where(a =>
				{
					// An item is dropped when it or its parent source is disabled, unless the item
					// itself is marked to sync. For example, source "Web" with item "Blog" becomes
					// the Name "Web - Blog".
					if ((Convert.ToBoolean(a.rowRefSourceItems["disabled"]) || Convert.ToBoolean(a.rowRefSources["disabled"])) && !Convert.ToBoolean(a.rowRefSourceItems["synctoramp"]))
						return false;
 
					return arRefSourceTypes.Contains(Convert.ToInt32(a.rowRefSources["refsourcetype"]));
				})
				.OrderBy(a => a.rowRefSources["Label"]).ThenBy(a => a.rowRefSourceItems["ItemName"])
				.Select(a => new
				{
					refsourceid = Convert.ToInt32(a.rowRefSources["refsourceid"]),
					refsourceitemid = Convert.ToInt32(a.rowRefSourceItems["refsourceitemid"]),
					Name = Convert.ToString(a.rowRefSources["label"]) + " - " + Convert.ToString(a.rowRefSourceItems["ItemName"]),
					synctoramp = Convert.ToBoolean(a.rowRefSourceItems["SyncToRamp"])
				});
 
			// Union drops entries that are equal in every property, and the merged list is then
			// sorted by Name, so each item follows its source: "Web", then "Web - Blog".
			return jaltaLio.Union(rampNow).OrderBy(o => o.Name).ToDataSet();
		}
 
		/// <summary>
		/// Picks sources whose ids are in refSourcesIds and items whose ids are in
		/// refSourcesItemsIds, with no check on the disabled flag or the type. An item's Name is
		/// its source label, " - ", then its own name.
		/// </summary>
		public static DataTable GetByIds(this IRefSource obj, List<int> refSourcesIds, List<int> refSourcesItemsIds)
		{
			var jaltaLio = DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(rowRefSources => refSourcesIds.Contains(Convert.ToInt32(rowRefSources["refsourceid"])))
				.Select(rowRefSources => new
				{
					refsourceid = Convert.ToInt32(rowRefSources["refsourceid"]),
					refsourceitemid = 0,
					Name = Convert.ToString(rowRefSources["label"])
				});
 
			var rampNow = DataAccessCacheObject.GetCacheDataRows(obj.Client.RefSourceItems)
				.Join(DataAccessCacheObject.GetCacheDataRows(obj), rowRefSourceItems => Convert.ToInt32(rowRefSourceItems["RefSourceId"]), rowRefSources => Convert.ToInt32(rowRefSources["RefSourceId"]), (rowRefSourceItems, rowRefSources) => new { rowRefSourceItems, rowRefSources })
				.Where(a => refSourcesItemsIds.Contains(Convert.ToInt32(a.rowRefSourceItems["refsourceitemid"])))
				.Select(a => new
				{
					refsourceid = Convert.ToInt32(a.rowRefSources["refsourceid"]),
					refsourceitemid = Convert.ToInt32(a.rowRefSourceItems["refsourceitemid"]),
					Name = Convert.ToString(a.rowRefSources["label"]) + " - " + Convert.ToString(a.rowRefSourceItems["ItemName"])
				});
 
			return jaltaLio.Union(rampNow).OrderBy(o => o.Name).ToDataTable();
		}
	}
}

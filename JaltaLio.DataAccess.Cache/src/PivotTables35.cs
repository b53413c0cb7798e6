/*
 * Extension methods over the cached pivot table rows. They build a list view whose numeric type is
 * turned into a label by GetPivotTableTypeString, and a combo box filtered by type. They also look
 * up a table, or its subtype, by primary key.
 */
namespace JaltaLio.DataAccess.Cache {
	using System;
	using System.Data;
	using System.Linq;

	public static class PivotTables35 {
		public static DataSet GetForListView(this IPivotTables35 obj) {
			return (from row in obj.GetCacheDataRows().OrderBy(row => row["PivotTableName"])
					select new {
						PT = Convert.ToInt32(row["PivotTableId"]),
						PivotTableName = Convert.ToString(row["PivotTableName"]),
						PivotTableType = GetPivotTableTypeString(Convert.ToInt32(row["PivotTableType"])),
						Disabled = Convert.ToBoolean(row["Disabled"]),
					}).ToDataSet();
		}

		public static DataSet GetForComboBox(this IPivotTables35 obj, int nPivotTableType, string strExcludedTable = "") {
			return (from row in obj.GetCacheDataRows().Where(
						row => !Convert.ToBoolean(row["Disabled"]) && 
						Convert.ToInt32(row["PivotTableType"]) == nPivotTableType && 
						Convert.ToString(row["PivotTableName"]).ToLower() != strExcludedTable.ToLower()
					).OrderBy(row => row["PivotTableName"])
					select new {
						Id = Convert.ToInt32(row["PivotTableId"]),
						Name = Convert.ToString(row["PivotTableName"])
					}).ToDataSet();
		}
		public static DataRow GetById(this IPivotTables35 obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				// Find searches on the table's primary key and returns null for an unknown id.
				return table.Rows.Find(id);
			}

			return null;
		}

		public static int GetPivotTableSubTypeById(this IPivotTables35 obj, int id) {
			var row = obj.GetById(id);

			if (row != null) {
				// Returns 0 when no pivot table has this id.
				return Convert.ToInt32(row["PivotTableSubType"]);
			}

			return 0;
		}

		public static string GetPivotTableTypeString(int nPivotTableType) {
			switch (nPivotTableType) {
				case 1: return "Scheduling";
				case 2: return "Financial";
				case 3: return "Conversion and Retention";
				// Any other code is shown with its number, so 7 gives "Unknown Type - 7".
				default: return "Unknown Type - " + nPivotTableType.ToString();
			}
		}
	}
}

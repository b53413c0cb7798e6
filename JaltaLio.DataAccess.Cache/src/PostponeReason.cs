/*
 * Extension methods over the cached postpone reason rows. The list view shows all reasons sorted
 * by label, with Disabled as yes or no. The combo box offers enabled reasons only, and the
 * primary-key lookup returns null when the table is empty or the id is absent.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
	public static class PostponeReason {

		public static DataSet GetForListView(this IPostponeReason obj) {
			return (from row in obj.GetCacheDataRows().OrderBy(row => row["Label"])
					select new {
						pr = Convert.ToInt32(row["PostponeReasonId"]),
						title = Convert.ToString(row["Label"]),
						disabled = (Convert.ToBoolean(row["Disabled"])) ? "yes" : "no",
					}).ToDataSet();
		}

		public static DataSet GetForComboBox(this IPostponeReason obj) {
			return (from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Label"])
					select new {
						Id = Convert.ToInt32(row["PostponeReasonId"]),
						Name = Convert.ToString(row["Label"]),
					}).ToDataSet();
		}

		public static DataRow GetById(this IPostponeReason obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				return table.Rows.Find(id);
			}

			return null;
		}
	}
}

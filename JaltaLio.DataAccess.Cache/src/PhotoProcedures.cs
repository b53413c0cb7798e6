/*
 * Extension methods over the cached photo procedure rows. They build combo-box lists of enabled
 * procedures sorted by name and a list view that includes disabled procedures with a yes/no flag.
 * They also return all rows as a DataTable and look up a procedure by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
	public static class PhotoProcedures {
		public static DataSet GetForComboBox(this IPhotoProcedures obj) {
			return (from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Name"])
					select new {
						Id = Convert.ToInt32(row["PhotoProcedureId"]),
						Name = Convert.ToString(row["Name"]),
					}).ToDataSet();
		}

		public static DataSet GetForComboBoxPhotoTags(this IPhotoProcedures obj) {
			return (from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Name"])
					select new {
						// Ids are negated, so procedure 7 becomes -7. This matches how
						// PhotoTags.GetForComboBox mixes procedures into its tag list.
						Id = (Convert.ToInt32(row["PhotoProcedureId"])) * -1,
						Name = Convert.ToString(row["Name"]),
					}).ToDataSet();
		}

		public static DataRow GetById(this IPhotoProcedures obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				// Find needs a primary key on the cached table and returns null when the id is
				// absent.
				return table.Rows.Find(id);
			}

			return null;
		}

		public static DataTable GetAll(this IPhotoProcedures obj) {
			return (from row in obj.GetCacheDataRows()
				select row).ToDataTable();
		}

		public static DataSet GetForListView(this IPhotoProcedures obj) {
			return (from row in obj.GetCacheDataRows().OrderBy(row => row["Name"])
					select new {
						phototypeid = Convert.ToInt32(row["PhotoProcedureId"]),
						name = Convert.ToString(row["Name"]),
						disabled = (Convert.ToBoolean(row["Disabled"])) ? "yes" : "no",
					}).ToDataSet();
		}
	}
}

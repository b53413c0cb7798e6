/*
 * Lists a user's photo searches whose DeletedUserId is 0, sorted by name, for a combo box. Also
 * finds one search by primary key, returning null when the table is missing, empty or lacks the
 * id.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
	public static class PhotoSearches {
		public static DataSet GetForComboBox(this IPhotoSearches obj, int nUserId) {
			return (from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserId"]) == nUserId && Convert.ToInt32(row["DeletedUserId"]) == 0).OrderBy(row => row["Name"])
					select new {
						Id = Convert.ToInt32(row["PhotoSearchId"]),
						Name = Convert.ToString(row["Name"]),
					}).ToDataSet();
		}

		public static DataRow GetById(this IPhotoSearches obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				return table.Rows.Find(id);
			}

			return null;
		}
	}
}

/*
 * Finds a cached prescriber location by primary key, returning null for a missing table, no rows,
 * or an unknown id.
 */
namespace JaltaLio.DataAccess.Cache {
	using System.Data;

	public static class PrescriberLocations {
		public static DataRow GetById(this IPrescriberLocations obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				return table.Rows.Find(id);
			}

			return null;
		}
	}
}

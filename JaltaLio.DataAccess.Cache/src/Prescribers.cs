/*
 * Looks up a cached prescriber row by primary key, returning null when the table is missing or
 * empty.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache {
	public static  class Prescribers {
		public static DataRow GetById(this IPrescribers obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				return table.Rows.Find(id);
			}

			return null;
		}
	}
}

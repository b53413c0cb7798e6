/*
 * Serves anesthesia types from the cache through two projections sorted by Label and a primary-key
 * row lookup.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class AnesthesiaType {
        /// <summary>
        /// Every row is listed, disabled ones included, with the Disabled flag carried along.
        /// </summary>
        public static DataSet GetForListView(this IAnesthesiaType obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Label"]).Select(
                row => new {
                    Id = Convert.ToInt32(row["anesthesiatypeid"]),
                    Label = Convert.ToString(row["Label"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                }).ToDataSet();
        }

        /// <summary>
        /// No Disabled filter is applied here, so disabled types are offered too.
        /// </summary>
        public static DataSet GetForComboBox(this IAnesthesiaType obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Label"]).Select(
                row => new {
                    Id = Convert.ToInt32(row["AnesthesiaTypeId"]),
                    Label = Convert.ToString(row["Label"])
                }).ToDataSet();
        }

        public static DataRow GetById(this IAnesthesiaType obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // A null or empty cache gives null. Otherwise Rows.Find searches the primary key and
            // returns null on no match.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }
    }
}

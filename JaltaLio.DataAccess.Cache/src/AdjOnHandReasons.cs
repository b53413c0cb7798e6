/*
 * Reads adjust-on-hand reasons from the cache. It offers two projections sorted by Description,
 * one for list views and one for combo boxes, plus a primary-key lookup and a description lookup
 * that GetIdByDescription builds on.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache {
    public static class AdjOnHandReasons {
        public static DataSet GetForListView(this IAdjOnHandReasons obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Description"]).Select(
                row => new {
                    AdjonhandId = Convert.ToInt32(row["AdjonhandID"]),
                    Description = Convert.ToString(row["Description"]),
                    Invoicing = Convert.ToBoolean(row["Invoicing"]),
                    Adjustments = Convert.ToBoolean(row["Adjustments"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IAdjOnHandReasons obj) {
            // Only enabled rows with Adjustments set are offered, while the list view above keeps
            // every row and exposes the flags instead.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToBoolean(row["Adjustments"])).OrderBy(row => row["Description"]).Select(
                row => new {
                    Id = Convert.ToInt32(row["AdjonhandID"]),
                    Description = Convert.ToString(row["Description"])
                }).ToDataSet();
        }

        public static DataRow GetById(this IAdjOnHandReasons obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // A null or empty cached table yields null. Otherwise Rows.Find searches the table's
            // primary key and returns null when no row matches.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }

        public static DataRow GetByDescription(this IAdjOnHandReasons obj, string strDescription) {
            // The match is exact and case-sensitive, and the first row in cache order wins when
            // descriptions repeat.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Description"]) == strDescription).FirstOrDefault();
        }

        public static int GetIdByDescription(this IAdjOnHandReasons obj, string strDescription) {
            var row = obj.GetByDescription(strDescription);
            if(row != null) {
                return Convert.ToInt32(row["AdjonhandID"]);
            }

            // 0 means that no row matched, so callers cannot tell this apart from a stored id of
            // 0.
            return 0;
        }
    }
}

/*
 * Serves allergy severities from the cache as a combo list of enabled rows sorted by severity
 * text. It also looks up a row, or just its text, by primary key.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache {
    public static class AllergySeverities {
        public static DataSet GetForComboBox(this IAllergySeverities obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["disabled"])).OrderBy(row => row["AllergySeverity"]).Select(
                row => new {
                    Id = Convert.ToInt32(row["AllergySeverityId"]),
                    AllergySeverity = Convert.ToString(row["AllergySeverity"])
                }).ToDataSet();
        }

        public static string GetAllergySeverityById(this IAllergySeverities obj, int id) {
            var row = obj.GetById(id);
            if(row != null) {
                return Convert.ToString(row["AllergySeverity"]);
            }

            // "" covers both an unknown id and an empty or DBNull severity text.
            return "";
        }

        public static DataRow GetById(this IAllergySeverities obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // Rows.Find searches the table's primary key and returns null on no match. A null or
            // empty cache skips the search entirely.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }
    }
}

/*
 * Serves anesthesiologists from the cache, sorted by last name and then first name, for list and
 * combo views. GetNameById and GetUserIdById build on the primary-key lookup.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class Anesthesiologists {
        public static DataSet GetForListView(this IAnesthesiologists obj) {
            // The five name parts are joined with single spaces and only the ends are trimmed, so
            // empty middle parts leave gaps. For example, Prefix "Dr.", FirstName "Ann", Middle
            // "", LastName "Lee" and Suffix "" give "Dr. Ann  Lee", with two spaces before Lee.
            // DBNull parts format as empty text.
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["LastName"]).ThenBy(row => row["FirstName"]).Select(
                row => new {
                    AnesthesiologistId = Convert.ToInt32(row["AnesthesiologistId"]),
                    Name = string.Format("{0} {1} {2} {3} {4}", row["Prefix"], row["FirstName"], row["Middle"], row["LastName"], row["Suffix"]).Trim(),
                    License = Convert.ToString(row["License"]),
                    External_Id = Convert.ToString(row["External_Id"]),
                    disabled = Convert.ToBoolean(row["disabled"])
                }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IAnesthesiologists obj) {
            // Uses the same five-part name as the list view, limited to rows that are not
            // disabled.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["LastName"]).ThenBy(row => row["FirstName"]).Select(
                row => new {
                    AnesthesiologistId = Convert.ToInt32(row["AnesthesiologistId"]),
                    name = string.Format("{0} {1} {2} {3} {4}", row["Prefix"], row["FirstName"], row["Middle"], row["LastName"], row["Suffix"]).Trim()
                }).ToDataSet();
        }

        public static DataRow GetById(this IAnesthesiologists obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // A null or empty cache gives null. Otherwise Rows.Find searches the primary key and
            // returns null on no match.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }

        public static string GetNameById(this IAnesthesiologists obj, int id) {
            var row = obj.GetById(id);
            if(row != null) {
                // Only the first and last name are used here, unlike the five-part name in the
                // views.
                return string.Format("{0} {1}", row["FirstName"], row["LastName"]).Trim();
            }

            return "";
        }

        public static int GetUserIdById(this IAnesthesiologists obj, int id) {
            var row = obj.GetById(id);
            if(row != null) {
                // A DBNull UserId gives 0, the same value returned for an
                // unknown id.
                return row.IsNull("UserId") ? 0 : Convert.ToInt32(row["UserId"]);
            }

            return 0;
        }
    }
}

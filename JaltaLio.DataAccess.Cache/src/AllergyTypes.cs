/*
 * Looks up allergy types in the cache by primary key, by Code or by Description. Each Id helper
 * wraps a row lookup and maps a missing row to 0, while GetDescriptionById maps it to "".
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache {
    public static class AllergyTypes {
        public static string GetDescriptionById(this IAllergyTypes obj, int id) {
            var row = obj.GetById(id);
            if(row != null) {
                return Convert.ToString(row["Description"]);
            }

            return "";
        }

        public static DataRow GetById(this IAllergyTypes obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // Rows.Find uses the table's primary key. A null or empty cache, or no matching row,
            // gives null.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }

        public static int GetIdByCode(this IAllergyTypes obj, string strCode) {
            var row = obj.GetByCode(strCode);
            if(row != null) {
                return Convert.ToInt32(row["AllergyTypeId"]);
            }

            // 0 stands for no row with that code.
            return 0;
        }

        public static DataRow GetByCode(this IAllergyTypes obj, string strCode) {
            // The comparison is exact and case-sensitive. The first row in cache order is returned
            // when codes repeat, and null when none match.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }

        public static int GetIdByDescription(this IAllergyTypes obj, string strDescription) {
            var row = obj.GetByDescription(strDescription);
            if(row != null) {
                return Convert.ToInt32(row["AllergyTypeId"]);
            }

            return 0;
        }

        /// <summary>
        /// Uses the same first-match rule as GetByCode, applied to Description.
        /// </summary>
        public static DataRow GetByDescription(this IAllergyTypes obj, string strDescription) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Description"]) == strDescription).FirstOrDefault();
        }
    }
}

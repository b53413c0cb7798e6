/*
 * Serves allergy reactions from the cache as a combo list of enabled rows sorted by reaction text.
 * It also looks rows up by primary key or by reaction text, and its string helpers map a missing
 * row to an empty string.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache {
    public static class AllergyReactions {
        public static DataSet GetForComboBox(this IAllergyReactions obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["AllergyReaction"]).Select(
                row => new {
                    Id = Convert.ToInt32(row["AllergyReactionId"]),
                    AllergyReaction = Convert.ToString(row["AllergyReaction"])
                }).ToDataSet();
        }

        public static string GetAllergyReactionById(this IAllergyReactions obj, int id) {
            var row = obj.GetById(id);
            if(row != null) {
                return Convert.ToString(row["AllergyReaction"]);
            }

            // An unknown id returns "", the same as a row whose reaction text is DBNull, since
            // Convert.ToString turns DBNull into "".
            return "";
        }

        public static DataRow GetById(this IAllergyReactions obj, int id) {
            var tableCacheData = DataAccessCacheObject.GetCacheDataTable(obj);

            // A null or empty cache gives null. Otherwise Rows.Find searches the primary key and
            // returns null on no match.
            if(tableCacheData != null && tableCacheData.Rows.Count > 0) {
                return tableCacheData.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// The description is matched against the AllergyReaction column. The Snomed value of the
        /// first exact match is returned, or "" when none matches.
        /// </summary>
        public static string GetSnomedByDescriptionCache(this IAllergyReactions obj, string strDescription) {
            var row = obj.GetByDescription(strDescription);
            if(row != null) {
                return Convert.ToString(row["Snomed"]);
            }

            return "";
        }

        public static DataRow GetByDescription(this IAllergyReactions obj, string strDescription) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["AllergyReaction"]) == strDescription).FirstOrDefault();
        }
    }
}

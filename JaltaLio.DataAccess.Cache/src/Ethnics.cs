/*
 * Extension methods on IEthnics that work over the cached ethnicity rows. GetByDescription finds
 * the first row whose Description matches exactly, and the value and header helpers build on it.
 * GetNextOrderNum reads the highest OrderNum so a new entry can be placed after the existing ones.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class Ethnics
    {
        /// <summary>
        /// Sorted by OrderNum first, with Description breaking ties between equal OrderNum values.
        /// </summary>
        public static DataSet GetForComboBox(this IEthnics obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .OrderBy(row => row["OrderNum"])
                .ThenBy(row => row["Description"])
                .Select(row => new
                {
                    EthnicId = Convert.ToInt32(row["EthnicId"]),
                    Ethnic = Convert.ToString(row["Description"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Exact, case-sensitive match that returns the first matching row in cache order, or null
        /// when none matches.
        /// </summary>
        public static DataRow GetByDescription(this IEthnics obj, string strDescription)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["Description"]) == strDescription)
                .FirstOrDefault();
        }

        public static string GetEthnicValueByDescriptionCache(this IEthnics obj, string strDescription)
        {
            DataRow dr = GetByDescription(obj, strDescription);
            if (dr != null)
                return Convert.ToString(dr["EthnicValue"]);
            return "";
        }

        /// <summary>
        /// Returns the highest OrderNum plus one: with OrderNum values 3, 7 and 5 it returns 8. An
        /// empty cache makes FirstOrDefault yield 0, so the result is 1.
        /// </summary>
        public static int GetNextOrderNum(this IEthnics obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .OrderByDescending(row => row["OrderNum"])
                .Select(row => Convert.ToInt32(row["OrderNum"]))
                .FirstOrDefault() + 1;
        }

        /// <summary>
        /// An empty description returns "" at once. A null description is not allowed, because
        /// Length is read before any lookup.
        /// </summary>
        public static string GetHeaderCertification(this IEthnics obj, string strDescription)
        {
            if (strDescription.Length <= 0)
                return "";

            string strHdrCertification = "";
            DataRow dr = GetByDescription(obj, strDescription);
            if (dr != null)
            {
                string strEthnicValue = "";
                string strHl7Text = "";
                strEthnicValue = Convert.ToString(dr["ethnicvalue"]);
                strHl7Text = Convert.ToString(dr["description"]);
                // Builds nothing when the ethnic value is blank or "R". Otherwise value X and
                // description Y give "X^Y^HL70189".
                if (strEthnicValue.Trim() != "" && strEthnicValue.Trim() != "R")
                {
                    strHdrCertification = strEthnicValue + "^" + strHl7Text + "^HL70189";
                }
            }
            // Every "&" in the result, whether it came from the value or the description, becomes
            // the two characters \a. An unmatched description ends up here as "".
            return strHdrCertification.Replace("&", @"\a");
        }
    }
}

/*
 * Extension methods over the cached custom ICD-9 table: a list view, lookups by code or by primary
 * key, a description lookup and an existence check built on GetByCode, and a tree view projection.
 * Code matches are exact and case-sensitive, ignore the disabled flag, and return the first
 * matching row.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class CustomICD9s
    {
        /// <summary>
        /// Includes disabled rows, shows the flag as "yes" or "no", and sorts by long_desc.
        /// </summary>
        public static DataSet GetForListView(this ICustomICD9s obj)
        {
            return EnumerableRowCollectionExtensions.OrderBy(obj.GetCacheDataRows(), row => row["long_desc"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["customicd9id"]),
                    Code = System.Convert.ToString(row["icd9_code"]),
                    Description = System.Convert.ToString(row["long_desc"]),
                    Disabled = System.Convert.ToBoolean(row["disabled"]) ? "yes" : "no"
                }).
                ToDataSet();
        }

        /// <summary>
        /// Returns long_desc of the first row with this code, or an empty string when no row
        /// matches. An empty result can therefore also mean an empty description.
        /// </summary>
        public static string GetDescriptionByCode(this ICustomICD9s obj, string strICD9CMCode)
        {
            DataRow row = obj.GetByCode(strICD9CMCode);
            if (row != null)
            {
                return System.Convert.ToString(row["long_desc"]);
            }
            return "";
        }
        public static DataRow GetByCode(this ICustomICD9s obj, string strICD9CMCode)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => System.Convert.ToString(row["icd9_code"]) == strICD9CMCode).FirstOrDefault();
        }

        /// <summary>
        /// Find needs the table's primary key. An empty or missing table returns null.
        /// </summary>
        public static DataRow GetById(this ICustomICD9s obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// True for any row with the code, even a disabled one.
        /// </summary>
        public static bool CheckIfExistsByCode(this ICustomICD9s obj, string strICD9CMCode)
        {
            if (obj.GetByCode(strICD9CMCode) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops disabled rows and rows whose code, long description and full description are all
        /// empty, then sorts by long_desc.
        /// </summary>
        public static DataSet GetForTreeView(this ICustomICD9s obj)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row =>
                    !System.Convert.ToBoolean(row["disabled"]) &&
                    (System.Convert.ToString(row["icd9_code"]) != "" ||
                    System.Convert.ToString(row["long_desc"]) != "" ||
                    System.Convert.ToString(row["full_desc"]) != ""
                ))
                .OrderBy(row => row["long_desc"])
                .Select(row => new {
                   Icd9Code = System.Convert.ToString(row["icd9_code"]),
                   Description = System.Convert.ToString(row["long_desc"]),
                   FullDescription = System.Convert.ToString(row["full_desc"])
                })
                .ToDataSet();
        }
    }
}

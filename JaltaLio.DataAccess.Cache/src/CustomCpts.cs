/*
 * Extension methods over the cached custom CPT table: a list view, lookups by primary key or by
 * code, an existence check built on the code lookup, and a tree view projection. Code lookups scan
 * rows in order and take the first exact match, whatever the disabled flag.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class CustomCpts
    {
        /// <summary>
        /// Includes disabled rows, shows the flag as the text "yes" or "no", and orders by
        /// long_desc.
        /// </summary>
        public static DataSet GetForListView(this ICustomCpts obj)
        {
            return EnumerableRowCollectionExtensions.OrderBy(obj.GetCacheDataRows(), row => row["long_desc"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["customcptid"]),
                    Code = System.Convert.ToString(row["cpt_code"]),
                    Description = System.Convert.ToString(row["long_desc"]),
                    Disabled = System.Convert.ToBoolean(row["disabled"]) ? "yes" : "no"
                }).
                ToDataSet();
        }

        /// <summary>
        /// Find needs the table's primary key. An empty or missing table returns null.
        /// </summary>
        public static DataRow GetById(this ICustomCpts obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }

        public static DataRow GetByCPTCode(this ICustomCpts obj, string strCustomCPTCode)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => System.Convert.ToString(row["Cpt_Code"]) == strCustomCPTCode).FirstOrDefault();
        }
        /// <summary>
        /// True when any row, enabled or disabled, carries this code.
        /// </summary>
        public static bool CheckIfCPTCodeExists(this ICustomCpts obj, string strCustomCPTCode)
        {
            if (obj.GetByCPTCode(strCustomCPTCode) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps enabled rows where at least one of the code, the short description or the full
        /// description is non-empty. A row whose three fields are all empty or DBNull is dropped,
        /// because Convert.ToString turns DBNull into an empty string.
        /// </summary>
        public static DataSet GetForTreeView(this ICustomCpts obj)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row =>
                    !System.Convert.ToBoolean(row["disabled"]) &&
                    (System.Convert.ToString(row["cpt_code"]) != "" ||
                    System.Convert.ToString(row["long_desc"]) != "" ||
                    System.Convert.ToString(row["full_desc"]) != ""
                ))
                .OrderBy(row => row["long_desc"])
                .Select(row => new {
                    CptCode = System.Convert.ToString(row["cpt_code"]),
                    Description = System.Convert.ToString(row["long_desc"]),
                    FullDescription = System.Convert.ToString(row["full_desc"])
                })
                .ToDataSet();
        }
    }
}

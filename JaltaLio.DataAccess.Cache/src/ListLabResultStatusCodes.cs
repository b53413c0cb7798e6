/*
 * Lists enabled lab result status codes, sorted by description, for combo boxes, and resolves a
 * code to its row or id by scanning the cached rows.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListLabResultStatusCodes
    {
        public static DataSet GetForComboBox(this IListLabResultStatusCodes obj)
        {
            // The id is read from the ListLabResultStatusCodesId column, and only enabled rows are
            // kept.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["ListLabResultStatusCodesId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Linear scan in which the first exact, case-sensitive Code match wins; null means no
        /// match.
        /// </summary>
        public static DataRow GetByCode(this IListLabResultStatusCodes obj, string strCode)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 rather than throwing when GetByCode finds nothing.
        /// </summary>
        public static int GetIdByCode(this IListLabResultStatusCodes obj, string strCode)
        {
            var dr = GetByCode(obj, strCode);
            if (dr != null)
            {
                return Convert.ToInt32(dr["ListLabResultStatusCodesId"]);
            }
            return 0;
        }
    }
}

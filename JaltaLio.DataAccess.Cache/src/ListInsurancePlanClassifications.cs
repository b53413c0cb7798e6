/*
 * Reads insurance plan classifications from the cache. It gives a combo-box list labelled "Code:
 * Description" and lookups from id to row or code, and from code to row or id. Id lookups use the
 * cached table's primary key, while code lookups scan the rows one by one.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListInsurancePlanClassifications
    {
        public static DataSet GetForComboBox(this IListInsurancePlanClassifications obj)
        {
            // Disabled rows are dropped before sorting; a row with Code "A1" and Description
            // "Group" is shown as "A1: Group".
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["InsurancePlanClassificationId"]), string.Format("{0}: {1}", row["Code"], row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty; otherwise Rows.Find needs a
        /// primary key on the table and gives null for an unknown id.
        /// </summary>
        public static DataRow GetByIdCache(this IListInsurancePlanClassifications obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Yields an empty string, not null, when no row matches the id.
        /// </summary>
        public static string GetCodeByIdCache(this IListInsurancePlanClassifications obj, int id)
        {
            var row = GetByIdCache(obj, id);
            if (row != null)
            {
                return Convert.ToString(row["Code"]);
            }
            return "";
        }

        /// <summary>
        /// Takes the first row whose Code equals strCode exactly with a case-sensitive compare,
        /// disabled rows included; null if none match.
        /// </summary>
        public static DataRow GetByCode(this IListInsurancePlanClassifications obj, string strCode)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row carries the code, so 0 stands for no match.
        /// </summary>
        public static int GetIdByCode(this IListInsurancePlanClassifications obj, string strCode)
        {
            var dr = GetByCode(obj, strCode);
            if (dr != null)
            {
                return Convert.ToInt32(dr["InsurancePlanClassificationId"]);
            }
            return 0;
        }
    }
}

/*
 * Provides cached IListProviderAcceptAssigns entries as enabled combo-box items labelled "Code:
 * Description". It also looks up a row, or only that row's code, by primary key.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListProviderAcceptAssigns
    {
        public static DataSet GetForComboBox(this IListProviderAcceptAssigns obj)
        {
            // Ordered by Code then Description; Code "A" with Description "Yes" appears as "A:
            // Yes".
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Code"]).ThenBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["ProviderAcceptAssignId"]), string.Format("{0}: {1}", row["Code"], row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null when the table is missing or empty or the key is absent; Rows.Find requires a
        /// primary key.
        /// </summary>
        public static DataRow GetById(this IListProviderAcceptAssigns obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Reads Code from the row that GetById finds, and gives an empty string when the id is
        /// unknown.
        /// </summary>
        public static string GetCodeByIdCache(this IListProviderAcceptAssigns obj, int id)
        {
            var row = GetById(obj, id);
            if (row != null)
            {
                return Convert.ToString(row["Code"]);
            }
            return "";
        }
    }
}

/*
 * Lists cached places of service for combo boxes, enabled and sorted by description, and looks up
 * a row, or only its code, by primary key.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListPlaceOfServices
    {
        public static DataSet GetForComboBox(this IListPlaceOfServices obj)
        {
            // Disabled entries are filtered out before the rows are ordered by Description.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["PlaceOfServiceId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Returns null if the cached table is null or empty or the id has no row; Rows.Find needs
        /// a primary key.
        /// </summary>
        public static DataRow GetById(this IListPlaceOfServices obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Builds on GetById; an unknown id gives an empty string rather than null.
        /// </summary>
        public static string GetCodeById(this IListPlaceOfServices obj, int id)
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

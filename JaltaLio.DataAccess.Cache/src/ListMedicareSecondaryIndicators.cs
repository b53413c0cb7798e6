/*
 * Provides cached Medicare secondary indicators as enabled combo-box entries labelled by code and
 * description, and fetches one row by its primary key.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListMedicareSecondaryIndicators
    {
        public static DataSet GetForComboBox(this IListMedicareSecondaryIndicators obj)
        {
            // Sorted by Code with ties broken by Description; a row with Code "12" and Description
            // "Working" shows as "12: Working".
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Code"]).ThenBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["MedicareSecondaryIndicatorId"]), string.Format("{0}: {1}", row["Code"], row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null unless the cached table exists, has rows and holds that key; Rows.Find needs a
        /// primary key.
        /// </summary>
        public static DataRow GetById(this IListMedicareSecondaryIndicators obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }
    }
}

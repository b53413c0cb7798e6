/*
 * Turns the cached IListInsuredAssignBenefits entries into enabled, description-sorted combo-box
 * pairs, and finds single rows either by primary key or by exact code.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListInsuredAssignBenefits
    {
        public static DataSet GetForComboBox(this IListInsuredAssignBenefits obj)
        {
            // Filtering before OrderBy means only enabled rows are sorted.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["InsuredAssignBenefitId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Returns null when the table is absent or empty or lacks the id; Rows.Find needs a
        /// primary key.
        /// </summary>
        public static DataRow GetById(this IListInsuredAssignBenefits obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// First row whose Code equals strCode exactly, disabled rows included; null when none
        /// match.
        /// </summary>
        public static DataRow GetByCodeCache(this IListInsuredAssignBenefits obj, string strCode)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }

    }
}

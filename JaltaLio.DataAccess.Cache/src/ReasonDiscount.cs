/*
 * Reads cached discount reasons ordered by Label. It offers a label-to-id lookup, an array of
 * enabled labels, and list-view and combo-box DataSets. GetIdByLabel returns 0 when GetByLabel
 * finds no row with that exact label.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.Common;

namespace JaltaLio.DataAccess.Cache
{
    public static class ReasonDiscount
    {
        public static int GetIdByLabel(this IReasonDiscount obj, string strLabel)
        {
            var dr = obj.GetByLabel(strLabel);
            return (dr != null) ? Convert.ToInt32(dr["ReasonDiscountId"]) : 0;
        }

        public static DataRow GetByLabel(this IReasonDiscount obj, string strLabel)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Label"]) == strLabel).FirstOrDefault();
        }

        /// <summary>
        /// Only enabled labels are returned; if there are none, the result is an empty array rather
        /// than null.
        /// </summary>
        public static string[] GetNames(this IReasonDiscount obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false
                    orderby row["Label"]
                    select Convert.ToString(row["Label"])).ToArray();
        }

        /// <summary>
        /// When bShowDisabled is false, disabled rows are left out. The flag column stays a bool
        /// here, unlike the "yes" and "no" strings of the other reason lists.
        /// </summary>
        public static DataSet GetForListView(this IReasonDiscount obj, Boolean bShowDisabled)
        {
            return (from row in obj.GetCacheDataRows()
                    where bShowDisabled || Convert.ToBoolean(row["disabled"]) == false
                    orderby row["Label"]
                    select new IdLabelFlagItem<int, string, bool>(Convert.ToInt32(row["reasondiscountid"]), Convert.ToString(row["label"]), Convert.ToBoolean(row["disabled"]))).ToDataSet();
        }

        public static DataSet GetForComboBox(this IReasonDiscount obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["disabled"]) == false
                    orderby row["Label"]
                    select new IdNameItem<int, string>(Convert.ToInt32(row["reasondiscountid"]), Convert.ToString(row["label"]))).ToDataSet();
        }

        /// <summary>
        /// Returns null without calling Find when the table is null or empty. Find needs the
        /// table's primary key.
        /// </summary>
        public static DataRow GetById(this IReasonDiscount obj, int id)
        {
            var dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }
    }
}

/*
 * Serves cached plan-cancel reasons in the same shape. Both DataSets sort by Label: the list view
 * shows every row with Disabled rendered as "yes" or "no", and the combo box offers only enabled
 * rows.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ReasonPlanCancel
    {
        public static DataSet GetForListView(this IReasonPlanCancel obj)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby row["Label"]
                    select new IdLabelFlagItem<int, string, string>(Convert.ToInt32(row["ReasonPlanCancelId"]), Convert.ToString(row["Label"]), Convert.ToBoolean(row["Disabled"]) ? "yes" : "no")).ToDataSet();
        }

        public static DataSet GetForComboBox(this IReasonPlanCancel obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false
                    orderby row["Label"]
                    select new IdNameItem<int, string>(Convert.ToInt32(row["ReasonPlanCancelId"]), Convert.ToString(row["Label"]))).ToDataSet();
        }

        /// <summary>
        /// An empty or missing cache table yields null before Find runs. Otherwise Find uses the
        /// primary key and returns null for an unknown id.
        /// </summary>
        public static DataRow GetById(this IReasonPlanCancel obj, int id)
        {
            var dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }
    }
}

/*
 * Reads cached appointment-confirm reasons. Both the list view and the combo box keep only rows
 * whose ReasonType equals ReasonType.Desktop, ordered by OrderNum and then Label. The list view
 * keeps disabled rows and carries each row's Color, while the combo box drops disabled rows.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ReasonApptConfirms
    {
        public static DataSet GetForListView(this IReasonApptConfirms obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["ReasonType"]) == (int)ReasonType.Desktop
                    orderby row["OrderNum"], row["Label"]
                    select new ColoredReasonItem<int, string, string, bool, string>(Convert.ToInt32(row["ReasonApptConfirmId"]), Convert.ToString(row["Label"]), Convert.ToString(row["OrderNum"]), Convert.ToBoolean(row["Disabled"]), Convert.ToString(row["Color"]))).ToDataSet();
        }

        public static DataSet GetForComboBox(this IReasonApptConfirms obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false && Convert.ToInt32(row["ReasonType"]) == (int)ReasonType.Desktop
                    orderby row["OrderNum"], row["Label"]
                    select new IdNameItem<int, string>(Convert.ToInt32(row["ReasonApptConfirmId"]), Convert.ToString(row["Label"]))).ToDataSet();
        }

        /// <summary>
        /// Find ignores ReasonType, so this can return a row that neither DataSet lists. It returns
        /// null for an empty table or an unknown id.
        /// </summary>
        public static DataRow GetById(this IReasonApptConfirms obj, int id)
        {
            var dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// An empty string stands for a missing row.
        /// </summary>
        public static string GetLabelById(this IReasonApptConfirms obj, int id)
        {
            var dr = obj.GetById(id);
            return (dr != null) ? Convert.ToString(dr["Label"]) : "";
        }
    }
}

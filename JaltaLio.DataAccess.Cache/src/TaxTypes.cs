/*
 * Presents tax types from the cache for list views, combo boxes and description strings, and finds
 * single rows by primary key. Each rate is formatted with four decimals and thousands grouping.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TaxTypes
    {
        /// <summary>
        /// Keeps disabled types. The format "#,##0.0000;-#,##0.0000" turns 1234.5 into "1,234.5000"
        /// and -2 into "-2.0000" under a culture with comma grouping and dot decimals, so Value is
        /// text.
        /// </summary>
        public static DataSet GetForListView(this ITaxTypes obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .OrderBy(row => row["Label"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["taxtypeid"]),
                    Label = Convert.ToString(row["label"]),
                    Value = Convert.ToDouble(row["value"]).ToString("#,##0.0000;-#,##0.0000"),
                    Disabled = Convert.ToBoolean(row["disabled"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Only enabled types are kept, and the label carries the rate. For example, label "Sales"
        /// with value 7.5 becomes "Sales (7.5000%)".
        /// </summary>
        public static DataSet GetForComboBox(this ITaxTypes obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToBoolean(row["Disabled"]) == false))
                .OrderBy(row => row["Label"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["taxtypeid"]),
                    Label = String.Format("{0} ({1}%)", Convert.ToString(row["label"]), Convert.ToDouble(row["value"]).ToString("#,##0.0000;-#,##0.0000"))
                })
                .ToDataSet();
        }


        /// <summary>
        /// Returns null when the cached table is missing or empty, or the id is unknown.
        /// </summary>
        public static DataRow GetById(this ITaxTypes obj, Int32 id)
        {
            DataTable dataTable = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows.Find(id);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the same "label (rate%)" text as the combo label, or an empty string when the id
        /// is not found.
        /// </summary>
        public static String GetDescriptionById(this ITaxTypes obj, Int32 id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["label"]) + " (" + Convert.ToDouble(row["value"]).ToString("#,##0.0000;-#,##0.0000") + "%)";
            }
            else
            {
                return "";
            }
        }
    }
}

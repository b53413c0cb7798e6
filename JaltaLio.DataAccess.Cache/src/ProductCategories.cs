/*
 * Extension methods that turn the cached product category rows behind IProductCategories into
 * DataSets for a list view and a combo box. They also look up one category by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProductCategories
    {
        /// <summary>
        /// With bShowDisabled true every category is kept; with false only those whose Disabled
        /// flag is false are kept. Both cases order by Name.
        /// </summary>
        public static DataSet GetForListView(this IProductCategories obj, bool bShowDisabled)
        {
            return obj.GetCacheDataRows().
                   Where(row => bShowDisabled || Convert.ToBoolean(row["Disabled"]) == false). // Disabled = false - solo ver los productos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { Id = Convert.ToInt32(row["productcategoryid"]), Name = Convert.ToString(row["name"]), Disabled = Convert.ToBoolean(row["disabled"])}).
                   ToDataSet();
        }

        public static DataSet GetForComboBox(this IProductCategories obj)
        {
            return obj.GetCacheDataRows().
                   Where(row => Convert.ToBoolean(row["Disabled"]) == false). // Disabled = false - solo ver los productos activos
                   OrderBy(row => row["Name"]).
                   Select(row => new { productcategoryid = Convert.ToInt32(row["productcategoryid"]), name = Convert.ToString(row["name"]) }).
                   ToDataSet();
        }

        /// <summary>
        /// Works like Procedures.GetById. DataRowCollection.Find needs a primary key on the cached
        /// table, and a null or empty table gives null.
        /// </summary>
        public static DataRow GetById(this IProductCategories obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }
    }
}

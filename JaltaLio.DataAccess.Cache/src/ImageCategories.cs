/*
 * Extension methods over IImageCategories that turn cached category rows into three results: a
 * sorted list view, a sorted combo box of enabled categories, and a lookup by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ImageCategories
    {
        /// <summary>
        /// All categories are listed, disabled ones included, sorted by Name.
        /// </summary>
        public static DataSet GetForListView(this IImageCategories obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Name"])
                .Select(row => new
                {
                    ImageCategoryId = Convert.ToInt32(row["imagecategoryid"]),
                    Name = Convert.ToString(row["name"]),
                    Disabled = Convert.ToBoolean(row["disabled"])
                }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IImageCategories obj)
        {
            // Disabled categories are filtered out before the sort by Name.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Name"])
                .Select(row => new
                {
                    ImageCategoryId = Convert.ToInt32(row["imagecategoryid"]),
                    Name = Convert.ToString(row["name"])
                }).ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or when Find matches no key.
        /// </summary>
        public static DataRow GetById(this IImageCategories obj, int id)
        {
            var dtResult = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtResult != null && dtResult.Rows.Count > 0)
                return dtResult.Rows.Find(id);
            return null;
        }
    }
}

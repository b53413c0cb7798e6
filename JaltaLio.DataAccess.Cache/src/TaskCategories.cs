/*
 * Supplies task categories from the cache as list-view and combo-box data sets, sorted by
 * CategoryName, and as single rows by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TaskCategories
    {
        /// <summary>
        /// Keeps disabled categories and passes Disabled through as a Boolean column rather than as
        /// yes/no text.
        /// </summary>
        public static DataSet GetForListView(this ITaskCategories obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .OrderBy(row => row["CategoryName"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["TaskCategoryId"]),
                    Label = Convert.ToString(row["CategoryName"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Only enabled categories are kept, projected to Id and Label.
        /// </summary>
        public static DataSet GetForComboBox(this ITaskCategories obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToBoolean(row["Disabled"]) == false))
                .OrderBy(row => row["CategoryName"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["TaskCategoryId"]),
                    Label = Convert.ToString(row["CategoryName"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or the id is unknown. Rows.Find
        /// relies on the table's primary key.
        /// </summary>
        public static DataRow GetById(this ITaskCategories obj, Int32 id)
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
    }
}

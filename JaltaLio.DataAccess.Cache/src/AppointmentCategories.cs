/*
 * Extension methods on IAppointmentCategories read cached category rows from
 * DataAccessCacheObject. They either sort the rows by Name and project them into a DataSet, or
 * return a single DataRow.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class AppointmentCategories
    {
        /// <summary>
        /// Disabled categories are dropped so they cannot be picked. GetForListView keeps them and
        /// shows the flag instead.
        /// </summary>
        public static DataSet GetForComboBox(this IAppointmentCategories obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Name"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Name = Convert.ToString(row["Name"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns null when the cache table is missing or empty, or when no row has this key.
        /// </summary>
        public static DataRow GetById(this IAppointmentCategories obj, int id)
        {
            var cacheTable = DataAccessCacheObject.GetCacheDataTable(obj);
            if (cacheTable != null && cacheTable.Rows.Count > 0)
            {
                return cacheTable.Rows.Find(id);
            }
            return null;
        }

        public static DataSet GetForListView(this IAppointmentCategories obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["Name"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Name = Convert.ToString(row["Name"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Compares Name with case-sensitive ordinal string equality and returns the first matching
        /// row in cache order, or null when none matches.
        /// </summary>
        public static DataRow GetByName(this IAppointmentCategories obj, string strName)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["Name"]) == strName)
                .FirstOrDefault();
        }
    }
}

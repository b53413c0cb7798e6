/*
 * Offers cached communication methods as a combo-box set sorted by description, and maps a
 * description back to its CommMethodId.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListCommunicationMethods
    {
        public static DataSet GetForComboBox(this IListCommunicationMethods obj)
        {
            // Lists every cached row without filtering.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["Description"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["CommMethodId"]),
                    Description = Convert.ToString(row["Description"]),
                })
                .ToDataSet();
        }
        public static DataRow GetByDescription(this IListCommunicationMethods obj, string strDescription)
        {
            // Matches the description exactly, case included, and returns the first such row in
            // cache order, or null.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Description"]) == strDescription).FirstOrDefault();
        }
        /// <summary>
        /// Returns 0 when no description matches.
        /// </summary>
        public static int GetIdByDescription(this IListCommunicationMethods obj, string strDescription)
        {
            DataRow row = GetByDescription(obj, strDescription);
            if (row != null)
            {
                return Convert.ToInt32(row["CommMethodId"]);
            }
            return 0;
        }
    }
}

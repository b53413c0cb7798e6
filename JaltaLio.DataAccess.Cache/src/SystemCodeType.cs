/*
 * Looks up system code types in the cache by id or by exact description, and converts between the
 * two. GetDescriptionById and GetIdByDescription fall back to an empty string or 0 when no row
 * matches.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class SystemCodeType
    {
        /// <summary>
        /// Returns null when the cached table is missing or empty, or no row has this primary key.
        /// </summary>
        public static DataRow GetById(this ISystemCodeType obj, Int32 id)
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

        public static String GetDescriptionById(this ISystemCodeType obj, Int32 id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["Description"]);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. When several rows share a description, the
        /// first in cache order wins; with no match the result is null.
        /// </summary>
        public static DataRow GetByDescription(this ISystemCodeType obj, String strDescription)
        {        
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToString(row["Description"]) == strDescription))
                .FirstOrDefault();
        }

        /// <summary>
        /// Reads the Id column of the matched row, and returns 0 when no description matched.
        /// </summary>
        public static Int32 GetIdByDescription(this ISystemCodeType obj, String strDescription)
        {
            DataRow row = obj.GetByDescription(strDescription);
            if (row != null)
            {
                return Convert.ToInt32(row["Id"]);
            }
            else
            {
                return 0;
            }
        }
    }
}

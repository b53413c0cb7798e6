/*
 * Builds list-view and combo-box data sets and single-row lookups for storage locations from rows
 * cached by DataAccessCacheObject. The list and combo methods project rows into anonymous shapes
 * for ToDataSet. GetServerDirectoryById goes through GetById, which finds the row by primary key
 * in the cached table.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class StorageLocations
    {
        /// <summary>
        /// Disabled locations are included too, with the flag turned into "yes" or "no" text. A
        /// DBNull in disabled or storagelocationid makes Convert throw.
        /// </summary>
        public static DataSet GetForListView(this IStorageLocations obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["storagelocationid"]),
                    Label = Convert.ToString(row["storagelocationname"]),
                    ServerDirectory = Convert.ToString(row["serverdirectory"]),
                    MirrorDirectory = Convert.ToString(row["mirrordirectory"]),
                    Disabled = (Convert.ToBoolean(row["disabled"]) ? "yes" : "no")
                })
                .ToDataSet();
        }

        /// <summary>
        /// Keeps only enabled locations. DataTable column lookup ignores case when there is no
        /// exact match, so "Disabled" reads the same column as "disabled".
        /// </summary>
        public static DataSet GetForComboBox(this IStorageLocations obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToBoolean(row["Disabled"]) == false))
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["storagelocationid"]),
                    Label = Convert.ToString(row["storagelocationname"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or when no row has this key.
        /// Rows.Find needs a primary key on the table.
        /// </summary>
        public static DataRow GetById(this IStorageLocations obj, Int32 id)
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
        /// Gives an empty string rather than null when no location has the id.
        /// </summary>
        public static String GetServerDirectoryById(this IStorageLocations obj, Int32 id)
        {
            DataRow row = obj.GetById(id); ;
            if (row != null)
            {
                return Convert.ToString(row["serverdirectory"]);
            }
            else
            {
                return "";
            }
        }
    }
}

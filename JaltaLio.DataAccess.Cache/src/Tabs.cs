/*
 * Serves tab rows from the cache for list views, combo boxes, and lookups by id, name or external
 * id. Name and external-id lookups scan the cached rows and take the first match. Id lookups go
 * through the table's primary key via GetById. When nothing is found, row lookups give null, id
 * lookups give 0, and GetNameById gives an empty string. IsUniqueByName checks a proposed name
 * against every other tab.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Tabs
    {
        /// <summary>
        /// When bShowDisabled is true, every tab is shown; when false, only enabled ones. Disabled
        /// is rendered as "yes" or "no" text, and rows are sorted by TabName.
        /// </summary>
        public static DataSet GetForListView(this ITabs obj, Boolean bShowDisabled)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => bShowDisabled || Convert.ToBoolean(row["disabled"]) == false)
                .OrderBy(row => row["TabName"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["tabid"]),
                    Name = Convert.ToString(row["tabname"]),
                    Disabled = (Convert.ToBoolean(row["disabled"]) ? "yes" : "no")
                })
                .ToDataSet();
        }

        public static DataSet GetForComboBox(this ITabs obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToBoolean(row["Disabled"]) == false))
                .OrderBy(row => row["TabName"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["tabid"]),
                    Label = Convert.ToString(row["tabname"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns 0 when no tab has exactly this name.
        /// </summary>
        public static Int32 GetIdByName(this ITabs obj, String strTabName)
        {
            DataRow row = obj.GetByName(strTabName);
            if (row != null)
            {
                return Convert.ToInt32(row["tabid"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// This match is exact and case-sensitive, unlike IsUniqueByName, which ignores case.
        /// </summary>
        public static DataRow GetByName(this ITabs obj, String strTabName)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row =>(Convert.ToString(row["TabName"]) == strTabName))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or the id is unknown.
        /// </summary>
        public static DataRow GetById(this ITabs obj, Int32 id)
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
        /// The row is projected to tabid before FirstOrDefault, so no match yields 0 rather than
        /// null.
        /// </summary>
        public static Int32 GetTabByExternalId(this ITabs obj, String strExternalId)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["ExternalId"]) == strExternalId)
                .Select(row => Convert.ToInt32(row["tabid"]))
                .FirstOrDefault();
        }


        public static String GetNameById(this ITabs obj, Int32 nTabId)
        {
            DataRow row = obj.GetById(nTabId);
            if (row != null)
            {
                return Convert.ToString(row["tabname"]);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// A clash is any other tab whose name equals strTabName, ignoring case. The tab's own id
        /// is excluded, so a tab keeping its current name still counts as unique. Example: with
        /// tabs 3 "Main" and 8 "Notes", checking "main" for id 3 is true, and for id 8 is false.
        /// strTabName must not be null, because ToLower is called on it.
        /// </summary>
        public static Boolean IsUniqueByName(this ITabs obj, String strTabName, Int32 nTabId)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToString(row["tabname"]).ToLower() == strTabName.ToLower() && Convert.ToInt32(row["tabid"]) != nTabId))
                .FirstOrDefault() == null;
        }
    }
}

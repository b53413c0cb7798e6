/*
 * Serves pathology site data from the cached rows. The list view shows every site with a yes/no
 * disabled flag, while the combo box shows only enabled sites. Lookups by name go through
 * GetByPathologySite, which DoesPathologySiteExist wraps as a boolean. GetById uses the table's
 * primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class PathologySites
    {
        public static DataSet GetForListView(this IPathologySites obj)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby row["PathologySite"]
                    select new
                    {
                        id = Convert.ToInt32(row["PathologySiteId"]),
                        name = Convert.ToString(row["PathologySite"]),
                        disabled = Convert.ToBoolean(row["Disabled"]) ? "yes" : "no",
                    }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IPathologySites obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(row["Disabled"])
                    orderby row["PathologySite"]
                    select new
                    {
                        id = Convert.ToInt32(row["PathologySiteId"]),
                        name = Convert.ToString(row["PathologySite"]),
                    }).ToDataSet();
        }

        public static DataRow GetById(this IPathologySites obj, int id)
        {
            DataTable cTable = obj.GetCacheDataTable();
            if (cTable != null && cTable.Rows.Count > 0)
            {
                // Rows.Find searches the primary key. It returns null for an absent id and throws
                // when the cached table has no primary key.
                return cTable.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// Disabled sites count as existing, because the lookup does not filter on Disabled.
        /// </summary>
        public static bool DoesPathologySiteExist(this IPathologySites obj, string strPathologySite)
        {
            if (obj.GetByPathologySite(strPathologySite) != null)
            {
                return true;
            }

            return false;
        }

        public static DataRow GetByPathologySite(this IPathologySites obj, string strPathologySite)
        {
            // An exact, case-sensitive comparison: "Skin" and "skin" are treated as different
            // sites. The first match in cache order is returned.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToString(row["PathologySite"]) == strPathologySite
                    select row).FirstOrDefault();
        }
    }
}

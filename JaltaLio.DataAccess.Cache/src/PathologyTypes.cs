/*
 * Serves pathology type data from the cached rows. The list view includes disabled types with a
 * yes/no flag, while the combo box keeps only enabled ones. DoesPathologyTypeExist wraps the name
 * lookup in GetByPathologyType as a boolean.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class PathologyTypes
    {
        public static DataSet GetForListView(this IPathologyTypes obj)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby row["PathologyType"]
                    select new
                    {
                        id = Convert.ToInt32(row["PathologyTypeId"]),
                        name = Convert.ToString(row["PathologyType"]),
                        disabled = Convert.ToBoolean(row["Disabled"]) ? "yes" : "no",
                    }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IPathologyTypes obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(row["Disabled"])
                    orderby row["PathologyType"]
                    select new
                    {
                        id = Convert.ToInt32(row["PathologyTypeId"]),
                        name = Convert.ToString(row["PathologyType"]),
                    }).ToDataSet();
        }

        /// <summary>
        /// Disabled types also count as existing, because no Disabled filter is applied in the
        /// lookup.
        /// </summary>
        public static bool DoesPathologyTypeExist(this IPathologyTypes obj, string strPathologyType)
        {
            if (obj.GetByPathologyType(strPathologyType) != null)
            {
                return true;
            }

            return false;
        }

        public static DataRow GetByPathologyType(this IPathologyTypes obj, string strPathologyType)
        {
            // The match is exact and case-sensitive, and the first matching cached row is
            // returned.
            return (from row in obj.GetCacheDataRows()
                 where Convert.ToString(row["PathologyType"]) == strPathologyType
                 select row).FirstOrDefault();
        }
    }
}

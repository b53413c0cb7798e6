/*
 * Extension methods on IStates that answer state lookups from rows held by DataAccessCacheObject.
 * GetById searches the cached table by primary key. The name and initials lookups scan the cached
 * rows and take the first exact match. The Initials helpers build on those lookups and return an
 * empty string when no row matches.
 */
using JaltaLio.DataAccess;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class States
    {
        public static DataSet GetForComboBox(this IStates obj)
        {
            // Rows are sorted by Initials before projection, so the list pairs StateId as Id with
            // Initials as Name in initials order.
            return DataAccessCacheExtensions.ToDataSet(from row in DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(delegate (DataRow row)
            {
                return row["Initials"];
            })
                                                    select new
                                                    {
                                                        Id = Convert.ToInt32(row["StateId"]),
                                                        Name = Convert.ToString(row["Initials"])
                                                    });
        }

        public static DataRow GetById(this IStates obj, int id)
        {
            DataTable cacheDataTable = DataAccessCacheObject.GetCacheDataTable(obj);
            // A null or empty cache yields null without calling Find, which matches on the table's
            // primary key.
            if (cacheDataTable != null && cacheDataTable.Rows.Count > 0)
            {
                return cacheDataTable.Rows.Find(id);
            }
            return null;
        }

        public static string GetInitialsByIdCache(this IStates obj, int id)
        {
            DataRow byId = GetById(obj, id);
            if (byId != null)
            {
                return Convert.ToString(byId["Initials"]);
            }
            return "";
        }

        public static DataRow GetByName(this IStates obj, string strName)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(delegate (DataRow row)
            {
                // The comparison is exact and case-sensitive; the first matching row wins, and
                // null comes back when none match.
                return Convert.ToString(row["State"]) == strName;
            }).FirstOrDefault();
        }

        public static string GetInitialsByName(this IStates obj, string strName)
        {
            DataRow byName = GetByName(obj, strName);
            if (byName != null)
            {
                return Convert.ToString(byName["Initials"]);
            }
            return "";
        }

        public static DataRow GetByInitials(this IStates obj, string strInitials)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(delegate (DataRow row)
            {
                return Convert.ToString(row["Initials"]) == strInitials;
            }).FirstOrDefault();
        }
    }
}

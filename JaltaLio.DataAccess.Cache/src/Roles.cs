/*
 * Extends IRoles with queries over the cached role rows, each sorted by name and projected to
 * RoleId and RoleName before conversion to a DataSet. One method filters by optional include and
 * exclude id lists. Another fetches a single row by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NLog;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache
{
    public static class Roles
    {
        public static DataSet GetForComboBox(this IRoles obj)
        {
            // DataTable column lookup by name ignores case, so "roleid" and "RoleName" resolve to
            // the same columns as in the other methods.
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    orderby row["RoleName"]
                    select new
                    {
                        RoleId = Convert.ToInt32(row["roleid"]),
                        RoleName = Convert.ToString(row["rolename"])
                    }).ToDataSet();
        }

        public static DataSet GetForListView(this IRoles obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    orderby row["RoleName"]
                    select new
                    {
                        RoleId = Convert.ToInt32(row["roleid"]),
                        RoleName = Convert.ToString(row["rolename"])
                    }).ToDataSet();
        }

        public static DataSet GetForListViewByIds(this IRoles obj, List<int> nIdsToInclude, List<int> nIdsToExclude)
        {
            // A null list turns its test off. An empty include list matches nothing. Exclusion is
            // checked as well, so include {1,2} with exclude {2} yields only role 1.
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where (nIdsToInclude == null || nIdsToInclude.Contains(Convert.ToInt32(row["RoleID"]))) &&
                          (nIdsToExclude == null || !nIdsToExclude.Contains(Convert.ToInt32(row["RoleID"])))
                    orderby row["RoleName"]
                    select new
                    {
                        RoleId = Convert.ToInt32(row["RoleId"]),
                        RoleName = Convert.ToString(row["RoleName"])
                    }).ToDataSet();
        }

        public static DataRow GetById(this IRoles obj, int id)
        {
            DataTable dtCache = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtCache != null && dtCache.Rows.Count > 0)
            {
                // Rows.Find searches on the table's primary key and throws
                // MissingPrimaryKeyException if none is defined. It returns null when no row has
                // this key.
                return dtCache.Rows.Find(id);
            }
            // A null or empty cache table gives null, the same as a missing key.
            return null;
        }
    }
}

/*
 * Queries the cached rows that link a sales package id to numeric type codes in both directions:
 * the types held by one package, and the package ids holding a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

namespace JaltaLio.DataAccess.Cache
{
    public static class SalesPackagesTypes
    {
        public static List<int> GetTypesBySalesPackagesIdCache(this ISalesPackagesTypes obj, int nSalesPackageId)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return Convert.ToInt32(row["SalesPackagesId"]) == nSalesPackageId; })
                    orderby row["Type"]
                    select Convert.ToInt32(row["Type"])).ToList<int>();
        }

        public static List<int> GetSalesPackagesIdsBySalesPackageType(this ISalesPackagesTypes obj, int nSalesPackageType)
        {
            // Types 1 and 2 also match code 0, so a code 0 package is returned for both; other
            // types match exactly. A package with codes 0 and 1 appears twice in a type 1 result.
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return nSalesPackageType == 1 ? Convert.ToInt32(row["Type"]) == 0 || Convert.ToInt32(row["Type"]) == 1 : nSalesPackageType == 2 ? Convert.ToInt32(row["Type"]) == 0 || Convert.ToInt32(row["Type"]) == 2 : Convert.ToInt32(row["Type"]) == nSalesPackageType; })
                    select Convert.ToInt32(row["SalesPackagesId"])).ToList<int>();
        }
    }
}

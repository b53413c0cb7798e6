/*
 * Lists the sales packages linked to one procedure by inner-joining the cached link rows to the
 * cached sales package rows on salespackageid, returning one DataSet row per link.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProcedureSalesPackages
    {
        public static DataSet GetForListView(this IProcedureSalesPackages obj, int nSelectedProcedureId)
        {
            // Only links with deleteduserId 0 are kept, and links whose package is not cached drop
            // out of the join. Each Id is the link's proceduresalespackageid, not the package id.
            return (from rowProcedureSalesPackages in obj.GetCacheDataRows()
                    join rowSalesPackages in obj.Client.SalesPackages.GetCacheDataRows() on Convert.ToInt32(rowProcedureSalesPackages["salespackageid"]) equals Convert.ToInt32(rowSalesPackages["salespackageid"])
                    where Convert.ToInt32(rowProcedureSalesPackages["procedureid"]) == nSelectedProcedureId && Convert.ToInt32(rowProcedureSalesPackages["deleteduserId"]) == 0
                    orderby rowSalesPackages["salespackagename"]
                    select new { Id = Convert.ToInt32(rowProcedureSalesPackages["proceduresalespackageid"]), SalesPackageName = Convert.ToString(rowSalesPackages["salespackagename"]) }).ToDataSet();
        }
    }
}

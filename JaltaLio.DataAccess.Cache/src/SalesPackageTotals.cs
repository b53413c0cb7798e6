/*
 * Reads the cached sales package totals rows and keeps those whose salespackageid equals the
 * requested id. Each is projected into a charge type and five monetary totals, and the sequence
 * goes to ToDataSet.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class SalesPackageTotals
    {
        public static DataSet GetBySalespackageId(this ISalesPackageTotals obj, int nSalesPackageId)
        {
            // No ordering is applied, so the rows keep the cached order, and an id with no rows
            // gives ToDataSet an empty sequence.
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj).Where((row) => { return Convert.ToInt32(row["salespackageid"]) == nSalesPackageId; })
                    select new
                    {
                        ChargeTypeId = Convert.ToInt32(row["chargetypeid"]),
                        TotalTax1 = Convert.ToDouble(row["TotalTax1"]),
                        TotalTax2 = Convert.ToDouble(row["TotalTax2"]),
                        Totalcost = Convert.ToDouble(row["Totalcost"]),
                        Totaldiscount = Convert.ToDouble(row["Totaldiscount"]),
                        Finaltotal = Convert.ToDouble(row["Finaltotal"])
                    }).ToDataSet();
        }
    }
}

/*
 * Keeps one totals row per charge type for each sales package in salespackagetotals.
 * UpdateSalesPackageChargeTotals rebuilds those rows from salespackagedetails: it calls Delete
 * first and then inserts fresh sums. Insert clones one package's totals onto another package id.
 * Each write refreshes the data set and clears the cache key afterwards.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class SalesPackageTotals : DataAccessObject, ISalesPackageTotals
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("salespackagetotals");
        }
        public void Insert(int nSalesPackageId, int nNewSalesPackageId)
        {
            // Copies every totals row of nSalesPackageId to nNewSalesPackageId. Passing NULL for
            // salespackagetotalid gives each copy a new key.
            const string SQL = @"INSERT INTO salespackagetotals
                                (salespackagetotalid, SalesPackageId, Chargetypeid, Totalcost, Totaldiscount, Totaltax, Finaltotal, TotalTax1, TotalTax2)
                            SELECT NULL, ?newsalespackageid, Chargetypeid, Totalcost, Totaldiscount, Totaltax, Finaltotal, TotalTax1, TotalTax2
                            FROM salespackagetotals
                            WHERE SalesPackageId = ?salespackageid";
            var Params = new Dictionary<string, object>
            {
                { "?newsalespackageid", nNewSalesPackageId },
                { "?salespackageid", nSalesPackageId }
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("salespackagetotals");
            Client.CacheClient?.ClearCache("salespackagetotals");
        }
        public void UpdateSalesPackageChargeTotals(int nSalesPackageId)
        {
            // Clearing first is needed because the insert below adds rows without checking for
            // existing ones; without it, a rebuild would add a second row for each charge type.
            Delete(nSalesPackageId);

            // Groups the detail lines by chargetypeid, e.g. two details of charge type 1 with
            // totalprice 100 and 50 give one row with Totalcost 150. A package with no details is
            // left with no totals rows.
            const string SQL = @"INSERT INTO salespackagetotals(salespackagetotalid, SalesPackageId, Chargetypeid, 
                                Totalcost, Totaldiscount, Totaltax, totaltax1, totaltax2, 
                                Finaltotal)
                            SELECT NULL, salespackageid, chargetypeid,
                                SUM(totalprice), SUM(totaldiscount), SUM(taxamount), SUM(taxamount1), SUM(taxamount2), 
                                SUM(totalamount)
                            FROM salespackagedetails
                            WHERE salespackageid = ?salespackageid
                            GROUP BY chargetypeid";
            var Params = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };

            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("salespackagetotals");
            Client.CacheClient?.ClearCache("salespackagetotals");
        }
        public void Delete(int nSalesPackageId)
        {
            const string SQL = "DELETE FROM salespackagetotals WHERE salespackageid=?salespackageid";
            var Params = new Dictionary<string, object>
            {
                {"?salespackageid", nSalesPackageId}
            };
            // Client.Execute runs before the cache refresh, so the cleared totals are what the
            // next read loads.
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("salespackagetotals");
            Client.CacheClient?.ClearCache("salespackagetotals");
        }
    }
}

/*
 * Reads cached discount rows for one sales package detail through extensions on
 * ISalesPackageDiscounts. One method left-joins each discount to its cached ReasonDiscount row and
 * returns a sorted DataSet of discount fields. The DataSet includes fixed cashier, pharmacist and
 * transaction values. The other method computes the money value of every discount for a quantity
 * and a total price and sums them.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache
{
    public static class SalesPackageDiscounts
    {
        public static DataSet GetDiscountsBySalesPackageDetailId(this ISalesPackageDiscounts obj, int nSalesPackageDetailId)
        {
            // The group join with DefaultIfEmpty keeps a discount even when its DiscountReasonId
            // matches no ReasonDiscount row. In that case rowReasonDiscount is null.
            return (from a in (from rowSalesPackageDiscounts in DataAccessCacheObject.GetCacheDataRows(obj)
                               join rowReasonDiscount in DataAccessCacheObject.GetCacheDataRows(obj.Client.ReasonDiscount)
                               on Convert.ToInt32(rowSalesPackageDiscounts["DiscountReasonId"]) equals Convert.ToInt32(rowReasonDiscount["ReasonDiscountId"]) into rowReasonDiscountJoin
                               from rowReasonDiscount in rowReasonDiscountJoin.DefaultIfEmpty()
                               select new { rowSalesPackageDiscounts, rowReasonDiscount })
                where Convert.ToInt32(a.rowSalesPackageDiscounts["salespackagedetailid"]) == nSalesPackageDetailId
                orderby a.rowSalesPackageDiscounts["DiscountSchemeId"], a.rowSalesPackageDiscounts["DiscountValue"]
                select new
                {
                    DiscountSchemeId = Convert.ToInt32(a.rowSalesPackageDiscounts["DiscountSchemeId"]),
                    DiscountValue = Convert.ToDouble(a.rowSalesPackageDiscounts["DiscountValue"]),
                    DiscountReasonId = Convert.ToInt32(a.rowSalesPackageDiscounts["DiscountReasonId"]),
                    ReasonDiscount = a.rowReasonDiscount == null ? "" : Convert.ToString(a.rowReasonDiscount["Label"]),
                    DiscountNote = Convert.ToString(a.rowSalesPackageDiscounts["DiscountNote"]),
                    DiscountByCashier = false,
                    DiscountByPharmacist = false,
                    UserEntry = Convert.ToBoolean(a.rowSalesPackageDiscounts["UserEntry"]),
                    DiscountSalesTransactionSchemeId = 0,
                    DiscountSalesTransactionReasonId = 0
                }).ToDataSet();
        }

        public static double GetTotalDiscountBySalesPackageDetailId(this ISalesPackageDiscounts obj, int nSalesPackageDetailId, double dQuantity, double dTotalPrice)
        {
            return (from rowSalesPackageDiscounts in DataAccessCacheObject.GetCacheDataRows(obj)
                    where Convert.ToInt32(rowSalesPackageDiscounts["salespackagedetailid"]) == nSalesPackageDetailId
                    select new
                    {
                        // Percent applies to the total price, so 10 on 200.0 gives 20.0. FlatEach
                        // multiplies by quantity, so 5 with quantity 3 gives 15.0. Any other
                        // scheme adds DiscountValue unchanged.
                        TotalDiscount = Convert.ToInt32(rowSalesPackageDiscounts["DiscountSchemeId"]) == (int)PatientDiscountScheme.Percent ? (dTotalPrice * Convert.ToDouble(rowSalesPackageDiscounts["DiscountValue"])) / 100 :
                        (Convert.ToInt32(rowSalesPackageDiscounts["DiscountSchemeId"]) == (int)PatientDiscountScheme.FlatEach ? (dQuantity * Convert.ToDouble(rowSalesPackageDiscounts["DiscountValue"])) :
                        (Convert.ToDouble(rowSalesPackageDiscounts["DiscountValue"]) * 1))
                    }).AsEnumerable().Sum(o => o.TotalDiscount);
        }
    }
}

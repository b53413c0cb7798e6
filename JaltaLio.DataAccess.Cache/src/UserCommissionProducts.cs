/*
 * Resolves products linked to a user commission. ProductId values from the link cache are matched
 * against the Products cache on obj.Client and labelled by ProductName, not Name as in the
 * facility and procedure lookups. A batch method returns raw commission/product id pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserCommissionProducts
    {
        public static DataSet GetByUserCommissionId(this IUserCommissionProducts obj, int nUserCommissionId)
        {
            var listProductIds = obj.GetProductIdsByUserCommissionId(nUserCommissionId);
            // The match scans every product row with a linear Contains over the linked ids, so
            // cost grows with products times links. Unmatched ids are dropped, and order follows
            // the Products cache.
            var rowResults = obj.Client.Products.GetCacheDataRows().Where(row => listProductIds.Contains(Convert.ToInt32(row["ProductId"])))
                                                                   .Select(row => new
                                                                   {
                                                                       id = Convert.ToInt32(row["ProductId"]),
                                                                       text = Convert.ToString(row["ProductName"])
                                                                   });
            return rowResults.ToDataSet();
        }

        public static List<int> GetProductIdsByUserCommissionId(this IUserCommissionProducts obj, int nUserCommissionId)
        {
            var colUserCommissionProductIds = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserCommissionId"]) == nUserCommissionId)
                                                                    .Select(row => Convert.ToInt32(row["ProductId"]));
            return colUserCommissionProductIds.ToList();
        }

        public static DataTable GetProductIdsByUserCommissionIds(this IUserCommissionProducts obj, List<int> nUserCommissionIds)
        {
            // A product linked to several of the requested commissions appears once per
            // commission, so rows such as (5, 40) and (6, 40) stay distinct.
            var rowResults = obj.GetCacheDataRows().Where(row => nUserCommissionIds.Contains(Convert.ToInt32(row["UserCommissionId"])))
                                                   .Select(row => new
                                                   {
                                                       UserCommissionId = Convert.ToInt32(row["UserCommissionId"]),
                                                       ProductId = Convert.ToInt32(row["ProductId"])
                                                   });
            return rowResults.ToDataTable();
        }
    }
}

/*
 * Reads the cached links between user commissions and invoice types. It returns either one
 * commission's invoice type ids or, for a list of commissions, their commission/type id pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserCommissionInvoiceTypes
    {
        public static DataSet GetByUserCommissionId(this IUserCommissionInvoiceTypes obj, int nUserCommissionId)
        {
            // Unlike the facility, procedure and product lookups, this does not join to another
            // cache. Each record carries only id, with no text column, and duplicate link rows are
            // kept.
            var rowResults = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserCommissionId"]) == nUserCommissionId)
                                                   .Select(row => new
                                                   {
                                                       id = Convert.ToInt32(row["InvoiceTypeId"])
                                                   });
            return rowResults.ToDataSet();
        }

        public static List<int> GetInvoiceTypeIdsByUserCommissionId(this IUserCommissionInvoiceTypes obj, int nUserCommissionId)
        {
            // Uses the same filter as GetByUserCommissionId but returns plain ints; no match gives
            // an empty list.
            var colUserCommissionInvoiceTypeIds = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserCommissionId"]) == nUserCommissionId)
                                                                        .Select(row => Convert.ToInt32(row["InvoiceTypeId"]));
            return colUserCommissionInvoiceTypeIds.ToList();
        }

        public static DataTable GetInvoiceTypeIdsByUserCommissionIds(this IUserCommissionInvoiceTypes obj, List<int> nUserCommissionIds)
        {
            // Pairs keep cache order and are not grouped by commission, and an empty id list gives
            // an empty table.
            var rowResults = obj.GetCacheDataRows().Where(row => nUserCommissionIds.Contains(Convert.ToInt32(row["UserCommissionId"])))
                                                   .Select(row => new
                                                   {
                                                       UserCommissionId = Convert.ToInt32(row["UserCommissionId"]),
                                                       InvoiceTypeId = Convert.ToInt32(row["InvoiceTypeId"])
                                                   });
            return rowResults.ToDataTable();
        }
    }
}

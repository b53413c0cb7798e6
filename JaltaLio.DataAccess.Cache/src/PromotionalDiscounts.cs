/*
 * Extension methods on IPromotionalDiscounts read the discount rows from
 * DataAccessCacheObject.GetCacheDataRows, filter them by date, and return either a DataSet for
 * list views or plain results for callers. Date checks compare whole days, and "today" comes from
 * JaltaLioClock.GetDate(obj.Client.JaltaLioClock). The financial admin view also reads the
 * client's PromotionalDiscountInvoiceTypes and InvoiceTypes caches to describe which invoice types
 * each discount covers.
 */
using JaltaLio.DataAccess.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class PromotionalDiscounts {
        /// <summary>
        /// Keeps a discount when it has no end date or ends today or later. StartDate is not
        /// checked, so discounts that have not started yet are still listed.
        /// </summary>
        public static DataSet GetForListView(this IPromotionalDiscounts obj) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                                        .Where(row =>row["enddate"] == DBNull.Value
                                                     || Convert.ToDateTime(row["enddate"]).Date >= JaltaLioClock.GetDate(obj.Client.JaltaLioClock))
                                        .Select(row => new {
                                            Id = Convert.ToInt32(row["id"]),
                                            Name = Convert.ToString(row["name"])
                                        })
                                        .ToDataSet();
        }

        /// <summary>
        /// Checks whether dtDate's day falls inside StartDate..EndDate, both inclusive. A null
        /// StartDate counts as DateTime.MinValue and a null EndDate as DateTime.MaxValue, so a row
        /// with both null always matches. For example, with an end date of the 10th, a dtDate of
        /// the 10th at 18:00 still matches. Returns true when at least one row matches.
        /// </summary>
        public static bool AreThereActive(this IPromotionalDiscounts obj, DateTime dtDate) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row =>  dtDate.Date >= (row["StartDate"] != DBNull.Value ? Convert.ToDateTime(row["StartDate"]).Date : DateTime.MinValue)
                                && dtDate.Date <= (row["EndDate"] != DBNull.Value ? Convert.ToDateTime(row["EndDate"]).Date : DateTime.MaxValue) )
                .Select(row => Convert.ToInt32(row["Id"]))
                .ToList().Count > 0;
        }

        /// <summary>
        /// Uses the same inclusive date window as AreThereActive. When bExcludeMembership is true,
        /// rows with MembershipOnly set are dropped. The Ids are returned in cache row order.
        /// </summary>
        public static List<int> GetActiveDiscounts(this IPromotionalDiscounts obj, DateTime dtDate, bool bExcludeMembership) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => (bExcludeMembership ? !Convert.ToBoolean(row["MembershipOnly"]) : true)
                                && dtDate.Date >= (row["StartDate"] != DBNull.Value ? Convert.ToDateTime(row["StartDate"]).Date : DateTime.MinValue)
                                && dtDate.Date <= (row["EndDate"] != DBNull.Value ? Convert.ToDateTime(row["EndDate"]).Date : DateTime.MaxValue))
                .Select(row => Convert.ToInt32(row["Id"]))
                .ToList();
        }
        /// <summary>
        /// Left-joins each discount to its invoice-type link rows, where DefaultIfEmpty gives a
        /// null partner if there are none. Ended discounts are dropped unless bShowInactive is
        /// true, and the results are grouped back by discount row so each discount produces exactly
        /// one output row.
        /// </summary>
        public static DataSet GetForListVIewFinancialAdmin(this IPromotionalDiscounts obj, bool bShowInactive) {
            // Flat shows Flat or flateach as currency depending on Type, or zero otherwise, and
            // Percent is filled only for the Percent type. InvoiceTypes lists the names of enabled
            // invoice types linked to the discount, and a missing link is treated as id 0.
            // Inactive is "Yes" only when EndDate is before today.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .SelectMany(rowPromotionalDiscounts
                            => obj.Client.PromotionalDiscountInvoiceTypes.GetCacheDataRows()
                                    .Where(rowPromotionalDiscountInvoiceTypes => Convert.ToInt32(rowPromotionalDiscounts["id"]) == Convert.ToInt32(rowPromotionalDiscountInvoiceTypes["promotionaldiscountid"])).DefaultIfEmpty(),
                            (rowPromotionalDiscounts, rowPromotionalDiscountInvoiceTypes) => new { rowPromotionalDiscounts, rowPromotionalDiscountInvoiceTypes })
                .Where(a => bShowInactive || a.rowPromotionalDiscounts["EndDate"] == DBNull.Value || Convert.ToDateTime(a.rowPromotionalDiscounts["EndDate"]).Date
                                >= JaltaLioClock.GetDate(obj.Client.JaltaLioClock))
                .GroupBy(a => a.rowPromotionalDiscounts, a => new { Id = Convert.ToInt32(a.rowPromotionalDiscounts["Id"]), PromotionalDiscountInvoiceTypes = a.rowPromotionalDiscountInvoiceTypes })
                .Select(g => new {
                    Id = Convert.ToInt32(g.Key["Id"]),
                    Name = Convert.ToString(g.Key["Name"]),
                    StartDate = g.Key["StartDate"] == DBNull.Value ? "" : Convert.ToDateTime(g.Key["StartDate"]).ToShortDateString(),
                    EndDate = g.Key["EndDate"] == DBNull.Value ? "" : Convert.ToDateTime(g.Key["EndDate"]).ToShortDateString(),
                    Flat = Convert.ToInt32(g.Key["Type"]) == (int)ePromotionalDiscountType.Flat ? Convert.ToDouble(g.Key["Flat"]).ToString("c2")
                                : Convert.ToInt32(g.Key["Type"]) == (int)ePromotionalDiscountType.FlatEach ? Convert.ToDouble(g.Key["flateach"]).ToString("c2")
                                : (0).ToString("c"),
                    Percent = Convert.ToInt32(g.Key["Type"]) == (int)ePromotionalDiscountType.Percent ? Convert.ToDouble(g.Key["percent"]).ToString("n2") : "0.00",
                    InvoiceTypes = Convert.ToBoolean(g.Key["allinvoicetypes"]) ? "All Invoice Types" : string.Join(", ", obj.Client.InvoiceTypes.GetCacheDataRows()
                                        .Where(row => !Convert.ToBoolean(row["disabled"]) && g.Select(q => q.PromotionalDiscountInvoiceTypes != null ? Convert.ToInt32(q.PromotionalDiscountInvoiceTypes["invoicetypeid"]) : 0).Contains(Convert.ToInt32(row["invoicetypeid"])))
                                        .Select(row => row == null ? "" : Convert.ToString(row["name"])).ToArray()),
                    Inactive = g.Key["EndDate"] != DBNull.Value && !(Convert.ToDateTime(g.Key["EndDate"]).Date >= JaltaLioClock.GetDate(obj.Client.JaltaLioClock)) ? "Yes" : "No"
                })
                .ToDataSet();
        }
    }
}

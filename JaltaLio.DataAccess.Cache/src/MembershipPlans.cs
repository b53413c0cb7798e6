/*
 * Builds list, combo-box and price-list views of the cached membership plans, finds a plan by key
 * and tells whether any plan is enabled. It also gathers a plan's promotional discounts and sales
 * packages by joining cached link tables reached through Client. Every method reads the cache
 * afresh and converts columns with Convert, so a DBNull in an int, double or boolean column throws
 * instead of being skipped.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class MembershipPlans
    {
        public static DataSet GetForListView(this IMembershipPlans obj, bool bShowDisabled)
        {
            // When bShowDisabled is true, every row is kept; when false, rows whose disabled flag
            // is true are dropped. No ordering is applied, so rows arrive in cache order.
            return (from rowData in obj.GetCacheDataRows()
                    where bShowDisabled || !Convert.ToBoolean(rowData["disabled"])
                    select new
                    {
                        id = Convert.ToInt32(rowData["id"]),
                        name = Convert.ToString(rowData["name"]),
                        code = Convert.ToString(rowData["code"]),
                        annualcost = Convert.ToDouble(rowData["annualcost"]).ToString("n2"),
                        monthlycost = Convert.ToDouble(rowData["monthlycost"]).ToString("n2"),
                        Disabled = Convert.ToBoolean(rowData["Disabled"])
                    }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IMembershipPlans obj)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(rowData["disabled"])
                    orderby rowData["Name"]
                    select new
                    {
                        id = Convert.ToInt32(rowData["id"]),
                        name = Convert.ToString(rowData["name"])
                    }).ToDataSet();
        }

        /// <summary>
        /// The annual and monthly price lists differ only in which cost column becomes Cost. Here
        /// Cost stays a double, unlike the formatted strings of GetForListView.
        /// </summary>
        public static DataSet GetAnnualForPriceList(this IMembershipPlans obj)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(rowData["disabled"])
                    select new
                    {
                        Id = Convert.ToInt32(rowData["Id"]),
                        Name = Convert.ToString(rowData["Name"]),
                        Cost = Convert.ToDouble(rowData["AnnualCost"])
                    }).ToDataSet();
        }

        public static DataSet GetMonthlyForPriceList(this IMembershipPlans obj)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(rowData["disabled"])
                    select new
                    {
                        Id = Convert.ToInt32(rowData["Id"]),
                        Name = Convert.ToString(rowData["Name"]),
                        Cost = Convert.ToDouble(rowData["MonthlyCost"])
                    }).ToDataSet();
        }

        public static DataRow GetById(this IMembershipPlans obj, int nId)
        {
            DataTable dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(nId);

            return null;
        }

        public static bool AreThereEnabled(this IMembershipPlans obj)
        {
            // Walks every cached row to count the enabled plans. It returns true when at least one
            // row has Disabled false.
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).Count() > 0;
        }

        /// <summary>
        /// Returns two tables in a fixed order: table 0 holds the plan's promotional discounts and
        /// table 1 its sales packages, both with the columns id and Name. Callers pick them by
        /// position.
        /// </summary>
        public static DataSet GetPromotionalDiscountsById(this IMembershipPlans obj, int nMembershipPlanId)
        {
            DataSet ds = new DataSet();

            // This is an inner join. A link row whose promotionaldiscountid has no discount row is
            // dropped, and a discount linked twice to the plan appears twice.
            var query = from rowMembershipPlanPromotionalDiscount in obj.Client.MembershipPlanPromotionalDiscount.GetCacheDataRows()
                        join rowPromotionalDiscounts in obj.Client.PromotionalDiscounts.GetCacheDataRows()
                        on Convert.ToInt32(rowMembershipPlanPromotionalDiscount["promotionaldiscountid"]) equals Convert.ToInt32(rowPromotionalDiscounts["id"])
                        where Convert.ToInt32(rowMembershipPlanPromotionalDiscount["membershipplanid"]) == nMembershipPlanId
                        select new { id = Convert.ToInt32(rowPromotionalDiscounts["id"]),
                                     Name = Convert.ToString(rowPromotionalDiscounts["name"]) };

            // Sales packages follow the same pattern, joined on salespackageid. salespackagename
            // is renamed to Name so that both tables share column names.
            var query2 = from rowMembershipPlanSalesPackage in obj.Client.MembershipPlanSalesPackage.GetCacheDataRows()
                         join rowSalesPackages in obj.Client.SalesPackages.GetCacheDataRows()
                         on Convert.ToInt32(rowMembershipPlanSalesPackage["salespackageid"]) equals Convert.ToInt32(rowSalesPackages["salespackageid"])
                         where Convert.ToInt32(rowMembershipPlanSalesPackage["membershipplanid"]) == nMembershipPlanId
                         select new
                         {
                             id = Convert.ToInt32(rowSalesPackages["salespackageid"]),
                             Name = Convert.ToString(rowSalesPackages["salespackagename"])
                         };

            // The order of these two Add calls fixes the table indices; swapping them swaps what
            // callers read as table 0 and table 1.
            ds.Tables.Add(query.ToDataTable());
            ds.Tables.Add(query2.ToDataTable());

            return ds;
        }
    }
}

/*
 * Keeps the membershipplans table: it reads plans, inserts and updates them together with their
 * notifications, and recomputes their costs from linked sales packages. Every write path refreshes
 * the "MembershipPlans" entry in Client.DataSetCaching and clears it in Client.CacheClient when
 * present; Get depends on this because it loads the data set by that name.
 * UpdateCostBySalesPackageId reads package links through Client.MembershipPlanSalesPackage and
 * prices each package with Client.SalesPackages.GetTotalCost. It writes the results through
 * UpdateCosts, which itself touches no cache.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MembershipPlans : DataAccessObject, IMembershipPlans
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlans");
        }

        /// <summary>
        /// Returns the plan row for the id; UpdateCostBySalesPackageId treats a null row as a plan
        /// it cannot read.
        /// </summary>
        public DataRow GetById(int nId)
        {
            string strCommand = "SELECT * FROM membershipplans WHERE Id = ?nId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nId", nId }
            };

            return Client.GetDataRow(strCommand, parameters);
        }

        public int Insert(string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, DataTable dtNotifications)
        {
            string strCommand = @"INSERT INTO membershipplans (name, code, annualcost, AddSalesPackagesMonthly, monthlycost, createmonthlyinvoice, MonthlyAwardPoints, notes, Tax1, Tax2, disabled) 
                                    VALUES (?name, ?code, ?annualcost, ?AddSalesPackagesMonthly, ?monthlycost, ?createmonthlyinvoice, ?MonthlyAwardPoints, ?notes, ?Tax1, ?Tax2, ?disabled)";
            
            Dictionary<string,object> parameters = new Dictionary<string,object>()
            {
                { "?name", strName },
                { "?code", strCode },
                { "?annualcost", dblAnnualCost },
                { "?AddSalesPackagesMonthly", bAddSalesPackagesMonthly },
                { "?monthlycost", dblMonthlyCost },
                { "?createmonthlyinvoice", bCreateMonthlyInvoice },
                { "?MonthlyAwardPoints", dMonthlyAwardPoints},
                { "?notes", strNotes },
                { "?Tax1", bTax1 },
                { "?Tax2", bTax2 },
                { "?disabled", bDisabled }
            };

            // The value Execute returns is taken as the new plan id, returned to the caller and
            // used to store the notifications. Plan caches are refreshed before the notifications
            // are written.
            int nMembershipPlanId = Client.Execute(strCommand, parameters);

            Client.DataSetCaching.Update("MembershipPlans");
            Client.CacheClient?.ClearCache("MembershipPlans");

            Client.MembershipPlanNotifications.InsertByMembershipPlanId(nMembershipPlanId, dtNotifications);

            return nMembershipPlanId;
        }

        public void Update(int nMembershipPlanId, string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, DataTable dtNotifications)
        {
            string strCommand = "UPDATE membershipplans SET name=?name, code=?code, annualcost=?annualcost, AddSalesPackagesMonthly = ?AddSalesPackagesMonthly, monthlycost=?monthlycost, createmonthlyinvoice=?createmonthlyinvoice, MonthlyAwardPoints = ?MonthlyAwardPoints, notes=?notes, Tax1 = ?Tax1, Tax2 = ?Tax2, disabled=?disabled WHERE id = ?membershipplanid";

            Dictionary<string,object> parameters = new Dictionary<string,object>()
            {
                { "?name", strName },
                { "?code", strCode },
                { "?annualcost", dblAnnualCost },
                { "?AddSalesPackagesMonthly", bAddSalesPackagesMonthly },
                { "?monthlycost", dblMonthlyCost },
                { "?createmonthlyinvoice", bCreateMonthlyInvoice },
                { "?MonthlyAwardPoints", dMonthlyAwardPoints },
                { "?notes", strNotes },
                { "?Tax1", bTax1 },
                { "?Tax2", bTax2 },
                { "?disabled", bDisabled },
                { "?membershipplanid", nMembershipPlanId }
            };

            Client.Execute(strCommand, parameters);

            Client.DataSetCaching.Update("MembershipPlans");
            Client.CacheClient?.ClearCache("MembershipPlans");

            // Notifications are updated after the plan row and its caches, keyed by the same plan
            // id.
            Client.MembershipPlanNotifications.UpdateByMembershipPlanId(nMembershipPlanId, dtNotifications);
        }

        /// <summary>
        /// For every plan linked to the changed package, the monthly cost becomes the sum of
        /// GetTotalCost over all of that plan's packages, and the annual cost is twelve times that.
        /// For example, packages at 10 and 15 give 25 monthly and 300 annual.
        /// </summary>
        public void UpdateCostBySalesPackageId(int nSalesPackageId)
        {
            List<int> lstMembershipsIds = Client.MembershipPlanSalesPackage.GetMembershipIdsBySalesPackageId(nSalesPackageId);
            foreach (int nMembershipPlanId in lstMembershipsIds)
            {
                List<int> lstSalesPackagesIds = Client.MembershipPlanSalesPackage.GetSalesPackageIdsByMembershipId(nMembershipPlanId);
                List<int> lstPromotionalDiscounts = Client.MembershipPlanPromotionalDiscount.GetPromotionalDiscountIdsByMembershipId(nMembershipPlanId);

                double dTotalMonthlyCost = 0f;
                double dTotalAnnualCost = 0f;
                bool bHaveToUpdate = true;

                foreach (int nTmpSalesPackageId in lstSalesPackagesIds)
                {
                    dTotalMonthlyCost += Client.SalesPackages.GetTotalCost(nTmpSalesPackageId);
                }
                dTotalAnnualCost = (dTotalMonthlyCost * 12);

                // A plan with promotional discounts keeps its stored prices only when both its
                // stored monthly and annual costs already exceed the new totals. Against totals of
                // 25 and 300, stored 30 and 400 are kept, while stored 30 and 250 are overwritten.
                // Plans without discounts, or whose row cannot be read, are updated.
                if (lstPromotionalDiscounts.Count > 0) { // if there is at least one discount
                    DataRow dtrMembershipPlan = GetById(nMembershipPlanId);
                    if(dtrMembershipPlan != null)
                    {
                        double dCurrentMonthlyPrice = Convert.ToDouble(dtrMembershipPlan["monthlycost"]);
                        double dCurrentAnnualPrice = Convert.ToDouble(dtrMembershipPlan["annualcost"]);

                        if (dCurrentMonthlyPrice > dTotalMonthlyCost && dCurrentAnnualPrice > dTotalAnnualCost) { // don't have to update the costs
                            bHaveToUpdate = false;
                        }
                    }
                }

                if (bHaveToUpdate)
                {
                    UpdateCosts(nMembershipPlanId, dTotalAnnualCost, dTotalMonthlyCost);
                }
            }

            // Caches are refreshed once after the loop, also when no plan is linked to the
            // package.
            Client.DataSetCaching.Update("MembershipPlans");
            Client.CacheClient?.ClearCache("MembershipPlans");
        }

        /// <summary>
        /// Writes only the two cost columns by plan id. Callers refresh the plan caches themselves,
        /// as UpdateCostBySalesPackageId does after its loop.
        /// </summary>
        public void UpdateCosts(int nMembershipPlanId, double dblAnnualCost, double dblMonthlyCost)
        {
            string strCommand = "UPDATE membershipplans SET annualcost=?annualcost, monthlycost=?monthlycost WHERE id = ?membershipplanid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?annualcost", dblAnnualCost },
                { "?monthlycost", dblMonthlyCost},
                { "?membershipplanid", nMembershipPlanId }
            };

            Client.Execute(strCommand, parameters);
        }
    }
}

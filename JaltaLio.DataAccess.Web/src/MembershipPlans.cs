/*
 * Creates, updates and reads membership plans through the "MembershipPlans" resource, sending
 * every plan field plus a DataTable of notifications in one dictionary. Insert and Update carry
 * the same field list, and Update adds the plan id first. After each write, two cache names are
 * cleared: "MembershipPlans" and "MembershipPlanNotifications".
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class MembershipPlans : DataAccessObject, IMembershipPlans
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlans");
        }

        /// <summary>
        /// dtNotifications is sent as a whole table in the same POST as the plan fields, and the
        /// POST's Int32 result is returned unchanged.
        /// </summary>
        public Int32 Insert(string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, DataTable dtNotifications)
        {
            var parameters = new Dictionary<String, object> {
				{"strName", strName},
				{"strCode", strCode},
				{"dblAnnualCost", dblAnnualCost},
				{"bAddSalesPackagesMonthly", bAddSalesPackagesMonthly},
				{"dblMonthlyCost", dblMonthlyCost},
				{"bCreateMonthlyInvoice", bCreateMonthlyInvoice},
				{"dMonthlyAwardPoints", dMonthlyAwardPoints},
				{"strNotes", strNotes},
				{"bTax1", bTax1},
				{"bTax2", bTax2},
				{"bDisabled", bDisabled},
				{"dtNotifications", dtNotifications}
            };

            var nResult = Client.Execute<Int32>("MembershipPlans", "POST", parameters);

            Client.CacheClient?.ClearCache("MembershipPlans");
            // The second name is cleared too because the request also carried dtNotifications;
            // each ?. skips its clear when CacheClient is null.
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");

            return nResult;
        }

        /// <summary>
        /// The keys and their order mirror Insert except for the leading nMembershipPlanId, so a
        /// field added to one list needs the same key in the other.
        /// </summary>
        public void Update(Int32 nMembershipPlanId, string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, DataTable dtNotifications)
        {
            var parameters = new Dictionary<String, object> {
                {"nMembershipPlanId", nMembershipPlanId},
				{"strName", strName},
				{"strCode", strCode},
				{"dblAnnualCost", dblAnnualCost},
				{"bAddSalesPackagesMonthly", bAddSalesPackagesMonthly},
				{"dblMonthlyCost", dblMonthlyCost},
				{"bCreateMonthlyInvoice", bCreateMonthlyInvoice},
				{"dMonthlyAwardPoints", dMonthlyAwardPoints},
				{"strNotes", strNotes},
				{"bTax1", bTax1},
				{"bTax2", bTax2},
				{"bDisabled", bDisabled},
				{"dtNotifications", dtNotifications}
            };

            Client.Execute("MembershipPlans", "PUT", parameters);

            Client.CacheClient?.ClearCache("MembershipPlans");
            // This runs after the PUT returns; if the PUT throws, neither cache name is cleared.
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");
        }
    }
}

/*
 * Reads, adds and removes a membership plan's sales packages through the
 * "MembershipPlanSalesPackage" resource. Insert posts a plan id with an ArrayList of package ids,
 * and Delete removes by plan id alone. Both writes then clear the cache under that name, when
 * CacheClient is not null.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class MembershipPlanSalesPackage : DataAccessObject, IMembershipPlanSalesPackage
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlanSalesPackage");
        }

        /// <summary>
        /// The whole id list is one dictionary value, so every package id is sent in the same POST.
        /// </summary>
        public Int32 Insert(Int32 nMembershipPlanId, System.Collections.ArrayList lSalesPackagesIds)
        {
            var parameters = new Dictionary<String, object> {
                {"nMembershipPlanId", nMembershipPlanId},
				{"lSalesPackagesIds", lSalesPackagesIds}
            };

            var nResult = Client.Execute<Int32>("MembershipPlanSalesPackage", "POST", parameters);

            Client.CacheClient?.ClearCache("MembershipPlanSalesPackage");

            return nResult;
        }

        public void Delete(int nMembershipPlanId)
        {
            var parameters = new Dictionary<String, object> {
                {"nMembershipPlanId", nMembershipPlanId}
            };

            Client.Execute("MembershipPlanSalesPackage", "DELETE", parameters);

            Client.CacheClient?.ClearCache("MembershipPlanSalesPackage");
        }
    }
}

/*
 * Reads, adds and removes a membership plan's promotional discounts through the
 * "MembershipPlanPromotionalDiscount" resource. Insert posts a plan id together with an ArrayList
 * of discounts, and Delete removes by plan id alone. Both writes clear the cache under the
 * resource name afterwards, when CacheClient is not null.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class MembershipPlanPromotionalDiscount : DataAccessObject, IMembershipPlanPromotionalDiscount
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlanPromotionalDiscount");
        }

        /// <summary>
        /// The ArrayList goes into the dictionary as one value, so all discounts travel in a single
        /// request rather than one call per item.
        /// </summary>
        public Int32 Insert(Int32 nMembershipPlanId, System.Collections.ArrayList lstPromoDiscounts)
        {
            var parameters = new Dictionary<String, object> {
                {"nMembershipPlanId", nMembershipPlanId},
				{"lstPromoDiscounts", lstPromoDiscounts}
            };

            var nResult = Client.Execute<Int32>("MembershipPlanPromotionalDiscount", "POST", parameters);

            Client.CacheClient?.ClearCache("MembershipPlanPromotionalDiscount");

            return nResult;
        }

        public void Delete(int nMembershipPlanId)
        {
            var parameters = new Dictionary<String, object> {
                {"nMembershipPlanId", nMembershipPlanId}
            };

            Client.Execute("MembershipPlanPromotionalDiscount", "DELETE", parameters);

            Client.CacheClient?.ClearCache("MembershipPlanPromotionalDiscount");
        }
    }
}

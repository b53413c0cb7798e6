/*
 * Stores and reads the links between a membership plan and its promotional discounts in the
 * membershipplanpromotionaldiscount table. Insert only adds rows and Delete removes every row of a
 * plan, so replacing a plan's set takes Delete followed by Insert. Both writers refresh the
 * DataSetCaching entry after their statements and clear the cache entry named
 * MembershipPlanPromotionalDiscount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MembershipPlanPromotionalDiscount : DataAccessObject, IMembershipPlanPromotionalDiscount
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("MembershipPlanPromotionalDiscount");
        }

        /// <summary>
        /// The foreach casts each list item to string, and Convert.ToInt32 parses it, so items must
        /// be strings holding integers: "7" inserts discount 7. One INSERT runs per item with no
        /// duplicate check, and the method returns 0 in every case.
        /// </summary>
        public int Insert(int nMembershipPlanId, ArrayList lstPromoDiscounts)
        {
            // A null list does nothing, not even the cache refresh. An empty list runs no INSERT
            // but still refreshes the cache.
            if (lstPromoDiscounts != null)
            {
                foreach (string strPromoDiscountId in lstPromoDiscounts)
                {
                    string query = "INSERT INTO membershipplanpromotionaldiscount (membershipplanid, PromotionalDiscountId) VALUES (?membershipplanid, ?id)";
                    var parameters = new System.Collections.Generic.Dictionary<string, object>()
                    {
                        {"?membershipplanid", nMembershipPlanId},
                        {"?id", Convert.ToInt32(strPromoDiscountId)}
                    };

                    this.Client.Execute(query, parameters);
                }

                this.Client.DataSetCaching.Update("MembershipPlanPromotionalDiscount");
                this.Client.CacheClient?.ClearCache($"MembershipPlanPromotionalDiscount", null);
            }

            return 0;
        }

        public void Delete(int nMembershipPlanId)
        {
            string query = "DELETE FROM membershipplanpromotionaldiscount WHERE membershipplanid = ?membershipplanid";
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?membershipplanid", nMembershipPlanId}
            };

            this.Client.Execute(query, parameters);
            this.Client.DataSetCaching.Update("MembershipPlanPromotionalDiscount");
            this.Client.CacheClient?.ClearCache($"MembershipPlanPromotionalDiscount", null);
        }

        public List<int> GetPromotionalDiscountIdsByMembershipId(int nMembershipPlanId)
        {
            string query = @"SELECT PromotionalDiscountId
                        FROM membershipplanpromotionaldiscount
                        WHERE MembershipPlanId = ?nMembershipPlanId;";
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?nMembershipPlanId", nMembershipPlanId}
            };

            return this.Client.GetList<int>(query, parameters);
        }
    }
}

/*
 * Links promotional discounts to a plan. Insert takes an untyped ArrayList, and Delete takes only
 * the plan id.
 */
using System.Collections;

namespace JaltaLio.DataAccess
{
    public interface IMembershipPlanPromotionalDiscount : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nMembershipPlanId, ArrayList lstPromoDiscounts);
        void Delete(int nMembershipPlanId);
    }
}

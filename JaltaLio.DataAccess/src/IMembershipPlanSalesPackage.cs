/*
 * Links sales packages to a plan through an untyped ArrayList of ids. Delete takes only the plan
 * id.
 */
using System.Collections;

namespace JaltaLio.DataAccess
{
    public interface IMembershipPlanSalesPackage : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nMembershipPlanId, ArrayList lSalesPackagesIds);
        void Delete(int nMembershipPlanId);
    }
}

/*
 * Declares discount writes for sales package details, where Insert records a type, value, reason,
 * note and a userEntry flag; the two deletes take one int each.
 */
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISalesPackageDiscounts : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nSalesPackageDetailId, int nDiscountType, double dDiscountValue, int nDiscountReasonId,
                    string strDiscountNote, bool userEntry);

        void DeleteBySalesPackageDetailId(int nSalesPackageDetailId);

        void DeleteNotUserEntry(int nPatientChargeDetailId);
    }
}

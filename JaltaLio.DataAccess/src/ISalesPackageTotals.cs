/*
 * Declares a single package-level totals update keyed by sales package id.
 */
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface ISalesPackageTotals : IDataAccessObject, IDataAccessCacheObject
    {
        void UpdateSalesPackageChargeTotals(int nSalesPackageId);
    }
}

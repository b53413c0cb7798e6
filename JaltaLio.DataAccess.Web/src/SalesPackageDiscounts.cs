/*
 * Reads and changes discount entries tied to sales package details. Get reads through
 * GetDataSetByName under SalesPackageDiscounts. Every write sends its values through Execute and
 * then clears the cache entry of that same name, skipping the clear when CacheClient is null or
 * when Execute throws.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class SalesPackageDiscounts : DataAccessObject, ISalesPackageDiscounts
    {

        public DataSet Get()
        {
            return Client.GetDataSetByName("SalesPackageDiscounts");
        }

        public void Insert(int nSalesPackageDetailId, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool userEntry)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
                                                {
                                                    { "nSalesPackageDetailId", nSalesPackageDetailId },
                                                    { "nDiscountType", nDiscountType },
                                                    { "dDiscountValue", dDiscountValue },
                                                    { "nDiscountReasonId", nDiscountReasonId },
                                                    { "strDiscountNote", strDiscountNote },
                                                    { "userEntry", userEntry }
                                                };

            // Six values go in: the discount type as an int code, the value as a double, and a
            // userEntry flag. Nothing is returned, so the caller gets no id for the new entry.
            Client.Execute("SalesPackageDiscounts", "POST", parameters);
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }

        public void DeleteBySalesPackageDetailId(int nSalesPackageDetailId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nSalesPackageDetailId", nSalesPackageDetailId }
            };

            // Removes by detail id on its own route, then clears the cache as Insert does.
            Client.Execute("SalesPackageDiscounts/DeleteBySalesPackageDetailId", "DELETE", parameters);
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }

        public void DeleteNotUserEntry(int nPatientChargeDetailId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nPatientChargeDetailId", nPatientChargeDetailId }
            };

            // This delete is keyed by nPatientChargeDetailId rather than a sales package detail
            // id, yet the cache is still cleared under SalesPackageDiscounts afterwards.
            Client.Execute("SalesPackageDiscounts/DeleteNotUserEntry", "DELETE", parameters);
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
    }
}

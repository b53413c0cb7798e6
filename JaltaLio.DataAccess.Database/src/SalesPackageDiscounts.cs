/*
 * Reads and writes discount rows attached to sales package detail lines. Every write runs its SQL
 * through Client.Execute, then refreshes the named data set with DataSetCaching.Update and clears
 * the same key on CacheClient when one is set, so later Get calls see the change. Discount kinds
 * cross this boundary in two codings: callers pass and receive 0, 1 or 2, while the table stores
 * scheme ids 2, 4 and 6, and Insert and GetDiscountsBySalesPackageDetailId2 convert between them.
 * The two copy methods clone all discounts of one detail line onto another detail id and leave the
 * source rows in place.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SalesPackageDiscounts : DataAccessObject, ISalesPackageDiscounts
    {
        /// <summary>
        /// Returns the whole table through the named data set, which every write in this class
        /// refreshes after it runs.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("SalesPackageDiscounts");
        }
        public DataSet GetDiscountsBySalesPackageDetailId2(int nSalesPackageDetailId)
        {
            // Maps stored scheme ids back to the caller's coding: 2 gives 0, 4 gives 1, and any
            // other id, 6 included, gives 2. Rows are ordered by scheme id, then value. The LEFT
            // JOIN adds no selected column and keeps discounts whose reason id has no match.
            const string SQL = @"SELECT IF(SalesPackageDiscounts.DiscountSchemeId=2, 0, IF(SalesPackageDiscounts.DiscountSchemeId=4, 1, 2)) AS DiscountType,
                                 SalesPackageDiscounts.DiscountValue
                            FROM SalesPackageDiscounts
                            LEFT JOIN ReasonDiscount ON(ReasonDiscount.ReasonDiscountId = SalesPackageDiscounts.DiscountReasonId)
                            WHERE SalesPackageDiscounts.salespackagedetailid=?salespackagedetailid
                            ORDER BY DiscountSchemeId, DiscountValue";
            var Params = new Dictionary<string, object>
            {
                { "?salespackagedetailid", nSalesPackageDetailId}
            };
            return Client.GetDataSet(SQL, Params);
        }
        public void Insert(int nSalesPackageDetailId, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool userEntry)
        {
            // Converts the caller's kind into the stored scheme id, e.g. kind 1 is stored as 4. A
            // value other than 0, 1 or 2 has no case and is stored unchanged.
            switch (nDiscountType)
            {
                case 0:
                    nDiscountType = 2;
                    break;
                case 1:
                    nDiscountType = 4;
                    break;
                case 2:
                    nDiscountType = 6;
                    break;
            }
            const string SQL = @"INSERT INTO SalesPackageDiscounts (
                                SalesPackageDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, UserEntry
                            ) VALUES (
                                ?salespackagedetailid, ?discounttype, ?discountvalue, ?discountreasonid, ?discountnote, ?userentry
                            )";
            var Params = new Dictionary<string, object>
            {
                { "?salespackagedetailid", nSalesPackageDetailId },
                { "?discounttype", nDiscountType },
                { "?discountvalue", dDiscountValue},
                { "?discountreasonid", nDiscountReasonId },
                { "?discountnote", strDiscountNote },
                { "?userentry", userEntry },
            };
            // The caches are refreshed only after the insert has run, so readers of Get see the
            // new row.
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackageDiscounts");
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
        public void InsertSalesPackageDetailId(int nSalesPackageDetailId, int nNewSalesPackageDetailId)
        {
            // Copies every discount of nSalesPackageDetailId onto nNewSalesPackageDetailId,
            // keeping scheme, value, reason, note and UserEntry. When the source has no discounts,
            // nothing is inserted. The ?newpatientchargedetailid parameter carries the new detail
            // id.
            const string SQL = @"INSERT INTO salespackagediscounts (
                        salespackagedetailid, Discountschemeid, Discountvalue, Discountreasonid, Discountnote, UserEntry)
                    SELECT
                        ?newpatientchargedetailid, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, UserEntry
                    FROM salespackagediscounts
                    WHERE salespackagedetailid = ?salespackagedetailid";
            var Params = new Dictionary<string, object>
            {
                { "?newpatientchargedetailid", nNewSalesPackageDetailId },
                { "?salespackagedetailid", nSalesPackageDetailId },
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackageDiscounts");
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
        public void InsertSalesPackageDetailId2(int nSalesPackageDetailId, int nNewSalesPackageDetailId)
        {
            // Same copy as InsertSalesPackageDetailId, but it also carries Expnumhours and
            // Integrationid. It passes NULL for salespackagediscountid so that each copy gets its
            // own key instead of the source's key.
            const string SQL = @"INSERT INTO salespackagediscounts(
                                salespackagediscountid, salespackagedetailid, Discountschemeid, Discountvalue, Discountreasonid,
                                Expnumhours, Discountnote, Integrationid, UserEntry)
                            SELECT
                                NULL, ?newsalespackagedetailid, Discountschemeid, Discountvalue, Discountreasonid,
                                Expnumhours, Discountnote, Integrationid, UserEntry
                            FROM salespackagediscounts
                            WHERE salespackagedetailid = ?salespackagedetailid";
            var Params = new Dictionary<string, object>
            {
                { "?newsalespackagedetailid", nNewSalesPackageDetailId },
                { "?salespackagedetailid", nSalesPackageDetailId },
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackageDiscounts");
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
        public void DeleteBySalesPackageDetailId(int nSalesPackageDetailId)
        {
            // Removes every discount of the detail, whether a user entered it or not.
            const string SQL = "DELETE FROM salespackagediscounts WHERE salespackagedetailid = ?salespackagedetailid";
            var Params = new Dictionary<string, object>
            {
                {"?salespackagedetailid", nSalesPackageDetailId}
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackageDiscounts");
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
        public void DeleteNotUserEntry(int nPatientChargeDetailId)
        {
            // Removes only rows whose UserEntry is false, so discounts a user entered survive. The
            // bound value is matched against SalesPackageDetailId.
            const string SQL = "DELETE FROM SalesPackageDiscounts WHERE SalesPackageDetailId = ?nPatientChargeDetailId AND NOT UserEntry";
            var Params = new Dictionary<string, object>
            {
                {"?nPatientChargeDetailId", nPatientChargeDetailId}
            };
            Client.Execute(SQL, Params);
            Client.DataSetCaching.Update("SalesPackageDiscounts");
            Client.CacheClient?.ClearCache("SalesPackageDiscounts");
        }
    }
}

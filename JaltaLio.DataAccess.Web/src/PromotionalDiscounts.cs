/*
 * Reads and writes promotional discounts and their child lists through the inherited Client. A
 * discount is written in one POST or PUT that carries its scalar fields, seven bAll flags and
 * seven id lists. After the write, the PromotionalDiscounts cache entry and child entries such as
 * PromotionalDiscountVendors are cleared when a cache client exists. Insert clears a child entry
 * only when its bAll flag is false, while Update and DeleteItems clear all seven. Besides Get, two
 * readers return DataTables filtered by patient and date or by a charge item, and neither touches
 * the cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscounts : DataAccessObject, IPromotionalDiscounts
    {
        public PromotionalDiscounts()
        {
        }

        #region IPromotionalDiscounts implementation

        /// <summary>
        /// Loads the discount data set by the same name that every write below clears.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscounts");
        }

        /// <summary>
        /// Sends the patient id and date with GET to a sub-path and returns a DataTable rather than
        /// a DataSet. This class neither caches nor clears the result.
        /// </summary>
        public DataTable GetFromActivePatientMembershipPlans(int nPatientId, DateTime dtDate)
        {
            var p = new Dictionary<string, object>()
            {
                { "nPatientId", nPatientId }, { "dtDate", dtDate }
            };
            return Client.GetDataTable("PromotionalDiscounts/GetFromActivePatientMembershipPlans", "GET", p);
        }

        /// <summary>
        /// Each bAll flag pairs with the id list of the same kind, and both are always sent. A list
        /// is passed even when its flag is true, and a null list is passed on as null. Null start
        /// or end dates stay null in the dictionary.
        /// </summary>
        public int Insert(DateTime? dtStartDate, DateTime? dtEndDate, String strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes,
                          bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories,
            List<int> lstPromDsctInvoiceTypes, 
            List<int> lstPromDsctFacilitys,
            List<int> lstPromDsctProcedures,
            List<int> lstPromDsctProducts,
            List<int> lstPromDsctVendors,
            List<int> lstPromDsctManufacturers,
            List<int> lstPromDsctProductCategories)
        {
            // Each key repeats its parameter name exactly, including the spelling
            // lstPromDsctFacilitys. Changing a key changes what Execute receives under that name.
            var p = new Dictionary<string, object>()
            {
                { "dtStartDate", dtStartDate }, { "dtEndDate", dtEndDate }, { "strName", strName }, { "nReasonDiscountId", nReasonDiscountId }, { "bMembershipOnly", bMembershipOnly }, { "nType", nType }, { "dblPercent", dblPercent }, { "dblFlat", dblFlat }, { "dblFlatEach", dblFlatEach }, { "strNotes", strNotes },
                { "bAllInvoiceTypes", bAllInvoiceTypes }, { "bAllFacilities", bAllFacilities }, { "bAllProcedures", bAllProcedures }, { "bAllProducts", bAllProducts }, { "bAllVendors", bAllVendors }, { "bAllManufacturers", bAllManufacturers }, { "bAllProductCategories", bAllProductCategories },
                { "lstPromDsctInvoiceTypes", lstPromDsctInvoiceTypes }, { "lstPromDsctFacilitys", lstPromDsctFacilitys }, { "lstPromDsctProcedures", lstPromDsctProcedures }, { "lstPromDsctProducts", lstPromDsctProducts }, { "lstPromDsctVendors", lstPromDsctVendors }, { "lstPromDsctManufacturers", lstPromDsctManufacturers }, { "lstPromDsctProductCategories", lstPromDsctProductCategories }
            };
            // Caches are touched only after Execute returns, so a failed POST leaves every entry
            // as it was.
            int result = Client.Execute<int>("PromotionalDiscounts", "POST", p);

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscounts");

            // A child entry is cleared only for a kind not marked all. For example, bAllVendors
            // true with bAllProducts false clears PromotionalDiscountProducts but leaves
            // PromotionalDiscountVendors cached. Each check also repeats the CacheClient null
            // test.
            if (!bAllInvoiceTypes && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountInvoiceTypes");

            if (!bAllFacilities && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountFacilities");

            if (!bAllProcedures && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProcedures");

            if (!bAllProducts && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProducts");

            if (!bAllVendors && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountVendors");

            if (!bAllManufacturers && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountManufacturers");

            if (!bAllProductCategories && Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProductCategories");

            // The int from Execute is returned after the clears, whatever the cache client state.
            return result;
        }

        /// <summary>
        /// Takes the same fields as Insert, with nPromotionalDiscountId first, and returns nothing.
        /// Unlike Insert, its cache clearing below does not depend on the bAll flags.
        /// </summary>
        public void Update(int nPromotionalDiscountId, DateTime? dtStartDate, DateTime? dtEndDate, String strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes, 
                           bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories,
                           List<int> lstPromDsctInvoiceTypes,
                           List<int> lstPromDsctFacilitys,
                           List<int> lstPromDsctProcedures,
                           List<int> lstPromDsctProducts,
                           List<int> lstPromDsctVendors,
                           List<int> lstPromDsctManufacturers,
                           List<int> lstPromDsctProductCategories)
        {
            // The key set is Insert's plus nPromotionalDiscountId. A field added to one method is
            // not picked up by the other.
            var p = new Dictionary<string, object>()
            {
                { "nPromotionalDiscountId", nPromotionalDiscountId }, { "dtStartDate", dtStartDate }, { "dtEndDate", dtEndDate }, { "strName", strName }, { "nReasonDiscountId", nReasonDiscountId }, { "bMembershipOnly", bMembershipOnly }, { "nType", nType }, { "dblPercent", dblPercent }, { "dblFlat", dblFlat }, { "dblFlatEach", dblFlatEach }, { "strNotes", strNotes },
                { "bAllInvoiceTypes", bAllInvoiceTypes }, { "bAllFacilities", bAllFacilities }, { "bAllProcedures", bAllProcedures }, { "bAllProducts", bAllProducts }, { "bAllVendors", bAllVendors }, { "bAllManufacturers", bAllManufacturers }, { "bAllProductCategories", bAllProductCategories },
                { "lstPromDsctInvoiceTypes", lstPromDsctInvoiceTypes }, { "lstPromDsctFacilitys", lstPromDsctFacilitys }, { "lstPromDsctProcedures", lstPromDsctProcedures }, { "lstPromDsctProducts", lstPromDsctProducts }, { "lstPromDsctVendors", lstPromDsctVendors }, { "lstPromDsctManufacturers", lstPromDsctManufacturers }, { "lstPromDsctProductCategories", lstPromDsctProductCategories }
            };
            // A throwing PUT skips every clear below, leaving the old discount and child entries
            // cached.
            Client.Execute("PromotionalDiscounts", "PUT", p);

            // The PromotionalDiscounts entry is cleared first, then the seven child entries, each
            // with its own null check.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscounts");

            // Every child cache is cleared, since a flag changing from false to true drops the
            // old child rows on the server.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountInvoiceTypes");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountFacilities");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProcedures");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProducts");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountVendors");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountManufacturers");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PromotionalDiscountProductCategories");
        }

        /// <summary>
        /// "PromotionalDiscounts" and all child caches are cleared here.
        /// </summary>
        public void DeleteItems(int nPromotionalDiscountId)
        {
            var p = new Dictionary<string, object>()
            {
                { "nPromotionalDiscountId", nPromotionalDiscountId }
            };
            // A single null check guards all eight clears, so either all are cleared or, with no
            // cache client, none are. A throwing DELETE leaves them all in place.
            Client.Execute("PromotionalDiscounts/DeleteItems", "DELETE", p);
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("PromotionalDiscounts");
                Client.CacheClient.ClearCache("PromotionalDiscountInvoiceTypes");
                Client.CacheClient.ClearCache("PromotionalDiscountFacilities");
                Client.CacheClient.ClearCache("PromotionalDiscountProcedures");
                Client.CacheClient.ClearCache("PromotionalDiscountProducts");
                Client.CacheClient.ClearCache("PromotionalDiscountVendors");
                Client.CacheClient.ClearCache("PromotionalDiscountManufacturers");
                Client.CacheClient.ClearCache("PromotionalDiscountProductCategories");
            }
        }

        /// <summary>
        /// Sends the charge item's ids, quantity, price, invoice type and facility ids, plus the id
        /// string and a DataTable, with POST rather than GET, and returns a DataTable. Nullable
        /// arguments are stored as null when absent, and strAllActivePromDiscIds is passed on
        /// without parsing.
        /// </summary>
        public DataTable GetToApplyToItem(int? nPatientChargeDetailId, int nChargeTypeId, int nProcedureProductId, int nItemIncomeFacilityId, double? dItemQuantity, double? dItemTotalPrice, int nInvoiceType, int nQuoteInvoiceIncomeFacilityId, int nQuoteInvoiceProductFacilityId, string strAllActivePromDiscIds, DataTable dtPromDiscFromPtMemPlans)
        {
            var p = new Dictionary<string, object>()
            {
                { "nPatientChargeDetailId", nPatientChargeDetailId }, { "nChargeTypeId", nChargeTypeId }, { "nProcedureProductId", nProcedureProductId }, { "nItemIncomeFacilityId", nItemIncomeFacilityId },
                { "dItemQuantity", dItemQuantity }, { "dItemTotalPrice", dItemTotalPrice }, { "nInvoiceType", nInvoiceType }, { "nQuoteInvoiceIncomeFacilityId", nQuoteInvoiceIncomeFacilityId }, { "nQuoteInvoiceProductFacilityId", nQuoteInvoiceProductFacilityId }, { "strAllActivePromDiscIds", strAllActivePromDiscIds },
                { "dtPromDiscFromPtMemPlans", dtPromDiscFromPtMemPlans }
            };
            return Client.GetDataTable("PromotionalDiscounts/GetToApplyToItem", "POST", p);
        }
        #endregion
    }
}

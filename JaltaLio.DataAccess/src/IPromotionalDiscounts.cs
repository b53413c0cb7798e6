/*
 * Declares promotional discount data access. It covers reading discounts from a patient's active
 * membership plans on a date, inserting or updating a discount together with its item lists,
 * clearing a discount's items, and finding discounts for one charged item.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPromotionalDiscounts : IDataAccessObject, IDataAccessCacheObject
    {
        DataTable GetFromActivePatientMembershipPlans(int nPatientId, DateTime dtDate);
        /// <summary>
        /// The seven bAll flags and the seven id lists come in the same order: invoice types,
        /// facilities, procedures, products, vendors, manufacturers, then product categories. Both
        /// dates are nullable.
        /// </summary>
        int Insert(DateTime? dtStartDate, DateTime? dtEndDate, String strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories, List<int> lstPromDsctInvoiceTypes, List<int> lstPromDsctFacilitys, List<int> lstPromDsctProcedures, List<int> lstPromDsctProducts, List<int> lstPromDsctVendors, List<int> lstPromDsctManufacturers, List<int> lstPromDsctProductCategories);
        /// <summary>
        /// Takes the same fields as Insert, preceded by the discount id.
        /// </summary>
        void Update(int nPromotionalDiscountId, DateTime? dtStartDate, DateTime? dtEndDate, String strName, int nReasonDiscountId, bool bMembershipOnly, int nType, double dblPercent, double dblFlat, double dblFlatEach, string strNotes, bool bAllInvoiceTypes, bool bAllFacilities, bool bAllProcedures, bool bAllProducts, bool bAllVendors, bool bAllManufacturers, bool bAllProductCategories, List<int> lstPromDsctInvoiceTypes, List<int> lstPromDsctFacilitys, List<int> lstPromDsctProcedures, List<int> lstPromDsctProducts, List<int> lstPromDsctVendors, List<int> lstPromDsctManufacturers, List<int> lstPromDsctProductCategories);
        void DeleteItems(int nPromotionalDiscountId);
        /// <summary>
        /// The charge detail id, quantity and total price are nullable. The active discount ids
        /// arrive as one string. The final DataTable parameter has the same type that
        /// GetFromActivePatientMembershipPlans returns.
        /// </summary>
        DataTable GetToApplyToItem(int? nPatientChargeDetailId, int nChargeTypeId, int nProcedureProductId, int nItemIncomeFacilityId, double? dItemQuantity, double? dItemTotalPrice, int nInvoiceType, int nQuoteInvoiceIncomeFacilityId, int nQuoteInvoiceProductFacilityId, string strAllActivePromDiscIds, DataTable dtPromDiscFromPtMemPlans);
    }
}

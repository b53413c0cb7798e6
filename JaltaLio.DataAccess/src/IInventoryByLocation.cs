/*
 * Tracks product stock per service facility. It offers list views by product or by location with
 * filters, a warnings text for a sales package, and three updates: one product, a batch
 * adjustment, and a receive.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IInventoryByLocation : IDataAccessObject
    {
        DataSet GetProductForListView(int nProductID);
        DataSet GetByLocationAndType(int nLocationId, int nTypeId, int nManufacturerId, int nCategoryId, bool bShowDisabled);
        string GetWarningsBySalesPackageId(int nSalePackageId, int nPatientBillId, int nDefaultFacilityId, int nChargeTypeProduct);
        /// <summary>
        /// On-hand and on-order are nullable doubles, so either can be passed as null. The computer
        /// and user names come in as strings.
        /// </summary>
        void Update(int ServiceFacilityId, int ProductId, double dLowStockWarning, double? dOnHandNew, double? dOnOrderNew, int AdjOnHandId, string strComputerName, string strUserName);
        /// <summary>
        /// Batch form with six lists, including two bool lists named for whether on-hand and
        /// on-order are updated. Nothing ties their lengths together, so the caller keeps each
        /// index pointing at the same product.
        /// </summary>
        void UpdateAdjust(int nServiceFacilityId, System.Collections.Generic.List<int> lstProductId, System.Collections.Generic.List<double> lstOnHandNew, System.Collections.Generic.List<double> lstOnOrderNew, System.Collections.Generic.List<int> lstAdjOnHandId, System.Collections.Generic.List<bool> lstUpdateOnHand, System.Collections.Generic.List<bool> lstUpdateOnOrder, string strComputerName, string strUserName);
        /// <summary>
        /// Takes product ids only, with no quantities.
        /// </summary>
        void UpdateRecive(int nServiceFacilityId, System.Collections.Generic.List<int> lstProductId, string strComputerName, string strUserName);
    }
}

/*
 * Declares product data access on the base data access and cache interfaces. Insert and Update
 * list the product fields in different orders, so each call must follow its own signature by
 * position. Only Insert also takes vendor and on-hand lists, plus computer and user names.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProducts : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Takes nProductID as an input while also returning an int. Each vendors tuple pairs an
        /// int with a bool, and each onhands tuple pairs an int with three doubles.
        /// </summary>
        int Insert(int nProductID, int nProductType, int nManufacturerId, string strProductName, string strStyle, bool bDisabled, bool bAllowManualDescription, bool bIncludeAwardPoints, bool bDontPrint, int nProductCategoryId, int nAwardPoints, int nRedeemPoints, string sBarcodeID, string sCatalogNumber, bool bBarcodetoPrint, int nDefaultInvLocation, bool bConsignment, double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel, int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits, int nAutoreordertypeid, string strGlCode, bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated, List<Tuple<int, bool>> vendors, List<Tuple<int, double, double, double>> onhands, string strComputerName, string strUserName);
        /// <summary>
        /// The parameter order differs from Insert. For example, nProductType comes after
        /// sCatalogNumber here, and nProductCategoryId comes third. It takes no vendor or on-hand
        /// lists.
        /// </summary>
        void Update(int nProductID, int nManufacturerId, int nProductCategoryId, string strProductName, string strStyle, int nAwardPoints, int nRedeemPoints, bool bDisabled, string sBarcodeID, string sCatalogNumber, int nProductType, bool bBarcodetoPrint, int nDefaultInvLocation, bool bConsignment, bool bAllowManualDescription, bool bIncludeAwardPoints, bool bDontPrint, double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel, int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits, int nAutoreordertypeid, string strGlCode, bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated, string strComputerName, string strUserName);
        void UpdateCoverWellPercentCharge(int nProductID, double value);
        /// <summary>
        /// Passes one bool for every product id in the list.
        /// </summary>
        void UpdateAssociatedWithCoverWell(List<int> listProducts, bool value);
    }
}

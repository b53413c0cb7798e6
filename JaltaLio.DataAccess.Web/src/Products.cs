/*
 * Reads and writes the Products resource through the inherited Client. Get loads the data set by
 * name. Insert and Update send long name-keyed parameter dictionaries with POST and PUT, and two
 * narrower updates send to sub-paths. Each write clears the Products cache entry after Execute
 * returns when a cache client exists. Insert alone, which also sends a vendors list, clears the
 * ProductVendors entry too.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web {
    public class Products : DataAccessObject, IProducts {
        public Products() {
        }
        #region IProducts implementation

        /// <summary>
        /// Loads the full Products data set by the same name that every write below clears from the
        /// cache.
        /// </summary>
        public DataSet Get() {
            return Client.GetDataSetByName("Products");
        }

        /// <summary>
        /// The vendors and onhands lists and the computer and user names go into the dictionary
        /// unchanged, alongside the scalar fields. nProductID is sent as an input even though the
        /// call also returns an int. nSalesUnits and nPurchaseUnits are doubles despite their
        /// prefix.
        /// </summary>
        public int Insert(int nProductID, int nProductType, int nManufacturerId,
                          string strProductName, string strStyle, bool bDisabled, bool bAllowManualDescription, bool bIncludeAwardPoints, bool bDontPrint, int nProductCategoryId,
                          int nAwardPoints, int nRedeemPoints, string sBarcodeID, string sCatalogNumber, bool bBarcodetoPrint, int nDefaultInvLocation, bool bConsignment,
                          double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel, int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits,
                          int nAutoreordertypeid, string strGlCode, bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated,
                          List<Tuple<int, bool>> vendors, List<Tuple<int, double, double, double>> onhands, string strComputerName, string strUserName) {
            var p = new Dictionary<string, object>()
            {
                { "nProductID", nProductID }, { "nProductType", nProductType }, { "nManufacturerId", nManufacturerId },  { "strProductName", strProductName }, { "strStyle", strStyle }, { "bDisabled", bDisabled }, { "bAllowManualDescription", bAllowManualDescription }, { "bIncludeAwardPoints", bIncludeAwardPoints }, { "bDontPrint", bDontPrint },
                    { "nProductCategoryId", nProductCategoryId }, { "nAwardPoints", nAwardPoints }, { "nRedeemPoints", nRedeemPoints }, { "sBarcodeID", sBarcodeID }, { "sCatalogNumber", sCatalogNumber }, { "bBarcodetoPrint", bBarcodetoPrint }, { "nDefaultInvLocation", nDefaultInvLocation }, { "bConsignment", bConsignment },
                    { "dClientCost", dClientCost }, { "dAvgCost", dAvgCost }, { "dLastCost", dLastCost }, { "strUnitLabel", strUnitLabel }, { "nVendorId", nVendorId }, { "nSalesUnits", nSalesUnits }, { "strSalesUnitLabel", strSalesUnitLabel }, { "nPurchaseUnits", nPurchaseUnits }, { "nAutoreordertypeid", nAutoreordertypeid }, { "strGlCode", strGlCode }, { "bDefaultTaxProduct", bDefaultTaxProduct }, { "bDefaultTaxProduct2", bDefaultTaxProduct2 },
                    { "nCreated", nCreated }, { "vendors", vendors }, { "onhands", onhands }, { "strComputerName", strComputerName }, { "strUserName", strUserName }
            };
            // If Execute throws, neither cache below is cleared. Each clear has its own null
            // check, so with no cache client both are skipped and result is still returned.
            int result = Client.Execute<int>("Products", "POST", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Products");

            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProductVendors");

            return result;
        }

        /// <summary>
        /// Update takes its parameters in a different order from Insert and sends no vendors or
        /// onhands lists, and afterwards it clears only the Products cache entry. Match arguments
        /// by name when calling it.
        /// </summary>
        public void Update(int nProductID, int nManufacturerId, int nProductCategoryId, string strProductName, string strStyle, int nAwardPoints, int nRedeemPoints,
                           bool bDisabled, string sBarcodeID, string sCatalogNumber, int nProductType, bool bBarcodetoPrint, int nDefaultInvLocation, bool bConsignment,
                           bool bAllowManualDescription, bool bIncludeAwardPoints, bool bDontPrint, double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel,
                           int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits, int nAutoreordertypeid, string strGlCode,
                           bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated, string strComputerName, string strUserName) {
            var p = new Dictionary<string, object>()
            {
                { "nProductID", nProductID }, { "nManufacturerId", nManufacturerId }, { "nProductCategoryId", nProductCategoryId }, { "strProductName", strProductName }, { "strStyle", strStyle }, { "nAwardPoints", nAwardPoints }, { "nRedeemPoints", nRedeemPoints },
                { "bDisabled", bDisabled }, { "sBarcodeID", sBarcodeID }, { "sCatalogNumber", sCatalogNumber }, { "nProductType", nProductType }, { "bBarcodetoPrint", bBarcodetoPrint }, { "nDefaultInvLocation", nDefaultInvLocation }, { "bConsignment", bConsignment },
                    { "bAllowManualDescription", bAllowManualDescription }, { "bIncludeAwardPoints", bIncludeAwardPoints }, { "bDontPrint", bDontPrint }, { "dClientCost", dClientCost }, { "dAvgCost", dAvgCost }, { "dLastCost", dLastCost }, { "strUnitLabel", strUnitLabel },
                    { "nVendorId", nVendorId }, { "nSalesUnits", nSalesUnits }, { "strSalesUnitLabel", strSalesUnitLabel }, { "nPurchaseUnits", nPurchaseUnits }, { "nAutoreordertypeid", nAutoreordertypeid }, { "strGlCode", strGlCode }, { "bDefaultTaxProduct", bDefaultTaxProduct },
                    { "bDefaultTaxProduct2", bDefaultTaxProduct2 }, { "nCreated", nCreated }, { "strComputerName", strComputerName }, { "strUserName", strUserName }
            };
            Client.Execute("Products", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Products");
        }

        /// <summary>
        /// Sends one product id and a single double to the UpdateCoverWellPercentCharge sub-path.
        /// No range check is made here, so any double, including a negative one or NaN, is passed
        /// on.
        /// </summary>
        public void UpdateCoverWellPercentCharge(int nProductID, double value) {
            var p = new Dictionary<string, object>()
            {
                { "nProductID", nProductID }, { "value", value }
            };
            Client.Execute("Products/UpdateCoverWellPercentCharge", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Products");
        }

        /// <summary>
        /// One bool is sent with the whole id list in one PUT, and the list is passed on unchanged
        /// even if empty or null. Procedures has a matching method that clears the Procedures entry
        /// instead.
        /// </summary>
        public void UpdateAssociatedWithCoverWell(List<int> listProducts, bool value) {
            var p = new Dictionary<string, object>()
            {
                { "listProducts", listProducts }, { "value", value }
            };
            Client.Execute("Products/UpdateAssociatedWithCoverWell", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("Products");
        }

        #endregion
    }
}

/*
 * Reads and writes rows of the Products table through the shared Client, which also reaches the
 * sibling tables this code touches. Reads use Client.GetDataSetByName, GetDataRow, GetValue,
 * GetList or GetDataTable with named ? parameters. Every write runs Client.Execute and then calls
 * DataSetCaching.Update and CacheClient?.ClearCache with the name "Products", the second call
 * being skipped when CacheClient is null. Insert and Update also log the product through
 * Client.ProductChanges, and Insert follows the new row with vendor and per-location stock rows.
 * Two products are found by fixed names: the gift card, created on first request, and the
 * CoverWell product, which GetAllIds and GetAllNames leave out.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the Products database table.
    /// </summary>
    public class Products : DataAccessObject, IProducts
    {
        /// <summary>
        /// Returns the data table of Products.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Products");
        }

        /// <summary>
        /// Returns the ids of enabled products (Disabled = 0), leaving out the CoverWell product,
        /// whose id is fetched first through Client.Products; the list is whatever
        /// Client.GetList&lt;int&gt; builds from the ProductId column.
        /// </summary>
        public List<int> GetAllIds()
        {
            var idShippingCharge = Client.Products.GetIdForCoverWell();
            const string query = "SELECT ProductId FROM Products WHERE Disabled = 0 AND Products.ProductId != ?productCoverWellId";
            var values = new Dictionary<string, object>
            {
                { "?productCoverWellId", idShippingCharge }
            };
            return Client.GetList<int>(query, values);
        }

        /// <summary>
        /// Returns ProductId and ProductName of enabled products other than the CoverWell one,
        /// optionally narrowed to names that contain the filter text.
        /// </summary>
        public DataTable GetAllNames(string filter)
        {
            var idShippingCharge = Client.Products.GetIdForCoverWell();
            var query = @"
                SELECT ProductId, ProductName 
                FROM Products 
                WHERE Disabled = 0
                AND Products.ProductId != ?productCoverWellId";
            // A null or empty filter adds no name condition, so every enabled product except
            // CoverWell comes back; any other text is matched as a substring, e.g. "gel" becomes
            // LIKE '%gel%', and any % or _ typed in the filter act as LIKE wildcards too.
            if (filter != null && filter.Length > 0)
            {
                query += @"
                  AND ProductName LIKE ?filter
                ";
            }
            // ?filter is bound in both cases; when the LIKE clause was not appended, the query has
            // no ?filter placeholder to receive it, and a null filter concatenates to "%%".
            var values = new Dictionary<string, object>
            {
                { "?filter", "%" + filter + "%" },
                { "?productCoverWellId", idShippingCharge }
            };
            return Client.GetDataTable(query, values);
        }

        /// <summary>
        /// Fetches every column of one product by id through Client.GetDataRow; GetApplicableTaxes
        /// calls GetById through Client.Products and reads DefaultTaxProduct and DefaultTaxProduct2
        /// from the row.
        /// </summary>
        public DataRow GetById(int id)
        {
            const string query = @"SELECT * 
                            FROM Products
                            WHERE ProductId = ?Id";
            var values = new Dictionary<string, object>
            {
                { "?Id", id }
            };
            return Client.GetDataRow(query, values);
        }

        /// <summary>
        /// Same id lookup as GetById, but it returns only ClientCost, LastCost and ProductName.
        /// </summary>
        public DataRow GetToAddOnInvoiceById(int id)
        {
            const string query = @"SELECT ClientCost, LastCost, ProductName 
                            FROM Products
                            WHERE ProductId = ?Id";
            var values = new Dictionary<string, object>
            {
                { "?Id", id }
            };
            return Client.GetDataRow(query, values);
        }

        /// <summary>
        /// Finds the product named "Gift Card" with ProductType 0 and, when the lookup yields 0,
        /// creates it and returns the new key, so callers get a non-zero id after the first call.
        /// </summary>
        public int GetIdForGiftCard()
        {
            const string query = @"SELECT ProductId FROM products WHERE ProductName = ?ProductName AND ProductType = ?ProductType";
            var values = new Dictionary<string, object>
            {
                { "?ProductName", "Gift Card" },
                { "?ProductType", 0 },
            };
            var giftCardId = Client.GetValue<int>(query, values);
            // The new row has ProductType 0 and the same name, so later lookups match it. Its
            // flags are Disabled true and IncludeAwardPoints true, so GetAllIds and GetAllNames
            // skip it. It has zero costs and points, empty text fields and no vendors or stock,
            // because both lists are null. The change log gets nCreated 0 and empty computer and
            // user names.
            if (giftCardId == 0)
            {
                giftCardId = Insert(0, 0, 0, "Gift Card", "", true, false, true, false, 0, 0, 0,
                    "", "", false, 0, false, 0, 0, 0, "", 0, 0, "", 0, 0, "",
                    false, false, 0, null, null, "", "");
            }

            return giftCardId;
        }

        /// <summary>
        /// Returns the ManufacturerId column of one product through Client.GetValue&lt;int&gt;.
        /// </summary>
        public int GetManufacturerIdById(int id)
        {
            string query = "SELECT ManufacturerId FROM products WHERE ProductId = ?ProductId";
            var values = new Dictionary<string, object>
            {
                { "?ProductId", id },
            };
            return Client.GetValue<int>(query, values);
        }

        /// <summary>
        /// Decides whether tax 1 and tax 2 apply to a product sold at a given service facility and
        /// writes the answers to bTax1 and bTax2.
        /// </summary>
        public void GetApplicableTaxes(int nProductId, int nServiceFacilityId, out bool bTax1, out bool bTax2)
        {
            // Both outputs start false, which is also the result when no product row is found.
            bTax1 = false;
            bTax2 = false;
            DataRow drProduct = Client.Products.GetById(nProductId);
            if (drProduct != null)
            {
                bool bUssingCustomTaxMaping = false;
                bool bMap1 = false;
                bool bMap2 = false;

                // A facility id of 0 or less skips the facility lookup, so only the product-only
                // rule below applies.
                if (nServiceFacilityId > 0)
                {
                    DataRow drFacility = Client.ServiceFacilities.GetById(nServiceFacilityId);
                    if (drFacility != null)
                    {
                        // Custom mapping is on when either facility tax type is above 0; each bMap
                        // flag needs both that slot's facility DefaultTaxProduct flag and a
                        // positive tax type in the same slot.
                        if (Convert.ToInt32(drFacility["ProductTaxType1"]) > 0 || Convert.ToInt32(drFacility["ProductTaxType2"]) > 0)
                        {
                            bUssingCustomTaxMaping = true;
                        }
                        bMap1 = Convert.ToBoolean(drFacility["DefaultTaxProduct1"]) && Convert.ToInt32(drFacility["ProductTaxType1"]) > 0;
                        bMap2 = Convert.ToBoolean(drFacility["DefaultTaxProduct2"]) && Convert.ToInt32(drFacility["ProductTaxType2"]) > 0;
                    }
                }

                // Example: a facility with ProductTaxType1 = 2, ProductTaxType2 = 0 and
                // DefaultTaxProduct1 true gives bMap1 true and bMap2 false, so bTax1 is true and
                // bTax2 follows the product's DefaultTaxProduct2. Without custom mapping, only the
                // product's DefaultTaxProduct counts and tax 2 stays off, whatever
                // DefaultTaxProduct2 holds.
                if (bUssingCustomTaxMaping)
                {
                    bTax1 = bMap1 || Convert.ToBoolean(drProduct["DefaultTaxProduct"]);
                    bTax2 = bMap2 || Convert.ToBoolean(drProduct["DefaultTaxProduct2"]);
                }
                else
                {
                    bTax1 = Convert.ToBoolean(drProduct["DefaultTaxProduct"]);
                    bTax2 = false;
                }
            }
        }

        /// <summary>
        /// Add new product record to database, and return its newly generated key
        /// </summary>
        /// <param name="nProductID">Key or primary ID of various records in the database.</param>
        public int Insert(int nProductID, int nProductType, int nManufacturerId, string strProductName, string strStyle, 
                bool bDisabled, bool bAllowManualDescription, bool bIncludeAwardPoints, bool bDontPrint, int nProductCategoryId, 
                int nAwardPoints, int nRedeemPoints, string sBarcodeID, string sCatalogNumber, bool bBarcodetoPrint,
                int nDefaultInvLocation, bool bConsignment, double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel,
                int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits, int nAutoreordertypeid, string strGlCode,
                bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated, List<Tuple<int,bool>> vendors, List<Tuple<int, double, double, double>> onhands, 
                string strComputerName, string strUserName)
        {
            // The column list and the VALUES list pair up by position, so a new column must go at
            // the same place in both and get a matching dictionary key; ProductId is not listed,
            // so the key comes from the database.
            const string query = @"INSERT INTO Products (ProductType, ManufacturerId, ProductName, Style, Disabled, ProductCategoryId, AwardPoints, RedeemPoints, BarcodeID, Catalog, BarcodetoPrint,
                                                DefaultInvLocation, Consignment, IncludeAwardPoints, AllowManualDescription, dontprint, GlCode, DefaultTaxProduct, DefaultTaxProduct2, ClientCost, AvgCost, LastCost,
                                                UnitLabel, SalesUnits, SalesUnitLabel, PurchaseUnits, Autoreordertypeid) 
                                        VALUES (?producttype,?manufacturerid,?productname,?style,?disabled, ?productcategoryid, ?awardpoints, ?redeempoints, ?barcodeid, ?catalognumber, ?barcodetoprint, 
                                                ?defaultinvlocation, ?Consignment, ?bIncludeAwardPoints, ?bAllowManualPricing, ?bDontPrint, ?strGlCode, ?bDefaultTaxProduct, ?bDefaultTaxProduct2, ?clientcost, ?avgcost, ?lastcost,
                                                ?unitlabel, ?salesunits, ?salesunitlabel, ?purchaseunits, ?autoreordertypeid)";
            // Keys pair with placeholders by name, so their order here need not follow the column
            // list.
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?productid", nProductID },
                { "?producttype", nProductType },
                { "?manufacturerid", nManufacturerId },
                { "?productname", strProductName },
                { "?style", strStyle },
                { "?disabled", bDisabled },
                { "?bAllowManualPricing", bAllowManualDescription },
                { "?bIncludeAwardPoints", bIncludeAwardPoints },
                { "?bDontPrint", bDontPrint },
                { "?productcategoryid", nProductCategoryId },
                { "?awardpoints", nAwardPoints },
                { "?redeempoints", nRedeemPoints },
                { "?barcodeid", sBarcodeID },
                { "?catalognumber", sCatalogNumber },
                { "?barcodetoprint", bBarcodetoPrint },
                { "?defaultinvlocation", nDefaultInvLocation },
                { "?Consignment", bConsignment },
                { "?clientcost", dClientCost },
                { "?avgcost", dAvgCost },
                { "?lastcost", dLastCost },
                { "?unitlabel", strUnitLabel },
                { "?salesunits", nSalesUnits },
                { "?salesunitlabel", strSalesUnitLabel },
                { "?purchaseunits", nPurchaseUnits },
                { "?Autoreordertypeid", nAutoreordertypeid },
                { "?strGlCode", strGlCode },
                { "?bDefaultTaxProduct", bDefaultTaxProduct },
                { "?bDefaultTaxProduct2", bDefaultTaxProduct2 }
            };
            // The value Client.Execute returns is taken as the new product's key and passed to
            // every follow-up write below, so those writes must run after this line.
            int nKey = Client.Execute(query, values);
            // Logs the creation in ProductChanges with nCreated and the computer and user names.
            Client.ProductChanges.Insert(nKey, nCreated, strComputerName, strUserName);

            // Each vendor tuple is (recipient id, default flag). ProductVendors.Insert deletes any
            // row for the same product and recipient before inserting, so a recipient listed twice
            // ends with one row holding the later flag.
            if (vendors != null)
            {
                foreach (var vendor in vendors)
                {
                    Client.ProductVendors.Insert(nKey, vendor.Item1, vendor.Item2);
                }
            }

            // Each onhand tuple goes to InventoryByLocation.Update as Item1, the new key, Item4,
            // Item2, Item3 and 0, in that order, plus the computer and user names; a null list
            // writes no stock at all.
            if (onhands != null)
            {
                foreach (var onhand in onhands)
                {
                    Client.InventoryByLocation.Update(onhand.Item1, nKey, onhand.Item4, onhand.Item2, onhand.Item3, 0, strComputerName, strUserName);
                }
            }
            // The Products cache calls come last, after the vendor and stock writes;
            // ProductVendors.Insert has already refreshed its own table for each vendor.
            Client.DataSetCaching.Update("Products");
            Client.CacheClient?.ClearCache("Products");
            return nKey;
        }

        /// <summary>
        /// Modify the specific product record in the database.
        /// </summary>
        /// <param name="nProductID">Key or primary ID of various records in the database.</param>
        public void Update(int nProductID, int nManufacturerId, int nProductCategoryId, string strProductName, string strStyle,
                int nAwardPoints, int nRedeemPoints, bool bDisabled, string sBarcodeID, string sCatalogNumber, int nProductType, 
                bool bBarcodetoPrint, int nDefaultInvLocation, bool bConsignment, bool bAllowManualDescription, bool bIncludeAwardPoints,
                bool bDontPrint, double dClientCost, double dAvgCost, double dLastCost, string strUnitLabel,
                int nVendorId, double nSalesUnits, string strSalesUnitLabel, double nPurchaseUnits, int nAutoreordertypeid, 
                string strGlCode, bool bDefaultTaxProduct, bool bDefaultTaxProduct2, int nCreated, string strComputerName, string strUserName)
        {
            // Every listed column is rewritten at once, so callers must pass current values for
            // fields they do not mean to change; vendor and per-location stock rows are not
            // touched here.
            const string query = @"UPDATE Products 
                            SET ManufacturerId=?manufacturerid, 
                                ProductCategoryId=?productcategoryid, 
                                ProductName=?productname, Style=?style, 
                                AwardPoints=?awardpoints, 
                                RedeemPoints=?redeempoints, 
                                Disabled=?disabled, 
                                BarcodeID = ?barcodeid, 
                                Catalog = ?catalognumber, 
                                ProductType = ?producttype, 
                                BarcodetoPrint = ?barcodetoprint, 
                                DefaultInvLocation = ?defaultinvlocation, 
                                Consignment = ?Consignment,
                                IncludeAwardPoints = ?bIncludeAwardPoints,
                                AllowManualDescription = ?bAllowManualPricing,
                                dontprint = ?bDontPrint,
                                GlCode = ?strGlCode, 
                                DefaultTaxProduct = ?bDefaultTaxProduct, 
                                DefaultTaxProduct2 = ?bDefaultTaxProduct2, 
                                ClientCost = ?clientcost, 
                                AvgCost = ?avgcost, 
                                LastCost = ?lastcost,    
                                UnitLabel = ?unitlabel, 
                                SalesUnits = ?salesunits, 
                                SalesUnitLabel = ?salesunitlabel, 
                                PurchaseUnits = ?purchaseunits, 
                                Autoreordertypeid = ?autoreordertypeid
                           WHERE ProductId=?productid";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?manufacturerid", nManufacturerId },
                { "?productcategoryid", nProductCategoryId },
                { "?productname", strProductName },
                { "?style", strStyle },
                { "?awardpoints", nAwardPoints },
                { "?redeempoints", nRedeemPoints },
                { "?disabled", bDisabled },
                { "?productid", nProductID },
                { "?barcodeid", sBarcodeID },
                { "?catalognumber", sCatalogNumber },
                { "?producttype", nProductType },
                { "?barcodetoprint", bBarcodetoPrint },
                { "?defaultinvlocation", nDefaultInvLocation },
                { "?Consignment", bConsignment },
                { "?bIncludeAwardPoints", bIncludeAwardPoints },
                { "?bAllowManualPricing", bAllowManualDescription },
                { "?bDontPrint", bDontPrint },
                { "?clientcost", dClientCost },
                { "?avgcost", dAvgCost },
                { "?lastcost", dLastCost },
                { "?unitlabel", strUnitLabel },
                { "?salesunits", nSalesUnits },
                { "?salesunitlabel", strSalesUnitLabel },
                { "?purchaseunits", nPurchaseUnits },
                { "?Autoreordertypeid", nAutoreordertypeid },
                { "?strGlCode", strGlCode },
                { "?bDefaultTaxProduct", bDefaultTaxProduct },
                { "?bDefaultTaxProduct2", bDefaultTaxProduct2 }
            };
            // An id that matches no row changes nothing in Products, but the change log entry and
            // the cache calls still run.
            Client.Execute(query, values);
            Client.ProductChanges.Insert(nProductID, nCreated, strComputerName, strUserName);
            Client.DataSetCaching.Update("Products");
            Client.CacheClient?.ClearCache("Products");
        }

        /// <summary>
        /// Modify the specific product record in the database.
        /// </summary>
        /// <param name="nProductID">Key or primary ID of various records in the database.</param>
        public void UpdateCoverWellPercentCharge(int nProductID, double value)
        {
            // Changes only CoverWellPercentCharge by id and, unlike Update, adds no ProductChanges
            // entry; GetCoverWellPercentCharge reads the column back by product name instead.
            const string query = @"UPDATE Products 
                            SET CoverWellPercentCharge=?CoverWellPercentCharge
                           WHERE ProductId=?productid";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?CoverWellPercentCharge", value },
                { "?productid", nProductID }                
            };
            Client.Execute(query, values);            
            Client.DataSetCaching.Update("Products");
            Client.CacheClient?.ClearCache("Products");
        }

        /// <summary>
        /// Modify the specified product records in the database.
        /// </summary>
        public void UpdateAssociatedWithCoverWell(List<int> listProducts, bool value)
        {
            // Sets AssociatedWithCoverWell on every product id in the list with one statement; the
            // list is bound under the ??productid key inside IN (...), unlike the single-value ?
            // placeholders elsewhere, and Client.Execute expands it.
            const string query = @"UPDATE Products 
                            SET AssociatedWithCoverWell=?AssociatedWithCoverWell
                           WHERE ProductId in (??productid)";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?AssociatedWithCoverWell", value },
                { "??productid", listProducts }
            };
            Client.Execute(query, values);
            Client.DataSetCaching.Update("Products");
            Client.CacheClient?.ClearCache("Products");
        }

        /// <summary>
        /// Reads one product's AssociatedWithCoverWell flag as a bool through
        /// Client.GetValue&lt;bool&gt;.
        /// </summary>
        public bool IsAssociatedWithCoverWell(int id)
        {
            const string query = "SELECT AssociatedWithCoverWell FROM Products WHERE ProductId = ?ProductId";
            var values = new Dictionary<string, object>
            {
                { "?ProductId", id },
            };
            return Client.GetValue<bool>(query, values);
        }

        /// <summary>
        /// Looks up the CoverWell product's id by exact product name only, with no ProductType
        /// check unlike GetIdForGiftCard; GetAllIds and GetAllNames use it to leave that product
        /// out.
        /// </summary>
        public int GetIdForCoverWell()
        {
            const string query = @"SELECT ProductId FROM products WHERE ProductName = ?ProductName";
            var values = new Dictionary<string, object>
            {
                { "?ProductName", "CoverWell by InjectSure Protection" },
            };
            return Client.GetValue<int>(query, values);
        }

        /// <summary>
        /// Returns the whole CoverWell product row, matched by the same fixed name as
        /// GetIdForCoverWell.
        /// </summary>
        public DataRow GetCoverWellProduct()
        {
            const string query = @"SELECT * FROM products WHERE ProductName = ?ProductName";
            var values = new Dictionary<string, object>
            {
                { "?ProductName", "CoverWell by InjectSure Protection" },
            };
            return Client.GetDataRow(query, values);
        }

        /// <summary>
        /// Returns CoverWellPercentCharge from the row matched by the fixed CoverWell name, through
        /// Client.GetValue&lt;double&gt;.
        /// </summary>
        public double GetCoverWellPercentCharge()
        {
            string query = "SELECT CoverWellPercentCharge FROM products WHERE ProductName = ?ProductName";
            var values = new Dictionary<string, object>
            {
                { "?ProductName", "CoverWell by InjectSure Protection" },
            };
            return Client.GetValue<double>(query, values);
        }
    }
}

/*
 * Reads and writes per-location stock rows, each keyed by a service facility and a product and
 * holding on-hand, on-order and low-stock-warning values. Read methods return a data set or one
 * row, and the warning methods subtract a pending quantity from on-hand and compare the result to
 * the low-stock threshold to build message text. The public update methods first make sure a row
 * exists, then write the new value and log an inventory adjustment and a product change through
 * other Client tables. Every row lookup goes through GetByServiceFacilityIdAndProductId, so a
 * single update can query the same row more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {

    /// <summary>Class providing data access operations for InventoryByLocation.</summary>
    public class InventoryByLocation : DataAccessObject, IInventoryByLocation {

        /// <summary>Get a list of Products based on given criteria to populate list view</summary>
        /// <returns>Dataset</returns>
        public DataSet GetProductForListView(int nProductID) {
            // Returns one row per facility that stocks the product, with the facility name from
            // the join, and leaves out facilities marked disabled.
            var sSql =
                @"SELECT ibl.Servicefacilityid,
                                s.name,
                                ibl.onhand,
                                ibl.onorder,
                                ibl.lowstockwarning,
                                ibl.autoreorderlevel,
                                ibl.autoreorderquantity
                           FROM inventorybylocation ibl 
                           JOIN servicefacilities s ON ibl.servicefacilityid = s.servicefacilityid 
                           WHERE ibl.ProductID = ?productid AND s.Disabled = 0";
            var parms = new Dictionary<string, object> { { "?productid", nProductID } };
            return this.Client.GetDataSet(sSql, parms);
        }


        /// <summary>
        /// Gets the products with their inventory, filtered by location, type, manufacturer and category.
        /// </summary>
        /// <param name="nLocationId">The location identifier.</param>
        /// <param name="nTypeId">The type identifier.</param>
        /// <param name="nManufacturerId">The manufacturer identifier.</param>
        /// <param name="nCategoryId">The category identifier.</param>
        /// <param name="bShowDisabled">if set to <c>true</c> disabled products are included.</param>
        /// <returns></returns>
        public DataSet GetByLocationAndType(int nLocationId, int nTypeId, int nManufacturerId, int nCategoryId, bool bShowDisabled) {
            // The base query ends in WHERE 1 = 1 so that each optional filter below can be
            // appended as " AND ..." without tracking which condition comes first.
            var sSql =@"
                SELECT
                    products.productid, products.productname,
                    products.BarcodeID,
                    products.lastcost, products.clientcost,
                    inventorybylocation.LowStockWarning,
                    inventorybylocation.OnHand,
                    inventorybylocation.OnOrder
                FROM products
                    INNER JOIN inventorybylocation ON(products.ProductId = inventorybylocation.ProductId)
                WHERE 1 = 1 
                ";

            // An id of zero or less means no filter on that field. For example, nLocationId 0 with
            // nTypeId 3 returns type-3 products at every location, one row per location row.
            if (nLocationId > 0) {
                sSql += " AND inventorybylocation.ServiceFacilityId = ?locationid";
            }

            if (nTypeId > 0) {
                sSql += " AND products.ProductType = ?typeid";
            }

            if (nManufacturerId > 0) {
                sSql += " AND products.ManufacturerId = ?manufacturerid";
            }

            if (nCategoryId > 0) {
                sSql += " AND products.ProductCategoryId = ?categoryid";
            }

            // Disabled products are excluded unless bShowDisabled is true.
            if (! bShowDisabled) {
                sSql += " AND products.Disabled = 0";
            }

            // All four values are supplied whether or not their filter was appended to the SQL
            // above.
            var parms = new Dictionary<string, object> {
                { "?locationid", nLocationId },
                { "?typeid", nTypeId },
                { "?manufacturerid", nManufacturerId },
                { "?categoryid", nCategoryId }
            };
            return this.Client.GetDataSet(sSql, parms);
        }

        /// <summary>
        /// Gets the by service facility identifier and product identifier.
        /// </summary>
        /// <param name="ServiceFacilityId">The service facility identifier.</param>
        /// <param name="ProductId">The product identifier.</param>
        /// <returns></returns>
        public DataRow GetByServiceFacilityIdAndProductId(int ServiceFacilityId, int ProductId) {
            // Callers treat a null result as "no inventory row for this facility and product". The
            // existence check, the on-hand and on-order readers and both warning methods rely on
            // that null.
            var sSql = "SELECT * FROM InventoryByLocation WHERE ServiceFacilityId = ?ServiceFacilityId AND ProductId = ?ProductId";
            var parms = new Dictionary<string, object> { { "?ServiceFacilityId", ServiceFacilityId }, { "?ProductId", ProductId } };
            return Client.GetDataRow(sSql, parms);
        }

        /// <summary>
        /// Builds one text line per product item of a sales package and joins them with newlines;
        /// an empty string means nothing to warn about. Items without a facility use the default
        /// facility. When a bill id is given, the quantity already charged on that bill is added. A
        /// line is written when the product has no row at that facility, or when on-hand minus the
        /// total quantity would be at or below the low-stock warning.
        /// </summary>
        public string GetWarningsBySalesPackageId(int nSalePackageId, int nPatientBillId, int nDefaultFacilityId, int nChargeTypeProduct) {
            var strWarnings = "";
            // The default facility name is looked up once, before the loop, because any item
            // without its own facility takes it.
            var strDefaultFacilityName = this.Client.ServiceFacilities.GetNameById(nDefaultFacilityId);

            var dsProduct = this.Client.SalesPackageDetails.GetBySalesPackageId(nSalePackageId, nChargeTypeProduct);
            // A null data set or one with no tables yields an empty string.
            if (dsProduct != null && dsProduct.Tables.Count > 0) {
                foreach (DataRow row in dsProduct.Tables[0].Rows) {
                    var nProductId = Convert.ToInt32(row["ProcedureProductId"]);
                    var nFacilityId = Convert.ToInt32(row["Incomefacilityid"]);
                    var strProductName = Convert.ToString(row["ProductName"]);
                    var strFacilityName = Convert.ToString(row["FacilityName"]);
                    var dQuantity = Convert.ToDouble(row["Quantity"]);

                    // A facility id below 1 means the item names no facility, so both the id and
                    // the name in the message switch to the default.
                    if (nFacilityId < 1) {
                        nFacilityId = nDefaultFacilityId;
                        strFacilityName = strDefaultFacilityName;
                    }

                    // Only when the package is tied to a bill is the quantity already on that bill
                    // for this product and facility added, so the check covers both.
                    if (nPatientBillId > 0) {
                        dQuantity += this.Client.PatientChargeDetail.GetQuantityByProductIdAndFacilityId(nPatientBillId, nProductId, nFacilityId, nDefaultFacilityId, 0);
                    }

                    var dr = GetByServiceFacilityIdAndProductId(nFacilityId, nProductId);
                    if (dr == null) {
                        strWarnings += "Product '" + strProductName + "' does not keep inventory at '" + strFacilityName + "' location.\n";
                    }
                    else {
                        // Example: OnHand 10, package quantity 3 and 2 already billed give
                        // dQuantity 5 and a new on-hand of 5. With LowStockWarning 5 a line is
                        // written, because the test is at-or-below.
                        var dNewOnHand = Convert.ToDouble(dr["OnHand"]) - dQuantity;
                        var dLowStockWarning = Convert.ToDouble(dr["LowStockWarning"]);

                        if (dNewOnHand <= dLowStockWarning) {
                            strWarnings += "Quantity on hand for " + strProductName + " in " + strFacilityName + " location will be " + dNewOnHand + " after locking this invoice.\n";
                        }
                    }
                }
            }

            return strWarnings;
        }

        /// <summary>
        /// Single-product version of the package check, returning at most one message.
        /// nCurrentPatientChargeDetailId is passed through to the bill-quantity lookup. A facility
        /// id below 1 falls back to the default facility.
        /// </summary>
        public string GetWarningsByProductId(int nProductId, int nFacilityId, int nDefaultFacilityId, double dQuantity, int nPatientBillId, int nCurrentPatientChargeDetailId) {
            var strWarnings = "";

            if (nFacilityId < 1) {
                nFacilityId = nDefaultFacilityId;
            }

            if (nPatientBillId > 0) {
                dQuantity += this.Client.PatientChargeDetail.GetQuantityByProductIdAndFacilityId(nPatientBillId, nProductId, nFacilityId, nDefaultFacilityId, nCurrentPatientChargeDetailId);
            }

            var dr = GetByServiceFacilityIdAndProductId(nFacilityId, nProductId);

            if (dr == null) {
                strWarnings += "Selected product does not keep inventory at selected location.";
            }
            else {
                var dNewOnHand = Convert.ToDouble(dr["OnHand"]) - dQuantity;
                var dLowStockWarning = Convert.ToDouble(dr["LowStockWarning"]);

                if (dNewOnHand <= dLowStockWarning) {
                    // The invoice type only chooses the wording: types 1 and 2 speak of receiving
                    // the product, and any other type speaks of locking the invoice.
                    var invoiceType = this.Client.PatientBills.GetInvoiceTypeById(nPatientBillId);

                    if (invoiceType == 1 || invoiceType == 2) {
                        strWarnings += "Quantity on hand for will be " + dNewOnHand + " after the product is received.";
                    }
                    else {
                        strWarnings += "Quantity on hand for will be " + dNewOnHand + " after locking this invoice.";
                    }
                }
            }

            return strWarnings;
        }

        /// <summary>
        /// Always writes the low-stock threshold, inserting the row if it is missing. Only for a
        /// facility id above zero does it also apply the optional new on-hand and on-order values.
        /// When no reason id above zero is given, the id returned by InsertIfNeeded for "Initial On
        /// Hand" is used.
        /// </summary>
        public void Update(int ServiceFacilityId, int ProductId, double dLowStockWarning, double? dOnHandNew, double? dOnOrderNew, int AdjOnHandId, string strComputerName, string strUserName) {
            if (AdjOnHandId <= 0) {
                AdjOnHandId = this.Client.AdjOnHandReasons.InsertIfNeeded("Initial On Hand", false, true);
            }

            // With a facility id of zero or less, only the threshold is written and dOnHandNew and
            // dOnOrderNew are ignored.
            if (ServiceFacilityId > 0) {
                insertOrUpdate(ServiceFacilityId, ProductId, dLowStockWarning);

                if (dOnHandNew != null) {
                    this.Client.InventoryByLocation.UpdateOnHand(ServiceFacilityId, ProductId, (double)dOnHandNew, AdjOnHandId, strComputerName, strUserName);
                }

                if (dOnOrderNew != null) {
                    this.Client.InventoryByLocation.UpdateOnOrder(ServiceFacilityId, ProductId, (double)dOnOrderNew, strComputerName, strUserName);
                }
            }
            else {
                insertOrUpdate(ServiceFacilityId, ProductId, dLowStockWarning);
            }
        }

        /// <summary>
        /// Applies per-product adjustments at one facility from parallel lists indexed by position.
        /// Every list except lstAdjOnHandId must have at least as many entries as lstProductId. A
        /// null lstAdjOnHandId gives every product the "Inventory Received" reason id. Otherwise
        /// each entry above -1 is used as given, and an entry of -1 or less keeps the value -1.
        /// Example: [5, -1] gives the first product 5 and the second -1.
        /// </summary>
        public void UpdateAdjust(int nServiceFacilityId, List<int> lstProductId, List<double> lstOnHandNew, List<double> lstOnOrderNew, List<int> lstAdjOnHandId,List<bool> lstUpdateOnHand, List<bool> lstUpdateOnOrder, string strComputerName, string strUserName) {
            // Marker value that stands for "no per-row reason id".
            const int nGlobalAdjOnHandId = -1;
            var nAdjOnHandId = nGlobalAdjOnHandId;

            if (lstAdjOnHandId == null) {
                nAdjOnHandId = this.Client.AdjOnHandReasons.InsertIfNeeded("Inventory Received", false, true);
            }

            for (var i = 0; i <= lstProductId.Count() - 1; i++) {
                var nProductId = lstProductId[i];
                var dOnHandNew = lstOnHandNew[i];
                var dOnOrderNew = lstOnOrderNew[i];
                // The null test must come first, because indexing a null list would throw.
                var adjOnHandId = (lstAdjOnHandId != null && lstAdjOnHandId[i] > nGlobalAdjOnHandId) ? lstAdjOnHandId[i] : nAdjOnHandId;
                var bUpdateOnHand = lstUpdateOnHand[i];
                var bUpdateOnOrder = lstUpdateOnOrder[i];

                if (bUpdateOnHand) {
                    UpdateOnHand(nServiceFacilityId, nProductId, dOnHandNew, adjOnHandId, strComputerName, strUserName);
                }

                if (bUpdateOnOrder) {
                    UpdateOnOrder(nServiceFacilityId, nProductId, dOnOrderNew, strComputerName, strUserName);
                }
            }
        }

        /// <summary>
        /// For each product, moves the on-order amount into on-hand and zeroes on-order, logging
        /// both changes. Example: OnHand 4 and OnOrder 6 become OnHand 10 and OnOrder 0, logged
        /// under the "Inventory Received" reason. A product with no row reads as 0 and 0, so a row
        /// is inserted with on-hand 0.
        /// </summary>
        public void UpdateRecive(int nServiceFacilityId, List<int> lstProductId, string strComputerName, string strUserName) {
            var nAdjOnHandId = this.Client.AdjOnHandReasons.InsertIfNeeded("Inventory Received", false, true);

            foreach(var nProductId in lstProductId) {
                var dOnHand = getOnHandByServicefacilityIdAndProductId(nServiceFacilityId, nProductId);
                var dOnOrder = getOnOrderByServicefacilityIdAndProductId(nServiceFacilityId, nProductId);
                // Both values must be read before on-order is zeroed below, or the received amount
                // would be lost.
                var dOnHandNew = dOnHand + dOnOrder;

                UpdateOnHand(nServiceFacilityId, nProductId, dOnHandNew, nAdjOnHandId, strComputerName, strUserName);
                UpdateOnOrder(nServiceFacilityId, nProductId, 0, strComputerName, strUserName);
            }
        }

        /// <summary>
        /// Sets on-hand to an absolute value and logs the difference from the old value as the
        /// adjustment. Example: OnHand 12 set to 9 logs -3. A row inserted here starts with a
        /// low-stock warning of 0.
        /// </summary>
        public void UpdateOnHand(int ServiceFacilityId, int ProductId, double dOnHandNew, int AdjOnHandId, string strComputerName, string strUserName) {

            // The private reader returns 0.0 rather than null for a missing row, so existence is
            // checked separately and a missing row is inserted here.
            double? OnHand = getOnHandByServicefacilityIdAndProductId(ServiceFacilityId, ProductId);

            if (!existsByServicefacilityIdAndProductId(ServiceFacilityId, ProductId)) {
                insert(ServiceFacilityId, ProductId, 0.0);
                OnHand = 0.0;
            }

            // The difference is taken before updateOnHand overwrites the stored value.
            var dOnHandQuantity = dOnHandNew - (double)OnHand;
            updateOnHand(ServiceFacilityId, ProductId, dOnHandNew, AdjOnHandId);

            this.Client.InventoryAdjustments.Insert(ServiceFacilityId, ProductId, dOnHandQuantity, AdjOnHandId);
            this.Client.ProductChanges.Insert(ProductId, 0, strComputerName, strUserName);
        }

        /// <summary>
        /// Relative version of UpdateOnHand: dQuantity is added to the current on-hand, and that
        /// same dQuantity is logged as the adjustment. Example: OnHand 7 with dQuantity -2 stores 5
        /// and logs -2. A missing row counts as 0.
        /// </summary>
        public void UpdateQuantity(int ServiceFacilityId, int ProductId, double dQuantity, int AdjOnHandId, string strComputerName, string strUserName) {

            double? OnHand = getOnHandByServicefacilityIdAndProductId(ServiceFacilityId, ProductId);

            if (!existsByServicefacilityIdAndProductId(ServiceFacilityId, ProductId)) {
                insert(ServiceFacilityId, ProductId, 0.0);
                OnHand = 0.0;
            }

            var dOnHandNew = (double)OnHand + dQuantity;

            updateOnHand(ServiceFacilityId, ProductId, dOnHandNew, AdjOnHandId);

            this.Client.InventoryAdjustments.Insert(ServiceFacilityId, ProductId, dQuantity, AdjOnHandId);
            this.Client.ProductChanges.Insert(ProductId, 0, strComputerName, strUserName);
        }


        /// <summary>
        /// Sets on-order to an absolute value. Unlike on-hand, the log entry gets the old and new
        /// values rather than a difference. The old value is 0 when the row had to be inserted.
        /// </summary>
        public void UpdateOnOrder(int ServiceFacilityId, int ProductId, double dOnOrderNew, string strComputerName, string strUserName) {

            double? OnOrder = getOnOrderByServicefacilityIdAndProductId(ServiceFacilityId, ProductId);

            if (!existsByServicefacilityIdAndProductId(ServiceFacilityId, ProductId)) {
                insert(ServiceFacilityId, ProductId, 0.0);
                OnOrder = 0.0;
            }

            updateOnOrder(ServiceFacilityId, ProductId, dOnOrderNew);

            this.Client.InventoryAdjustments.InsertOnOrder(ServiceFacilityId, ProductId, (double)OnOrder, dOnOrderNew);
            this.Client.ProductChanges.Insert(ProductId, 0, strComputerName, strUserName);
        }

        /// <summary>
        /// Copies the current OnHand, OnOrder and reason id into the Last* columns of every
        /// facility row of the product, keeping a before-value for later comparison.
        /// </summary>
        public void UpdateLastOnHandAndOnOrder(int nProductId) {
            const string sSql = "UPDATE InventoryByLocation SET LastOnHand = OnHand, LastOnOrder = OnOrder, LastAdjonhandID = AdjonhandID WHERE InventoryByLocation.ProductId = ?nProductId";
            var parms = new Dictionary<string, object> { { "?nProductId", nProductId } };
            Client.Execute(sSql, parms);
        }

        /// <summary>
        /// Duplicates every location row of nProductID under nNewProductID, with the same
        /// facilities and all stock and Last* values. If the source product has no rows, nothing is
        /// inserted.
        /// </summary>
        public void Copy(int nProductID, int nNewProductID)
        {
            const string sSql = @"INSERT INTO InventoryByLocation (ServiceFacilityID, ProductID, Tax, Lowstockwarning, Autoreorderlevel, Autoreorderquantity, OnHand, OnOrder, LastOnHand, LastOnOrder, AdjonhandID, LastAdjonhandID, SerialNumber, LastSerialNumber)
                            SELECT ServiceFacilityID, ?nNewProductID, Tax, Lowstockwarning, Autoreorderlevel, Autoreorderquantity, OnHand, OnOrder, LastOnHand, LastOnOrder, AdjonhandID, LastAdjonhandID, SerialNumber, LastSerialNumber
                            FROM InventoryByLocation
                            WHERE ProductID = ?nProductID;";
            var paremeters = new Dictionary<string, object>
            {
                { "?nProductID",nProductID },
                { "?nNewProductID",nNewProductID },
            };
            Client.Execute(sSql, paremeters);
        }

        #region "private functions"

        /// <summary>
        /// Touches only LowStockWarning. A newly inserted row leaves every other column to the
        /// database.
        /// </summary>
        private void insertOrUpdate(int ServiceFacilityId, int ProductId, double dLowStockWarning) {
            if (existsByServicefacilityIdAndProductId(ServiceFacilityId, ProductId)) {
                update(ServiceFacilityId, ProductId, dLowStockWarning);
            }
            else {
                insert(ServiceFacilityId, ProductId, dLowStockWarning);
            }
        }

        /// <summary>
        /// Returns the result of Client.Execute for the insert.
        /// </summary>
        private int insert(int ServiceFacilityId, int ProductId, double dLowStockWarning) {
            var sSql = "INSERT INTO InventoryByLocation(ServiceFacilityId, ProductId, LowStockWarning) VALUES (?ServiceFacilityId, ?ProductId, ?LowStockWarning)";
            var parms = new Dictionary<string, object> { { "?ServiceFacilityId", ServiceFacilityId }, { "?ProductId", ProductId }, { "?LowStockWarning", dLowStockWarning } };
            return Client.Execute(sSql, parms);
        }

        private void update(int ServiceFacilityId, int ProductId, double dLowStockWarning) {
            var sSql = "UPDATE InventoryByLocation SET LowStockWarning = ?LowStockWarning WHERE ServiceFacilityId = ?ServiceFacilityId AND ProductId = ?ProductId";
            var parms = new Dictionary<string, object> { { "?ServiceFacilityId", ServiceFacilityId }, { "?ProductId", ProductId }, { "?LowStockWarning", dLowStockWarning } };
            Client.Execute(sSql, parms);
        }

        private void updateOnHand(int ServiceFacilityId, int ProductId, double dOnHandNew, int nAdjOnHandId) {
            var sSql = "UPDATE InventoryByLocation SET OnHand = ?OnHand, AdjonhandID = ?AdjOnHandId WHERE ServiceFacilityId = ?ServiceFacilityId AND ProductId = ?ProductId";
            var parms = new Dictionary<string, object> { { "?ServiceFacilityId", ServiceFacilityId }, { "?ProductId", ProductId }, { "?OnHand", dOnHandNew }, { "?AdjOnHandId", nAdjOnHandId } };
            Client.Execute(sSql, parms);
        }

        private void updateOnOrder(int ServiceFacilityId, int ProductId, double dOnOrderNew) {
            var sSql = "UPDATE InventoryByLocation SET OnOrder = ?OnOrder WHERE ServiceFacilityId = ?ServiceFacilityId AND ProductId = ?ProductId";
            var parms = new Dictionary<string, object> { { "?ServiceFacilityId", ServiceFacilityId }, { "?ProductId", ProductId }, { "?OnOrder", dOnOrderNew } };
            Client.Execute(sSql, parms);
        }

        private bool existsByServicefacilityIdAndProductId(int ServiceFacilityId, int ProductId) {
            var dr = GetByServiceFacilityIdAndProductId(ServiceFacilityId, ProductId);
            if (dr != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing row gives 0.0, the same value as a stored zero.
        /// </summary>
        private double getOnHandByServicefacilityIdAndProductId(int ServiceFacilityId, int ProductId) {
            var dr = GetByServiceFacilityIdAndProductId(ServiceFacilityId, ProductId);
            if (dr != null) {
                return Convert.ToDouble(dr["OnHand"]);
            }
            return 0.0;
        }

        /// <summary>
        /// Same as the on-hand reader but for OnOrder: a missing row gives 0.0.
        /// </summary>
        private double getOnOrderByServicefacilityIdAndProductId(int ServiceFacilityId, int ProductId) {
            var dr = GetByServiceFacilityIdAndProductId(ServiceFacilityId, ProductId);
            if (dr != null) {
                return Convert.ToDouble(dr["OnOrder"]);
            }
            return 0.0;
        }

        #endregion "private functions"
    }
}

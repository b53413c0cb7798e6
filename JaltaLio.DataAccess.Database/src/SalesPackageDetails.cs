/*
 * Reads and writes quote line items in salespackagedetails through SQL handed to Client, returning
 * DataSets, single rows, scalars or id lists. The read methods filter by package id, and most also
 * filter by charge type. The OR, anesthesia, assistant and recovery writers store a row as
 * quantity 1 with the unit price equal to the total. UpdatePrice and UpdateNewPrice read a line's
 * discount records from Client.SalesPackageDiscounts, recompute price, discount and amount, and
 * write the result through private helpers. UpdateTaxes runs ordered statements ending with the
 * sum of both partial taxes, and Delete clears discounts and spread costs before removing the row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{

    /// <summary>
    /// Reads and writes the line items of a quote in salespackagedetails. All values go through
    /// named parameters, and most writes touch only this table; discounts are handled through
    /// Client.SalesPackageDiscounts.
    /// </summary>
    public class SalesPackageDetails : DataAccessObject, ISalesPackageDetails
    {
        ///***************
        /// Método de lectura
        ///***************

        public DataSet GetBySalesPackageForListView(int nSalesPackageId)
        {

            // Rows are grouped by charge type, then kept in insertion order. The LEFT JOIN keeps
            // rows that have no description.
            string strSQL = @"SELECT  salespackagedetails.salespackagedetailid,
                                  format(quantity,2) as quantity,
                                  vsalespackagedetaildescriptions.description,
                                  format(totalprice,2) as totalprice,
                                  format(totaldiscount,2) as totaldiscount,
                                  format(totalamount,2) as totalamount,
                                  if(tax1 or tax2, CONCAT( 'T', if(tax1, '1', '') , if(tax2, '2', '')), '') as tax,
                                  taxamount,
                                  chargetypeid
                            FROM salespackagedetails
                                LEFT JOIN vsalespackagedetaildescriptions
                                    ON(salespackagedetails.salespackagedetailid = vsalespackagedetaildescriptions.salespackagedetailid)
                            WHERE salespackageid = ?salespackageid
                            ORDER BY chargetypeid, salespackagedetailid";
            // Each key is written exactly as its placeholder appears in the SQL, question mark
            // included, so a renamed placeholder must be renamed here too.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId }
            };

            // The numbers come back as strings from MySQL FORMAT, with thousands separators:
            // 1234.5 reads as '1,234.50'. Callers must parse them, while taxamount and
            // chargetypeid stay numeric.
            return Client.GetDataSet(strSQL, dicParams);
        }
        
        /// <summary>
        /// Lists the lines of one charge type with product and facility names. Any charge type id
        /// filters the rows, but only lines whose ProcedureProductId matches a Products row appear.
        /// A missing facility gives a NULL FacilityName.
        /// </summary>
        public DataSet GetBySalesPackageId(int nSalesPackageId, int nChargeTypeProduct)
        {
            // The INNER JOIN to Products drops rows whose item is not a product.
            string strSQL = @"
                SELECT salespackagedetails.salespackagedetailid,
                    salespackagedetails.ProcedureProductId, Products.ProductName AS ProductName,
                    salespackagedetails.IncomeFacilityId, ServiceFacilities.Name AS FacilityName,
                    salespackagedetails.Quantity
                FROM salespackagedetails
                    INNER JOIN Products ON salespackagedetails.ProcedureProductId = Products.ProductId
                    LEFT JOIN ServiceFacilities ON salespackagedetails.IncomeFacilityId = ServiceFacilities.ServiceFacilityId
                WHERE salespackageid = ?salespackageid
                    AND chargetypeid = ?Chargetypeid
                ORDER BY chargetypeid, salespackagedetailid
                ";
            // ?Chargetypeid keeps the same capitalization in the SQL and in this key, so the two
            // stay identical.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId },
                { "?Chargetypeid", nChargeTypeProduct }
            };

            // Rows come in detail id order within the single charge type, which matches insertion
            // order when ids are assigned ascending.
            return Client.GetDataSet(strSQL, dicParams);
        }

        /// <summary>
        /// Returns every column of every line in the package, fee rows and package lines included,
        /// as a DataTable rather than a DataSet. The query has no ORDER BY, so row order is
        /// whatever the database returns.
        /// </summary>
        public DataTable GetBySalesPackageId(int nSalesPackageId)
        {

            // SELECT * makes the table's columns follow the schema, so a new column in
            // salespackagedetails shows up here without code changes.
            string strSQL = @"SELECT * FROM salespackagedetails WHERE salespackageid = ?salespackageid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId }
            };

            // Uses GetDataTable, unlike the neighbouring readers that return a whole DataSet.
            return Client.GetDataTable(strSQL, dicParams);
        }

        /// <summary>
        /// Finds the lines holding one item under one charge type in one package. Several rows can
        /// match when the item was added more than once, so each id comes back with its own
        /// quantity.
        /// </summary>
        public DataSet GetBySalesPackageIdAndnChargeTypeAndProcedureProductId(int nSalesPackageId, int nChargeType, int nProcedureProductId)
        {
            // The three conditions are combined with AND, so a line under another charge type with
            // the same item is not returned.
            string strSQL = @"SELECT SalesPackageDetailId, Quantity FROM SalesPackageDetails WHERE SalesPackageId = ?SalesPackageId AND ChargeTypeId = ?ChargeTypeId AND ProcedureProductId = ?ProcedureProductId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?SalesPackageId", nSalesPackageId },
                { "?ChargeTypeId", nChargeType },
                { "?ProcedureProductId", nProcedureProductId }
            };

            // An item absent from the package gives an empty table, not an exception from this
            // method.
            return Client.GetDataSet(strSQL, dicParams);
        }

        /// <summary>
        /// Returns the rows UpdatePrice iterates over: id, item, quantity and both tax flags for
        /// one charge type. bNotUserEntry defaults to false, so both user-entered and generated
        /// rows come back by default.
        /// </summary>
        public DataSet GetBySalesPackageIdAndChargeType(int nSalesPackageId,  int nChargeType, bool bNotUserEntry = false)
        {
            string strSQL = @" SELECT salespackagedetailid, ProcedureProductId, Quantity, tax1, tax2
                FROM salespackagedetails
                WHERE salespackageid = ?salespackageid
                    AND chargetypeid = ?chargetypeid";
            // Limits the result to rows the system generated, leaving user-entered ones out.
            if(bNotUserEntry) {
                // The clause needs its leading space because the SQL string ends right after the
                // last placeholder. Rows whose UserEntry is NULL are dropped as well, since NOT
                // NULL is not true.
                strSQL += " AND NOT UserEntry";
            }
            // The optional UserEntry clause adds no placeholder, so this dictionary is the same in
            // both cases.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType }
            };

            // The result holds the raw numeric Quantity, not a formatted string, so callers can
            // convert it directly.
            return Client.GetDataSet(strSQL, dicParams);
        }

        /// <summary>
        /// The hours column is expnumhours times quantity: 1.5 expected hours on a quantity of 2
        /// reads as 3. A NULL in either factor makes hours NULL, since only the two facility costs
        /// are wrapped in ifnull.
        /// </summary>
        public DataSet GetBySalesPackageForORCost(int nSalesPackageId, int nFacilityId, int nChargeTypeId)
        {
            // Lines belonging to a package (nonzero packageid) are excluded. When the procedure
            // has no record for this facility, the facility costs read as 0 because of the LEFT
            // JOIN.
            string strSQL = @"SELECT salespackagedetailid, 
                                 priceeach, 
                                 (expnumhours * quantity) As hours, 
                                 ifnull(servicefacilityprocedures.orcost,0) as facilitycost,
                                 ifnull(servicefacilityprocedures.anesthesiacost,0) as facilityAnesthesiaCost
                            FROM salespackagedetails
                            LEFT JOIN servicefacilityprocedures ON (salespackagedetails.procedureproductid = servicefacilityprocedures.proceduresubid AND servicefacilityprocedures.servicefacilityid=?servicefacilityid)
                            WHERE salespackageid = ?salespackageid AND NOT IFNULL(packageid, 0) AND chargetypeid = ?chargetypeid
                            ORDER BY chargetypeid, salespackagedetailid";

            // ?servicefacilityid is used in the ON clause rather than WHERE. Moving it to WHERE
            // would make the LEFT JOIN act like an INNER JOIN and drop procedures the facility
            // does not list.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeTypeId },
                { "?servicefacilityid", nFacilityId }
            };

            // One row comes back per qualifying line, so callers can spread facility costs over
            // lines in the same order as the list view.
            return Client.GetDataSet(strSQL, dicParams);
        }
        /// <summary>
        /// Returns one line with all columns. The id is the key the database assigns when an insert
        /// passes NULL, so at most one row can match.
        /// </summary>
        public DataRow GetById(int nSalesPackageDetailId)
        {
            // The WHERE is on the line id alone, so the package is not checked here.
            string strSQL = @"SELECT * FROM salespackagedetails WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                 { "?salespackagedetailid", nSalesPackageDetailId }
            };

            // GetDataRow yields one row, so callers read the columns directly without going
            // through a table.
            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Totals the whole package across all charge types, fee rows and package lines included.
        /// Example: amounts 100 and 50 with taxes 16 and 8 give taxamount 24, totalamount 150 and
        /// totalcost 174.
        /// </summary>
        public DataRow GetTotalBySalesPackageId(int nSalesPackageId)
        {
            // The IFNULL calls make an empty quote return zeros rather than NULLs.
            string strSQL = @"SELECT IFNULL(SUM(taxamount),0) as taxamount, 
                                 IFNULL(SUM(totalamount),0) as totalamount,
                                 IFNULL(SUM(taxamount),0) + IFNULL(SUM(totalamount),0) as totalcost
                            FROM salespackagedetails 
                            WHERE salespackageid=?salespackageid";

            // The only filter is the package id, which is why charge types are not split here.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };

            // The aggregate always produces exactly one row, even for a package with no lines.
            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Example: a line of 2 hours at quantity 1 and a line of 1.5 hours at quantity 2 give 5
        /// hours.
        /// </summary>
        public double GetHoursBySalesPackagesId(int nSalesPackageId, int nChargeType)
        {
            // Hours are weighted by quantity, and lines belonging to a package are excluded. An
            // empty result gives 0 instead of NULL.
            string strSQL = @"SELECT IFNULL(SUM(expnumhours * Quantity),0) as hours
                            FROM salespackagedetails
                            WHERE salespackageid = ?salespackageid
                                AND NOT IFNULL(packageid, 0)
                                AND chargetypeid = ?chargetypeid";

            // The charge type lets callers sum procedure hours alone and leave out products and
            // fee rows.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType }
            };

            // The IFNULL keeps the scalar numeric, so GetValue<double> is never handed a NULL sum
            // from this query.
            return Client.GetValue<double>(strSQL, dicParams);
        }

        /// <summary>
        /// Sums the facility's assistant cost once per matching line, not per unit: quantity does
        /// not enter the sum, so a procedure at quantity 3 adds its assistantcost once.
        /// </summary>
        public double GetAssistanCostBySalesPackagesId(int nSalesPackageId, int nFacilityId, int nChargeType)
        {
            // The INNER JOIN drops procedures that have no entry for this facility, so they add no
            // assistant cost.
            string strSQL = @"SELECT IFNULL(SUM(assistantcost),0) as assistantcost
                            FROM salespackagedetails
                              INNER JOIN ServiceFacilityProcedures
                                ON(salespackagedetails.procedureproductid = ServiceFacilityProcedures.proceduresubid)
                            WHERE ServiceFacilityProcedures.servicefacilityid = ?servicefacilityid
                                AND salespackageid = ?salespackageid
                                AND NOT IFNULL(packageid, 0)
                                AND chargetypeid = ?chargetypeid";

            // The facility id sits in WHERE here, so together with the INNER JOIN only procedures
            // listed for that facility contribute.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?servicefacilityid", nFacilityId },
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType }
            };

            // An empty match gives 0 through the IFNULL rather than NULL.
            return Client.GetValue<double>(strSQL, dicParams);
        }

        /// <summary>
        /// Counts units, not rows: the total Quantity of the charge type's lines. Unlike the hours
        /// and assistant queries, it does not filter on packageid, so package lines are counted
        /// too.
        /// </summary>
        public int GetCountBySalesPackagesId(int nSalesPackagesID, int nChargeType)
        {
            // The quantity sum is read as an int, so fractional quantities may be rounded or fail
            // the conversion.
            string strSQL = @"SELECT IFNULL(SUM(Quantity),0) as Quantity
                            FROM SalesPackageDetails
                            WHERE salespackageid = ?patientbillquoteid
                                AND ChargeTypeId = ?chargetypeid";

            // The placeholder is named ?patientbillquoteid in both the SQL and this key, and it
            // carries the sales package id.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?patientbillquoteid", nSalesPackagesID },
                { "?chargetypeid", nChargeType }
            };

            // The int conversion is done by Client.GetValue on the summed value.
            return Client.GetValue<int>(strSQL, dicParams);
        }

        /// <summary>
        /// Collects the ids of every line in a package. An empty package, a null DataSet or one
        /// with no tables gives an empty list, never null.
        /// </summary>
        public List<int> GetIdsBySalesPackageId(int nSalesPackageId)
        {
            // The list is created before the query so every exit path returns a usable list.
            List<int> lstIDs = new List<int>();
            string strSQL = @"SELECT salespackagedetailid FROM salespackagedetails WHERE SalesPackageId = ?salespackageid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };
            // The ids are read from the first table only.
            DataSet dsDetails = Client.GetDataSet(strSQL, dicParams);
            // Checks for null and for at least one table before indexing Tables[0], which would
            // throw otherwise.
            if (dsDetails != null && dsDetails.Tables.Count > 0)
            {
                foreach (DataRow dr in dsDetails.Tables[0].Rows)
                {
                    // Convert.ToInt32 accepts whatever integer type the provider returns, provided
                    // the value fits in an int; a larger value throws OverflowException.
                    lstIDs.Add(Convert.ToInt32(dr["salespackagedetailid"]));
                }
            }
            return lstIDs;
        }

        /// <summary>
        /// Despite the name, returns sales package ids, not detail ids: one entry for every package
        /// that holds the item under the charge type.
        /// </summary>
        public List<int> GetIdsByProcedureProductId(int nChargeType, int nProcedureProductId)
        {
            // Returned empty when no package holds the item.
            List<int> lstIDs = new List<int>();
            // Each package is listed once, even if the item appears on it several times.
            string strSQL = @"SELECT DISTINCT(SalesPackageId) AS SalesPackageId FROM SalesPackageDetails WHERE ProcedureProductId = ?ProcedureProductId AND ChargeTypeId = ?ChargeTypeId";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?ProcedureProductId", nProcedureProductId },
                { "?ChargeTypeId", nChargeType }
            };
            // The search crosses all packages, so it is filtered only by item and charge type.
            DataSet dsDetails = Client.GetDataSet(strSQL, dicParams);
            if (dsDetails != null && dsDetails.Tables.Count > 0)
            {
                foreach (DataRow dr in dsDetails.Tables[0].Rows)
                {
                    // The alias SalesPackageId is what makes this column name available in the
                    // row.
                    lstIDs.Add(Convert.ToInt32(dr["SalesPackageId"]));
                }
            }
            return lstIDs;
        }

        /// <summary>
        /// Runs the full id query and only checks its count, so the list itself is discarded.
        /// </summary>
        public bool IsProcedureProductOnSalesPackages(int nChargeType, int nProcedureProductId)
        {
            // True when any package holds this item under the given charge type.
            if(GetIdsByProcedureProductId(nChargeType, nProcedureProductId).Count > 0)
            {
                // One matching package is enough to return true.
                return true;
            }
            // Also reached when the query returns a null DataSet, because
            // GetIdsByProcedureProductId then yields an empty list.
            return false;
        }
        ///***************
        /// Métodos de escritura
        ///***************

        public int Insert(int nSalesPackageDetailId, int nNewSalesPackageId)
        {
            // Copies one detail into another package. The id is NULL so the database assigns a new
            // one; Integrationid is not carried over. The discounts of the source are not copied
            // here.
            string strSQL = @"INSERT INTO salespackagedetails(
                            salespackagedetailid, SalesPackageId, Procedureproductid, Quantity, Cost,
                            Taxamount, Priceeach, Totalprice, Totaldiscount, Totalamount, Expnumhours,
                            Diagcode, Packageid, Incomeuserid, Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4,
                            Chargetypeid, UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, TaxTypeId1, TaxTypeId2,
                            orcost, ordiscount, anesthesiacost, anesthesiadiscount, description)
                        SELECT
                            NULL, ?newsalespackageid, Procedureproductid, Quantity, Cost,
                            Taxamount, Priceeach, Totalprice, Totaldiscount, Totalamount, Expnumhours,
                            Diagcode, Packageid, Incomeuserid, Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4,
                            Chargetypeid, UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, TaxTypeId1, TaxTypeId2,
                            orcost, ordiscount, anesthesiacost, anesthesiadiscount, description
                        FROM salespackagedetails
                        WHERE salespackagedetailid = ?salespackagedetailid";

            // The source line and the target package are separate parameters, so a line can be
            // copied into any package, its own included.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?newsalespackageid", nNewSalesPackageId },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };

            // Returns Client.Execute's result, the same value InsertFromSalesPackageDetail treats
            // as the new row id. A source id that does not exist makes the SELECT empty, so
            // nothing is inserted.
            return Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Duplicates a line nCopies times inside its own package. Unlike Insert it carries
        /// Integrationid and also copies the line's discounts.
        /// </summary>
        public void InsertFromSalesPackageDetail(int nSalesPackageDetail, int nCopies)
        {
            // Matches the SELECT in Insert except that salespackageid is read from the source row
            // instead of a parameter, and Integrationid is included.
            string strSQL = @"INSERT INTO salespackagedetails(
                                salespackagedetailid, salespackageid, Procedureproductid, Quantity, Cost,
                                Taxamount, Priceeach, Totalprice,
                                Totaldiscount, Totalamount, Expnumhours, Diagcode, Packageid, Incomeuserid,
                                Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4,
                                Integrationid, Chargetypeid, UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, TaxTypeId1, TaxTypeId2, description)
                            SELECT
                                NULL, salespackageid, Procedureproductid, Quantity, Cost,
                                Taxamount, Priceeach, Totalprice,
                                Totaldiscount, Totalamount, Expnumhours, Diagcode, Packageid, Incomeuserid,
                                Incomefacilityid, Modifier1, Modifier2, Modifier3, Modifier4,
                                Integrationid, Chargetypeid, UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, TaxTypeId1, TaxTypeId2, description
                            FROM salespackagedetails
                            WHERE salespackagedetailid = ?salespackagedetailid";

            // One dictionary serves every pass of the loop, since neither the statement nor the
            // source id changes between copies.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackagedetailid", nSalesPackageDetail }
            };
            // Each copy lands in the same package as the source, and the source's discounts are
            // copied to the new id. nCopies of zero or less inserts nothing. OR and anesthesia
            // cost columns are not copied here, unlike in Insert.
            for (int nCopy = 0; nCopy < nCopies; nCopy++)
            {
                // Execute's return value is used as the new row's id, since the id column is
                // inserted as NULL.
                int newId = Client.Execute(strSQL, dicParams);
                // Discounts come from the source line each time, not from the previous copy. With
                // nCopies 3 there are three inserts, each followed by its own discount copy, so
                // every copy carries the original's discounts.
                Client.SalesPackageDiscounts.InsertSalesPackageDetailId2(nSalesPackageDetail, newId);
            }
            
        }
        /// <summary>
        /// Adds a procedure line with hours and description. IncomeUserId, IncomeFacilityId, Cost,
        /// UserEntry and the tax amounts are not listed, so they take their column defaults until
        /// later updates such as UpdateTaxes fill them.
        /// </summary>
        public int InsertProcedure(int nSalesPackageID, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strDescription, int nChargeType)
        {
            // No salespackagedetailid column is listed, so the database assigns the id, as Insert
            // does by passing NULL.
            string strSQL = @"INSERT INTO salespackagedetails (
                                SalesPackageId, ProcedureProductId, ChargeTypeId, Quantity, ExpNumHours, 
                                PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, description
                            ) VALUES (
                                ?salespackageid, ?procedureid, ?chargetypeid, ?qty, ?expnumhours,
                                ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, ?description)";

            // dTotalFee is stored as TotalAmount. The caller computes price, discount and amount,
            // and nothing here checks that amount equals price minus discount.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?procedureid", nProcedureId },
                { "?chargetypeid", nChargeType },
                { "?qty", dQuantity },
                { "?expnumhours", dExpNumHours },
                { "?priceeach", dPriceEach },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?description", strDescription }
            };

            // Returns the Execute result, as InsertProduct and the fee inserts do.
            return Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// Adds a product line. Unlike InsertProcedure it stores Cost and leaves ExpNumHours and
        /// description out of the column list.
        /// </summary>
        public int InsertProduct(int nSalesPackageID, int nProductID, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            // The column list ends with ChargeTypeId to match the order of the VALUES list; the
            // two lists must stay aligned position by position.
            string strSQL = @"INSERT INTO salespackagedetails (
                            SalesPackageId, ProcedureProductId, Quantity, PriceEach, Cost,
                            TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                            ChargeTypeId) 
                            VALUES (
                            ?salespackageid, ?productid,  ?qty, ?priceeach, ?cost,
                            ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                            ?chargetypeid)";

            // The dictionary order does not matter, since parameters bind by name.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?productid", nProductID },
                { "?qty", dQuantity },
                { "?priceeach", dPriceEach },
                { "?cost", dCost },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?chargetypeid", nChargeType }
            };

            // The result of Execute is handed back to the caller unchanged.
            return Client.Execute(strSQL, dicParams);
        }
        public int InsertORCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            // Fee rows are always stored as quantity 1 with the unit price equal to the total, and
            // UserEntry is 1. The same shape is used for anesthesia, assistant and recovery rows.
            string strSQL = @"INSERT INTO salespackagedetails (
                            SalesPackageId, Quantity, PriceEach, 
                            TotalPrice, TotalDiscount, TotalAmount, Tax1, Tax2, 
                            ChargeTypeId, UserEntry
                        ) VALUES (
                            ?salespackageid,  ?qty, ?priceeach, 
                            ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                            ?chargetypeid, 1
                        )";

            // ?qty is the int 1 and ?priceeach reuses dTotalPrice, so a fee of 350 is stored as 1
            // x 350 with TotalPrice 350.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?chargetypeid", nChargeType }
            };

            // No item, hours or facility is stored on this row; it carries only amounts, tax flags
            // and the charge type.
            return Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Same statement and parameters as InsertORCost. Only the charge type the caller passes
        /// tells an anesthesia row apart from an OR row.
        /// </summary>
        public int InsertAnesthesiaCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            // UserEntry is written as the literal 1 in VALUES rather than as a parameter.
            string strSQL = @"INSERT INTO salespackagedetails (
                                SalesPackageId, Quantity, PriceEach, 
                                TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                                ChargeTypeId, UserEntry
                            ) VALUES (
                                ?salespackageid,  ?qty, ?priceeach, 
                                ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                                ?chargetypeid, 1
                            )";

            // Quantity 1 and PriceEach equal to the total keep this row in the same shape that
            // UpdateAnesthesiaCost writes back.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?chargetypeid", nChargeType }
            };

            // Returns the Execute result for the new anesthesia row.
            return Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Same statement as InsertORCost, with the row identified as assistant cost only by the
        /// charge type passed in.
        /// </summary>
        public int InsertAssistantCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            // The row holds no procedure id, so GetAssistanCostBySalesPackagesId, which joins on
            // procedureproductid, does not count it.
            string strSQL = @"INSERT INTO salespackagedetails (
                                SalesPackageId, Quantity, PriceEach, 
                                TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                                ChargeTypeId, UserEntry
                            ) VALUES (
                                ?salespackageid,  ?qty, ?priceeach, 
                                ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                                ?chargetypeid, 1
                            )";

            // Built the same way as in the other fee inserts, so the fee rows differ only by
            // charge type.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?chargetypeid", nChargeType }
            };

            // Returns the Execute result for the new assistant row.
            return Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Same statement as InsertORCost, with the row identified as recovery cost only by the
        /// charge type passed in.
        /// </summary>
        public int InsertRecoveryCost(int nSalesPackageID, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nChargeType)
        {
            // UserEntry 1 puts this row outside the DeleteDuplicateCost removal and the
            // UpdateCosts rescaling.
            string strSQL = @"INSERT INTO salespackagedetails (
                                SalesPackageId, Quantity, PriceEach, 
                                TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                                ChargeTypeId, UserEntry
                            ) VALUES (
                                ?salespackageid,  ?qty, ?priceeach, 
                                ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                                ?chargetypeid, 1
                            )";

            // Quantity is fixed at 1 here as well, so dTotalPrice is both the unit and the line
            // price.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageID },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?chargetypeid", nChargeType }
            };

            // Returns the Execute result for the new recovery row.
            return Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// Adds a line credited to a provider and a facility through IncomeUserId and
        /// IncomeFacilityId, with no item id. UserEntry is not set, so it takes the column default,
        /// unlike the fee inserts that set it to 1.
        /// </summary>
        public int InsertCostAndIncomeFacility(int nSalesPackageId, int nProviderId, int nFacilityId, double dQuantity, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalAmount, bool bTax1, bool bTax2, int nChargeType)
        {
            // Quantity and PriceEach come from the caller here, so this row is not forced into the
            // quantity-1 fee shape.
            string strSQL = @"INSERT INTO salespackagedetails (
                            SalesPackageId, ChargeTypeId, Quantity, 
                            PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                            IncomeUserId, IncomeFacilityId
                        ) VALUES (
                            ?salespackageid, ?chargetypeid, ?qty, 
                            ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2,
                            ?incomeuserid, ?incomefacilityid)";
            // nProviderId goes to IncomeUserId and nFacilityId to IncomeFacilityId.
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType },
                { "?qty", dQuantity } ,
                { "?priceeach", dPriceEach },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalAmount },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?incomeuserid", nProviderId },
                { "?incomefacilityid", nFacilityId }
            };

            // Returns the Execute result for the new line.
            return Client.Execute(strSQL, dicParams);
        }
        public void UpdateDontPrint(int nSalesPackageId, int nChargeType)
        {
            // Products flagged DontPrint keep their row and quantity but carry no price or tax, so
            // they add nothing to the totals.
            string strSQL = @"UPDATE salespackagedetails, Products SET
                                salespackagedetails.PriceEach = 0,
                                salespackagedetails.ExpNumHours = 0,
                                salespackagedetails.TotalPrice = 0,
                                salespackagedetails.TotalDiscount = 0,
                                salespackagedetails.TotalAmount = 0,
                                salespackagedetails.Tax1 = 0,
                                salespackagedetails.Tax2 = 0,
                                salespackagedetails.TaxAmount1 = 0,
                                salespackagedetails.TaxAmount2 = 0,
                                salespackagedetails.TaxAmount = 0
                            WHERE salespackagedetails.ProcedureProductId = Products.ProductId
                                AND Products.DontPrint = 1
                                AND salespackagedetails.ChargeTypeId = ?chargetypeid
                                AND salespackagedetails.salespackageid = ?salespackageid";

            // Only the package and charge type are parameters. The DontPrint test is on the joined
            // Products table, so lines with no matching product are untouched.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType } };

            // Quantity, Cost and the tax type ids are not in the SET list and keep their values.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Sets only the Cost column of one line; prices, totals and tax are left as they are.
        /// </summary>
        public void UpdateCost(int nSalesPackageDetailId, double dCost)
        {
            // Filtering by the line id alone limits the change to exactly that row.
            String strSQL = @"UPDATE SalesPackageDetails SET Cost = ?Cost WHERE SalesPackageDetailId = ?SalesPackageDetailId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?SalesPackageDetailId", nSalesPackageDetailId },
                { "?Cost", dCost } };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Reprices every line of one charge type from the fee schedule of the given provider and
        /// facility, and recomputes discounts from each line's stored discount records.
        /// </summary>
        public void UpdatePrice(int nSalesPackageId, int nProviderId, int nFacilityId, int nChargeType)
        {
            // Called without bNotUserEntry, so user-entered rows of this charge type are repriced
            // too.
            DataSet dsDetail = GetBySalesPackageIdAndChargeType(nSalesPackageId, nChargeType);
            // A null or tableless result means no rows are repriced and the method returns without
            // error.
            if (dsDetail != null && dsDetail.Tables.Count > 0)
            {
                foreach (DataRow drDetail in dsDetail.Tables[0].Rows)
                {
                    // The line id read here is the one later written back by
                    // updatePriceAndNumHours.
                    int nDetailId = Convert.ToInt32(drDetail["salespackagedetailid"]);
                    // Convert.ToInt32 throws on DBNull, so every row of this charge type must
                    // carry an item id for the loop to finish.
                    int nProcedureId = Convert.ToInt32(drDetail["ProcedureProductId"]);
                    // Quantity is read as a double, so a fractional quantity such as 1.5 is
                    // priced as 1.5.
                    double dQuantity = Convert.ToDouble(drDetail["Quantity"]);
                    // Hours and fees are looked up per row: a package with 10 lines makes 20
                    // lookups, plus one discount query for each line that gets repriced.
                    double dNumHours = Client.Procedures.GetExpNumHoursByIdAndProviderAndServiceFacility(nProcedureId, nProviderId, nFacilityId, false);
                    double dFees = Client.Procedures.GetFeesByIdAndProviderAndServiceFacility(nProcedureId, nProviderId, nFacilityId);
                    // Only procedures with expected hours for this provider and facility are
                    // repriced; rows where it is zero or less keep their old price and hours.
                    if (dNumHours > 0)
                    {
                        // The discount restarts at zero for each line and is rebuilt from the
                        // discount records rather than taken from the stored TotalDiscount.
                        double dTotalDiscount = 0;
                        // Rows are read with their current charge type only; the pricing comes
                        // from the provider and facility schedule, not from the stored PriceEach.
                        double dTotalPrice = dQuantity * dFees;
                        // The discount records come from Client.SalesPackageDiscounts, keyed by
                        // this line's id.
                        DataSet ds = Client.SalesPackageDiscounts.GetDiscountsBySalesPackageDetailId2(nDetailId);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                double dDiscount = 0;
                                // Type 0 is a percentage of the total price and any other type is
                                // a fixed amount. Example: total 500 with 10% and 20 fixed gives a
                                // discount of 70 and an amount of 430. Type 2 is multiplied by
                                // quantity, as in UpdateNewPrice.
                                if (Convert.ToInt32(dr["DiscountType"]) == 0)
                                    dDiscount = dTotalPrice * (Convert.ToDouble(dr["DiscountValue"]) / 100);
                                else if (Convert.ToInt32(dr["DiscountType"]) == 2)
                                    dDiscount = Convert.ToDouble(dr["DiscountValue"]) * dQuantity;
                                else
                                    dDiscount = Convert.ToDouble(dr["DiscountValue"]);
                                // The discounts add up, so two 10% records take off 20% of the
                                // total price.
                                dTotalDiscount = dTotalDiscount + dDiscount;
                            }
                        }
                        // Example: 2 units at a fee of 150 give 300, and a 10% discount leaves an
                        // amount of 270. The amount is not capped at zero.
                        double dTotalAmount = dTotalPrice - dTotalDiscount;

                        // dFees is written as PriceEach and dNumHours as ExpNumHours, together
                        // with the totals, in one statement. Tax amounts are not recomputed here.
                        updatePriceAndNumHours(nDetailId, dFees, dNumHours, dTotalPrice, dTotalDiscount, dTotalAmount);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes one line's totals for a new unit price from its discount records. The
        /// quantity comes from the caller, not from the row, and is not written back.
        /// </summary>
        public void UpdateNewPrice(int nSalesPackageDetailId, double dQuantity, double dNewPrice)
        {
            double dDiscount = 0;
            // Example: quantity 3 at a new price of 100 gives a total price of 300.
            double dTotalPrice = (dQuantity * dNewPrice);
            // The records are fetched fresh, so a discount added after the line was created counts
            // here.
            DataSet ds = Client.SalesPackageDiscounts.GetDiscountsBySalesPackageDetailId2(nSalesPackageDetailId);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    double dDiscountValue = 0;
                    // Type 0 is a percentage of the total, type 1 a fixed amount, and type 2 a
                    // per-unit amount times quantity. Example: qty 3 at 100 with type 2 value 5
                    // gives a discount of 15. Unknown types add nothing.
                    if (Convert.ToInt32(dr["DiscountType"]) == 0)
                        dDiscountValue = dTotalPrice * (Convert.ToDouble(dr["DiscountValue"]) / 100);
                    else if (Convert.ToInt32(dr["DiscountType"]) == 1)
                        dDiscountValue = Convert.ToDouble(dr["DiscountValue"]);
                    else if (Convert.ToInt32(dr["DiscountType"]) == 2)
                        dDiscountValue = Convert.ToDouble(dr["DiscountValue"]) * dQuantity;
                    // Continuing the example, a 10% type 0 record adds 30 and the type 2 record of
                    // 5 adds 15, for a total discount of 45 and an amount of 255.
                    dDiscount = dDiscount + dDiscountValue;
                }
            }
            // Discounts are not capped, so the amount can go negative if they exceed the price.
            double dTotalAmount = dTotalPrice - dDiscount;

            // Writes PriceEach and the three totals only; ExpNumHours, Quantity and the tax
            // amounts are untouched.
            updateNewPrice(nSalesPackageDetailId, dNewPrice, dTotalPrice, dDiscount, dTotalAmount);
        }

        /// <summary>
        /// Keeps the fee row shape of quantity 1 with PriceEach equal to TotalPrice, matching the
        /// insert.
        /// </summary>
        public void UpdateORCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {

            // Matching by line id alone, the statement never changes the row's charge type or
            // UserEntry.
            string strSQL = @"UPDATE salespackagedetails SET
                                Quantity = ?qty, 
                                PriceEach = ?priceeach, 
                                TotalPrice = ?totalprice, 
                                TotalDiscount = ?totaldiscount, 
                                TotalAmount = ?totalamount, 
                                tax1 = ?tax1,
                                tax2 = ?tax2
                            WHERE salespackagedetailid = ?salespackagedetailid";

            // Quantity is reset to 1 on every call, so a fee row edited to another quantity
            // returns to 1.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
				{ "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };
            // Tax amounts are not recomputed here, even when the tax flags change.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Rewrites a line's prices, tax flags and the provider and facility it is credited to.
        /// Quantity is not touched, so the caller must pass totals already computed for the current
        /// quantity.
        /// </summary>
        public void UpdateCostBySalesPackageDetailId(int nSalesPackageDetailId, int nProviderId, int nFacilityId, double dPriceEach, double dTotalPrice, double dTotalDiscount,  double dTotalAmount, bool bTax1, bool bTax2)
        {
            // ExpNumHours and Cost are not in the SET list, so they keep their values.
            string strSQL = @" UPDATE salespackagedetails SET
                            PriceEach = ?priceeach,
                            TotalPrice = ?totalprice,
                            TotalDiscount = ?totaldiscount,
                            TotalAmount = ?totalamount,
                            tax1 = ?tax1,
                            tax2 = ?tax2,
                            IncomeUserId = ?incomeuserid,
                            IncomeFacilityId = ?incomefacilityid
                        WHERE salespackagedetailid = ?salespackagedetailid";

            // nProviderId goes to IncomeUserId and nFacilityId to IncomeFacilityId, as in
            // InsertCostAndIncomeFacility.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?priceeach", dPriceEach },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalAmount },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?incomeuserid", nProviderId },
                { "?incomefacilityid", nFacilityId },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };

            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Stores the OR cost and discount share on one line. UpdateCosts later rescales these
        /// columns package-wide, and updateCosts zeroes them when a generated OR fee row is
        /// deleted.
        /// </summary>
        public void UpdateORCostAndORDiscount(int nSalesPackageDetailId, double dOrCost, double dOrDiscount)
        {
            // TotalAmount is not adjusted, so these columns only record the share and do not
            // change the line's own totals.
            string strSQL = @"UPDATE salespackagedetails SET ORCost = ?orcost, ORDiscount = ?ordiscount WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?orcost", dOrCost },
                { "?ordiscount", dOrDiscount },
                { "?salespackagedetailid", nSalesPackageDetailId }};
            // The change is limited to the single line id passed in.
            Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// The anesthesia counterpart of UpdateORCostAndORDiscount, writing AnesthesiaCost and
        /// AnesthesiaDiscount on one line.
        /// </summary>
        public void UpdateAnesthesiaCostAndDiscount(int nSalesPackageDetailId, double dCost, double dDiscount)
        {
            // Only the two anesthesia columns change; the line's price and totals stay as they
            // are.
            string strSQL = @"UPDATE salespackagedetails SET AnesthesiaCost = ?anesthesiacost, AnesthesiaDiscount = ?anesthesiadiscount WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?anesthesiacost", dCost },
                { "?anesthesiadiscount", dDiscount },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };
            // The change is limited to the single line id passed in.
            Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// Same statement and shape as UpdateORCost, applied to an anesthesia fee row: quantity 1
        /// and PriceEach equal to TotalPrice.
        /// </summary>
        public void UpdateAnesthesiaCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            string strSQL = @"UPDATE salespackagedetails SET
                                Quantity = ?qty, 
                                PriceEach = ?priceeach, 
                                TotalPrice = ?totalprice, 
                                TotalDiscount = ?totaldiscount, 
                                TotalAmount = ?totalamount, 
                                tax1 = ?tax1,
                                tax2 = ?tax2
                            WHERE salespackagedetailid = ?salespackagedetailid";
            // dTotalPrice fills both PriceEach and TotalPrice, keeping the invariant that the unit
            // price equals the line price.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
				{ "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };
            // The tax amounts still hold their old values until UpdateTaxes runs.
            Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// Same statement and shape as UpdateORCost, applied to an assistant fee row.
        /// </summary>
        public void UpdateAssistantCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            // The charge type is not in the SET list, so a row keeps the type it was inserted
            // with.
            string strSQL = @" UPDATE salespackagedetails SET
                                Quantity = ?qty, 
                                PriceEach = ?priceeach, 
                                TotalPrice = ?totalprice, 
                                TotalDiscount = ?totaldiscount, 
                                TotalAmount = ?totalamount, 
                                tax1 = ?tax1,
                                tax2 = ?tax2
                            WHERE salespackagedetailid = ?salespackagedetailid";
            // Quantity goes in as the int 1, exactly as at insert time.
            Dictionary<string, object> dicParams = new Dictionary<string, object> 
            {
				{ "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }
        /// <summary>
        /// Refreshes tax flags, tax type ids and tax amounts for a whole package in up to five
        /// ordered statements. Each statement except the last joins the view
        /// vSalesPackagesDetailTaxes on the line id.
        /// </summary>
        public void UpdateTaxes(int nSalesPackageId, bool resetProcedureTaxes, bool resetProductTaxes, bool resetOrTaxes, bool resetRecoveryTaxes, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery)
        {
            // Both variables are reassigned before each Execute, so no statement reuses another's
            // text or parameters.
            string strSQL = "";
            // Starts empty so that dicParams.Clear below is valid even when the flag reset step is
            // skipped.
            Dictionary<string, object> dicParams = new Dictionary<string, object> { };
            // Tax flags are reset only when at least one group asks for it. A group that is not
            // reset has its charge type replaced by -1, which no row has, so those rows keep their
            // tax1/tax2 flags.
            if(resetProcedureTaxes | resetProductTaxes | resetOrTaxes | resetRecoveryTaxes) {
                // When the view reports a typed tax (TaxType1 or TaxType2 > 0), each flag follows
                // that type's yes/no. Otherwise tax1 falls back to the general TaxYesNo and tax2
                // is forced off.
                strSQL = @"UPDATE SalesPackageDetails, vSalesPackagesDetailTaxes SET
                                tax1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1 > 0 AND TaxType1YesNo, TaxYesNo),
                                tax2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2 > 0 AND TaxType2YesNo, 0)
                            WHERE SalesPackageDetails.SalesPackageDetailId = vSalesPackagesDetailTaxes.SalesPackageDetailId
                                AND SalesPackageDetails.salespackageid = ?salespackageid
                                AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                                    ?chargetypeid4, ?chargetypeid5, ?chargetypeid6);";

                // Example: with only resetProductTaxes true, the list becomes (-1, product type,
                // -1, -1, -1, -1), so only product lines have their flags reset. resetOrTaxes
                // covers the OR, anesthesia and assistant types together.
                dicParams = new Dictionary<string, object>
                {
                    { "?salespackageid", nSalesPackageId },
                    { "?chargetypeid1", resetProcedureTaxes ? nChargeTypeProcedure : -1 },
                    { "?chargetypeid2", resetProductTaxes ? nChargeTypeProduct : -1 },
                    { "?chargetypeid3", resetOrTaxes ? nChargeTypeORFee : -1 },
                    { "?chargetypeid4", resetOrTaxes ? nChargeTypeAnesthesia : -1 },
                    { "?chargetypeid5", resetOrTaxes ? nChargeTypeAssistant : -1 },
                    { "?chargetypeid6", resetRecoveryTaxes ? nChargeTypeRecovery : -1 }
                };
                // The flags must be final before the amount steps run, because those steps read
                // tax1 and tax2.
                Client.Execute(strSQL, dicParams);
            }

            // Tax type ids are always refreshed for all six charge types, whether or not the flags
            // were reset above.
            strSQL = @"UPDATE SalesPackageDetails, vSalesPackagesDetailTaxes SET
                            TaxTypeId1 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType1, 0), 
                            TaxTypeId2 = IF(TaxType1 > 0 || TaxType2 > 0, TaxType2, 0)
                        WHERE SalesPackageDetails.SalesPackageDetailId = vSalesPackagesDetailTaxes.SalesPackageDetailId
                            AND SalesPackageDetails.salespackageid = ?salespackageid
                            AND ChargeTypeId IN(?chargetypeid1, ?chargetypeid2, ?chargetypeid3, 
                                                ?chargetypeid4, ?chargetypeid5, ?chargetypeid6)";
            // Clear empties the old dictionary, which is then replaced by a new one holding all
            // six charge types.
            dicParams.Clear();
            dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid1", nChargeTypeProcedure },
                { "?chargetypeid2", nChargeTypeProduct },
                { "?chargetypeid3", nChargeTypeORFee },
                { "?chargetypeid4", nChargeTypeAnesthesia },
                { "?chargetypeid5", nChargeTypeAssistant },
                { "?chargetypeid6", nChargeTypeRecovery }
            };
            // Runs before the amount steps. Those steps choose between typed and general rates
            // from the view's TaxType1 and TaxType2, not from the stored ids.
            Client.Execute(strSQL, dicParams);

            // The rate is stored as a percent, hence the division by 100 and rounding to cents.
            // Example: TotalAmount 250.00 at rate 16 gives 40.00. Without typed taxes, the general
            // TaxRate is applied under tax1.
            strSQL = @"UPDATE SalesPackageDetails, vSalesPackagesDetailTaxes  SET
                            TaxAmount1 = ROUND( IF(TaxType1 || TaxType2, IF(tax1, TotalAmount * TaxType1Rate, 0), IF(tax1, TotalAmount * TaxRate, 0)) / 100 , 2)
                        WHERE SalesPackageDetails.SalesPackageDetailId = vSalesPackagesDetailTaxes.SalesPackageDetailId
                            AND SalesPackageDetails.salespackageid = ?salespackageid";
            dicParams.Clear();
            dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };
            // Unlike the flag and type steps, this one is not filtered by charge type, so every
            // line of the package that appears in the view gets its TaxAmount1 recomputed.
            Client.Execute(strSQL, dicParams);

            // Tax 2 exists only with typed taxes; otherwise TaxAmount2 becomes 0.
            strSQL = @"UPDATE SalesPackageDetails, vSalesPackagesDetailTaxes SET
                            TaxAmount2 = ROUND( IF(TaxType1 || TaxType2, IF(tax2,TotalAmount*TaxType2Rate, 0), 0) / 100 , 2)
                        WHERE SalesPackageDetails.SalesPackageDetailId = vSalesPackagesDetailTaxes.SalesPackageDetailId
                            AND SalesPackageDetails.salespackageid = ?salespackageid";
            dicParams.Clear();
            dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };
            // Also unfiltered by charge type. Example: TotalAmount 250.00 at a typed rate of 4
            // gives TaxAmount2 10.00 when tax2 is set.
            Client.Execute(strSQL, dicParams);

            // This must come last, after both partial amounts are final, because the total is
            // their sum.
            strSQL = @"UPDATE SalesPackageDetails SET
                              taxamount = taxamount1 + taxamount2
                        WHERE salespackageid = ?salespackageid";
            dicParams.Clear();
            dicParams = new Dictionary<string, object>
            {
                { "?salespackageid", nSalesPackageId }
            };
            // This step has no join. Lines missing from the view keep their old TaxAmount1 and
            // TaxAmount2, but their taxamount is still summed again from those old values.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Same statement and shape as UpdateORCost, applied to a recovery fee row.
        /// </summary>
        public void UpdateRecoveryCost(int nSalesPackageDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2)
        {
            // The change is limited to the single line id passed in; other recovery rows in the
            // package are untouched.
            string strSQL = @"UPDATE salespackagedetails SET
                            Quantity = ?qty, 
                            PriceEach = ?priceeach, 
                            TotalPrice = ?totalprice, 
                            TotalDiscount = ?totaldiscount, 
                            TotalAmount = ?totalamount, 
                            tax1 = ?tax1,
                            tax2 = ?tax2
                        WHERE salespackagedetailid = ?salespackagedetailid";
            // dTotalPrice fills both PriceEach and TotalPrice, with quantity fixed at 1.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
				{ "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?salespackagedetailid", nSalesPackageDetailId }
            };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Rescales, over every line of the procedure charge type in the package, the cost and
        /// discount share held in the column pair chosen by the flags. The ratios are new over old.
        /// </summary>
        public void UpdateCosts(int nSalesPackageDetailId, int nSalesPackageId, bool bUserEntry, bool isOrFee, bool isAnesthesia, double dNewCost, double dNewDiscount, double dOldCost, double dOldDiscount, int nChargeTypeProcedure)
        {
            // User-entered rows keep their own cost and discount, so rescaling applies only to
            // items the system generated.
            if (bUserEntry)
                return;
            // Nothing changed, so there is nothing to rescale; this also keeps an empty SET clause
            // out of the statement below.
            if (dNewCost == dOldCost && dNewDiscount == dOldDiscount)
                return;

            string cost = "";
            string setClause = "";
            // Both ratios default to 1, so a placeholder whose clause is not built is still bound
            // to a harmless value.
            double percentCost = 1;
            // percentDiscount keeps its default of 1 when the discount is unchanged.
            double percentDiscount = 1;

            // The prefix picks the column pair: "OR" targets ORCost/ORDiscount, "Anesthesia"
            // targets AnesthesiaCost/AnesthesiaDiscount. If both flags are set, anesthesia wins
            // because it is assigned last; with neither set, the bare Cost/Discount columns are
            // used.
            if (isOrFee)
            {
                cost = "OR";
            }
            if (isAnesthesia)
            {
                cost = "Anesthesia";
            }
            // Cost is scaled by the ratio new/old so every procedure line keeps its share.
            // Example: old 200, new 300 gives percentCost 1.5, and a line holding 80 becomes 120.
            // An old cost of zero cannot be scaled, so the column is left alone.
            if (dNewCost != dOldCost && dOldCost != 0)
            {
                // The column appears on both sides, so each line's stored value is multiplied in
                // place rather than replaced.
                setClause = setClause + cost + "Cost = " + cost + "Cost * ?percentCost";
                // Example: dNewCost 300 over dOldCost 200 gives 1.5.
                percentCost = dNewCost / dOldCost;
            }
            if (dNewDiscount != dOldDiscount)
            {
                // With a nonzero old discount the existing per-line discount is scaled. Example:
                // old 50, new 25 gives 0.5, so a line discount of 20 becomes 10.
                if (dOldDiscount != 0)
                {
                    if (setClause.Length > 0)
                        setClause += ", ";
                    setClause = setClause + cost + "Discount = " + cost + "Discount * ?percentDiscount";
                    // Dividing by dOldDiscount is guarded by the test above, so it never divides
                    // by zero.
                    percentDiscount = dNewDiscount / dOldDiscount;
                }
                else if (dNewCost != 0)
                {
                    if (setClause.Length > 0)
                        setClause += ", ";
                    // With no old discount to scale, the discount is rebuilt from the line's cost.
                    // MySQL evaluates single-table UPDATE assignments left to right, so when the
                    // cost clause comes first this reads the already scaled cost. Example: cost
                    // 200 to 300, discount 0 to 30 gives 0.1, and a line whose cost goes from 80
                    // to 120 gets a discount of 12.
                    setClause = setClause + cost + "Discount = " + cost + "Cost * ?percentDiscount";
                    // Guarded by dNewCost != 0, so this division is never by zero.
                    percentDiscount = dNewDiscount / dNewCost;
                }
            }
            // If neither branch added a clause, there is nothing to rescale and no statement is
            // run. Only the column names come from code; all values go in as parameters.
            if (setClause.Length == 0)
                return;
            // Applies to every line of the package with the charge type passed as
            // nChargeTypeProcedure.
            string strSQL = @"UPDATE salespackagedetails SET 
                            " + setClause + @"
                             WHERE salespackageid = ?salespackageid AND chargetypeid = ?chargetypeid";
            // Both ratios are always bound, even when only one of them appears in setClause.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
				{ "?percentCost", percentCost },
                { "?percentDiscount", percentDiscount },
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeTypeProcedure }
            };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        public void Delete(int nSalesPackageDetailId, int nChargeTypeFee, int nChargeTypeAnesthesia, int nChargeTypeProcedure)
        {
            // The order matters. Discounts go first, then the cost clearing reads this row to find
            // its package and charge type, and only after that is the row deleted; deleting first
            // would leave the cost clearing nothing to match.
            Client.SalesPackageDiscounts.DeleteBySalesPackageDetailId(nSalesPackageDetailId);
            // The three charge type ids let the helper recognize a generated OR fee or anesthesia
            // row and find the procedure lines to clear.
            updateCosts(nSalesPackageDetailId, nChargeTypeFee, nChargeTypeAnesthesia, nChargeTypeProcedure);
            // Runs last, so both earlier steps can still find the row.
            delete(nSalesPackageDetailId);
        }

        /// <summary>
        /// Removes all lines of a package in one statement. Unlike Delete, it deletes no discounts
        /// and clears no spread costs.
        /// </summary>
        public void DeleteBySalesPackageId(int nSalesPackageId)
        {
            // Only this table is touched; rows in other tables that point at these lines are left
            // in place.
            String strSQL = @"DELETE FROM SalesPackageDetails WHERE SalesPackageId=?salespackageid";
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId } };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        /// <summary>
        /// Removes every other system-generated row of this charge type in the package, leaving the
        /// given detail and any user entries. This keeps a single generated row per fee type.
        /// </summary>
        public void DeleteDuplicateCost(int nSalesPackageId, int nSalesPackageDetailId, int nChargeType)
        {
            // Rows whose UserEntry is NULL also survive, because NOT NULL is not true.
            string strSQL = @"DELETE FROM salespackagedetails
                    WHERE salespackageid = ?salespackageid
                        AND chargetypeid = ?chargetypeid
                        AND salespackageDetailId != ?salespackageDetailId
                        AND NOT UserEntry";

            // The kept detail id is excluded by the != test, so it survives even when it is a
            // generated row.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId },
                { "?chargetypeid", nChargeType },
                { "?salespackageDetailId", nSalesPackageDetailId } };

            // Passing an id outside the package keeps no row, so every generated row of that
            // charge type in the package is deleted.
            Client.Execute(strSQL, dicParams);
        }
        ///***************
        /// Métodos privados
        ///***************

        private void updateNewPrice(int nSalesPackageDetailId, double dPrice, double dTotalPrice, double dTotalDiscount, double dTotalAmount)
        {
            // Called only by UpdateNewPrice. It writes the unit price and three totals for one
            // line and leaves ExpNumHours and Quantity alone.
            string strSQL = @"UPDATE salespackagedetails SET PriceEach = ?priceeach, TotalPrice = ?totalprice, TotalDiscount = ?totaldiscount, TotalAmount = ?totalamount WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackagedetailid", nSalesPackageDetailId},
                { "?priceeach", dPrice},
                { "?totalprice", dTotalPrice},
                { "?totaldiscount", dTotalDiscount},
                { "?totalamount", dTotalAmount} };

            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }

        private void updatePriceAndNumHours(int nSalesPackageDetailId, double dPrice, double dNumHours, double dTotalPrice, double dTotalDiscount, double dTotalAmount)
        {
            // Called only by UpdatePrice. It writes the same columns as updateNewPrice plus
            // ExpNumHours.
            string strSQL = @"UPDATE salespackagedetails SET PriceEach = ?priceeach, ExpNumHours = ?expnumhours, TotalPrice = ?totalprice, TotalDiscount = ?totaldiscount, TotalAmount = ?totalamount WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackagedetailid", nSalesPackageDetailId},
                { "?priceeach", dPrice},
                { "?expnumhours", dNumHours},
                { "?totalprice", dTotalPrice},
                { "?totaldiscount", dTotalDiscount},
                { "?totalamount", dTotalAmount} };

            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }
        private void delete(int nSalesPackageDetailId)
        {
            // Deletes only this row. Delete calls it last, after discounts and spread costs are
            // cleared.
            string strSQL = @"DELETE FROM salespackagedetails WHERE salespackagedetailid = ?salespackagedetailid";

            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackagedetailid", nSalesPackageDetailId } };
            // No return value is read from Execute here.
            Client.Execute(strSQL, dicParams);
        }
        private void updateCosts(int nSalesPackageDetailId, int nChargeTypeFee, int nChargeTypeAnesthesia, int nChargeTypeProcedure)
        {
            // When the removed row is a system-generated OR-fee row, the OR cost and discount
            // spread over that package's procedure lines are zeroed. The second statement does the
            // same for anesthesia. For any other row, the inner select is empty and nothing
            // changes. Both statements go in one Execute call, so the client must accept multiple
            // statements.
            string strSQL = @"UPDATE salespackagedetails
                INNER JOIN (SELECT salespackageid FROM salespackagedetails WHERE salespackagedetailid = ?salespackagedetailid AND userentry = 0 AND chargetypeid = ?chargetypeorfee) CurrentDetail
                    ON CurrentDetail.salespackageid = salespackagedetails.salespackageid AND salespackagedetails.chargetypeid = ?chargetypeprocedure
                SET salespackagedetails.ORCost = 0, salespackagedetails.ORDiscount = 0;

                UPDATE salespackagedetails
                INNER JOIN (SELECT salespackageid FROM salespackagedetails WHERE salespackagedetailid = ?salespackagedetailid AND userentry = 0 AND chargetypeid = ?chargetypeanesthesia) CurrentDetail
                    ON CurrentDetail.salespackageid = salespackagedetails.salespackageid AND salespackagedetails.chargetypeid = ?chargetypeprocedure
                SET salespackagedetails.AnesthesiaCost = 0, salespackagedetails.AnesthesiaDiscount = 0;";
            // ?salespackagedetailid and ?chargetypeprocedure each appear in both statements and
            // are bound once by name.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackagedetailid", nSalesPackageDetailId },
                { "?chargetypeorfee", nChargeTypeFee},
                { "?chargetypeanesthesia", nChargeTypeAnesthesia},
                { "?chargetypeprocedure", nChargeTypeProcedure} };
            // Both statements run in this one Execute call.
            Client.Execute(strSQL, dicParams);
        }

        public DataSet GetBySalesPackageIdForPNPlus(int nSalesPackageId)
        {

            // Same columns as the list view plus the unit price, sorted by description instead of
            // charge type.
            string strSQL = @"SELECT  salespackagedetails.salespackagedetailid,
                                  format(quantity,2) as quantity,
                                  vsalespackagedetaildescriptions.description,
                                  format(priceeach,2) as priceeach,
                                  format(totalprice,2) as totalprice,
                                  format(totaldiscount,2) as totaldiscount,
                                  format(totalamount,2) as totalamount,
                                  if(tax1 or tax2, CONCAT( 'T', if(tax1, '1', '') , if(tax2, '2', '')), '') as tax,
                                  taxamount,
                                  chargetypeid
                            FROM salespackagedetails
                                LEFT JOIN vsalespackagedetaildescriptions
                                    ON(salespackagedetails.salespackagedetailid = vsalespackagedetaildescriptions.salespackagedetailid)
                            WHERE salespackageid = ?salespackageid
                            ORDER BY description";
            // Only the package id is bound, as in the list view query.
            Dictionary<string, object> dicParams = new Dictionary<string, object> {
                { "?salespackageid", nSalesPackageId }
            };

            // ORDER BY description uses the view's column. Lines with no description get NULL from
            // the LEFT JOIN, and MySQL sorts NULLs first in ascending order.
            return Client.GetDataSet(strSQL, dicParams);
        }
    }
}

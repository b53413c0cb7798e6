/*
 * Handles quote and bill line items kept in the PatientChargeDetail table. It reads a quote's
 * lines, inserts and updates procedure, product, cost and membership rows, copies a whole quote,
 * and adds bill lines from a precertification. All SQL is parameterized and run through
 * Client.Execute, Client.GetDataSet or Client.GetDataTable. The quote-level methods follow a fixed
 * order: insert the row, attach its discounts and skip-discount list to the new id, then call
 * PatientQuotes.Calculate to refresh the quote. Procedure and product updates delete the old row
 * and insert a new one, so the line id changes. BillQuoteFlag separates quote rows from bill rows,
 * and ChargeTypeId separates procedures, products and memberships.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using DataAccess;

    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Obtiene todos los productos o procedimientos de una cotización.
        /// </summary>
        public DataSet GetQuoteItemsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlagQuote, int nChargeTypeProcedure, int nChargeTypeProduct)
        {
            DataSet dsRetVal = null;
            {
                // The procedures and products joins each also test chargetypeid, so one
                // ProcedureProductId value links only to the table of its own charge type and
                // never picks up both a procedure and a product. IFNULL turns missing names,
                // styles, CPT codes and discount texts into '' and dontprint into 0. Most columns
                // have no alias, so callers must read them by position. The eighth column is the
                // net price (totalprice - totaldiscount) and the eleventh is the gross (quantity *
                // priceeach). Rows are grouped by charge type and then ordered by detail id.
                string strSql = @"
                SELECT chargetypeid, quantity, vPatientchargeDetailDescriptions.description, IFNULL(procedurecategories.name, ''), IFNULL(products.style, ''), priceeach, totaldiscount, totalprice - totaldiscount,
                    userentry, recoveryfacilitynights, quantity * priceeach, IFNULL(procedures.laymansterms,''), IFNULL(procedures.cptcode,''),PatientChargeDetail.patientchargedetailid,
                    IFNULL(vPatientDiscountComments.Comments, ''),
                    IFNULL(vPatientDiscountReasons.Reasons, ''), IFNULL(products.dontprint, 0) AS dontprint,
                    IFNULL(vPatientDiscountReasonsWithAmount.Reasons, '')
                FROM PatientChargeDetail
                    INNER JOIN vPatientChargeDetailDescriptions ON(PatientChargeDetail.patientchargedetailid = vPatientChargeDetailDescriptions.patientchargedetailid)
                    LEFT JOIN procedures ON(PatientChargeDetail.procedureproductid = procedures.procedureid AND PatientChargeDetail.chargetypeid = ?chargetypeprocedures)
                    LEFT JOIN procedurecategories ON(procedures.procedurecategoryid = procedurecategories.procedurecategoryid)
                    LEFT JOIN products ON(PatientChargeDetail.procedureproductid = products.productid AND PatientChargeDetail.chargetypeid = ?chargetypeproducts)
                    INNER JOIN patientquotes ON(PatientChargeDetail.patientbillquoteid = patientquotes.patientquoteid)
                    LEFT JOIN vPatientDiscountComments ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountComments.PatientChargeDetailId)
                    LEFT JOIN vPatientDiscountReasons ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasons.PatientChargeDetailId)
                    LEFT JOIN vPatientDiscountReasonsWithAmount ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasonsWithAmount.PatientChargeDetailId)
                WHERE patientbillquoteid = ?patientbillquoteid
                    AND billquoteflag = ?billquoteflag
                ORDER BY chargetypeid, PatientChargeDetail.patientchargedetailid;";

                // Each key must match a ?-placeholder in the SQL text exactly. nBillQuoteFlagQuote
                // is what filters on billquoteflag, so any flag value can be passed despite the
                // name.
                Dictionary<string, object> dicParameters = new Dictionary<string, object>()
                {
                    { "?chargetypeprocedures", nChargeTypeProcedure },
                    { "?chargetypeproducts", nChargeTypeProduct },
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlagQuote }
                };
                // The DataSet from the client is returned as is, with no null or empty check here.
                dsRetVal = Client.GetDataSet(strSql, dicParameters);
                return dsRetVal;
            }
        }

        /// <summary>
        /// Get ids of procedures or products that are not gift card or cover well
        /// </summary>
        public List<int> GetItemsIdsToApplyPromotionalDiscounts(int nBillQuoteFlag, int nPatientBillQuoteId)
        {
            // Starts empty, so the caller gets an empty list, never null, when the query returns
            // no table or no rows.
            List<int> result = new List<int>();

            // Get id for gift card and cover well
            int nGiftCardProductId = Client.Products.GetIdForGiftCard();
            int nCoverWellProductId = Client.Products.GetIdForCoverWell();

            // Only procedure and product rows are kept. The IF applies the gift card and cover
            // well exclusion to product rows only, and 1=1 keeps every procedure row. For example,
            // a product row whose ProcedureProductId equals the gift card id is dropped. A
            // procedure row with that same numeric id is kept.
            string query = @"SELECT 
                            PatientChargeDetailId 
                        FROM PatientChargeDetail 
                        WHERE PatientBillQuoteId = ?PatientBillQuoteId 
                          AND BillQuoteFlag = ?BillQuoteFlag 
                          AND ChargeTypeId IN(?nChargeTypeProcedure, ?nChargeTypeProduct) 
                          AND (IF(ChargeTypeId = ?nChargeTypeProduct, ProcedureProductId NOT IN (?nProductGiftCard, ?nProductCoverWell), 1=1));";
            // The charge type ids come from the ChargeTypes constants rather than from arguments.
            // The two product ids come from the lookups above.
            var parameters = new Dictionary<string, object>
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?nChargeTypeProcedure", ChargeTypes.Procedure },
                { "?nChargeTypeProduct", ChargeTypes.Product },
                { "?nProductGiftCard", nGiftCardProductId },
                { "?nProductCoverWell", nCoverWellProductId }
            };

            var dtQuoteItems = Client.GetDataTable(query, parameters);
            // A null table and an empty table are both treated as having no items.
            if (dtQuoteItems != null && dtQuoteItems.Rows.Count > 0)
            {
                // Reads PatientChargeDetailId from each row as an int, keeping the row order the
                // query returns.
                result = dtQuoteItems.AsEnumerable().Select(row => row.Field<int>("PatientChargeDetailId")).ToList();
            }

            return result;
        }

        /// <summary>
        /// Copia una cotización desde otra cotización existente.
        /// </summary>
        public int CopyQuoteFromQuote(int nPatientBillQuoteId, int nBillQuoteFlag, string strQuoteName, System.DateTime dtQuote, int nQuoteTypeMembership)
        {
            // Creates the new quote header from the source quote under the new name and date. Its
            // id is the target for every copy below.
            int nQuoteId = Client.PatientQuotes.CopyById(nPatientBillQuoteId, strQuoteName, dtQuote);
            // Copies the source quote's totals rows for this flag onto the new quote id.
            Client.PatientChargeTotals.InsertByPatientBillQuoteId(nPatientBillQuoteId, nQuoteId, nBillQuoteFlag);

            // The quote type is read from the source quote. It decides below whether membership
            // plan data is copied for each item.
            int nQuoteType = Client.PatientQuotes.GetQuoteTypeById(nPatientBillQuoteId);

            // These are the source quote's line ids for the given flag. Each one is copied in the
            // loop.
            List<int> lstQuoteItemIds = getIdsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);

            // Maps each old line id to its new id. CopyByOldIds needs this map after the loop to
            // point copied quote-level discounts at the new lines. If the list held the same id
            // twice, Add would throw.
            Dictionary<int, int> dicPatientChargeDetailsOldNew = new Dictionary<int, int>();
            foreach (int nOldPatientChargeDetailId in lstQuoteItemIds)
            {
                // Inserts a copy of the line under the new quote and returns the new line id.
                int nNewPatientChargeDetailId = copyQuoteById(nOldPatientChargeDetailId, nQuoteId, nBillQuoteFlag);
                dicPatientChargeDetailsOldNew.Add(nOldPatientChargeDetailId, nNewPatientChargeDetailId);

                // Line-level discounts are copied right after their line exists, because they are
                // keyed by the new line id.
                Client.PatientDiscounts.CopyByPatientChargeDetailId(nOldPatientChargeDetailId, nNewPatientChargeDetailId);

                // Membership plan rows are copied only when the source quote's type equals the
                // membership type value the caller passes in.
                if (nQuoteType == nQuoteTypeMembership)
                {
                    copyPatientMembershipPlanById(nOldPatientChargeDetailId, nNewPatientChargeDetailId);
                }
            }
            
            // Quote-level discounts are read and copied only after the loop has filled the
            // old-to-new map. Run earlier, their line references could not be translated.
            List<int> lstBillQuoteDiscountIds = Client.PatientDiscounts.GetIdsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);
            Client.PatientDiscounts.CopyByOldIds(nQuoteId, nBillQuoteFlag, lstBillQuoteDiscountIds, dicPatientChargeDetailsOldNew);

            return nQuoteId;
        }

        /// <summary>
        /// Inserta un procedimiento a la cotización.
        /// </summary>
        public int InsertQuoteProcedure(int nPatientQuoteId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // Inserts the procedure line itself with the Quote flag and the Procedure charge type.
            // The id returned here is the method's result.
            int nPatientChargeDetailId = Client.PatientChargeDetail.InsertProcedure(nPatientQuoteId, BillQuoteFlags.Quote, ChargeTypes.Procedure, nProcedureId,
                dQuantity, dExpNumHours, dPriceEach, dTotalPrice, dTotalDiscount, dTotalFee,
                bTax1, bTax2, strManualDescription, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIncomeUserId, nIncomeFacilityId, nSellerUserId);

            // The discounts and the list of quote discounts to skip are attached to the new
            // procedure line's id.
            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Collects only the lines added for bundled products and sales packages, not the
            // procedure line. This list decides which lines get promotional discounts.
            List<int> lstQuoteItemIds = new List<int>();
            // Insertar los productos que pertenecen a los productos del procedimiento.
            DataTable dtProducts = Client.ProcedureProducts.GetProductsByProcedureId(nProcedureId);
            // dtProducts is used without a null check. The facility lookup below runs only when
            // the procedure has bundled products.
            if (dtProducts.Rows.Count > 0)
            {
                // The quote's product facility is read once and reused for every bundled product.
                int nProductFacilityLocationId = Client.PatientQuotes.GetProductFacilityIdById(nPatientQuoteId);
                foreach (DataRow drProduct in dtProducts.Rows)
                {
                    int nProductId = System.Convert.ToInt32(drProduct["ProductId"]);
                    // The product quantity scales with the procedure quantity. For example, 3
                    // units per procedure with a procedure quantity of 2 gives 6.
                    double dProductQuantity = System.Convert.ToDouble(drProduct["Quantity"]) * dQuantity;
                    string strProductName = System.Convert.ToString(drProduct["ProductName"]);
                    double dClientCost = System.Convert.ToDouble(drProduct["ClientCost"]);
                    bool bDefaultTaxProduct = System.Convert.ToBoolean(drProduct["DefaultTaxProduct"]);
                    bool bDefaultTaxProduct2 = System.Convert.ToBoolean(drProduct["DefaultTaxProduct2"]);
                    double dLastCost = System.Convert.ToDouble(drProduct["LastCost"]);

                    // The price is quantity times client cost. With 6 units at a client cost of
                    // 10, the total price is 60.
                    double dProductTotalPrice = dProductQuantity * dClientCost;

                    // When the quote has a facility, its default tax flags are ORed with the
                    // product's flags. The facility can switch a tax on but can never switch it
                    // off.
                    if (nProductFacilityLocationId > 0)
                    {
                        // If the facility row is not found, the product's own tax flags stay
                        // unchanged.
                        DataRow drServiceFacilities = Client.ServiceFacilities.GetById(nProductFacilityLocationId);
                        if (drServiceFacilities != null)
                        {
                            bDefaultTaxProduct = System.Convert.ToBoolean(drServiceFacilities["defaulttaxproduct1"]) || bDefaultTaxProduct;
                            bDefaultTaxProduct2 = System.Convert.ToBoolean(drServiceFacilities["defaulttaxproduct2"]) || bDefaultTaxProduct2;
                        }
                    }

                    // Bundled products are inserted with LastCost as cost, a discount of 0, a
                    // total fee equal to the total price, and an empty description. They share the
                    // procedure's sales package ids, and their income user, income facility and
                    // seller ids are 0.
                    int nQuoteItemId = Client.PatientChargeDetail.InsertProduct(nPatientQuoteId, BillQuoteFlags.Quote, ChargeTypes.Product, nProductId,
                                dProductQuantity, dClientCost, dLastCost, dProductTotalPrice, 0, dProductTotalPrice, bDefaultTaxProduct, bDefaultTaxProduct2, "",
                                nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, 0, 0, 0);

                    lstQuoteItemIds.Add(nQuoteItemId);
                }
            }

			// The same variable is reused for the procedure's sales packages. This loop runs
			// whether or not any bundled products were found.
			dtProducts = Client.ProcedureSalesPackages.GetSalesPackagesByProcedureId(nProcedureId);

			foreach (DataRow drProduct in dtProducts.Rows)
			{
				int nProductSalesPackageId = System.Convert.ToInt32(drProduct["SalesPackageId"]);
				// Each sales package gets its own new grouped sales package on this quote. All of
				// its copied detail lines are tied to that group.
				int nGroupedSalesPackageIdNew = Client.GroupedSalesPackages.Insert(nPatientQuoteId, nProductSalesPackageId, 0);

				// Copies the package's detail lines into the quote under the new group and returns
				// their ids.
				List<int> lstQuoteItemIdsSalesPackage = Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientQuoteId, BillQuoteFlags.Quote, nProductSalesPackageId,
					nGroupedSalesPackageIdNew, false, false, null, 0, 1);

				lstQuoteItemIds.AddRange(lstQuoteItemIdsSalesPackage);
			}

			// Promotional discounts are requested only when at least one product or package line
			// was added. The procedure line is never passed here.
			if (lstQuoteItemIds.Count > 0)
            {
                Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Quote, nPatientQuoteId, lstQuoteItemIds, false);
            }

            // Recalculates the quote with the first four flags set to true. This is the same call
            // UpdateQuoteProcedure makes when fees changed.
            Client.PatientQuotes.Calculate(nPatientQuoteId, true, true, true, true, false, false, false, false, strComputerName, strComputerUserName);

            return nPatientChargeDetailId;
        }

        /// <summary>
        /// Inserta un registro de procedimiento.
        /// </summary>
        public int InsertProcedure(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach,
            double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription,
            int nSalesPackageId, int nsalesPackageDetailId, int nGroupedSalesPackageId, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId)
        {
            // Procedure rows store ExpNumHours and have no Cost column, unlike the product insert
            // below.
            const string cstrSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, BillQuoteFlag, ChargeTypeId, Quantity, ExpNumHours, 
                    PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, Description, salespackageid, salesPackageDetailId, GroupedSalesPackageId, 
                    IncomeUserId, IncomeFacilityId, SellerUserId)
                VALUES 
                    (?patientbillid, ?procedureid, ?billquoteflag, ?chargetypeid, ?qty, ?expnumhours,
                    ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, ?Description, ?nSalesPackageId, ?nsalesPackageDetailId, ?nGroupedSalesPackageId, 
                    ?IncomeUserId, ?IncomeFacilityId, ?SellerUserId);";

            // dTotalFee is written to TotalAmount. The SQL uses ?patientbillid as the placeholder
            // for the quote or bill id.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillQuoteId },
                { "?procedureid", nProcedureId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?chargetypeid", nChargeType },
                { "?qty", dQuantity },
                { "?expnumhours", dExpNumHours },
                { "?priceeach", dPriceEach },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?Description", strManualDescription },
                { "?nSalesPackageId", nSalesPackageId },
                { "?nsalesPackageDetailId", nsalesPackageDetailId },
                { "?nGroupedSalesPackageId", nGroupedSalesPackageId },
                { "?IncomeUserId", nIncomeUserId },
                { "?IncomeFacilityId", nIncomeFacilityId },
                { "?SellerUserId", nSellerUserId }
            };
            // Callers use the value Client.Execute returns as the new line's id.
            return Client.Execute(cstrSql, dicParameters);
        }

        /// <summary>
        /// Actualiza un registro de procedimiento.
        /// </summary>
        public void UpdateQuoteProcedure(int nPatientChargeDetailId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, bool bUpdateAsFixed, bool bFeesChanged, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // GetById must return a row here. The quote id is read before the delete, because the
            // row no longer exists afterwards.
            int nPatientBillQuoteId = System.Convert.ToInt32(Client.PatientChargeDetail.GetById(nPatientChargeDetailId)["PatientBillQuoteId"]);

            // The old line is removed first and then re-inserted with the new values. The
            // replacement gets a new id, which this void method does not return to the caller.
            Client.PatientChargeDetail.DeleteQuoteItemsByIds(new List<int>(new int[] { nPatientChargeDetailId }), true, false, strComputerName, strComputerUserName);

            // The replacement always gets the Quote flag and the Procedure charge type, whatever
            // the old row held.
            int nNewPatientChargeDetailId = Client.PatientChargeDetail.InsertProcedure(nPatientBillQuoteId, BillQuoteFlags.Quote, ChargeTypes.Procedure, nProcedureId,
                dQuantity, dExpNumHours, dPriceEach, dTotalPrice, dTotalDiscount, dTotalFee,
                bTax1, bTax2, strManualDescription, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIncomeUserId, nIncomeFacilityId, nSellerUserId);

            // Discounts and the skip list are re-attached to the new line id, not to the old one.
            Client.PatientDiscounts.Insert(nNewPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nNewPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Fixed is set only when requested. Otherwise the new row keeps whatever Fixed value
            // the insert gives it.
            if (bUpdateAsFixed)
            {
                Client.PatientChargeDetail.UpdateFixedFieldById(nNewPatientChargeDetailId, true);
            }

            // bFeesChanged picks the flag set for the recalculation. Changed fees run the same
            // call InsertQuoteProcedure makes; otherwise every flag is false.
            if (bFeesChanged)
            {
                Client.PatientQuotes.Calculate(nPatientBillQuoteId, true, true, true, true, false, false, false, false, strComputerName, strComputerUserName);
            }
            else
            {
                Client.PatientQuotes.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);
            }
        }

        /// <summary>
        /// Inserta un producto a la cotización.
        /// </summary>
        public int InsertQuoteProduct(int nPatientQuoteId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // Unlike a procedure insert, this adds no bundled products or sales packages and
            // requests no promotional discounts.
            int nPatientChargeDetailId = Client.PatientChargeDetail.InsertProduct(nPatientQuoteId, BillQuoteFlags.Quote, ChargeTypes.Product, nProductId,
                dQuantity, dPriceEach, dCost, dTotalPrice, dTotalDiscount, dTotalFee,
                bTax1, bTax2, strManualDescription, nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIncomeUserId, nIncomeFacilityId, nSellerUserId);

            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Recalculates the quote with every flag false after the line and its discounts exist.
            Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);

            return nPatientChargeDetailId;
        }

        /// <summary>
        /// Inserta un registro de producto.
        /// </summary>
        public int InsertProduct(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nProductId, double dQuantity, double dPriceEach,
            double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription,
            int nSalesPackageId, int nsalesPackageDetailId, int nGroupedSalesPackageId, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId)
        {
            // Product rows store Cost and have no ExpNumHours column, unlike the procedure insert.
            const string cstrSql = @"
                INSERT INTO PatientChargeDetail (
                    PatientBillQuoteId, ProcedureProductId, Quantity, PriceEach, Cost, 
                    TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    BillQuoteFlag, ChargeTypeId, Description, salespackageid, salesPackageDetailId, GroupedSalesPackageId, 
                    IncomeUserId, IncomeFacilityId, SellerUserId 
                ) VALUES (
                    ?patientquoteid, ?productid,  ?qty, ?priceeach, ?cost,
                    ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?billquoteflag, ?chargetypeid, ?Description, ?nSalesPackageId, ?nsalesPackageDetailId, ?nGroupedSalesPackageId, 
                    ?IncomeUserId, ?IncomeFacilityId, ?SellerUserId);";

            // dTotalFee is written to TotalAmount. The SQL uses ?patientquoteid as the placeholder
            // for the quote or bill id.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?patientquoteid", nPatientBillQuoteId },
                { "?productid", nProductId },
                { "?qty", dQuantity },
                { "?priceeach", dPriceEach },
                { "?cost", dCost },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?billquoteflag", nBillQuoteFlag },
                { "?chargetypeid", nChargeType },
                { "?Description", strManualDescription },
                { "?nSalesPackageId", nSalesPackageId },
                { "?nsalesPackageDetailId", nsalesPackageDetailId },
                { "?nGroupedSalesPackageId", nGroupedSalesPackageId },
                { "?IncomeUserId", nIncomeUserId },
                { "?IncomeFacilityId", nIncomeFacilityId },
                { "?SellerUserId", nSellerUserId }
            };
            // Callers use the value Client.Execute returns as the new line's id.
            return Client.Execute(cstrSql, dicParameters);
        }

        /// <summary>
        /// Actualiza un registro de producto.
        /// </summary>
        public void UpdateQuoteProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // The quote id is read before the delete because the line is removed next.
            int nPatientBillQuoteId = System.Convert.ToInt32(Client.PatientChargeDetail.GetById(nPatientChargeDetailId)["PatientBillQuoteId"]);

            // Deletes the old line, then rebuilds it through InsertQuoteProduct. That call
            // attaches the discounts and recalculates the quote. The new line id it returns is
            // discarded.
            Client.PatientChargeDetail.DeleteQuoteItemsByIds(new List<int>(new int[] { nPatientChargeDetailId }), true, false, strComputerName, strComputerUserName);
            Client.PatientChargeDetail.InsertQuoteProduct(nPatientBillQuoteId, nProductId, dQuantity, dPriceEach, dCost, dTotalPrice,
                                dTotalDiscount, dTotalFee, bTax1, bTax2, strManualDescription,
                                nSalesPackageId, nSalesPackageDetailId, nGroupedSalesPackageId, nIncomeUserId, nIncomeFacilityId, nSellerUserId, dtDiscounts, lstBillQuoteDiscountsToSkip, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Inserta un costo que registra una cotización.
        /// </summary>
        public int InsertCostQuoteItem(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // Cost lines have no procedure or product id and no description. UserEntry is always
            // 1.
            const string cstrSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, Quantity, PriceEach, 
                    TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId, UserEntry)
                VALUES 
                    (?patientquoteid,  ?qty, ?priceeach, 
                    ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid, 1);";            

            // Quantity is fixed at 1 and PriceEach equals the total, so a total of 150 is stored
            // as 1 × 150. Income user and facility are stored as -1.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?patientquoteid", nPatientBillQuoteId },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?tax1", bTax1 },
                { "?tax2", bTax2 },
                { "?incomeuserid", -1 },
                { "?incomefacilityid", -1 },
                { "?billquoteflag", nBillQuoteFlag },
                { "?chargetypeid", nChargeType }
            };
            
            // The value Client.Execute returns is used as the new line id for the discount inserts
            // and as the result.
            int nPatientChargeDetailId = Client.Execute(cstrSql, dicParameters);

            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Recalculates the quote with every flag false once the discounts are attached.
            Client.PatientQuotes.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);

            return nPatientChargeDetailId;
        }

        /// <summary>
        /// Inserts a membership charge line with quantity 1 and returns the value Client.Execute
        /// gives back. It does not attach discounts or recalculate the quote.
        /// </summary>
        public int InsertPatientMembershipDetail(int nPatientBillQuoteId, int nBillQuoteFlag, double dCost, string strDescription,
            System.DateTime dtStartDate, System.DateTime dtEndDate, bool bTax1, int nTaxTypeId1, double dTaxAmount1, bool bTax2, int nTaxTypeId2, double dTaxAmount2)
        {
            // The combined tax is rounded to 2 decimals, while each tax amount is stored
            // unrounded. For example, 3.456 + 1.2 = 4.656 is stored as TaxAmount 4.66.
            double dTaxAmountFinal = System.Math.Round(dTaxAmount1 + dTaxAmount2, 2);

            // A membership line is stored as already received on its start date, with
            // InmediateSale 0 and UserEntry 1.
            const string cstrSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, Quantity, PriceEach, 
                    TotalPrice, TotalAmount, 
                    IncomeUserId, IncomeFacilityId, 
                    BillQuoteFlag, ChargeTypeId, Description, 
                    StartDate, EndDate, 
                    Received, ReceivedDate, 
                    InmediateSale, UserEntry,
                    Tax1, TaxTypeId1, TaxAmount1, 
                    Tax2, TaxTypeId2, TaxAmount2, TaxAmount)
                VALUES 
                    (?PatientBillQuoteId, ?Quantity, ?PriceEach, 
                    ?TotalPrice, ?TotalAmount, 
                    ?IncomeUserId, ?IncomeFacilityId, 
                    ?BillQuoteFlag, ?ChargeTypeId, ?Description, 
                    ?StartDate, ?EndDate, 
                    ?Received, ?ReceivedDate, 
                    0, 1,
                    ?Tax1, ?TaxTypeId1, ?TaxAmount1, 
                    ?Tax2, ?TaxTypeId2, ?TaxAmount2, ?TaxAmount);";
            
            // PriceEach, TotalPrice and TotalAmount all equal dCost, because the quantity is 1.
            // The charge type is always ChargeTypes.Membership.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?Quantity", 1 },
                { "?PriceEach", dCost },
                { "?TotalPrice", 1 * dCost },
                { "?TotalAmount", 1 * dCost },
                { "?IncomeUserId", -1 },
                { "?IncomeFacilityId", -1 },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?ChargeTypeId", ChargeTypes.Membership },
                { "?Description", strDescription },
                { "?StartDate", dtStartDate},
                { "?EndDate", dtEndDate},
                { "?Received", true},
                { "?ReceivedDate", dtStartDate},
                { "?Tax1", bTax1 },
                { "?TaxTypeId1", nTaxTypeId1 },
                { "?TaxAmount1", dTaxAmount1 },
                { "?Tax2", bTax2 },
                { "?TaxTypeId2", nTaxTypeId2 },
                { "?TaxAmount2", dTaxAmount2 },
                { "?TaxAmount", dTaxAmountFinal }
            };
            
            return Client.Execute(cstrSql, dicParameters);
        }

        /// <summary>
        /// Updates a membership line in place, so its id stays the same. The quote flag, received
        /// fields and quantity are left unchanged, and the quote is not recalculated.
        /// </summary>
        public void UpdatePatientMembershipDetail(int nPatientChargeDetailId, double dCost, string strDescription,
            System.DateTime dtStartDate, System.DateTime dtEndDate, bool bTax1, int nTaxTypeId1, double dTaxAmount1, bool bTax2, int nTaxTypeId2, double dTaxAmount2)
        {
            // Same rounding as the insert: only the combined TaxAmount is rounded to 2 decimals.
            double dTaxAmountFinal = System.Math.Round(dTaxAmount1 + dTaxAmount2, 2);

            // Price, totals, description, dates and both taxes are replaced together from the
            // arguments.
            const string cstrSql = @"
                UPDATE PatientChargeDetail SET PriceEach = ?PriceEach, TotalPrice = ?TotalPrice, TotalAmount = ?TotalAmount, 
                    Description = ?Description, StartDate = ?StartDate, EndDate = ?EndDate, 
                    Tax1 = ?Tax1, TaxTypeId1 = ?TaxTypeId1, TaxAmount1 = ?TaxAmount1, 
                    Tax2 = ?Tax2, TaxTypeId2 = ?TaxTypeId2, TaxAmount2 = ?TaxAmount2, TaxAmount = ?TaxAmount
                WHERE PatientChargeDetailId = ?PatientChargeDetailId";
            
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?PriceEach", dCost },
                { "?TotalPrice", 1 * dCost },
                { "?TotalAmount", 1 * dCost },
                { "?Description", strDescription },
                { "?StartDate", dtStartDate},
                { "?EndDate", dtEndDate},
                { "?Tax1", bTax1 },
                { "?TaxTypeId1", nTaxTypeId1 },
                { "?TaxAmount1", dTaxAmount1 },
                { "?Tax2", bTax2 },
                { "?TaxTypeId2", nTaxTypeId2 },
                { "?TaxAmount2", dTaxAmount2 },
                { "?TaxAmount", dTaxAmountFinal },
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
            
            Client.Execute(cstrSql, dicParameters);
        }

        /// <summary>
        /// Inserta procedimientos a la factura, a partir de una precertificación dada.
        /// </summary>
        public void InsertPatientBillDetailsFromPrecertification(int nPatientBillId, int nPrecertificationId, int nProviderId, int nLocationId,
            int nPlaceOfServiceId, string strPlaceOfService, int nMedicareScheduleFeeId, int nMedicaidAgencyId, bool bMedicaid, System.DateTime dtStart)
        {
            // Each row in the first table of the precertification's procedure details becomes one
            // bill line.
            foreach (DataRow drRow in Client.PatientPreCertificationProcedures.GetDetailsByPatientPreCertificationId(nPrecertificationId).Tables[0].Rows)
            {
                string strProcCode = drRow["proccode"].ToString();
                string strDescription = drRow["description"].ToString();
				string strModifier1 = drRow["modifier1"].ToString();
                string strModifier2 = drRow["modifier2"].ToString();
                string strModifier3 = drRow["modifier3"].ToString();
                string strModifier4 = drRow["modifier4"].ToString();
                // The diagnosis value goes through a string before conversion. An empty or
                // non-numeric value makes Convert.ToInt32 throw, and the remaining rows are not
                // processed.
                int nDiagnosisId = System.Convert.ToInt32(drRow["diagnosis"].ToString());
                double dUnits = System.Convert.ToDouble(drRow["Units"]);
                string strAbbreviation = drRow["ShortDescription"].ToString();

                bool bNationalOfficePrice = false;
                bool bIsPackage = false;
                double dUnitPrice = 0;
                double dMedicareMultiplier = 0;

                // The Medicare fee lookup uses the procedure code and only the first modifier.
                double dMedicareFee = Client.Cpt.GetFee(strProcCode, strModifier1, strPlaceOfService, nMedicaidAgencyId, nMedicareScheduleFeeId, bMedicaid); //The Receivable Proccode's Fee Amount
                // The unit price and Medicare multiplier come back through out parameters and
                // replace the zero starting values.
                Client.BillingPrice.GetProcedureCodePrice(strProcCode, nProviderId,
                            nLocationId, nPlaceOfServiceId, dMedicareFee, out dUnitPrice, out bIsPackage, out bNationalOfficePrice, out dMedicareMultiplier);

                // Inserts a Bill-flagged procedure line with the precertification's codes,
                // modifiers, diagnosis and units. The start date comes from the caller, and the
                // end date is fixed at 1900-01-01.
                int nChargeDetailId = Client.PatientChargeDetail.InsertInsuranceProcedure(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure,
                                strProcCode, strDescription, strModifier1, strModifier2, strModifier3, strModifier4, nDiagnosisId, dUnits,
                                dUnitPrice, dtStart, new System.DateTime(1900, 1, 1), strAbbreviation);

                // The multiplier and Medicare fee are stored on the new line after its insert,
                // because they are keyed by its id.
                Client.PatientChargeDetail.UpdateMultiplierMedicareFeeById(nChargeDetailId, dMedicareMultiplier, dMedicareFee);
            }
        }

        /// <summary>
        /// Returns every line of a quote or bill with its totals and hours, ordered by grouped
        /// sales package, then charge type, then description, so each package's lines come out
        /// together.
        /// </summary>
        public DataSet GetQuoteItemsForSalesPackages(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // The LEFT JOIN keeps lines with no entry in the description view, and their
            // description comes back null. TotalHours is expnumhours × quantity, so 1.5 hours × 2
            // gives 3.
            string strSql = @"
                    SELECT patientchargedetail.patientchargedetailid, quantity,
                        vpatientchargedetaildescriptions.description, totalprice, totaldiscount, totalamount, chargetypeid, tax1, tax2, (expnumhours * quantity) AS TotalHours, patientchargedetail.salespackageid, patientchargedetail.GroupedSalesPackageId, patientchargedetail.procedureproductid,patientchargedetail.ChargeTypeId,
                        patientchargedetail.description as ManualDescription, expnumhours
                    FROM patientchargedetail
                        LEFT JOIN vpatientchargedetaildescriptions
                            ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                    WHERE patientbillquoteid = ?quoteid
                        AND billquoteflag = ?billquoteflag
                    ORDER BY patientchargedetail.GroupedSalesPackageId , chargetypeid, vpatientchargedetaildescriptions.description;";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?quoteid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            return Client.GetDataSet(strSql, dicParameters);
        }

        /// <summary>
        /// Adds to the line's discount instead of replacing it. For example, a discount of 10 turns
        /// TotalDiscount 5 into 15 and TotalAmount 100 into 90. The quote is not recalculated here.
        /// </summary>
        public void UpdateAddDiscountById(int nPatientChargeDetailId, double dDiscount)
        {
            string strSql = "UPDATE PatientChargeDetail SET TotalDiscount = TotalDiscount + ?Discount, TotalAmount = TotalAmount - ?Discount WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?Discount", dDiscount },
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
            Client.Execute(strSql, dicParameters);
        }

        /// <summary>
        /// Sets only the Fixed column of the one line. UpdateQuoteProcedure calls it after
        /// re-inserting a line that must stay fixed.
        /// </summary>
        public void UpdateFixedFieldById(int nPatientChargeDetailId, bool bFixed)
        {
            string strSql = "UPDATE patientchargedetail SET Fixed = ?fixed  WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                { "?fixed", bFixed },
                { "?patientchargedetailid", nPatientChargeDetailId }
            };
            Client.Execute(strSql, dicParameters);
        }

    }
}

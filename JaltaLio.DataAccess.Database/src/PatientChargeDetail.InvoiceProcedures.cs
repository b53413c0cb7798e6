/*
 * Adds, updates and re-links procedure charge lines on patient invoices, which are stored as rows
 * of PatientChargeDetail. The insert overloads pass work down a chain. The by-procedure entry
 * point looks up the procedure's name, hours and fee. The short overload looks up the invoice
 * facility and the procedure name. The pricing overload computes totals, discounts and taxes. The
 * widest overload writes the row, then adds the procedure's linked products and sales packages,
 * promotional discounts, the CoverWell recalculation and the invoice recalculation. The update
 * overloads rewrite a line and recalculate its invoice, and the diagnosis routine remaps each
 * line's diagnosis bit flags after the invoice's diagnosis list changes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Writes one raw charge line with every value already computed by the caller and does
        /// nothing else: no discounts, products or invoice recalculation. The result of
        /// Client.Execute is returned as is, and the widest InsertInvoiceProcedure overload uses it
        /// as the new line's PatientChargeDetailId.
        /// </summary>
        public int InsertProcedure(
            int nPatientBillQuoteId, 
            int nBillQuoteFlag,
            int nChargeType, 
            int nProcedureId, 
            double dQuantity, 
            double dExpNumHours,
            double dPriceEach,
            double dTotalPrice,
            double dTotalDiscount,
            double dTotalFee,
            bool bTax1,
            bool bTax2,
            int nDiagCode,
            int nIncomeUserId, 
            int nIncomeFacilityId,
            DateTime dtStart,
            DateTime dtEnd,
            int nSellerUserId,
            string strManualDescription)
        {
            // Columns and placeholders pair up by position. The procedure id goes into
            // ProcedureProductId, the fee goes into TotalAmount and the manual description goes
            // into Description. Keep both lists in the same order when adding a column.
            const string strSql =
                @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, BillQuoteFlag, ChargeTypeId, Quantity, ExpNumHours, 
                    PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, DiagCode, IncomeUserId, IncomeFacilityId, SellerUserID,
                    StartDate, EndDate, Description)
                VALUES 
                    (?patientbillid, ?procedureid, ?billquoteflag, ?chargetypeid, ?qty, ?expnumhours,
                    ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, ?diagcode, ?incomeuserid, ?incomefacilityid, ?nSellerUserID,
                    ?StartDate, ?EndDate, ?strManualDescription);";

            // Keys carry the leading "?" and are spelled exactly as in the SQL text, including
            // mixed-case ones such as ?nSellerUserID and ?strManualDescription. A renamed
            // placeholder needs the same change here.
            Dictionary<string, object> dictParams = new Dictionary<string, object>
                                                        {
                                                            {"?patientbillid", nPatientBillQuoteId},
                                                            {"?procedureid", nProcedureId},
                                                            {"?billquoteflag", nBillQuoteFlag},
                                                            {"?chargetypeid", nChargeType},
                                                            {"?qty", dQuantity},
                                                            {"?expnumhours", dExpNumHours},
                                                            {"?priceeach", dPriceEach},
                                                            {"?totalprice",dTotalPrice},
                                                            {"?totaldiscount",dTotalDiscount},
                                                            {"?totalamount",dTotalFee},
                                                            {"?tax1", bTax1},
                                                            {"?tax2", bTax2},
                                                            {"?diagcode", nDiagCode},
                                                            {"?incomeuserid", nIncomeUserId},
                                                            {"?incomefacilityid", nIncomeFacilityId},
                                                            {"?nSellerUserID", nSellerUserId},
                                                            {"?StartDate", dtStart},
                                                            {"?EndDate", dtEnd},
                                                            {"?strManualDescription", strManualDescription}
                                                        };

            // Any failure raised by Client.Execute passes straight to the caller, because nothing
            // here catches it.
            return Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Returns the ids of the patient's other invoices that already hold this item with a
        /// positive net quantity. Those invoices must be live (not deleted, not voided) and fully
        /// paid (balance due zero). The item must be unpaid and unreceived, or received with a
        /// payment attached, and must not be traded or refund-traded. The list is empty when no
        /// such invoice exists.
        /// </summary>
        public List<int> IsItemAlreadyPaidAndNotReceivedOnAnotherInvoice(
            int nChargeTypeId, 
            int nProcedureProductId, 
            int nPatientBillId)
        {
            // The patient is found through a subquery on the given invoice, so that invoice's own
            // lines are left out by id. NULL Traded or RefundTrade counts as 0. Lines are grouped
            // per invoice and item and kept only if their quantities sum above zero. For example,
            // a line of 2 and a return line of -2 on the same invoice sum to 0, so that invoice is
            // not reported.
            const string strSql = @"SELECT pb.PatientBillId FROM PatientBills AS pb 
                        INNER JOIN PatientChargeDetail AS pcd ON(pb.PatientBillId = pcd.PatientBillQuoteId AND pcd.BillQuoteFlag = ?Bill) 
                        WHERE pcd.ProcedureProductId = ?ProcedureProductId AND pcd.ChargeTypeId = ?ChargeTypeId 
                        AND ((pcd.Received = 0 AND pcd.PatientBillPaymentId = 0) OR (pcd.Received = 1 AND pcd.PatientBillPaymentId != 0))
                        AND IFNULL(pcd.Traded, 0) = 0 AND IFNULL(pcd.RefundTrade, 0) = 0 
                        AND pb.PatientBillId != ?PatientBillId AND pb.DeletedUserId = 0 AND pb.Voided = 0 AND pb.BalanceDue = 0 
                        AND pb.PatientId = (SELECT PatientId FROM PatientBills WHERE PatientBillId = ?PatientBillId)
                        GROUP BY pb.PatientBillId, pcd.ProcedureProductId HAVING SUM(pcd.quantity) > 0";

            // ?PatientBillId appears twice in the SQL, once to exclude the invoice and once in the
            // patient subquery, and both uses are filled from this single entry.
            Dictionary<string, object> dictParams = new Dictionary<string, object>
                                                        {
                                                            {"?Bill", BillQuoteFlags.Bill},
                                                            {"?ProcedureProductId", nProcedureProductId},
                                                            {"?ChargeTypeId", nChargeTypeId},
                                                            {"?PatientBillId", nPatientBillId}
                                                        };

            // Reads the single selected PatientBillId column as ints. The query has no ORDER BY,
            // so the order of the returned ids is not fixed.
            return Client.GetList<int>(strSql, dictParams);
        }

        /// <summary>
        /// Adds a procedure to an invoice using only its id. Quantity is 1, the name comes from the
        /// procedure record, and hours and unit fee come from the procedure's rates for the
        /// invoice's provider and facility. It passes false for invoice calculation, so totals are
        /// recalculated here only if the CoverWell step asks for it.
        /// </summary>
        public int InsertInvoiceProcedureByProcedureId(
            int nPatientBillId,
            int nInvoiceProviderId,
            int nInvoiceIncomeFacilityId,
            int nProcedureId,
            DateTime dtStartDate,
            DateTime dtEndDate,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName)
        {
            // Throws before anything is written if the procedure id has no record.
            var drProcedure = Client.Procedures.GetById(nProcedureId);
            if (drProcedure == null)
            {
                throw new Exception("Procedure not found");
            }

            var strName = Convert.ToString(drProcedure["Name"]);
            // The item-level income user, facility and seller are fixed at 0 here. These zeros are
            // also what gets stored on the line and passed to the pricing overload.
            var dQuantity = 1D;
            var nItemIncomeUserId = 0;
            var nItemIncomeFacilityId = 0;
            var nItemSellerUserId = 0;
            // Because the item-level ids are 0, the fallbacks below always pick the invoice's
            // provider and income facility for the rate lookups.
            var nProviderId = nItemIncomeUserId;
            if (nProviderId <= 0)
            {
                nProviderId = nInvoiceProviderId;
            }

            var nFacilityId = nItemIncomeFacilityId;
            if (nFacilityId <= 0)
            {
                nFacilityId = nInvoiceIncomeFacilityId;
            }

            // Expected hours depend on the procedure, provider and facility together, so changing
            // the fallback rules above changes the stored hours.
            var dExpNumHours = Client.Procedures.GetExpNumHoursByIdAndProviderAndServiceFacility(
                nProcedureId,
                nProviderId,
                nFacilityId,
                true);

            // The unit price is the fee for this procedure, provider and facility. With quantity
            // 1, it also becomes the line's total price before discounts.
            var dPriceEach = Client.Procedures.GetFeesByIdAndProviderAndServiceFacility(nProcedureId, nProviderId, nFacilityId);

            return InsertInvoiceProcedure(
                nPatientBillId,
                nInvoiceIncomeFacilityId,
                nProcedureId,
                strName,
                dtStartDate,
                dtEndDate,
                dQuantity,
                dExpNumHours,
                dPriceEach,
                nItemIncomeUserId,
                nItemIncomeFacilityId,
                nItemSellerUserId,
                false,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                false);
        }
        
        /// <summary>
        /// Adds a procedure when the caller already knows quantity, hours and unit price. It reads
        /// the invoice's income facility and the procedure's name, then passes true for invoice
        /// calculation so totals are refreshed after the insert.
        /// </summary>
        public int InsertInvoiceProcedure(
            int nPatientBillId,
            int nProcedureId,
            DateTime dtStartDate,
            DateTime dtEndDate,
            double dQuantity,
            double dExpNumHours,
            double dPriceEach,
            int nItemIncomeUserId,
            int nItemIncomeFacilityId,
            int nItemSellerUserId,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bAvoidCoverWellCalculation)
        {
            // Throws "Invoice not found" before any write when the invoice id has no row. A DBNull
            // IncomeFacilityId would make Convert.ToInt32 throw InvalidCastException.
            var drPatientBill = Client.PatientBills.GetIncomeFacilityIdDataRowById(nPatientBillId);
            if (drPatientBill == null)
            {
                throw new Exception("Invoice not found");
            }

            var nInvoiceIncomeFacilityId = Convert.ToInt32(drPatientBill["IncomeFacilityId"]);

            // Uses a different lookup from the by-id entry point, GetToAddOnInvoiceById, so a
            // procedure that this lookup does not return cannot be added through this overload.
            var drProcedure = Client.Procedures.GetToAddOnInvoiceById(nProcedureId);
            if (drProcedure == null)
            {
                throw new Exception("Procedure not found");
            }

            var strName = Convert.ToString(drProcedure["Name"]);

            return InsertInvoiceProcedure(
                nPatientBillId,
                nInvoiceIncomeFacilityId,
                nProcedureId,
                strName,
                dtStartDate,
                dtEndDate,
                dQuantity,
                dExpNumHours,
                dPriceEach,
                nItemIncomeUserId,
                nItemIncomeFacilityId,
                nItemSellerUserId,
                true,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                bAvoidCoverWellCalculation);
        }

        /// <summary>
        /// Prices the line before storing it. The total price is quantity times unit price. The
        /// patient discount and the promotional discount are each computed on that total and added
        /// together, and the fee is the total minus both. Taxability comes from the procedure and
        /// the effective facility. The result goes to the widest overload with no diagnosis update,
        /// no skipped discounts and the fixed flag off.
        /// </summary>
        public int InsertInvoiceProcedure(
            int nPatientBillId,
            int nInvoiceIncomeFacilityId,
            int nProcedureId,
            string strName,
            DateTime dtStartDate,
            DateTime dtEndDate,
            double dQuantity,
            double dExpNumHours,
            double dPriceEach,
            int nItemIncomeUserId,
            int nItemIncomeFacilityId,
            int nItemSellerUserId,
            bool bCalculateInvoice,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bAvoidCoverWellCalculation)
        {
            // For example, a quantity of 2 at 50 each gives a total of 100. A patient discount of
            // 10 plus a promotional discount of 5 gives a total discount of 15, and the fee
            // computed below is 85.
            var dTotalPrice = dQuantity * dPriceEach;
            var dDiscount = Client.PatientDiscounts.GetDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, dQuantity, dTotalPrice);
            // The item-level facility is passed here, not the invoice fallback, so a 0 facility
            // reaches the promotional lookup unchanged. The returned set carries a "Result" table
            // with the summed amount and a "PromotionalDiscounts" table with the individual
            // discounts.
            var drPromotionalDiscounts = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApplyToItem(
                BillQuoteFlags.Bill,
                nPatientBillId,
                ChargeTypes.Procedure,
                nProcedureId,
                nItemIncomeFacilityId,
                dQuantity,
                dTotalPrice);

            // Requires the "Result" table to hold at least one row, because row 0 is read
            // directly. An empty table throws, and the line is not inserted.
            var dPromotionalDiscountTotalAmount = Convert.ToDouble(drPromotionalDiscounts.Tables["Result"].Rows[0]["PromotionalDiscountTotalAmount"]);

            var dTotalDiscount = dDiscount + dPromotionalDiscountTotalAmount;
            // Nothing clamps the fee, so discounts larger than the total price give a negative
            // TotalAmount.
            var dTotalFee = dTotalPrice - dTotalDiscount;

            // New lines start linked to no diagnosis. Diagnosis links are set later through
            // UpdateInvoiceProceduresRelatedDiagnoses or the full update overload.
            var nDiagCodesBitFlag = DiagCodeBitFlag.DiagNone;

            // The invoice facility fallback applies only to the tax lookup. The stored
            // IncomeFacilityId stays the item-level value, which may be 0.
            var nFacilityId = nItemIncomeFacilityId;
            if (nFacilityId <= 0)
            {
                nFacilityId = nInvoiceIncomeFacilityId;
            }

            bool bIsTaxable1, bIsTaxable2;
            Client.Procedures.GetApplicableTaxes(nProcedureId, nFacilityId, out bIsTaxable1, out bIsTaxable2);

            // The "PromotionalDiscounts" table from the lookup is stored as this line's discounts,
            // and an empty skip list means no invoice-level discount is excluded.
            return Client.PatientChargeDetail.InsertInvoiceProcedure(
                nPatientBillId,
                nProcedureId,
                dQuantity,
                dExpNumHours,
                dPriceEach,
                dTotalPrice,
                dTotalDiscount,
                dTotalFee,
                bIsTaxable1,
                bIsTaxable2,
                (int)nDiagCodesBitFlag,
                nItemIncomeUserId,
                nItemIncomeFacilityId,
                dtStartDate,
                dtEndDate,
                nItemSellerUserId,
                strName,
                false,
                null,
                drPromotionalDiscounts.Tables["PromotionalDiscounts"],
                new List<int>(),
                bCalculateInvoice,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                bAvoidCoverWellCalculation);
        }

        /// <summary>
        /// Same as the widest overload with the CoverWell recalculation left enabled, meaning
        /// bAvoidCoverWellCalculation is false.
        /// </summary>
        public int InsertInvoiceProcedure(
            int nPatientBillId, 
            int nProcedureId, 
            double dQuantity,
            double dExpNumHours,
            double dPriceEach,
            double dTotalPrice,
            double dTotalDiscount,
            double dTotalFee,
            bool bTax1,
            bool bTax2,
            int nDiagCode,
            int nIncomeUserId, 
            int nIncomeFacilityId, 
            DateTime dtStart,
            DateTime dtEnd,
            int nSellerUserId,
            string strManualDescription,
            bool bUpdateAsFixed,
            DataTable dtNewRelatedDiagnosis,
            DataTable dtDiscounts,
            List<int> lstBillQuoteDiscountsToSkip,
            bool bCalculateInvoice,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName)
        {
            return InsertInvoiceProcedure(
                nPatientBillId, 
                nProcedureId,
                dQuantity,
                dExpNumHours,
                dPriceEach,
                dTotalPrice,
                dTotalDiscount,
                dTotalFee,
                bTax1,
                bTax2,
                nDiagCode,
                nIncomeUserId,
                nIncomeFacilityId,
                dtStart,
                dtEnd,
                nSellerUserId,
                strManualDescription,
                bUpdateAsFixed,
                dtNewRelatedDiagnosis,
                dtDiscounts,
                lstBillQuoteDiscountsToSkip,
                bCalculateInvoice,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                false);
        }

        /// <summary>
        /// Order matters here. The invoice diagnoses are updated first, then the line is inserted,
        /// because the fixed flag, discounts, skip list and child lines all need the new id.
        /// Children are added next, then promotional discounts on those children, then CoverWell,
        /// and the invoice is calculated last so its totals include everything written before.
        /// Returns the new line's id.
        /// </summary>
        public int InsertInvoiceProcedure(
            int nPatientBillId, 
            int nProcedureId, 
            double dQuantity,
            double dExpNumHours,
            double dPriceEach,
            double dTotalPrice,
            double dTotalDiscount,
            double dTotalFee,
            bool bTax1,
            bool bTax2,
            int nDiagCode,
            int nIncomeUserId, 
            int nIncomeFacilityId, 
            DateTime dtStart,
            DateTime dtEnd,
            int nSellerUserId,
            string strManualDescription,
            bool bUpdateAsFixed,
            DataTable dtNewRelatedDiagnosis,
            DataTable dtDiscounts,
            List<int> lstBillQuoteDiscountsToSkip,
            bool bCalculateInvoice,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bAvoidCoverWellCalculation)
        {
            // A null table leaves the invoice's diagnosis fields unchanged.
            if (dtNewRelatedDiagnosis != null)
            {
                //Update diagnosis and diagnosis icd codes fields
                Client.PatientBills.UpdateDiagnosesById(nPatientBillId, dtNewRelatedDiagnosis);
            }

            //Insert charge detail record
            var rv = Client.PatientChargeDetail.InsertProcedure(
                nPatientBillId,
                BillQuoteFlags.Bill,
                ChargeTypes.Procedure,
                nProcedureId,
                dQuantity, 
                dExpNumHours,
                dPriceEach,
                dTotalPrice,
                dTotalDiscount,
                dTotalFee,
                bTax1,
                bTax2,
                nDiagCode,
                nIncomeUserId,
                nIncomeFacilityId,
                dtStart,
                dtEnd,
                nSellerUserId,
                strManualDescription);

            // The fixed flag is not part of the INSERT, so it is set in a second statement keyed
            // by the returned id.
            if (bUpdateAsFixed)
            {
                Client.PatientChargeDetail.UpdateFixedFieldById(rv, true);
            }

            //Apply patient discounts
            Client.PatientDiscounts.Insert(rv, dtDiscounts);
            // Both the discount rows and the skip list are keyed by the new line id, which is why
            // they come after the insert.
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(rv, lstBillQuoteDiscountsToSkip);

            // Collects the ids of child lines added for this procedure, which later receive
            // promotional discounts as a group.
            var lstIncomerPatientChargeDetailIds = new List<int>();

            //Add procedure products
            var dtProducts = Client.ProcedureProducts.GetProductsByProcedureId(nProcedureId);
            // The invoice's product facility is read once, and only when the procedure has at
            // least one linked product.
            if (dtProducts.Rows.Count > 0)
            {
                var nPatientBillProductFacilityId = Client.PatientBills.GetProductFacilityIdById(nPatientBillId);

                foreach (DataRow dataRow in dtProducts.Rows)
                {
                    var nItemId = Convert.ToInt32(dataRow["ProductId"]);
                    // The product's per-procedure quantity is scaled by the procedure quantity,
                    // and the unit price is ClientCost while the stored cost is LastCost. For
                    // example, 2 units per procedure times a procedure quantity of 3 gives 6. At a
                    // ClientCost of 4.5, the child's total is 27.
                    var dItemQuantity = Convert.ToDouble(dataRow["Quantity"]) * dQuantity;
                    var strItemName = Convert.ToString(dataRow["ProductName"]);
                    var dItemPriceEach = Convert.ToDouble(dataRow["ClientCost"]);
                    var bIsTaxable1 = Convert.ToBoolean(dataRow["DefaultTaxProduct"]);
                    var bIsTaxable2 = Convert.ToBoolean(dataRow["DefaultTaxProduct2"]);
                    var dItemCost = Convert.ToDouble(dataRow["LastCost"]);
                    var dItemTotalPrice = dItemQuantity * dItemPriceEach;

                    // The facility's default product tax flags are combined with OR, so a facility
                    // can turn a tax on for the product but never turn it off. With no product
                    // facility (0), the product's own defaults stand.
                    if (nPatientBillProductFacilityId > 0)
                    {
                        // The same facility row is fetched again for every product row, because
                        // the lookup sits inside the loop.
                        var drFacility = Client.ServiceFacilities.GetById(nPatientBillProductFacilityId);
                        if (drFacility != null)
                        {
                            bIsTaxable1 = Convert.ToBoolean(drFacility["defaulttaxproduct1"]) || bIsTaxable1;
                            bIsTaxable2 = Convert.ToBoolean(drFacility["defaulttaxproduct2"]) || bIsTaxable2;
                        }
                    }

                    // Children get no discount, so their total amount equals their total price.
                    // They take the parent's income user, facility, seller and start date, with
                    // 1900-01-01 as the end date. The CoverWell flag is passed through so child
                    // inserts follow the parent's choice.
                    var nChildPatientChargeDetailId = Client.PatientChargeDetail.InsertProduct(
                        nPatientBillId,
                        BillQuoteFlags.Bill,
                        ChargeTypes.Product,
                        nItemId,
                        dItemQuantity,
                        dItemPriceEach,
                        dItemCost,
                        dItemTotalPrice,
                        0.00,
                        dItemTotalPrice,
                        bIsTaxable1,
                        bIsTaxable2,
                        nIncomeUserId,
                        nIncomeFacilityId,
                        dtStart,
                        new DateTime(1900, 1, 1),
                        nSellerUserId,
                        strItemName,
                        0,
                        bAvoidCoverWellCalculation);

                    // A product whose name matches this literal exactly, with case and spacing
                    // counting, is still inserted but is left out of the promotional discount
                    // pass.
                    if (strItemName != "CoverWell by InjectSure Protection")
                    {
                        lstIncomerPatientChargeDetailIds.Add(nChildPatientChargeDetailId);
                    }
                }
            }

            //Add procedure sales packages
            dtProducts = Client.ProcedureSalesPackages.GetSalesPackagesByProcedureId(nProcedureId);
            // Each package linked to the procedure gets its own grouped package on the invoice,
            // and its detail lines are copied as charge lines under that group. The ids returned
            // by the copy join the promotional list. The variable is reused, so from here on it
            // holds the sales-package table.
            foreach (DataRow dataRow in dtProducts.Rows)
            {
                var nSalesPackageId = Convert.ToInt32(dataRow["SalesPackageId"]);

                var nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientBillId, nSalesPackageId, 0);

                var lstSalesPackageIncomerPatientChargeDetailIds = Client.PatientChargeDetail.CopyFromSalesPackageDetails(
                    nPatientBillId,
                    BillQuoteFlags.Bill,
                    nSalesPackageId,
                    nGroupedSalesPackageId,
                    false,
                    false,
                    null,
                    0,
                    1,
                    false,
                    null);

                lstIncomerPatientChargeDetailIds.AddRange(lstSalesPackageIncomerPatientChargeDetailIds);
            }

            // Releases the sales-package table once its rows have been copied, and clears the
            // reference.
            dtProducts.Clear();
            dtProducts.Dispose();
            dtProducts = null;

            // Skipped when no child lines were collected: the procedure has no products or
            // packages, or only the excluded product.
            if (lstIncomerPatientChargeDetailIds.Count > 0)
            {
                Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(
                    BillQuoteFlags.Bill,
                    nPatientBillId,
                    lstIncomerPatientChargeDetailIds,
                    false);
            }

            lstIncomerPatientChargeDetailIds.Clear();
            lstIncomerPatientChargeDetailIds = null;

            // The CoverWell call runs before the OR, so it is never skipped because
            // bCalculateInvoice is already true. A true result forces the invoice calculation
            // below even when the caller passed false, as the by-procedure entry point does. The
            // three conditions are checked left to right, so the practice and procedure lookups
            // happen only when the caller has not disabled CoverWell.
            if (!bAvoidCoverWellCalculation && Client.Practices.IsCoverWellEnabled() && Client.Procedures.IsAssociatedWithCoverWell(nProcedureId))
            {
                bCalculateInvoice = RecalculateCoverWell(
                    nPatientBillId,
                    Client.PatientBills.GetInvoiceTypeById(nPatientBillId),
                    Actions.None,
                    dtStart,
                    dtEnd,
                    nIncomeUserId,
                    nIncomeFacilityId,
                    nSellerUserId,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName) || bCalculateInvoice;
            }

            // The first four Calculate flags are true here, the same as the fee-changed path in
            // the updates. The argument order must match Calculate's signature exactly, because
            // all of them are positional booleans.
            if (bCalculateInvoice)
            {
                //Recalculate invoice
                Client.PatientBills.Calculate(
                    nPatientBillId,
                    true,
                    true,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName);
            }

            // Returns the parent procedure line's id, not any child id.
            return rv;
        }
        
        /// <summary>
        /// Edits an existing procedure line on an invoice from raw inputs. It checks that the line
        /// exists, belongs to this invoice, is a bill line of procedure type, and that the invoice
        /// type is neither 4 nor 5. Total and discount are then recomputed, the line is rewritten,
        /// CoverWell is recalculated and the invoice totals are refreshed.
        /// </summary>
        public void UpdateInvoiceProcedure(
            int nPatientChargeDetailId, 
            int nPatientBillId,
            DateTime dtStart,
            DateTime dtEnd,
            double dQuantity,
            double dExpNumHours,
            double dPrice,
            int nIncomeUserId,
            int nIncomeFacilityId,
            int nSellerUserId,
            bool bUpdateAsFixed,
            bool bFeesChanged,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName)
        {
            // Every check below runs before any write, so a rejected call changes nothing.
            var drCurrentPatientChargeDetail = GetById(nPatientChargeDetailId);
            if (drCurrentPatientChargeDetail == null)
            {
                throw new Exception("Item not found");
            }

            var nBillQuoteFlag = Convert.ToInt32(drCurrentPatientChargeDetail["BillQuoteFlag"]);
            var nCurrentPatientBillQuoteId = Convert.ToInt32(drCurrentPatientChargeDetail["PatientBillQuoteId"]);
            var nChargeType = Convert.ToInt32(drCurrentPatientChargeDetail["ChargeTypeId"]);

            // Guards against editing a line through the wrong invoice id. The stored
            // PatientBillQuoteId must equal the id passed in.
            if (nPatientBillId != nCurrentPatientBillQuoteId)
            {
                throw new Exception("Item does not belong to the invoice");
            }

            if (nBillQuoteFlag != BillQuoteFlags.Bill)
            {
                throw new Exception("Item does not belong to an invoice");
            }

            if (nChargeType != ChargeTypes.Procedure)
            {
                throw new Exception("Item type not supported");
            }

            // The invoice type decides whether the update is allowed and, further down, whether
            // the received date moves.
            var nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nCurrentPatientBillQuoteId);

            // Types 4 and 5 are rejected here, so in this method the later switch can only act on
            // types 0 and 3.
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                throw new Exception("Invoice type not supported");
            }

            var dTotalPrice = dQuantity * dPrice;
            // The discount is recalculated from the discounts already stored for this line,
            // applied to the new quantity and total. The caller cannot supply it. For example,
            // quantity 3 at 20 gives 60, and a stored discount that yields 6 leaves a fee of 54.
            var dTotalDiscount = Client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(
                nPatientChargeDetailId,
                nBillQuoteFlag,
                dQuantity,
                dTotalPrice);

            var dTotalFee = dTotalPrice - dTotalDiscount;

            // Only pricing, attribution and dates change. The procedure id, taxes, diagnosis links
            // and description keep their stored values.
            const string strSql = @"
                UPDATE PatientChargeDetail SET
                    Quantity = ?qty, 
                    ExpNumHours = ?expnumhours, 
                    PriceEach = ?priceeach, 
                    TotalPrice = ?totalprice, 
                    TotalDiscount = ?totaldiscount, 
                    TotalAmount = ?totalamount, 
                    IncomeUserId = ?incomeuserid, 
                    IncomeFacilityId = ?incomefacilityid, 
                    SellerUserID = ?nSellerUserID,
                    StartDate=?StartDate, 
                    EndDate=?EndDate
                WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            var dicParameters = new Dictionary<string, object>
                                    {
                                        {"?PatientChargeDetailId", nPatientChargeDetailId},
                                        {"?qty", dQuantity},
                                        {"?expnumhours", dExpNumHours},
                                        {"?priceeach", dPrice},
                                        {"?totalprice", dTotalPrice},
                                        {"?totaldiscount", dTotalDiscount},
                                        {"?totalamount", dTotalFee},
                                        {"?incomeuserid", nIncomeUserId},
                                        {"?incomefacilityid", nIncomeFacilityId},
                                        {"?nSellerUserID", nSellerUserId},
                                        {"?StartDate", dtStart},
                                        {"?EndDate", dtEnd}
                                    };

            // The line is rewritten before the fixed flag, received date, CoverWell and
            // calculation steps, so each of those sees the new values.
            Client.Execute(strSql, dicParameters);

            if (bUpdateAsFixed)
            {
                Client.PatientChargeDetail.UpdateFixedFieldById(nPatientChargeDetailId, true);
            }
            
            // For invoice types 0 and 3 (and 4 and 5 in the other overload), the received date
            // follows the new start date. Other types keep their received date.
            switch (nInvoiceType)
            {
                case 0:
                case 3:
                case 4:
                case 5:
                    Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStart);
                    break;
            }

            // Unlike the insert path, this runs without checking the caller, practice or procedure
            // CoverWell settings, and its return value does not affect which calculation runs.
            RecalculateCoverWell(
                nPatientBillId,
                nInvoiceType,
                Actions.Update,
                dtStart,
                dtEnd,
                nIncomeUserId,
                nIncomeFacilityId,
                nSellerUserId,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName);

            // bFeesChanged only switches the first four Calculate flags between true and false.
            // Every other argument is identical in both branches.
            if (bFeesChanged)
            {
                //Recalculate current invoice
                Client.PatientBills.Calculate(
                    nCurrentPatientBillQuoteId,
                    true,
                    true,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName);
            }
            else
            {
                //Recalculate current invoice
                Client.PatientBills.Calculate(
                    nCurrentPatientBillQuoteId,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName);
            }
        }

        /// <summary>
        /// Rewrites nearly every column of a procedure line with values the caller has already
        /// computed, including the procedure, taxes, diagnosis flags, description and sales-package
        /// links. It then re-applies discounts and recalculates the invoice. No ownership, type or
        /// invoice-type checks are made, and CoverWell is not recalculated here.
        /// </summary>
        public void UpdateInvoiceProcedure(
            int nPatientChargeDetailId, 
            int nProcedureId, 
            double dQuantity,
            double dExpNumHours,
            double dPriceEach,
            double dTotalPrice,
            double dTotalDiscount,
            double dTotalFee,
            bool bTax1,
            bool bTax2,
            int nDiagCode,
            int nIncomeUserId, 
            int nIncomeFacilityId, 
            int nSellerUserId,
            DateTime dtStart,
            DateTime dtEnd,
            string strManualDescription,
            int nSalesPackageId, 
            int nSalesPackageDetailId, 
            int nGroupedSalesPackageId,
            bool bUpdateAsFixed,
            bool bFeesChanged,
            DataTable dtNewRelatedDiagnosis,
            DataTable dtDiscounts,
            List<int> lstBillQuoteDiscountsToSkip,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName)
        {
            // The invoice id is read from the line itself, using the bill flag, rather than taken
            // from the caller.
            var nPatientBillId = Client.PatientChargeDetail.getPatientBillQuoteIdById(nPatientChargeDetailId, BillQuoteFlags.Bill);

            if (dtNewRelatedDiagnosis != null)
            {
                //Update diagnosis and diagnosis icd codes fields
                Client.PatientBills.UpdateDiagnosesById(nPatientBillId, dtNewRelatedDiagnosis);
            }

            // Setting ProcedureProductId lets this overload swap the line to another procedure.
            // Linked products and packages added at insert time are left as they are.
            const string strSql = @"
                UPDATE PatientChargeDetail SET
                    ProcedureProductId = ?procedureid, 
                    Quantity = ?qty, 
                    ExpNumHours = ?expnumhours, 
                    PriceEach = ?priceeach, 
                    TotalPrice = ?totalprice, 
                    TotalDiscount = ?totaldiscount, 
                    TotalAmount = ?totalamount, 
                    tax1 = ?tax1, 
                    tax2 = ?tax2, 
                    DiagCode = ?diagcode, 
                    IncomeUserId = ?incomeuserid, 
                    IncomeFacilityId = ?incomefacilityid, 
                    SellerUserID = ?nSellerUserID,
                    StartDate=?StartDate, 
                    EndDate=?EndDate,
                    Description = ?strManualDescription,
                    salespackageid = ?nSalesPackageId,
                    salesPackageDetailId = ?nsalesPackageDetailId,
                    GroupedSalesPackageId = ?nGroupedSalesPackageId
                WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            var dicParameters = new Dictionary<string, object>
                                    {
                                        {"?PatientChargeDetailId", nPatientChargeDetailId},
                                        {"?procedureid", nProcedureId},
                                        {"?qty", dQuantity},
                                        {"?expnumhours", dExpNumHours},
                                        {"?priceeach", dPriceEach},
                                        {"?totalprice", dTotalPrice},
                                        {"?totaldiscount", dTotalDiscount},
                                        {"?totalamount", dTotalFee},
                                        {"?tax1", bTax1},
                                        {"?tax2", bTax2},
                                        {"?diagcode", nDiagCode},
                                        {"?incomeuserid", nIncomeUserId},
                                        {"?incomefacilityid", nIncomeFacilityId},
                                        {"?nSellerUserID", nSellerUserId},
                                        {"?StartDate", dtStart},
                                        {"?EndDate", dtEnd},
                                        {"?strManualDescription", strManualDescription},
                                        {"?nSalesPackageId", nSalesPackageId},
                                        {"?nsalesPackageDetailId", nSalesPackageDetailId},
                                        {"?nGroupedSalesPackageId", nGroupedSalesPackageId}
                                    };

            // The line is written before the received date and discount steps, which key on the
            // same line id.
            Client.Execute(strSql, dicParameters);

            if (bUpdateAsFixed)
            {
                Client.PatientChargeDetail.UpdateFixedFieldById(nPatientChargeDetailId, true);
            }

            // Here all four listed types move the received date, because this overload does not
            // reject types 4 and 5.
            var nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);
            switch (nInvoiceType)
            {
                case 0:
                case 3:
                case 4:
                case 5:
                    Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStart);
                    break;
            }

            //Apply patient discounts
            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            // Same flag pattern as the other update: only the first four Calculate flags depend on
            // bFeesChanged.
            if (bFeesChanged)
            {
                //Recalculate invoice
                Client.PatientBills.Calculate(
                    nPatientBillId,
                    true,
                    true,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName);
            }
            else
            {
                //Recalculate invoice
                Client.PatientBills.Calculate(
                    nPatientBillId,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    true,
                    bAwardPointsForInsuranceInvoices,
                    strComputerName,
                    strComputerUserName);
            }
        }

        /// <summary>
        /// After an invoice's diagnosis list changes, repoints each returned procedure line's
        /// diagnosis flags to the slots where its codes now sit. drOldInvoiceDiagnoses holds the
        /// invoice's diagnosis fields as they were before the change, and the new fields are read
        /// from the invoice now. Codes that are no longer on the invoice are dropped from the line.
        /// </summary>
        public void UpdateInvoiceProceduresRelatedDiagnoses(int nPatientBillId, DataRow drOldInvoiceDiagnoses)
        {
            var dtPatientChargeDetails = Client.PatientChargeDetail.GetInvoiceProceduresToUpdateRelatedDiagnoses(nPatientBillId);

            if (dtPatientChargeDetails.Rows.Count > 0)
            {
                // The new diagnoses are read once, and only when there is at least one line to
                // update.
                var drNewInvoiceDiagnoses = Client.PatientBills.GetDiagnosesById(nPatientBillId);

                foreach (DataRow dataRow in dtPatientChargeDetails.Rows)
                {
                    var nPatientChargeDetailId = Convert.ToInt32(dataRow["PatientChargeDetailId"]);
                    
                    // The stored Diagcode integer is treated as a set of Diag1 to Diag8 bit flags.
                    var drCurrentItemDiagCode = (DiagCodeBitFlag)Convert.ToInt32(dataRow["Diagcode"]);
                        
                    var nAssociatedCodes = GetNewRelatedDiagnoses(drOldInvoiceDiagnoses, drNewInvoiceDiagnoses, drCurrentItemDiagCode);

                    // Each line is written even when its flags come out unchanged.
                    Client.PatientChargeDetail.updateDiagCodeById(nPatientChargeDetailId, (int)nAssociatedCodes);
                }
            }

            // The table is disposed whether or not it had rows.
            dtPatientChargeDetails.Clear();
            dtPatientChargeDetails.Dispose();
            dtPatientChargeDetails = null;
        }

        /// <summary>
        /// Rebuilds one line's diagnosis flags. For each old slot whose flag is set and whose code
        /// is not blank, it finds the first new slot with the same code and the same ICD version
        /// and sets that slot's flag. For example, a line flagged Diag1 and Diag3, where old slot 1
        /// holds code A and old slot 3 holds code B, against a new list with B in slot 1 and A in
        /// slot 2 (same versions), comes out as Diag1 and Diag2.
        /// </summary>
        private DiagCodeBitFlag GetNewRelatedDiagnoses(DataRow drOldInvoiceDiagnoses, DataRow drNewInvoiceDiagnoses, DiagCodeBitFlag currentItemDiagCode)
        {

            var nNewDiagCodesBitFlag = DiagCodeBitFlag.DiagNone;
            // A line with no flags returns DiagNone without reading either row.
            if (currentItemDiagCode != DiagCodeBitFlag.DiagNone)
            {
                //Check if some of the codes is still present
                var diagFieldCount = 8;
                // Slots run from 1 to 8 inclusive. Both rows must have the columns DiagCode1 to
                // DiagCode8 and DiagCode1IcdVersion to DiagCode8IcdVersion, or the indexers throw.
                for (int i = 1; i < diagFieldCount + 1; i++)
                {
                    //Get the diag codes for the current item
                    var strCurrentDiagCode = "";
                    // Stays 0 with an empty code when this slot's flag is not set on the line, so
                    // the slot is skipped below.
                    int nCurrentDiagIcdVersion = 0;
                    if (i == 1 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag1) == (int)DiagCodeBitFlag.Diag1)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 2 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag2) == (int)DiagCodeBitFlag.Diag2)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 3 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag3) == (int)DiagCodeBitFlag.Diag3)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 4 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag4) == (int)DiagCodeBitFlag.Diag4)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 5 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag5) == (int)DiagCodeBitFlag.Diag5)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 6 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag6) == (int)DiagCodeBitFlag.Diag6)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 7 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag7) == (int)DiagCodeBitFlag.Diag7)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }
                    else if (i == 8 && ((int)currentItemDiagCode & (int)DiagCodeBitFlag.Diag8) == (int)DiagCodeBitFlag.Diag8)
                    {
                        strCurrentDiagCode = Convert.ToString(drOldInvoiceDiagnoses["DiagCode" + i.ToString()]);
                        nCurrentDiagIcdVersion = Convert.ToInt32(drOldInvoiceDiagnoses["DiagCode" + i.ToString() + "IcdVersion"]);
                    }

                    // Unflagged or blank old slots are not searched for, so they can never add a
                    // flag.
                    if (strCurrentDiagCode != "")
                    {
                        for (int j = 1; j < diagFieldCount + 1; j++)
                        {
                            //Get the new diag codes for the invoice
                            var strNewDiagCode = Convert.ToString(drNewInvoiceDiagnoses["DiagCode" + j.ToString()]);
                            int nNewDiagIcdVersion = Convert.ToInt32(drNewInvoiceDiagnoses["DiagCode" + j.ToString() + "IcdVersion"]);

                            // Both the code text and the ICD version must match. The same code
                            // under a different version does not carry over.
                            if (strCurrentDiagCode == strNewDiagCode && nCurrentDiagIcdVersion == nNewDiagIcdVersion)
                            {
                                // The break stops at the first matching new slot, so a code listed
                                // twice in the new list sets only the lower slot's flag.
                                if (j == 1)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag1;
                                    break;
                                }
                                else if (j == 2)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag2;
                                    break;
                                }
                                else if (j == 3)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag3;
                                    break;
                                }
                                else if (j == 4)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag4;
                                    break;
                                }
                                else if (j == 5)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag5;
                                    break;
                                }
                                else if (j == 6)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag6;
                                    break;
                                }
                                else if (j == 7)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag7;
                                    break;
                                }
                                else if (j == 8)
                                {
                                    nNewDiagCodesBitFlag |= DiagCodeBitFlag.Diag8;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Old codes found in no new slot add no flag, which is how removed diagnoses come off
            // the line.
            return nNewDiagCodesBitFlag;
        }

        /// <summary>
        /// Moves an amount from the line's fee to its discount in one UPDATE that works on the
        /// stored values rather than reading them first. For example, a discount of 10 and an
        /// amount of 90 with a credit of 15 become 25 and 75. A negative credit reverses this, and
        /// the invoice is not recalculated here.
        /// </summary>
        public void IncreaseProcedureDiscount(int nPatientChargeDetailId, double dConsultCredit)
        {
            //Update total discount and total amount for the procedure
            const string strSql = @"UPDATE PatientChargeDetail SET TotalDiscount = TotalDiscount + ?consultcredit, TotalAmount = TotalAmount - ?consultcredit WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            var dicParameters = new Dictionary<string, object>
                                    {
                                        {"?consultcredit", dConsultCredit},
                                        {"?PatientChargeDetailId", nPatientChargeDetailId}
                                    };

            Client.Execute(strSql, dicParameters);
        }

        /// <summary>
        /// Gathers what a caller needs before adding a product to an invoice. It returns a one-row
        /// table named "Result" with the first other paid invoice holding the product (0 when none)
        /// and the inventory warnings string for the facility and quantity.
        /// </summary>
        public DataRow CanProductBeAddedToInvoice(int nProductId, int nPatientBillId, int nFacilityId, int nDefaultFacilityId, double dQuantity, int nCurrentPatientChargeDetailId)
        {
            // Despite its name, this receives a PatientBillId, because the pending-payment query
            // selects invoice ids.
            var nPatientChargeDetailIdOfInvoicePendingPayment = 0;

            var lstPendingPaymentInvoice = Client.PatientChargeDetail.IsItemAlreadyPaidAndNotReceivedOnAnotherInvoice(
                ChargeTypes.Product,
                nProductId,
                nPatientBillId);

            if (lstPendingPaymentInvoice.Count > 0)
            {
                // Only the first id is kept, and since that query has no ORDER BY, which invoice
                // comes first is not fixed.
                nPatientChargeDetailIdOfInvoicePendingPayment = lstPendingPaymentInvoice[0];
            }

            // nCurrentPatientChargeDetailId is passed through to the warnings lookup, together
            // with the invoice, facilities and quantity.
            var strWarnings = Client.InventoryByLocation.GetWarningsByProductId(
                nProductId,
                nFacilityId,
                nDefaultFacilityId,
                dQuantity,
                nPatientBillId,
                nCurrentPatientChargeDetailId);

            // The anonymous type's member names become the row's column names, so renaming either
            // variable renames a column that callers read.
            return new
                       {
                           nPatientChargeDetailIdOfInvoicePendingPayment,
                           strWarnings
                       }.ToDataRow("Result");
        }
    }
}

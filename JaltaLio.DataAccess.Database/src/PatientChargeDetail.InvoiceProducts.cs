/*
 * Adds and edits product and cost lines on patient invoices, stored as rows of the
 * PatientChargeDetail table, and builds the per-line data used to record insurance payments. The
 * public insert overloads pass work down a chain. The outer ones look up the invoice facility and
 * product data. The middle one prices the line with patient and promotional discounts and resolves
 * taxes. The innermost one writes one row, or one row per consignment id, then saves the discount
 * rows and the skip list. After writing, the inventory, cover well and invoice totals are re-run
 * through Client, so each insert or update ends by recalculating the whole invoice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{

	#region PatientChargeDetail (Tier 2)

	public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
	{
        /// <summary>
        /// Writes one PatientChargeDetail row and returns the value Client.Execute gives back,
        /// which the callers in this class keep as the new row's id. It writes no discount rows and
        /// triggers no recalculation; callers do that afterwards.
        /// </summary>
        public int InsertProduct(int nPatientBillQuoteId, int nBillQuoteFlag,
            int nChargeType, int nProductId,
            double dQuantity, double dPriceEach, double dCost, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
            int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId
            , string strManualDescription
            , int nInventoryByConsignmentId
            , bool bAddBillDiscounts
            )
        {
            // When the flag is set, the patient's bill-level discount is folded into the totals
            // the caller passed. For example, a discount of 5 and a fee of 25 with a bill discount
            // of 3 become 8 and 22. Every caller in this class passes false, so there the totals
            // are stored exactly as given.
            if (bAddBillDiscounts)
            {
                // The discount is computed from the bill or quote id and flag together with this
                // line's quantity and total price, so it scales with the line being added.
                double dDiscount = Client.PatientDiscounts.GetDiscountByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, dQuantity, dTotalPrice);

                // The bill discount raises the discount and lowers the fee by the same amount, so
                // TotalDiscount plus TotalAmount still equals TotalPrice whenever it did on entry.
                dTotalDiscount = dTotalDiscount + dDiscount;
                dTotalFee = dTotalFee - dDiscount;
            }

            // The MySQL parameters use the ?name form, and each placeholder here must have a
            // matching key in the dictionary below. TotalAmount is filled from the fee argument,
            // and Description from the manual description.
            string strSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, Quantity, PriceEach, Cost,
                    TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId,SellerUserID,
                    StartDate, EndDate, Description, InventoryByConsignmentId)
                VALUES 
                    (?patientbillid, ?productid,  ?qty, ?priceeach, ?cost,
                    ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid,  ?nSellerUserID,
                    ?StartDate, ?EndDate, ?Description, ?InventoryByConsignmentId);";

            // The keys must match the placeholders in strSql exactly. InventoryByConsignmentId is
            // 0 for ordinary, non-consignment lines inserted from this class.
            Dictionary<string, Object> dictParams = new Dictionary<string, object>(){
                {"?patientbillid", nPatientBillQuoteId},
                {"?productid", nProductId},
                {"?qty", dQuantity},
                {"?priceeach", dPriceEach},
                {"?cost", dCost},
                {"?totalprice", dTotalPrice},
                {"?totaldiscount", dTotalDiscount},
                {"?totalamount", dTotalFee},
                {"?tax1", bTax1},
                {"?tax2", bTax2},
                {"?incomeuserid", nIncomeUserId},
                {"?incomefacilityid", nIncomeFacilityId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?chargetypeid", nChargeType},
                {"?StartDate", dtStart},
                {"?EndDate", dtEnd},
                {"?nSellerUserID", nSellerUserId},
                {"?Description", strManualDescription }
                , {"?InventoryByConsignmentId", nInventoryByConsignmentId }
            };

            // The statement runs through the shared Client, so it takes part in whatever
            // connection or transaction Client holds at the time.
            return Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Adds one unit of a product to an invoice at the product's client price. The facility is
        /// supplied by the caller rather than read from the invoice. The invoice is not
        /// recalculated unless the cover well step asks for it, because bCalculateInvoice is passed
        /// as false.
        /// </summary>
        public int InsertInvoiceProductByProductId(int nPatientBillId, int nInvoiceProductFacilityId, int nProductId, DateTime dtStartDate, DateTime dtEndDate, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // The product row supplies ClientCost as the sell price, LastCost as the cost and
            // ProductName as the line description. A missing product stops the insert before any
            // row is written.
            DataRow drItem = Client.Products.GetToAddOnInvoiceById(nProductId);

            if (drItem == null)
                throw new Exception("Product not found");

            // The quantity is fixed at 1, so the total price equals ClientCost. For example, a
            // ClientCost of 12.5 gives a line of 1 × 12.5 = 12.5 before discounts.
            double dQuantity = 1;
            double dPrice = Convert.ToDouble(drItem["ClientCost"]);
            double dCost = Convert.ToDouble(drItem["LastCost"]);
            string strProductName = Convert.ToString(drItem["ProductName"]);
            // Income user, facility and seller are left at 0. In the pricing overload an income
            // facility of 0 or less makes the tax lookup fall back to the invoice facility passed
            // in here.
            int nIncomeUserId = 0;
            int nIncomeFacilityId = 0;
            int nSellerUserId = 0;

            // Calls the pricing overload with bCalculateInvoice false and
            // bAvoidCoverWellCalculation false. The cover well check still runs and can force a
            // recalculation of the invoice.
            return InsertInvoiceProduct(nPatientBillId, nInvoiceProductFacilityId, nProductId,
                    dtStartDate, dtEndDate,
                    dQuantity, dPrice, dCost, strProductName, nIncomeUserId, nIncomeFacilityId, nSellerUserId, false, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false
                );
        }

        /// <summary>
        /// Adds a product at a caller-chosen quantity and price. The facility comes from the
        /// invoice itself and the cost and name from the product. The call asks for a full invoice
        /// recalculation after the insert.
        /// </summary>
        public int InsertInvoiceProduct(int nPatientBillId, int nProductId,
           DateTime dtStartDate, DateTime dtEndDate, double dQuantity, double dPrice,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAvoidCoverWellCalculation
           )
        {
            // The invoice's ProductFacilityId is the fallback facility for tax rules when no
            // income facility is given. A missing invoice throws before the product is even looked
            // up.
            DataRow drInvoice = Client.PatientBills.GetProductFacilityIdDataRowById(nPatientBillId);
            if (drInvoice == null)
                throw new Exception("Invoice not found");

            // Convert.ToInt32 throws if the stored ProductFacilityId is DBNull, so the invoice row
            // must carry a value here.
            int nInvoiceFacilityId = Convert.ToInt32(drInvoice["ProductFacilityId"]);

            // Only the cost and name are taken from the product row; the price is the one the
            // caller passed, not ClientCost.
            DataRow drItem = Client.Products.GetToAddOnInvoiceById(nProductId);

            if (drItem == null)
                throw new Exception("Product not found");

            // LastCost is stored as the line's cost and does not enter the discount or fee
            // calculation.
            double dCost = Convert.ToDouble(drItem["LastCost"]);
            string strProductName = Convert.ToString(drItem["ProductName"]);

            // Passing true for bCalculateInvoice means the invoice totals are always recomputed
            // after this insert, whatever the cover well step returns.
            return InsertInvoiceProduct(nPatientBillId, nInvoiceFacilityId,nProductId,
                    dtStartDate, dtEndDate,
                    dQuantity, dPrice, dCost, strProductName, nIncomeUserId, nIncomeFacilityId, nSellerUserId, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, bAvoidCoverWellCalculation
                );
        }

        /// <summary>
        /// Prices a product line and hands it to the full insert overload. The total is quantity
        /// times price, the discount is the patient discount plus the promotional discounts, and
        /// taxes are resolved for the effective facility. The promotional discount breakdown table
        /// is passed on so it is saved against the new line.
        /// </summary>
        public int InsertInvoiceProduct(int nPatientBillId, int nInvoiceProductFacilityId, int nProductId,
           DateTime dtStartDate, DateTime dtEndDate, double dQuantity, double dPrice, double dCost, string strProductName,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, 
            bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAvoidCoverWellCalculation
           )
        {
            // For example, a quantity of 2 at a price of 15 gives a total price of 30.
            double dTotalPrice = dQuantity * dPrice;

            // The patient discount is looked up for the invoice as a bill, using
            // BillQuoteFlags.Bill, at this quantity and total, before the line exists. Continuing
            // the example, it might return 3 on a total of 30.
            double dPatientDiscount = Client.PatientDiscounts.GetDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, dQuantity, dTotalPrice);

            // The promotional discounts depend on the income facility, quantity and total. The
            // returned set is expected to hold a "Result" table with a summary row and a
            // "PromotionalDiscounts" table of the individual discounts.
            DataSet dsPromotionalDiscounts = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApplyToItem(BillQuoteFlags.Bill, nPatientBillId, ChargeTypes.Product, nProductId,
                nIncomeFacilityId, dQuantity, dTotalPrice);

            // Reads only the first row of the "Result" table. The summary row must exist and hold
            // a non-null total, or this conversion throws before anything is inserted.
            double dPromotionalDiscounts = Convert.ToDouble(dsPromotionalDiscounts.Tables["Result"].Rows[0]["PromotionalDiscountTotalAmount"]);

            // With a patient discount of 3 and promotional discounts of 2 on a total of 30, the
            // total discount is 5 and the fee is 30 − 5 = 25. Nothing here stops the fee going
            // negative when the discounts exceed the price.
            double dTotalDiscount = dPatientDiscount + dPromotionalDiscounts;
            double dTotalFee = dTotalPrice - dTotalDiscount;


            //Use the income facility; otherwise, use the invoice facility
            int nAuxilliaryFacilityId;

            // For example, an income facility of 0 or −1 falls back to the invoice facility, while
            // an income facility of 4 is used as is, even if the invoice facility differs.
            nAuxilliaryFacilityId = nIncomeFacilityId;
            if (nAuxilliaryFacilityId <= 0)
                nAuxilliaryFacilityId = nInvoiceProductFacilityId;

            bool bTax1;
            bool bTax2;
            
            // Tax1 and Tax2 are set by the product and facility pair through out parameters, so
            // the line takes on the tax rules of the effective facility.
            Client.Products.GetApplicableTaxes(nProductId, nAuxilliaryFacilityId, out bTax1, out bTax2);


            // Passes bIsConsignment false with a null id list, so the full insert writes a single
            // row and never walks the list. The "PromotionalDiscounts" table becomes the discount
            // rows saved for that line, and an empty skip list is passed.
            return Client.PatientChargeDetail.InsertInvoiceProduct(nPatientBillId, nProductId, dQuantity, dPrice, dCost, dTotalPrice, dTotalDiscount, dTotalFee,
                bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, dtStartDate, dtEndDate, nSellerUserId, strProductName, false, null,
                dsPromotionalDiscounts.Tables["PromotionalDiscounts"], new List<int>(), bCalculateInvoice, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, bAvoidCoverWellCalculation
            );
        }
        
        /// <summary>
        /// Same as the overload below with bAvoidCoverWellCalculation set to false, so the cover
        /// well check always runs for calls made through this signature.
        /// </summary>
        public int InsertInvoiceProduct(int nPatientBillId, int nProductId
            , double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
            int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId
            , string strManualDescription
            , bool bIsConsignment
            , List<int> lstInventoryByConsignmentIds
            , DataTable dtDiscounts
            , List<int> lstBillQuoteDiscountsToSkip
            , bool bCalculateInvoice
            , bool bAwardPointsForInsuranceInvoices
            , string strComputerName
            , string strComputerUserName
            )
        {
            // The arguments are passed through unchanged, with false appended as the last one.
            return InsertInvoiceProduct(nPatientBillId, nProductId, dQuantity, dPriceEach, dCost, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2, 
                nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strManualDescription, bIsConsignment, lstInventoryByConsignmentIds, 
                dtDiscounts, lstBillQuoteDiscountsToSkip, bCalculateInvoice, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false);
        }

        /// <summary>
        /// Writes the charge row or rows, saves their discount rows and skip lists, then may re-run
        /// the cover well and the invoice totals. It returns the id of the last row written, or 0
        /// when a consignment call brings an empty id list.
        /// </summary>
        public int InsertInvoiceProduct(int nPatientBillId, int nProductId
            , double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
            int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId
            , string strManualDescription
            , bool bIsConsignment
            , List<int> lstInventoryByConsignmentIds
            , DataTable dtDiscounts
            , List<int> lstBillQuoteDiscountsToSkip
            , bool bCalculateInvoice
            , bool bAwardPointsForInsuranceInvoices
            , string strComputerName
            , string strComputerUserName
            , bool bAvoidCoverWellCalculation
            )
        {
            // The id starts at 0, so a consignment call whose list is empty writes nothing and
            // returns 0, though the cover well and calculation steps below still run.
            int nPatientBillDetailId = 0;

            // A non-consignment line is written once, with consignment id 0. A consignment line is
            // written once per consignment id, and each copy carries the same quantity and totals.
            if (!bIsConsignment)
            {
                // bAddBillDiscounts is false because the totals passed in already include the
                // discounts.
                nPatientBillDetailId = Client.PatientChargeDetail.InsertProduct(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nProductId,
                                        dQuantity, dPriceEach, dCost, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2,
                                        nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strManualDescription, 0, false
                                   );

                // The discount rows and the skip list must be saved after the insert, because they
                // are keyed on the new row's id.
                Client.PatientDiscounts.Insert(nPatientBillDetailId, dtDiscounts);
                Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientBillDetailId, lstBillQuoteDiscountsToSkip);
            }
            else
            {
                // With ids [7, 9] and a quantity of 2, two rows are written, each with a quantity
                // of 2 and the full totals. Only the second row's id is returned. The list must
                // not be null on this path.
                foreach (int nInventoryByConsignmentId in lstInventoryByConsignmentIds)
                {
                    // Each row records its own InventoryByConsignmentId; otherwise the arguments
                    // match the non-consignment insert.
                    nPatientBillDetailId = Client.PatientChargeDetail.InsertProduct(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nProductId,
                                        dQuantity, dPriceEach, dCost, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2,
                                        nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strManualDescription, nInventoryByConsignmentId, false
                                   );

                    // Each row written receives its own copy of the same discount table and skip
                    // list.
                    Client.PatientDiscounts.Insert(nPatientBillDetailId, dtDiscounts);
                    Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientBillDetailId, lstBillQuoteDiscountsToSkip);

                }
            }

            // The cover well is re-run only when the caller has not opted out, the practice has
            // cover well enabled, and the product is associated with it.
            if (!bAvoidCoverWellCalculation)
            {
                if (Client.Practices.IsCoverWellEnabled())
                {
                    // RecalculateCoverWell is placed on the left of the ||, so it always runs once
                    // reached. Its true result then forces a recalculation of the invoice even
                    // when the caller passed bCalculateInvoice as false.
                    if (Client.Products.IsAssociatedWithCoverWell(nProductId))
                    {
                        //In order to calculate the cover well, you have to provide the new 
                        //product data.
                        bCalculateInvoice = RecalculateCoverWell(nPatientBillId, Client.PatientBills.GetInvoiceTypeById(nPatientBillId), Actions.Insert
                            , dtStart, dtEnd, nIncomeUserId, nIncomeFacilityId, nSellerUserId
                            , bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName
                            ) || bCalculateInvoice;
                    }
                }
            }

            //If we need to calculate the cover well
            if (bCalculateInvoice)
            {
                // The invoice totals are recomputed after every row and every cover well change
                // above is in place, so the totals include the new lines. Of the boolean options,
                // only the tenth and eleventh are set to true here.
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // For consignment inserts this is only the last row's id; the other rows written are
            // not reported to the caller.
            return nPatientBillDetailId;
        }

        /// <summary>
        /// Edits the quantity, price, dates, income user and facility, and seller of an existing
        /// product line on an invoice. It checks ownership, recomputes the discount and fee,
        /// adjusts inventory when a received item changes, then re-runs the cover well and the
        /// invoice totals. It throws for missing lines, lines of other invoices, quotes and
        /// non-product charges.
        /// </summary>
        public void UpdateInvoiceProduct(int nPatientChargeDetailId, int nPatientBillId, DateTime dtStart, DateTime dtEnd,
            double dQuantity, double dPrice, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // The stored row gives the previous quantity, facility and consignment id that the
            // inventory adjustment needs, so it must be read before the UPDATE overwrites them.
            DataRow drPatientBillDetail = 
                this.GetById(nPatientChargeDetailId);

            if (drPatientBillDetail == null)
                throw new Exception("Item not found");

            // Each Convert call throws if its column is DBNull, so all of these columns must be
            // filled on the stored row.
            int nBillQuoteFlag = Convert.ToInt32(drPatientBillDetail["BillQuoteFlag"]);
            int nPatientBillQuoteId = Convert.ToInt32(drPatientBillDetail["PatientBillQuoteId"]);
            int nChargeType = Convert.ToInt32(drPatientBillDetail["ChargeTypeId"]);
            int nProductId = Convert.ToInt32(drPatientBillDetail["ProcedureProductId"]);
            double dPreQtyReceived = Convert.ToDouble(drPatientBillDetail["Quantity"]);
            int nPreFacilityId = Convert.ToInt32(drPatientBillDetail["IncomeFacilityId"]);
            int nPreInventoryByConsignmentId = Convert.ToInt32(drPatientBillDetail["InventoryByConsignmentId"]);
            bool bUpdatedInInventory = Convert.ToBoolean(drPatientBillDetail["UpdatedInInventory"]);

            // All three checks run before anything is written, so a rejected call leaves the row,
            // the inventory and the invoice unchanged.
            if (nPatientBillId != nPatientBillQuoteId)
                throw new Exception("Item does not belong to the invoice");

            if (nBillQuoteFlag != BillQuoteFlags.Bill)
                throw new Exception("Item does not belong to an invoice");

            if (nChargeType != ChargeTypes.Product)
                throw new Exception("Item type not supported");


            // In this overload the product and consignment id are carried over from the stored row
            // and never replaced. Only a change of quantity or income facility can trigger the
            // inventory adjustment.
            int nPreNewProductId = nProductId;
            int nPreNewInventoryByConsignmentId = nPreInventoryByConsignmentId;

            // For example, a new quantity of 4 at a price of 10 gives a total price of 40.
            double dTotalPrice = dQuantity * dPrice;

            // The discount is recalculated from the discounts already stored for this line, at the
            // new quantity and total. For example, stored discounts worth 6 at these values give a
            // fee of 40 − 6 = 34.
            double dTotalDiscount = Client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(nPatientChargeDetailId, nBillQuoteFlag,
                dQuantity, dTotalPrice);

            double dTotalFee = dTotalPrice - dTotalDiscount;

            // The adjustment applies only to Sale, Consignment and SalesPackage invoices whose
            // line is already marked as updated in inventory. Any other case leaves the inventory
            // untouched.
            bool bVerifyIfModified = false;
            int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId);

            /*We verify these indicators because only inventoried goods can be modified after having set received on their invoice*/
            if (nInvoiceType == InvoiceTypes.Sale ||
                nInvoiceType == InvoiceTypes.Consignment ||
                nInvoiceType == InvoiceTypes.SalesPackage)
            {
                if (bUpdatedInInventory)
                {
                    // For example, changing the quantity from 3 to 5, or the facility from 2 to 6,
                    // sets the flag. Re-saving the same quantity and facility does not.
                    if (
                            nPreNewProductId != nProductId ||
                            dQuantity != dPreQtyReceived ||
                            nIncomeFacilityId != nPreFacilityId ||
                            nPreNewInventoryByConsignmentId != nPreInventoryByConsignmentId
                        )
                    {
                        bVerifyIfModified = true;
                    }
                }
            }


            // Product, cost, taxes, description and consignment id are not part of this UPDATE, so
            // they keep their stored values.
            string strSql = @"
                UPDATE PatientChargeDetail SET
                        Quantity = ?qty, 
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

            Dictionary<string, Object> dictParamsUpdate = new Dictionary<string, object>(){
                {"?PatientChargeDetailId", nPatientChargeDetailId},
                {"?qty", dQuantity},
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

            // The row is written before the inventory is adjusted, but the adjustment uses the
            // values captured before the write.
            Client.Execute(strSql, dictParamsUpdate);


            // The adjustment is made in two steps: the old quantity is removed at the old
            // facility, then the new quantity is added at the new facility. For example, a line
            // moving from 3 at facility 2 to 5 at facility 6 removes 3 from facility 2 and adds 5
            // to facility 6.
            if (bVerifyIfModified)
            {
                //Starting a new block of code that will verify the diferences on inserting and updating
                //If this product was already existant in the inventory it should be updateded accordingly

                //first "deduce" the item from the inventory values

                int nIdAdjReasonRemove =
                    Client.AdjOnHandReasons.InsertIfNeeded("Received Item Removed", true, false);

                // The removal uses the stored quantity, facility and consignment id, under the
                // reason "Received Item Removed".
                updateItemInventory(false, dPreQtyReceived, nPreFacilityId,
                                    nProductId, nIdAdjReasonRemove, nPreInventoryByConsignmentId, nPatientChargeDetailId, false,
                                    strComputerName, strComputerUserName);

                //and then add the "new" item to the inventory
                int nIdAdjReasonModified =
                    Client.AdjOnHandReasons.InsertIfNeeded("Received Item Modified", true, false);

                // The addition uses the new quantity and facility, under the reason "Received Item
                // Modified". The removal above must run first, so the two steps net out to the
                // change.
                updateItemInventory(true, dQuantity, nIncomeFacilityId,
                                    nPreNewProductId, nIdAdjReasonModified, nPreNewInventoryByConsignmentId, nPatientChargeDetailId, true,
                                    strComputerName, strComputerUserName);
            }

            // For SalesPackage, Service, Insurance and Membership invoices the line's received
            // date follows the new start date. For Sale and Consignment invoices it is left as
            // stored.
            switch (nInvoiceType)
            {
                case InvoiceTypes.SalesPackage:
                case InvoiceTypes.Service:
                case InvoiceTypes.Insurance:
                case InvoiceTypes.Membership:

                    Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStart);

                    break;
            }

            // Unlike the insert path, the cover well is re-run on every update, without checking
            // the practice setting or the product, and its result is not used.
            RecalculateCoverWell(nPatientBillQuoteId, nInvoiceType, Actions.Update
                , dtStart, dtEnd, nIncomeUserId, nIncomeFacilityId, nSellerUserId
                , bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName
                );

            // The invoice is always recalculated at the end, with the same options as the insert
            // path, so its totals reflect the edited line.
            Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false,
                false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Replaces every editable column of a charge line with caller-computed values, including
        /// product, cost, taxes, package ids and consignment id. It adjusts inventory on a received
        /// change, saves the discount rows and skip list, then re-runs the cover well and the
        /// invoice totals. Unlike the other update, it performs no ownership or type checks.
        /// </summary>
        public void UpdateInvoiceProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach, double dCost
            , double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId,
             DateTime dtStart, DateTime dtEnd
            , string strManualDescription
            , int nSalesPackageId
            , int nSalesPackageDetailId
            , int nGroupedSalesPackageId
            , int nInventoryByConsignmentId
            , DataTable dtDiscounts
            , List<int> lstBillQuoteDiscountsToSkip
            , bool bAwardPointsForInsuranceInvoices
            , string strComputerName
            , string strComputerUserName
            )
        {
            // These defaults hold when no row is found. The invoice id stays 0 and the invoice
            // type −1, so no inventory adjustment happens, and the recalculation below runs
            // against invoice id 0.
            int nPatientBillQuoteId = 0;
            int nInvoiceType = -1;
            int nPatientBillDetailId = -1;
            int nInvoiceProductFacilityId = -1;
            int nPreInvoiceConsignmentId = -1;

            // −1 marks a previous quantity that was never read; it is only used when a row was
            // found.
            double ndPreQtyReceived = -1;

            bool bVerifyIfModified = false;


            // The row must be read before the UPDATE so that the previous product, quantity,
            // facility and consignment id can drive the inventory adjustment.
            DataRow drPatientBillDetail = GetById(nPatientChargeDetailId);

            if (drPatientBillDetail != null)
            {
                nPatientBillQuoteId = Convert.ToInt32(drPatientBillDetail["PatientBillQuoteId"]);
                // nPatientBillDetailId holds the stored ProcedureProductId, the previous product,
                // and is compared with the new product below.
                nPatientBillDetailId = Convert.ToInt32(drPatientBillDetail["ProcedureProductId"]);
                ndPreQtyReceived = Convert.ToDouble(drPatientBillDetail["Quantity"]);
                nInvoiceProductFacilityId = Convert.ToInt32(drPatientBillDetail["IncomeFacilityId"]);
                nPreInvoiceConsignmentId = Convert.ToInt32(drPatientBillDetail["InventoryByConsignmentId"]);
                bool bUpdatedInInventory = Convert.ToBoolean(drPatientBillDetail["UpdatedInInventory"]);

                /************************************************************* */

                nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId);

                /*We verify these indicators because only inventoried goods can be modified after having set received on their invoice*/
                if (nInvoiceType == InvoiceTypes.Sale ||
                    nInvoiceType == InvoiceTypes.Consignment)
                {
                    // Here only Sale and Consignment invoices qualify, so a SalesPackage line is
                    // never adjusted in inventory through this overload.
                    if (bUpdatedInInventory)
                    {
                        // Any change to product, quantity, income facility or consignment id on a
                        // received line triggers the adjustment. For example, swapping product 10
                        // for product 11 with the same quantity still moves stock.
                        if (
                                nProductId != nPatientBillDetailId ||
                                dQuantity != ndPreQtyReceived ||
                                nIncomeFacilityId != nInvoiceProductFacilityId ||
                                nInventoryByConsignmentId != nPreInvoiceConsignmentId
                            )
                        {
                            bVerifyIfModified = true;
                        }
                    }
                }

                /************************************************************* */
            }

            // The UPDATE overwrites all of the listed columns with the caller's values. No
            // discount or fee is recomputed here, so the totals are stored exactly as passed.
            string strSql = @"
                UPDATE PatientChargeDetail SET
                        ProcedureProductId = ?productid, 
                        Quantity = ?qty, 
                        PriceEach = ?priceeach, 
                        Cost = ?cost, 
                        TotalPrice = ?totalprice, 
                        TotalDiscount = ?totaldiscount, 
                        TotalAmount = ?totalamount, 
                        tax1 = ?tax1, 
                        tax2 = ?tax2, 
                        IncomeUserId = ?incomeuserid, 
                        IncomeFacilityId = ?incomefacilityid, 
                        SellerUserID = ?nSellerUserID,
                        StartDate=?StartDate, 
                        EndDate=?EndDate,
                        Description = ?strManualDescription,
                        salespackageid = ?nSalesPackageId,
                        salesPackageDetailId = ?nsalesPackageDetailId,
                        GroupedSalesPackageId = ?nGroupedSalesPackageId,
                        InventoryByConsignmentId = ?InventoryByConsignmentId
                    WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            // Each key must match a placeholder in strSql. The keys are matched by name, so their
            // order here does not matter.
            Dictionary<string, Object> dictParamsUpdate = new Dictionary<string, object>(){
                {"?PatientChargeDetailId", nPatientChargeDetailId},
                {"?productid", nProductId},
                {"?qty", dQuantity},
                {"?cost", dCost},
                {"?priceeach", dPriceEach},
                {"?totalprice", dTotalPrice},
                {"?totaldiscount", dTotalDiscount},
                {"?totalamount", dTotalFee},
                {"?tax1", bTax1},
                {"?tax2", bTax2},
                {"?incomeuserid", nIncomeUserId},
                {"?incomefacilityid", nIncomeFacilityId},
                {"?nSellerUserID", nSellerUserId},
                {"?StartDate", dtStart},
                {"?EndDate", dtEnd},
                {"?strManualDescription", strManualDescription},
                {"?nSalesPackageId", nSalesPackageId},
                {"?nsalesPackageDetailId", nSalesPackageDetailId},
                {"?nGroupedSalesPackageId", nGroupedSalesPackageId},
                {"?InventoryByConsignmentId", nInventoryByConsignmentId}
            };

            // This write happens even when no row was found above; the WHERE clause on the id then
            // decides which row, if any, is changed.
            Client.Execute(strSql, dictParamsUpdate);


            // The old product and quantity are removed at the old facility and consignment, then
            // the new ones are added at the new facility and consignment, so a product swap moves
            // stock from one item to the other.
            if (bVerifyIfModified)
            {
                //Starting a new block of code that will verify the diferences on inserting and updating
                //If this product was already existant in the inventory it should be updateded accordingly

                //first "deduce" the item from the inventory values
                int nIdAdjReasonRemove =
                    Client.AdjOnHandReasons.InsertIfNeeded("Received Item Removed", true, false);

                // The removal uses the previous product id held in nPatientBillDetailId, not the
                // new product id.
                updateItemInventory(false, ndPreQtyReceived, nInvoiceProductFacilityId,
                                    nPatientBillDetailId, nIdAdjReasonRemove, nPreInvoiceConsignmentId, nPatientChargeDetailId, false,
                                    strComputerName, strComputerUserName);

                //and then add the "new" item to the inventory
                int nIdAdjReasonModified =
                    Client.AdjOnHandReasons.InsertIfNeeded("Received Item Modified", true, false);

                // The addition uses the new product, quantity, facility and consignment id.
                updateItemInventory(true, dQuantity, nIncomeFacilityId,
                                    nProductId, nIdAdjReasonModified, nInventoryByConsignmentId, nPatientChargeDetailId, true,
                                    strComputerName, strComputerUserName);
            }

            // As in the other update, only SalesPackage, Service, Insurance and Membership
            // invoices have their received date moved to the start date. When no row was found,
            // the type is −1 and no case matches.
            switch (nInvoiceType)
            {
                case InvoiceTypes.SalesPackage:
                case InvoiceTypes.Service:
                case InvoiceTypes.Insurance:
                case InvoiceTypes.Membership:

                    Client.PatientChargeDetail.UpdateReceivedDateById(nPatientChargeDetailId, dtStart);

                    break;
            }

            // The discount rows and the skip list are saved against the existing line id after the
            // row is updated.
            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);
            
            // The cover well is re-run on every call and its result is ignored, as in the other
            // update.
            RecalculateCoverWell(nPatientBillQuoteId, nInvoiceType, Actions.Update
                , dtStart, dtEnd, nIncomeUserId, nIncomeFacilityId, nSellerUserId
                , bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName
                );

            // The final recalculation makes the invoice totals reflect the new values and the
            // discount rows just saved.
            Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Adds a non-product cost line of the given charge type to an invoice and always
        /// recalculates the invoice afterwards. The line holds one unit whose price is the whole
        /// total, so quantity times price each still equals the total price.
        /// </summary>
        public int InsertInvoiceCostByChargeType(int nPatientBill, int nChargeType, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
            DateTime dtStart, DateTime dtEnd, DataTable dtDiscounts
            , List<int> lstBillQuoteDiscountsToSkip
            , bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName
            )
        {
            // No product id or seller is written. UserEntry is set to 1 directly in the SQL text
            // rather than through a parameter.
            string strSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, Quantity, PriceEach, 
                    TotalPrice, TotalDiscount, TotalAmount, Tax1, Tax2, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId, UserEntry,
                    StartDate, EndDate)
                VALUES 
                    (?patientbillid,  ?qty, ?priceeach, 
                    ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid, 1,
                    ?StartDate, ?EndDate);";

            // For example, a total of 40 is stored as a quantity of 1 at 40 each. The income user
            // and facility are −1, so the line is tied to neither.
            Dictionary<string, Object> dictParams = new Dictionary<string, object>(){
                {"?patientbillid", nPatientBill},
                {"?qty", 1},
                {"?priceeach", dTotalPrice},
                {"?totalprice", dTotalPrice},
                {"?totaldiscount", dTotalDiscount},
                {"?totalamount", dTotalFee},
                {"?tax1", bTax1},
                {"?tax2", bTax2},
                {"?incomeuserid", -1},
                {"?incomefacilityid", -1},
                {"?billquoteflag", BillQuoteFlags.Bill},
                {"?chargetypeid", nChargeType},
                {"?StartDate", dtStart},
                {"?EndDate", dtEnd}
            };

            // The value returned by Execute is kept as the new line's id and is used to key the
            // discount rows and the skip list below.
            int nPatientBillDetailId = Client.Execute(strSql, dictParams);

            Client.PatientDiscounts.Insert(nPatientBillDetailId, dtDiscounts);
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientBillDetailId, lstBillQuoteDiscountsToSkip);

            // The recalculation always runs, so the invoice totals include the new cost line as
            // soon as the call returns.
            Client.PatientBills.Calculate(nPatientBill, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

            return nPatientBillDetailId;
        }

        /// <summary>
        /// Refreshes the stored discount of every charge line on a bill or quote, one line at a
        /// time, then refreshes the procedure costs of the same bill or quote. With no lines found,
        /// only the procedure cost step does any work.
        /// </summary>
        public void UpdateTotalDiscountByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            List<int> aPatientBillDetailIds =
                getIdsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);

            foreach (int nPatientCHargeDetailId in aPatientBillDetailIds)
            {
                updateTotalDiscountById(nPatientCHargeDetailId);
            }

            // This runs after the discount loop, so the procedure costs are updated once every
            // line's discount is current.
            UpdateProcedureCostsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);
        }

        /// <summary>
        /// Returns the bill's charge lines with per-line insurance and patient amounts filled into
        /// the rows. The amounts are derived from the allowed and discount figures, the earlier
        /// payment totals for each line, how many insurances the patient has, how many insurance
        /// payments the bill has, and the bill-to-patient flag.
        /// </summary>
        public DataSet GetOtherInsurancePayments(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            // When the bill is not found, these stay at 0 and false. A patient insurance count of
            // 0 later moves every amount due onto the patient.
            int nPatientsInsuranceCount = 0;
            bool bBillToPatient = false;
            int nPatientBillPaymentInsuranceCount = 0;

            DataRow drBill = Client.PatientBills.GetById(nPatientBillQuoteId);
            if (drBill != null)
            {

                nPatientsInsuranceCount = Client.PatientInsurance.GetCountByPatientId(Convert.ToInt32(drBill["PatientId"]));

                bBillToPatient = Convert.ToBoolean(drBill["BillToPatient"]);

            }

            // The bill's count of insurance payments chooses between the one-payment and
            // several-payment formulas below.
            nPatientBillPaymentInsuranceCount = Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillQuoteId);

            // Rows are changed in place, so the returned set holds the computed columns the loop
            // writes. A null set, or one with no tables, is returned untouched.
            DataSet dsPatientBillDetails =
                getOtherInsurancePaymentItems(nPatientBillQuoteId, nBillQuoteFlag);

            if (dsPatientBillDetails != null)
            {
                if (dsPatientBillDetails.Tables.Count > 0)
                {
                    foreach (DataRow drPatientBillDetail in dsPatientBillDetails.Tables[0].Rows)
                    {
                        int nPatientChargeDetailId = Convert.ToInt32(drPatientBillDetail["PatientChargeDetailId"]);

                        double dTotalPrice = Convert.ToDouble(drPatientBillDetail["TotalPrice"]);


                        double dMaxAllowed = Convert.ToDouble(drPatientBillDetail["MaxAllowed"]);

                        double dMaxDiscount = Convert.ToDouble(drPatientBillDetail["MaxDiscount"]);

                        // When a specific payment is being viewed and the bill has at most one
                        // insurance payment, the allowed and discount figures are cleared in both
                        // the locals and the returned row, so the formulas below use 0 for them.
                        if (nPatientBillPaymentId > 0 && nPatientBillPaymentInsuranceCount <= 1)
                        {
                            dMaxAllowed = 0;
                            dMaxDiscount = 0;

                            drPatientBillDetail["MaxAllowed"] = 0;
                            drPatientBillDetail["MaxDiscount"] = 0;

                        }

                        double dTotalAdjustments = 0;
                        double dTotalDeductible = 0;
                        double dTotalCopay = 0;
                        double dTotalCoinsurance = 0;
                        double dTotalPayment = 0;

                        // The totals for this line exclude nothing by name, but they are fetched
                        // with the payment id, so they can depend on which payment is open. When
                        // no totals row comes back, all five totals stay at 0.
                        DataRow drPatientBillDetailTotal =
                            getOtherInsurancePaymentItemTotals(nPatientBillQuoteId, nPatientBillPaymentId, nPatientChargeDetailId);
                        if (drPatientBillDetailTotal != null)
                        {

                            dTotalAdjustments = Convert.ToDouble(drPatientBillDetailTotal["Adjustments"]);
                            dTotalDeductible = Convert.ToDouble(drPatientBillDetailTotal["Deductible"]);
                            dTotalCopay = Convert.ToDouble(drPatientBillDetailTotal["Copay"]);
                            dTotalCoinsurance = Convert.ToDouble(drPatientBillDetailTotal["CoInsurance"]);
                            dTotalPayment = Convert.ToDouble(drPatientBillDetailTotal["Payment"]);
                        }

                        drPatientBillDetail["TotalAdjustments"] = dTotalAdjustments;
                        drPatientBillDetail["TotalDeductible"] = dTotalDeductible;
                        drPatientBillDetail["TotalCopay"] = dTotalCopay;
                        drPatientBillDetail["TotalCoinsurance"] = dTotalCoinsurance;
                        drPatientBillDetail["TotalPayment"] = dTotalPayment;

                        double dInsuranceDue = 0;
                        double dPatientDue = 0;
                        double dBalanceDue = 0;


                        // A patient with more than one insurance gets nothing due from the patient
                        // here; everything outstanding is treated as due from insurance.
                        if (nPatientsInsuranceCount > 1)
                        {

                            if (nPatientBillPaymentInsuranceCount <= 1)
                            {
                                // With at most one insurance payment, for example, an allowed
                                // amount of 120 and payments of 70 leave an insurance due of 50.
                                dInsuranceDue = dMaxAllowed - dTotalPayment;
                                dPatientDue = 0;

                            }
                            else
                            {
                                // With several insurance payments, the due amount starts from the
                                // full price. For example, a price of 200, a discount of 40,
                                // adjustments of 10 and payments of 100 leave an insurance due of
                                // 50.
                                dInsuranceDue = dTotalPrice - dMaxDiscount - dTotalAdjustments - dTotalPayment;
                                dPatientDue = 0;
                            }

                        }
                        else
                        {
                            // With a single insurance, the patient's share is deductible plus
                            // copay plus coinsurance. For example, an allowed amount of 100, a
                            // deductible of 20, a copay of 10 and payments of 50 give an insurance
                            // due of 20 and a patient due of 30.
                            dInsuranceDue = dMaxAllowed - (dTotalDeductible + dTotalCopay + dTotalCoinsurance) - dTotalPayment;
                            dPatientDue = dTotalDeductible + dTotalCopay + dTotalCoinsurance;

                        }

                        // The balance is summed before the bill-to-patient shift below, so that
                        // shift moves amounts between insurance and patient without changing the
                        // balance.
                        dBalanceDue = dInsuranceDue + dPatientDue;



                        // When the bill goes to the patient, or the patient has no insurance, the
                        // insurance share is moved onto the patient. In the example above, the
                        // patient due becomes 50 and the insurance due 0, and the balance stays
                        // 50.
                        if (bBillToPatient || nPatientsInsuranceCount <= 0)
                        {
                            dPatientDue += dInsuranceDue;
                            dInsuranceDue = 0;
                        }

                        // The returned rows must already have these columns, since the code
                        // assigns to them without adding them.
                        drPatientBillDetail["TotalBalanceDue"] = dBalanceDue;
                        drPatientBillDetail["InsuranceDue"] = dInsuranceDue;
                        drPatientBillDetail["PatientDue"] = dPatientDue;


                    }

                }
            }

            return dsPatientBillDetails;
        }

        /// <summary>
        /// Returns every charge line of a bill or quote that has no payment id on the charge row
        /// itself. Each line carries its allowed, discount, deductible, copay, coinsurance, payment
        /// and adjust-off amounts for the given payment, with 0 where that payment has no detail
        /// row.
        /// </summary>
        public DataSet GetInsurancePaymentItems(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId, bool bNew)
        {
            // The left join keyed on the payment id keeps every charge line even when the payment
            // has no detail for it, and IFNULL then turns the missing amounts into 0. Adjustments
            // are the sum of units × amount for this line and payment; for example, two
            // adjustments of 1 × 5 and 2 × 3 give 11. The rows are ordered by charge type, then
            // line id.
            string strSql = @"
                SELECT patientchargedetail.patientchargedetailid, 
                    DATE(patientchargedetail.StartDate) AS StartDate,
                    IFNULL(vpatientchargedetaildescriptions.description, '') AS description,
                    CONCAT(Modifier1,' ',Modifier2,' ',Modifier3,' ',Modifier4) AS Modifiers, 
                    quantity,
                    totalprice, 
                    IFNULL(patientbillpaymentdetail.allowed, 0) AS Allowed, 
                    IFNULL(patientbillpaymentdetail.discount, 0) AS Discount, 
                    IFNULL((
                        SELECT IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0)
                        FROM PatientBillPaymentDetailAdjustments 
                        WHERE PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid
                            AND PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpaymentdetail.PatientBillPaymentId
                    ), 
                    0) AS Adjustments,
                    IFNULL(patientbillpaymentdetail.deductible, 0) AS Deductible, 
                    IFNULL(patientbillpaymentdetail.copay, 0) AS Copay, 
                    IFNULL(patientbillpaymentdetail.coinsurance, 0) AS CoInsurance, 
                    IFNULL(patientbillpaymentdetail.payment, 0) AS Payment, 
                    Zero AS TotalRemaining,
                    Zero AS InsuranceDue,
                    Zero AS PatientDue,
                    totalamount,
                    IFNULL(vPatientChargeDetailTotalPaid.Totalpaid, 0) AS TotalPaid,
                    Zero AS InsurancePaid,
                    IFNULL(patientbillpaymentdetail.adjustoff, 0) AS AdjustOff
                FROM patientchargedetail
                    LEFT JOIN patientbillpaymentdetail 
                        ON(patientchargedetail.patientchargedetailid = patientbillpaymentdetail.patientchargedetailid
                            AND patientbillpaymentdetail.PatientBillPaymentId = ?PaymentId)
                    LEFT JOIN vpatientchargedetaildescriptions
                        ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                    LEFT JOIN providers ON (patientchargedetail.ReceivedProviderId = providers.ProviderId)
                    LEFT JOIN vPatientChargeDetailTotalPaid ON (patientchargedetail.patientchargedetailId = vPatientChargeDetailTotalPaid.patientchargedetailId)
                WHERE patientbillquoteid = ?billid
                    AND billquoteflag = ?billquoteflag
                    AND patientchargedetail.PatientBillPaymentId = 0
                ORDER BY chargetypeid, patientchargedetailid;";


            // The three values are bound by key to the ?-prefixed placeholders in the query.
            Dictionary<string, Object> dictParams = new Dictionary<string, object>(){
                {"?billid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?PaymentID", nPatientBillPaymentId}};

            // The query runs through the shared Client, and the resulting DataSet is returned
            // without further changes.
            return Client.GetDataSet(strSql, dictParams);
        }
    }// PatientChargeDetail partial class

	#endregion

}

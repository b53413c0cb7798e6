/*
 * Handles prepaid-item redemptions, line-item discounts and the payment-method list for an
 * invoice, reading and writing rows through calls on Client. Adding, updating or removing a
 * prepaid item or a discount writes first and then rebuilds the invoice with
 * GetInvoiceItemsTotals. That method reads the header, the charge lines with their discounts, the
 * sales-package groupings and the prepaid items into one response. UpdateInvoicePrepaidItem is a
 * removal followed by an add that reuses the stored item's invoice, type, id, name and
 * partial-redeem flag. GetPaymentMethods assembles an ordered list of payment options from the
 * credit balance, practice settings, stored cards, terminals and fixed entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// Records a prepaid item redeemed on an invoice and returns the refreshed totals. The
        /// invoice row confirms the invoice exists and, on the partial path, supplies its
        /// PatientId. Without partial redemption, one prepaid item is inserted with a remaining
        /// quantity of 0, and a single detail row ties the whole quantity to request.InvoiceItemId.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoicePrepaidItem(BillingAddInvoicePrepaidItemRequest request)
        {
            DataRow invoice = Client.PatientBills.GetPatientIdByIdDataRow(request.InvoiceId);
            if (invoice == null)
            {
                throw new Exception("Invoice not found");
            }
            // When partial redemption is off, the caller names the exact invoice item being
            // redeemed, so the quantity is linked straight to it; the final false stores the
            // partial flag as off.
            if (!request.PartiallyRedeemEnabled)
            {
                // The returned int is the new prepaid item's id, and the detail insert uses it as
                // its parent key, so these two inserts must stay in this order.
                int getUnreceivedItemsWithFilterParentItemIdPatientBillsPrepaidItemId = Client.PatientBillsPrepaidItems.Insert(request.InvoiceId, GetInvoiceItemChargeTypeId(request.ItemType), request.ItemId, request.ItemName, request.Quantity, 0, request.RedeemDate, request.ProviderId, request.SellerId, false);
                Client.PatientBillsPrepaidItemsDetails.Insert(getUnreceivedItemsWithFilterParentItemIdPatientBillsPrepaidItemId, request.InvoiceItemId, request.Quantity);
            }
            else
            {
                // The partial path looks up this patient's unreceived sales, so the patient id is
                // read from the invoice row; Convert.ToInt32 throws if the column holds DBNull.
                int patientId = Convert.ToInt32(invoice["PatientId"]);
                AddInvoicePrepaidItemEnabledToBePartiallyRedeemed(patientId, request.InvoiceId, request.ItemType, request.ItemId, request.ItemName, request.Quantity, request.RedeemDate, request.ProviderId, request.SellerId);
            }
            // Totals are read again after the write, so the caller sees the invoice with the new
            // prepaid item and its maximum available quantity.
            return GetInvoiceItemsTotals(request.InvoiceId);
        }
        /// <summary>
        /// Spreads a redemption of quantity over the prepaid sales still available to the patient
        /// for this item. It inserts one prepaid item flagged as partially redeemable, storing the
        /// sale's remaining quantity minus this redemption. It then walks the sale's
        /// comma-separated charge entries and adds one detail row per charge until the quantity is
        /// used up. Throws when no matching sale row is found.
        /// </summary>
        private void AddInvoicePrepaidItemEnabledToBePartiallyRedeemed(int patientId, int invoiceId,
                                                                string itemType, int itemId, string itemName, double quantity,
                                                                DateTime redeemDate, int providerId, int sellerId)
        {
            // The item id filter narrows the list to sales of this one item. Only the first row of
            // "Table1" with the same item id and charge type is used.
            DataSet availableSales = Client.PatientBills.GetUnreceivedItemsWithFilter(patientId, invoiceId, null, null, itemId, "", true, false);
            // The filter is built with string.Format from two ints, so the expression holds plain
            // numbers; a null DataSet, a missing "Table1" or an empty table all give an empty
            // array and lead to the "Prepaid item not found" exception below.
            DataRow[] matchingSales = availableSales != null && availableSales.Tables.Contains("Table1")
                && availableSales.Tables["Table1"].Rows.Count > 0
                ? availableSales.Tables["Table1"].Select(string.Format("procedureproductid = {0} AND ChargeTypeId = {1}", itemId, GetInvoiceItemChargeTypeId(itemType)))
                : new DataRow[0];
            if (matchingSales.Length > 0)
            {
                DataRow itemInfo = matchingSales[0];
                // Each comma-separated entry is split on '-' into at least three parts; part 1 is
                // read as a charge detail id and part 2 as its available quantity, and part 0 is
                // not read. For example, "12-345-2,12-346-3" gives charge 345 with 2 available and
                // charge 346 with 3.
                string getUnreceivedItemsWithFilterParentItemDetails = Convert.ToString(itemInfo["billIdChargeDetailIdQty"]);
                // The sale's remaining quantity after this redemption is stored on the new prepaid
                // item; for example, remaining 5 and quantity 2 stores 3.
                double remaining = Convert.ToDouble(itemInfo["remaining"]) - quantity;
                string[] spItemDetail = getUnreceivedItemsWithFilterParentItemDetails.Split(',');
                if (spItemDetail.Length == 0)
                {
                    throw new Exception("Prepaid invoice item not found");
                }
                // The parent row is inserted before the loop, with the partial flag true, because
                // every detail row inserted in the loop needs its id.
                int getUnreceivedItemsWithFilterParentItemIdPatientBillsPrepaidItemId = Client.PatientBillsPrepaidItems.Insert(invoiceId, GetInvoiceItemChargeTypeId(itemType), itemId, itemName, quantity, remaining, redeemDate, providerId, sellerId, true);
                // Counts down as each charge takes its share, so the loop knows when the
                // redemption is covered.
                double quantityLeftToAdd = quantity;
                foreach (string getUnreceivedItemsWithFilterParentItemChargeDetails in spItemDetail)
                {
                    string[] spDetail = getUnreceivedItemsWithFilterParentItemChargeDetails.Split('-');
                    // An entry with fewer than three '-' parts throws rather than being skipped.
                    if (spDetail.Length < 3)
                    {
                        throw new Exception("Prepaid invoice item not valid");
                    }
                    int getUnreceivedItemsWithFilterInvoiceIdBillItem = Convert.ToInt32(spDetail[1]);
                    double getUnreceivedItemsWithFilterInvoiceIdBillItemAvailableQty = Convert.ToDouble(spDetail[2]);
                    // Charges with nothing left to redeem are skipped, so no detail row with a
                    // zero or negative quantity is written.
                    if (getUnreceivedItemsWithFilterInvoiceIdBillItemAvailableQty <= 0)
                    {
                        continue;
                    }
                    // Each charge takes the smaller of its available quantity and what is still
                    // needed. For example, quantity 4 over entries with 3 and 5 available inserts
                    // 3 for the first charge, then 1 for the second, and stops.
                    double qtyToRedeem = getUnreceivedItemsWithFilterInvoiceIdBillItemAvailableQty > quantityLeftToAdd ? quantityLeftToAdd : getUnreceivedItemsWithFilterInvoiceIdBillItemAvailableQty;
                    Client.PatientBillsPrepaidItemsDetails.Insert(getUnreceivedItemsWithFilterParentItemIdPatientBillsPrepaidItemId, getUnreceivedItemsWithFilterInvoiceIdBillItem, qtyToRedeem);
                    quantityLeftToAdd = quantityLeftToAdd - qtyToRedeem;
                    // The loop ends as soon as the quantity is covered; if the entries run out
                    // first, the loop ends with part of the quantity not linked to any charge.
                    if (quantityLeftToAdd <= 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                throw new Exception("Prepaid item not found");
            }
        }
        /// <summary>
        /// Request wrapper over the overload below; the computer and user names are passed through
        /// to the unredeem step.
        /// </summary>
        public void RemoveInvoicePrepaidItem(BillingRemoveInvoicePrepaidItemRequest request)
        {
            RemoveInvoicePrepaidItem(request.Id, request.ComputerName, request.ComputerUserName);
        }
        /// <summary>
        /// Deletes one prepaid item after undoing its redemption. The existence check makes an
        /// unknown id throw instead of passing silently. UnredeemById is called before DeleteById,
        /// while the row still exists, and receives computerName and computerUserName.
        /// </summary>
        public void RemoveInvoicePrepaidItem(int Id, string computerName, string computerUserName)
        {
            if (!Client.PatientBillsPrepaidItems.ExistsById(Id))
            {
                throw new Exception("Prepaid invoice item not found");
            }
            Client.PatientBillsPrepaidItems.UnredeemById(Id, computerName, computerUserName);
            Client.PatientBillsPrepaidItems.DeleteById(Id);
        }
        /// <summary>
        /// Replaces a prepaid item by removing it and adding a new one with the request's quantity,
        /// redeem date, provider and seller. The invoice, invoice item, type, item id, name and
        /// partial flag come from the stored row and are read before the removal, because the row
        /// is gone afterwards. The new item is inserted afresh rather than updated in place.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse UpdateInvoicePrepaidItem(BillingUpdateInvoicePrepaidItemRequest request)
        {
            DataRow invoiceItem = Client.PatientBillsPrepaidItems.GetByIdIncludingDetailIfPartiallyRedeemEnabled(request.Id);
            if (invoiceItem == null)
            {
                throw new Exception("Prepaid invoice item not found");
            }
            int invoiceId = Convert.ToInt32(invoiceItem["PatientBillId"]);
            int invoiceItemId = Convert.ToInt32(invoiceItem["InvoiceItemId"]);
            // ItemType is stored as an int; GetInvoiceItemChargeType turns it, together with the
            // name, back into the string form the add request carries, and the add path maps that
            // string back through GetInvoiceItemChargeTypeId.
            int itemType = Convert.ToInt32(invoiceItem["ItemType"]);
            int itemId = Convert.ToInt32(invoiceItem["ItemId"]);
            string itemName = Convert.ToString(invoiceItem["ItemName"]);
            bool partiallyRedeemEnabled = Convert.ToBoolean(invoiceItem["PartiallyRedeemEnabled"]);
            // Removal runs before the add, so the add's lookup of available sales happens after
            // the old item has been unredeemed and deleted.
            RemoveInvoicePrepaidItem(request.Id, request.ComputerName, request.ComputerUserName);
            var addInvoicePrepaidItemRequest = new BillingAddInvoicePrepaidItemRequest()
            {
                RequestPracticeMembershipUserName = request.RequestPracticeMembershipUserName,
                RequestUser = request.RequestUser,
                InvoiceId = invoiceId,
                InvoiceItemId = invoiceItemId,
                ItemType = GetInvoiceItemChargeType(itemType, itemName),
                ItemId = itemId,
                ItemName = itemName,
                Quantity = request.Quantity,
                RedeemDate = request.RedeemDate,
                ProviderId = request.ProviderId,
                SellerId = request.SellerId,
                PartiallyRedeemEnabled = partiallyRedeemEnabled
            };
            return AddInvoicePrepaidItem(addInvoicePrepaidItemRequest);
        }
        /// <summary>
        /// Same as the overload below, but AllInvoiceItems keeps only lines whose ItemType is
        /// "Service" or "Product"; lines of any other charge type are dropped. The out list is not
        /// returned to the caller.
        /// </summary>
        private BillingInvoiceItemsTotalsResponse GetInvoiceItemsTotals(int invoiceId)
        {
            List<BillingInvoiceItem> allInvoiceItems;
            var invoiceItemsTotals = GetInvoiceItemsTotals(invoiceId, out allInvoiceItems);
            // RemoveAll acts on the list in the response, not on the out list, which is a separate
            // list object by this point.
            if(invoiceItemsTotals.AllInvoiceItems != null && invoiceItemsTotals.AllInvoiceItems.Count > 0)
            {
                invoiceItemsTotals.AllInvoiceItems.RemoveAll(i => i.ItemType != "Service" &&
                                                                  i.ItemType != "Product");
            }
            return invoiceItemsTotals;
        }
        /// <summary>
        /// Builds the totals response in three passes. The first reads the invoice header from
        /// GetTotalsById. The second reads the charge lines with their discounts and splits them
        /// into stand-alone lines and sales-package groups. The third reads the prepaid items, each
        /// with the largest quantity it could be set to. The out parameter receives every charge
        /// line before package lines are moved out. calledToGetInvoiceDetails only adds a
        /// "Redeemed: " prefix to prepaid item names.
        /// </summary>
        private BillingInvoiceItemsTotalsResponse GetInvoiceItemsTotals(int invoiceId, out List<BillingInvoiceItem> allInvoiceItemsBeforeGroupingBySalesPackage, bool calledToGetInvoiceDetails = false)
        {
            allInvoiceItemsBeforeGroupingBySalesPackage = new List<BillingInvoiceItem>();
            BillingInvoiceItemsTotalsResponse response = new BillingInvoiceItemsTotalsResponse();
            // Stays 0 when no header row is found; it is passed to the available-sales lookup for
            // prepaid items.
            int patientId = 0;
            // Only the first row of the first table is read as the header; if it is missing,
            // response.Invoice stays as the constructor left it.
            DataSet invoice = Client.PatientBills.GetTotalsById(invoiceId);
            if (invoice != null && invoice.Tables.Count > 0 && invoice.Tables[0].Rows.Count > 0)
            {
                DataRow invoiceRow = invoice.Tables[0].Rows[0];
                patientId = Convert.ToInt32(invoiceRow["PatientId"]);
                // Money values are rounded to 2 places; Adjustments comes from a separate
                // write-off sum call. HasPrepaidItems starts false and is set to true further down
                // when prepaid rows exist.
                response.Invoice = new BillingInvoiceTotals()
                {
                    Id = Convert.ToInt32(invoiceRow["PatientBillId"]),
                    InvoiceDate = Convert.ToDateTime(invoiceRow["BillDate"]),
                    Name = Convert.ToString(invoiceRow["BillName"]),
                    InvoiceTypeId = Convert.ToInt32(invoiceRow["InvoiceTypeId"]),
                    InvoiceType = Convert.ToString(invoiceRow["InvoiceType"]),
                    LocationId = Convert.ToInt32(invoiceRow["LocationId"]),
                    Location = Convert.ToString(invoiceRow["Location"]),
                    LocationCode = Convert.ToString(invoiceRow["LocationCode"]),
                    ProductLocationId = Convert.ToInt32(invoiceRow["ProductLocationId"]),
                    ProductLocation = Convert.ToString(invoiceRow["ProductLocation"]),
                    ProviderId = Convert.ToInt32(invoiceRow["ProviderId"]),
                    Provider = Convert.ToString(invoiceRow["Provider"]),
                    SellerUserId = Convert.ToInt32(invoiceRow["SellerUserId"]),
                    SellerUser = Convert.ToString(invoiceRow["SellerUser"]),
                    TotalCost = Math.Round(Convert.ToDouble(invoiceRow["TotalCost"]), 2),
                    TotalDiscount = Math.Round(Convert.ToDouble(invoiceRow["TotalDiscount"]), 2),
                    TotalTax = Math.Round(Convert.ToDouble(invoiceRow["TotalTax"]), 2),
                    TotalPaid = Math.Round(Convert.ToDouble(invoiceRow["TotalPaid"]), 2),
                    BalanceDue = Math.Round(Convert.ToDouble(invoiceRow["BalanceDue"]), 2),
                    UnearnedIncome = Math.Round(Convert.ToDouble(invoiceRow["CreditBalance"]), 2),
                    TotalGratuity = Math.Round(Convert.ToDouble(invoiceRow["Gratuity"]), 2),
                    Adjustments = Client.PatientBillPayments.GetPatientBillWriteOffsSum(invoiceId),
                    Notes = Convert.ToString(invoiceRow["Comments"]),
                    Locked = Convert.ToBoolean(invoiceRow["Locked"]),
                    HasPrepaidItems = false
                };
            }
            // Lines and prepaid items are loaded only when the header produced a positive id.
            if (response.Invoice.Id > 0)
            {
                DataSet invoiceItems = Client.PatientChargeDetail.GetTotalsByPatientBillQuoteId(invoiceId, BillQuoteFlags.Bill);
                if (invoiceItems != null && invoiceItems.Tables.Count > 0 && invoiceItems.Tables[0].Rows.Count > 0)
                {
                    // Discounts for all lines of the invoice are fetched in one call and then
                    // filtered per line in the loop.
                    DataSet invoiceItemsDiscounts = Client.PatientDiscounts.GetInvoiceItemsDiscountsByPatientBillId(invoiceId);
                    foreach (DataRow invoiceItemRow in invoiceItems.Tables[0].Rows)
                    {
                        var invoiceItem = new BillingInvoiceItem()
                        {
                            Id = Convert.ToInt32(invoiceItemRow["PatientChargeDetailId"]),
                            ItemType = Convert.ToString(invoiceItemRow["ChargeType"]),
                            ItemId = Convert.ToInt32(invoiceItemRow["ProcedureProductId"]),
                            StartDate = Convert.ToDateTime(invoiceItemRow["StartDate"]),
                            EndDate = Convert.ToDateTime(invoiceItemRow["EndDate"]),
                            Quantity = Math.Round(Convert.ToDouble(invoiceItemRow["Quantity"]), 2),
                            Description = Convert.ToString(invoiceItemRow["Description"]),
                            IncomeUserId = Convert.ToInt32(invoiceItemRow["IncomeUserId"]),
                            IncomeUser = Convert.ToString(invoiceItemRow["IncomeUser"]),
                            IncomeFacilityId = Convert.ToInt32(invoiceItemRow["IncomeFacilityId"]),
                            IncomeFacility = Convert.ToString(invoiceItemRow["IncomeFacility"]),
                            SellerUserId = Convert.ToInt32(invoiceItemRow["SellerUserId"]),
                            SellerUser = Convert.ToString(invoiceItemRow["SellerUser"]),
                            Price = Math.Round(Convert.ToDouble(invoiceItemRow["PriceEach"]), 2),
                            TotalPrice = Math.Round(Convert.ToDouble(invoiceItemRow["TotalPrice"]), 2),
                            TotalDiscount = Math.Round(Convert.ToDouble(invoiceItemRow["TotalDiscount"]), 2),
                            TotalFee = Math.Round(Convert.ToDouble(invoiceItemRow["TotalAmount"]), 2),
                            Tax1 = Convert.ToBoolean(invoiceItemRow["Tax1"]),
                            Tax1Label = Convert.ToString(invoiceItemRow["Tax1Label"]),
                            Tax1Rate = Math.Round(Convert.ToDouble(invoiceItemRow["Tax1Rate"]), 2),
                            Tax1Amount = Math.Round(Convert.ToDouble(invoiceItemRow["TaxAmount1"]), 2),
                            Tax2 = Convert.ToBoolean(invoiceItemRow["Tax2"]),
                            Tax2Label = Convert.ToString(invoiceItemRow["Tax2Label"]),
                            Tax2Rate = Math.Round(Convert.ToDouble(invoiceItemRow["Tax2Rate"]), 2),
                            Tax2Amount = Math.Round(Convert.ToDouble(invoiceItemRow["TaxAmount2"]), 2),
                            TotalTaxAmount = Math.Round(Convert.ToDouble(invoiceItemRow["TaxAmount"]), 2),
                            Refund = (Convert.ToInt32(invoiceItemRow["PatientBillPaymentId"]) > 0),
                            Traded = Convert.ToBoolean(invoiceItemRow["Traded"]),
                            Forfeited = Convert.ToBoolean(invoiceItemRow["Forfeited"]),
                            ForfeitItem = Convert.ToBoolean(invoiceItemRow["ForfeitItem"]),
                            ForfeitedItem = Convert.ToBoolean(invoiceItemRow["ForfeitedItem"]),
                            RefundTrade = Convert.ToBoolean(invoiceItemRow["RefundTrade"]),
                            SalesPackageId = Convert.ToInt32(invoiceItemRow["salespackageid"]),
                            GroupedSaledPackageId = Convert.ToInt32(invoiceItemRow["GroupedSalesPackageId"]),
                            SalesPackageName = Convert.ToString(invoiceItemRow["SalesPackageName"]),
                            IsCoverWellProduct = Convert.ToBoolean(invoiceItemRow["IsCoverWellProduct"]),
                            Redeemed = Convert.ToBoolean(invoiceItemRow["Redeemed"]),
                            RedeemedDate = Convert.ToDateTime(invoiceItemRow["RedeemedDate"]),
                            RedeemedProviderId = Convert.ToInt32(invoiceItemRow["RedeemedProviderId"]),
                            RedeemedProvider = Convert.ToString(invoiceItemRow["RedeemedProvider"]),
                            RedeemedInAnotherInvoice = Convert.ToBoolean(invoiceItemRow["RedeemedInAnotherInvoice"]),
                        };
                        // CanEdit is set to true for invoice type 0, or for type 1 when the line
                        // is not redeemed; for other types it keeps the value it was constructed
                        // with.
                        if (response.Invoice.InvoiceTypeId == 0)
                        {
                            invoiceItem.CanEdit = true;
                        }
                        else if (response.Invoice.InvoiceTypeId == 1
                            && !invoiceItem.Redeemed)
                        {
                            invoiceItem.CanEdit = true;
                        }
                        if (invoiceItemsDiscounts != null && invoiceItemsDiscounts.Tables.Count > 0 && invoiceItemsDiscounts.Tables[0].Rows.Count > 0)
                        {
                            // The filter uses the line's int id, so each line collects only its
                            // own discount rows; each discount's value and amount are rounded to 2
                            // places.
                            DataRow[] discounts = invoiceItemsDiscounts.Tables[0].Select(string.Format("PatientChargedetailId = {0}", invoiceItem.Id));
                            if (discounts != null && discounts.Length > 0)
                            {
                                foreach (DataRow discountRow in discounts)
                                {
                                    BillingInvoiceItemDiscount discount = new BillingInvoiceItemDiscount()
                                    {
                                        Id = Convert.ToInt32(discountRow["PatientDiscountId"]),
                                        Type = BillingDiscountTypes.GetBillingDiscountType(Convert.ToInt32(discountRow["DiscountSchemeId"])),
                                        Value = Math.Round(Convert.ToDouble(discountRow["DiscountValue"]), 2),
                                        ReasonId = Convert.ToInt32(discountRow["DiscountReasonId"]),
                                        Reason = Convert.ToString(discountRow["Reason"]),
                                        Note = Convert.ToString(discountRow["DiscountNote"]),
                                        Amount = Math.Round(Convert.ToDouble(discountRow["Amount"]), 2)
                                    };
                                    invoiceItem.Discounts.Add(discount);
                                }
                            }
                        }
                        response.AllInvoiceItems.Add(invoiceItem);
                    }
                    // The out parameter takes this same list object. AllInvoiceItems is replaced
                    // with a new list further down, so the out list keeps every line, package
                    // lines included, and later changes to AllInvoiceItems do not reach it.
                    allInvoiceItemsBeforeGroupingBySalesPackage = response.AllInvoiceItems;
                    // Both queries are lazy over the full list and are enumerated in the loop and
                    // in ToList below. Lines with SalesPackageId 0 stay stand-alone; lines with a
                    // positive id are ordered by description and grouped.
                    var filterDd = response.AllInvoiceItems.Where(x => x.SalesPackageId == 0);
                    var filterSp = response.AllInvoiceItems.Where(x => x.SalesPackageId > 0).OrderBy(x => x.Description);
                    // Adds one package per distinct GroupedSaledPackageId, in order of first
                    // appearance after sorting. For example, lines in groups 7, 9 and 7 give two
                    // packages: group 7 with two lines and group 9 with one.
                    foreach (var groupedSalePackageId in filterSp.Select(x => x.GroupedSaledPackageId).Distinct()) 
                    {
                        GroupedSalePackageInformationDto gsp = new GroupedSalePackageInformationDto(filterSp.Where(x => x.GroupedSaledPackageId == groupedSalePackageId));
                        response.Packages.Add(gsp);
                    }
                    // From here on, AllInvoiceItems holds only the stand-alone lines; package
                    // lines are reachable through Packages and the out list.
                    response.AllInvoiceItems = filterDd.ToList();
                }
                // Prepaid items are read even when the invoice has no charge lines.
                DataSet prepaidItems = Client.PatientBillsPrepaidItems.GetByPatientBillId(invoiceId);
                if (prepaidItems != null && prepaidItems.Tables.Count > 0 && prepaidItems.Tables.Contains("PatientBillsPrepaidItems")
                    && prepaidItems.Tables["PatientBillsPrepaidItems"].Rows.Count > 0)
                {
                    response.Invoice.HasPrepaidItems = true;
                    // Available sales are fetched once, with 0 in place of an item id, and matched
                    // to each prepaid item inside the loop.
                    DataSet availableSales = Client.PatientBills.GetUnreceivedItemsWithFilter(patientId, invoiceId, null, null, 0, "", true, false);
                    foreach (DataRow prepaidItemRow in prepaidItems.Tables["PatientBillsPrepaidItems"].Rows)
                    {
                        var prepaidItem = new BillingInvoicePrepaidItem()
                        {
                            Id = Convert.ToInt32(prepaidItemRow["Id"]),
                            ItemType = GetInvoiceItemChargeType(Convert.ToInt32(prepaidItemRow["ItemType"]), Convert.ToString(prepaidItemRow["ItemName"])),
                            ItemId = Convert.ToInt32(prepaidItemRow["ItemId"]),
                            ItemName = calledToGetInvoiceDetails ? "Redeemed: " + Convert.ToString(prepaidItemRow["ItemName"]) : Convert.ToString(prepaidItemRow["ItemName"]),
                            Quantity = Math.Round(Convert.ToDouble(prepaidItemRow["Quantity"]), 2),
                            RedeemDate = Convert.ToDateTime(prepaidItemRow["RedeemDate"]),
                            ProviderId = Convert.ToInt32(prepaidItemRow["ProviderId"]),
                            Provider = Convert.ToString(prepaidItemRow["Provider"]),
                            SellerId = Convert.ToInt32(prepaidItemRow["SellerId"]),
                            Seller = Convert.ToString(prepaidItemRow["Seller"]),
                            PartiallyRedeemEnabled = Convert.ToBoolean(prepaidItemRow["PartiallyRedeemEnabled"]),
                        };
                        // MaximumQuantityAvailable starts at the item's own quantity, and a
                        // matching sale adds its TotalRemaining. For example, quantity 2 with
                        // TotalRemaining 3 gives 5.
                        prepaidItem.MaximumQuantityAvailable = prepaidItem.Quantity;
                        if (availableSales != null && availableSales.Tables.Count > 0 && availableSales.Tables.Contains("Table1")
                            && availableSales.Tables["Table1"].Rows.Count > 0)
                        {
                            // Matches on the stored int ItemType as ChargeTypeId, while the add
                            // path converts the string type through GetInvoiceItemChargeTypeId;
                            // only the first match is used.
                            DataRow[] salesFound = availableSales.Tables["Table1"].Select(string.Format("procedureproductid = {0} AND ChargeTypeId = {1}",
                                                                                           prepaidItem.ItemId, Convert.ToInt32(prepaidItemRow["ItemType"])));
                            if (salesFound != null && salesFound.Length > 0)
                            {
                                // This reads "TotalRemaining", whereas the partial add path reads
                                // "remaining" from the same "Table1" rows.
                                double remaining = Math.Round(Convert.ToDouble(salesFound[0]["TotalRemaining"]), 2);
                                prepaidItem.MaximumQuantityAvailable = prepaidItem.MaximumQuantityAvailable + remaining;
                            }
                        }
                        response.PrepaidItems.Add(prepaidItem);
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Lists the discount reasons returned by GetNotdisabled as id and label pairs; with no
        /// rows, DiscountReasons stays as the response constructor set it.
        /// </summary>
        public BillingDiscountReasonsResponse GetDiscountReasons(string practiceMembershipUserName)
        {
            BillingDiscountReasonsResponse response = new BillingDiscountReasonsResponse();
            DataSet reasons = Client.ReasonDiscount.GetNotdisabled();
            if (reasons != null && reasons.Tables.Count > 0 && reasons.Tables[0].Rows.Count > 0)
            {
                response.DiscountReasons = reasons.Tables[0].Rows.Cast<DataRow>().Select(r => new BillingDiscountReason
                {
                    Id = Convert.ToInt32(r["ReasonDiscountId"]),
                    Reason = Convert.ToString(r["Label"])
                }).ToList();
            }
            return response;
        }
        /// <summary>
        /// Applies the same discount to each listed charge line of an invoice. Every check runs
        /// before any insert: a supported type, at least one id, an existing reason, and all ids on
        /// this invoice, so a rejected request writes nothing. After each insert, the line's total
        /// discount is recomputed from stored rows and saved; the invoice is recalculated once at
        /// the end.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceItemsDiscounts(string practiceMembershipUserName, string user, int invoiceId, string discountType,
                                                                          double value, int discountReasonId,
                                                                          string note, List<int> ids)
        {
            // A null note becomes empty, and null ids become an empty list, which then fails the
            // ids check below.
            if (note == null)
            {
                note = "";
            }
            if (ids == null)
            {
                ids = new List<int>();
            }
            if (!BillingDiscountTypes.Values.Contains(discountType))
            {
                throw new Exception("Discount type not supported");
            }
            if (ids.Count <= 0)
            {
                throw new Exception("Ids not provided");
            }
            if (!Client.ReasonDiscount.ExistsById(discountReasonId))
            {
                throw new Exception("Discount reason not found");
            }
            if (!Client.PatientChargeDetail.DoAllBelongToTheInvoice(ids, invoiceId))
            {
                throw new Exception("Not all the items belong to the invoice");
            }
            // The string discount type is mapped to the scheme number passed to the discount
            // insert; EditInvoiceItemDiscount uses the same mapping.
            int schemeType = BillingDiscountTypes.GetJaltaLioDiscountType(discountType);
            foreach (int id in ids)
            {
                // Each id in the list gets its own discount row, so an id listed twice receives
                // the discount twice.
                Client.PatientDiscounts.Insert(id, schemeType, value, discountReasonId,
                                                       note, true, 0, 0, 0, 0, 0, 0, 0);
                // The line total is recomputed from every discount stored on the line, not just
                // the new one, and is rounded to 2 places before being saved.
                double totalDiscount = Math.Round(Client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(id, BillQuoteFlags.Bill), 2);
                Client.PatientChargeDetail.UpdateTotalDiscountTotalAmountById(id, totalDiscount);
            }
            // Invoice totals are recalculated only after all lines are updated. The flag arguments
            // are identical in all three discount methods.
            Client.PatientBills.Calculate(invoiceId, false, false, false, false, false, false, false, false, false, true, true, false, "", "");
            return GetInvoiceItemsTotals(invoiceId);
        }
        /// <summary>
        /// Changes one discount's type, value, reason and note. Exists checks that the discount id,
        /// line itemId and invoiceId belong together, so a mismatched combination throws before
        /// anything is written. As when adding, the line's total discount is recomputed first and
        /// the invoice is recalculated second.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id, string discountType,
                                                                         double value, int discountReasonId, string note)
        {
            if (note == null)
            {
                note = "";
            }
            if (!BillingDiscountTypes.Values.Contains(discountType))
            {
                throw new Exception("Discount type not supported");
            }
            if (!Client.ReasonDiscount.ExistsById(discountReasonId))
            {
                throw new Exception("Discount reason not found");
            }
            if (!Client.PatientDiscounts.Exists(id, itemId, invoiceId, BillQuoteFlags.Bill))
            {
                throw new Exception("Discount not found");
            }
            int scheme = BillingDiscountTypes.GetJaltaLioDiscountType(discountType);
            Client.PatientDiscounts.Update(id, scheme, value, discountReasonId, note,
                                                 true, 0, 0, 0, 0, 0, 0, 0);
            double totalDiscount = Math.Round(Client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(itemId, BillQuoteFlags.Bill), 2);
            Client.PatientChargeDetail.UpdateTotalDiscountTotalAmountById(itemId, totalDiscount);
            Client.PatientBills.Calculate(invoiceId, false, false, false, false, false, false, false, false, false, true, true, false, "", "");
            return GetInvoiceItemsTotals(invoiceId);
        }
        /// <summary>
        /// Deletes one discount after the same three-way existence check, then recomputes the
        /// line's total from the discounts that remain and recalculates the invoice, in the same
        /// order as the add and edit paths.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id)
        {
            if (!Client.PatientDiscounts.Exists(id, itemId, invoiceId, BillQuoteFlags.Bill))
            {
                throw new Exception("Discount not found");
            }
            Client.PatientDiscounts.DeleteById(id);
            double totalDiscount = Math.Round(Client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(itemId, BillQuoteFlags.Bill), 2);
            Client.PatientChargeDetail.UpdateTotalDiscountTotalAmountById(itemId, totalDiscount);
            Client.PatientBills.Calculate(invoiceId, false, false, false, false, false, false, false, false, false, true, true, false, "", "");
            return GetInvoiceItemsTotals(invoiceId);
        }
        /// <summary>
        /// Lists the charge lines that can be redeemed on an invoice; the invoice must exist and be
        /// of type 1, 2 or 6, otherwise it throws.
        /// </summary>
        public BillingInvoiceItemsAvailableToRedeem GetInvoiceItemsToRedeem(string practiceMembershipUserName, string user, int invoiceId)
        {
            if (!Client.PatientBills.ExistsById(invoiceId))
            {
                throw new Exception("Invoice not found");
            }
            // The invoice row is fetched again here to read its "InvoiceType" column.
            int invoicetype = Convert.ToInt32(Client.PatientBills.GetById(invoiceId)["InvoiceType"]);
            if(invoicetype != 1 &&
               invoicetype != 2 &&
               invoicetype != 6)
            {
                throw new Exception("Invoice type not supported");
            }
            BillingInvoiceItemsAvailableToRedeem redeemItems = new BillingInvoiceItemsAvailableToRedeem();
            DataSet redeemItemsDs = Client.PatientChargeDetail.GetAvailableToRedeemOnInvoice(invoiceId, true);
            if (redeemItemsDs != null && redeemItemsDs.Tables.Count > 0 && redeemItemsDs.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow itemRow in redeemItemsDs.Tables[0].Rows)
                {
                    // Quantity goes through Convert.ToInt32, so a fractional numeric quantity is
                    // rounded to the nearest whole number, with halves going to the even
                    // neighbour; for example, 2.5 becomes 2.
                    redeemItems.Items.Add(new BillingInvoiceItemAvailableToRedeem()
                    {
                        Id = Convert.ToInt32(itemRow["patientchargedetailid"]),
                        Description = Convert.ToString(itemRow["Description"]),
                        Quantity = Convert.ToInt32(itemRow["Quantity"]),
                        ItemType = Convert.ToString(itemRow["ChargeType"]),
                    });
                }
            }
            return redeemItems;
        }
        /// <summary>
        /// Builds the ordered list of payment options for an invoice, which must exist and belong
        /// to patientId. Entries are added in a fixed order: credit balance, card on file,
        /// configured cards, card terminal, "Cash", "Check", other methods and "Write-Off". "Cash",
        /// "Check" and "Write-Off" are added enabled on every call that passes the checks; the rest
        /// depend on settings and data.
        /// </summary>
        public BillingPaymentMethodsResponse GetPaymentMethods(string practiceMembershipUserName, string user, int invoiceId, int patientId)
        {
            DataRow invoice = Client.PatientBills.GetById(invoiceId);
            if (invoice == null)
            {
                throw new Exception("Invoice not found");
            }
            if (Convert.ToInt32(invoice["PatientId"]) != patientId)
            {
                throw new Exception("Invoice does not belong to patient");
            }
            // The invoice's provider and income facility select the merchant used for the
            // card-on-file and terminal entries.
            int providerId = Convert.ToInt32(invoice["ProviderId"]);
            int facilityId = Convert.ToInt32(invoice["IncomeFacilityId"]);
            BillingPaymentMethodsResponse response = new BillingPaymentMethodsResponse();
            //Credit
            double credit = Math.Round(Client.PatientCreditDetail.GetCreditBalance(patientId), 2);
            // Credit is offered only when the balance, rounded to 2 places, is above zero; for
            // example, 0.004 rounds to 0 and is left out.
            if (credit > 0)
            {
                response.PaymentMethods.Add(new BillingPaymentMethod()
                {
                    Key = "Credit",
                    Enabled = true,
                    AvailableAmount = credit
                });
            }
            //PayrixOnFile
            if (Client.Practices.HasCreditCardSecurePayNowRole() && Client.Practices.HasCreditCardSecurePayNowPayrixRole())
            {
                // Card on file is listed only when both practice roles are present and the patient
                // has a stored card row.
                DataRow payrixCreditCard = Client.PayrixCreditCards.Get(patientId);
                if (payrixCreditCard != null)
                {
                    string type = Convert.ToString(payrixCreditCard["Type"]);
                    string numberMasked = Convert.ToString(payrixCreditCard["NumberMasked"]);
                    // Takes the last 4 characters of the masked number; for example, a value
                    // ending in "1234" gives "1234", and a null, empty or shorter value gives an
                    // empty string.
                    string last4 = !string.IsNullOrEmpty(numberMasked) && numberMasked.Length >= 4 ? numberMasked.Substring(numberMasked.Length - 4, 4) : "";
                    var payrixCardOnFilePaymentMethod = new BillingPaymentMethod()
                    {
                        Key = "PayrixCardOnFile",
                        Enabled = true,
                        CardType = type,
                        CardLast4 = last4
                    };
                    bool merchantFound = false;
                    // A mapping id above 0 counts as found; with no mapping, the card-on-file
                    // entry is still listed, but disabled and carrying an error message.
                    if (Client.MerchantsMapping.GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform.Payrix, providerId, facilityId) > 0)
                    {
                        merchantFound = true;
                    }
                    if (!merchantFound)
                    {
                        payrixCardOnFilePaymentMethod.Enabled = false;
                        payrixCardOnFilePaymentMethod.Error = "Payrix merchant mapping not found";
                    }
                    response.PaymentMethods.Add(payrixCardOnFilePaymentMethod);
                }
            }
            //CreditCard
            DataSet creditCardsDs = Client.PaymentMethods.GetCreditCards();
            // Key and Label both take the card row's "Label"; the whole entry is left out when
            // there are no card rows.
            if (creditCardsDs != null && creditCardsDs.Tables.Count > 0 && creditCardsDs.Tables[0].Rows.Count > 0)
            {
                BillingPaymentMethod creditCardPaymentMethod = new BillingPaymentMethod()
                {
                    Key = "CreditCard",
                    Enabled = true,
                    SubPaymentMethods = new List<BillingSubPaymentMethod>()
                };
                foreach (DataRow creditCardRow in creditCardsDs.Tables[0].Rows)
                {
                    creditCardPaymentMethod.SubPaymentMethods.Add(new BillingSubPaymentMethod()
                    {
                        Key = Convert.ToString(creditCardRow["Label"]),
                        Label = Convert.ToString(creditCardRow["Label"])
                    });
                }
                response.PaymentMethods.Add(creditCardPaymentMethod);
            }
            //PayrixTerminal
            if (Client.Practices.HasCreditCardNowPayrixRole())
            {
                // The terminal entry starts disabled and is enabled only when no error was
                // recorded and at least one terminal came back.
                var payrixTerminalPaymentMethod = new BillingPaymentMethod()
                {
                    Key = "PayrixCardInHand",
                    Enabled = false
                };
                // Any exception from the merchant or terminal lookup is caught and its message
                // stored on the entry, so the remaining payment methods are still returned.
                try
                {
                    // These read the same invoice columns as providerId and facilityId above.
                    int invoiceProviderId = Convert.ToInt32(invoice["ProviderId"]);
                    int invoiceFacilityId = Convert.ToInt32(invoice["IncomeFacilityId"]);
                    string merchant = Client.Payrix.getMerchant(invoiceProviderId, invoiceFacilityId);
                    var terminals = Client.PayrixInterface.GetTerminals(merchant);
                    if (terminals != null && terminals.Count > 0)
                    {
                        payrixTerminalPaymentMethod.SubPaymentMethods = new List<BillingSubPaymentMethod>();
                        foreach (var terminal in terminals)
                        {
                            payrixTerminalPaymentMethod.SubPaymentMethods.Add(new BillingSubPaymentMethod()
                            {
                                Key = terminal.Id,
                                Label = terminal.Name
                            });
                        }
                    }
                    else
                    {
                        payrixTerminalPaymentMethod.Error = "No terminals";
                    }
                }
                catch (Exception err)
                {
                    payrixTerminalPaymentMethod.Error = err.Message;
                }
                if(string.IsNullOrEmpty(payrixTerminalPaymentMethod.Error) &&
                   payrixTerminalPaymentMethod.SubPaymentMethods != null &&
                   payrixTerminalPaymentMethod.SubPaymentMethods.Count > 0)
                {
                    payrixTerminalPaymentMethod.Enabled = true;
                }
                response.PaymentMethods.Add(payrixTerminalPaymentMethod);
            }
            //Cash
            response.PaymentMethods.Add(new BillingPaymentMethod()
            {
                Key = "Cash",
                Enabled = true
            });
            //Check
            response.PaymentMethods.Add(new BillingPaymentMethod()
            {
                Key = "Check",
                Enabled = true
            });
            //Other
            DataSet othersDs = Client.PaymentMethods.GetOthers();
            if (othersDs != null && othersDs.Tables.Count > 0 && othersDs.Tables[0].Rows.Count > 0)
            {
                // Built the same way as the configured-cards entry: one sub-entry per row, keyed
                // and labelled by "Label", and left out when there are no rows.
                BillingPaymentMethod othersPaymentMethod = new BillingPaymentMethod()
                {
                    Key = "Other",
                    Enabled = true,
                    SubPaymentMethods = new List<BillingSubPaymentMethod>()
                };
                foreach (DataRow otherRow in othersDs.Tables[0].Rows)
                {
                    othersPaymentMethod.SubPaymentMethods.Add(new BillingSubPaymentMethod()
                    {
                        Key = Convert.ToString(otherRow["Label"]),
                        Label = Convert.ToString(otherRow["Label"])
                    });
                }
                response.PaymentMethods.Add(othersPaymentMethod);
            }
            //Write-Off
            response.PaymentMethods.Add(new BillingPaymentMethod()
            {
                Key = "Write-Off",
                Enabled = true
            });
            // The list order follows the order of the Add calls above.
            return response;
        }
    }
}

/*
 * Builds the read models for invoices, quotes and sales packages from stored procedure DataSets,
 * and turns a quote into a new invoice or moves invoice items into the patient's wallet. Each
 * public reader checks that the record exists, maps the first table's rows field by field, and
 * rounds most money and quantity values to two decimals. GetQuoteDetails relies on GetQuoteTotals
 * to load the quote header first, and it loads the quote's items only when a quote row was found.
 * AddInvoiceItemsToWallet marks items as received, fully or in part, and then recalculates the
 * invoice once, after all items are handled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// NB: For section classes, DO NOT instantiate this. Instantiate instead dbClient.[section], for example: PNDatabaseClient.Patients
    /// </summary>
    public partial class Billing : DataAccessObject, IBilling
    {
        #region Public Members

        /// <summary>
        /// Returns an invoice with its items, prepaid items and payments, and throws "Invoice not
        /// found" when the invoice is missing.
        /// </summary>
        public BillingGetInvoiceDetailsResponse GetInvoiceDetails(string practiceMembershipUserName, string user, int invoiceId)
        {
            
            // Checks existence up front, so a missing id fails before any totals are computed.
            if (this.Client.PatientBills.GetById(invoiceId) == null)
                throw new Exception("Invoice not found");

            BillingGetInvoiceDetailsResponse response = new BillingGetInvoiceDetailsResponse();

            List<BillingInvoiceItem> items;
            // Fills items through the out parameter and returns the invoice header and prepaid
            // items in the same call.
            BillingInvoiceItemsTotalsResponse totalsResponse = GetInvoiceItemsTotals(invoiceId, out items,true);

            // A second guard: the bill row exists, but the totals query may still return no usable
            // invoice header.
            if (totalsResponse.Invoice.Id <= 0)
                throw new Exception("Invoice not found");

            response.Invoice = totalsResponse.Invoice;
            response.Items = items;

            response.PrepaidItems = totalsResponse.PrepaidItems;

            DataSet dsPayments = this.Client.PatientBillPayments.GetByPatientBillIdForBilling(invoiceId);

            // With no payment rows, Payments keeps whatever the response constructor put in it,
            // and nothing is added.
            if (dsPayments != null && dsPayments.Tables.Count > 0 && dsPayments.Tables[0].Rows.Count > 0)  
            {
                foreach (System.Data.DataRow dr in dsPayments.Tables[0].Rows)
                {
                    response.Payments.Add(new BillingPaymentTransaction
                    {
                        Id = Convert.ToInt32(dr["PatientBillPaymentId"]),
                        PaymentDate = Convert.ToDateTime(dr["PaymentDate"]),
                        PaymentMethod = Convert.ToString(dr["PaymentMethod"]),
                        PaymentType = Convert.ToString(dr["PaymentType"]),
                        Amount = Math.Round(Convert.ToDouble(dr["Amount"]), 2),
                        Notes = Convert.ToString(dr["Comments"]),
                        Refund = Convert.ToBoolean(dr["Refund"]),
                    });
                }
            }

            return response;
        }

        /// <summary>
        /// Lists each provider's gratuity on an invoice, together with their sum.
        /// </summary>
        public GetInvoiceGratuityByProviderResponse GetInvoiceGratuityByProvider(string practiceMembershipUserName, string user, int invoiceId) 
        {
            if (!this.Client.PatientBills.ExistsById(invoiceId))
                throw new Exception("Invoice not found");

            GetInvoiceGratuityByProviderResponse response = new GetInvoiceGratuityByProviderResponse { InvoiceId = invoiceId };

            DataSet ds = this.Client.PatientBillPaymentGratuity.GetByPatientBillId(invoiceId);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    response.BillingProvidersGratuities.Add(new BillingProviderGratuities()
                    {
                        ProviderId = Convert.ToInt32(dr["ProviderId"]),
                        Provider = Convert.ToString(dr["Provider"]),
                        Gratuity = Math.Round(Convert.ToDouble(dr["TotalGratuity"]), 2)
                    });

                    // The total adds up the values after each has been rounded, not the raw
                    // values, so it always equals the sum of the listed entries. For example,
                    // 3.456 and 1.234 become 3.46 and 1.23, giving a total of 4.69.
                    response.TotalGratuity += Math.Round(Convert.ToDouble(dr["TotalGratuity"]), 2);
                }
            }

            return response;
        }

        /// <summary>
        /// A public wrapper around GetQuoteTotals that turns a quote id of 0 or less into a "Quote
        /// not found" exception.
        /// </summary>
        public BillingGetQuoteDetailsResponse GetQuoteDetails(string practiceMembershipUserName, string user, int quoteId)
        {
            BillingGetQuoteDetailsResponse response = GetQuoteTotals(quoteId);

            if (response.Quote.Id <= 0)
                throw new Exception("Quote not found");

            return response;
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Builds a quote's header from the first row of GetTotalsById, then adds its line items,
        /// fetched with BillQuoteFlags.Quote so that quote charges are read rather than bill
        /// charges.
        /// </summary>
        private BillingGetQuoteDetailsResponse GetQuoteTotals(int quoteId)
        {

            BillingGetQuoteDetailsResponse response = new BillingGetQuoteDetailsResponse();

            DataSet dsQuote = this.Client.PatientQuotes.GetTotalsById(quoteId);

            if (dsQuote != null && dsQuote.Tables.Count > 0 && dsQuote.Tables[0].Rows.Count > 0)
            {
                DataRow drQuote = dsQuote.Tables[0].Rows[0];

                response.Quote = new BillingQuoteTotals
                {
                    Id = Convert.ToInt32(drQuote["PatientQuoteId"]),
                    QuoteDate = Convert.ToDateTime(drQuote["QuoteDate"]),
                    Name = Convert.ToString(drQuote["QuoteName"]),
                    QuoteTypeId = Convert.ToInt32(drQuote["QuoteTypeId"]),
                    QuoteType = Convert.ToString(drQuote["QuoteType"]),
                    LocationId = Convert.ToInt32(drQuote["LocationId"]),
                    Location = Convert.ToString(drQuote["Location"]),
                    LocationCode = Convert.ToString(drQuote["LocationCode"]),
                    ProductLocationId = Convert.ToInt32(drQuote["ProductLocationId"]),
                    ProductLocation = Convert.ToString(drQuote["ProductLocation"]),
                    ProviderId = Convert.ToInt32(drQuote["ProviderId"]),
                    Provider = Convert.ToString(drQuote["Provider"]),
                    SellerUserId = Convert.ToInt32(drQuote["SellerUserId"]),
                    SellerUser = Convert.ToString(drQuote["SellerUser"]),
                    TotalCost = Math.Round(Convert.ToDouble(drQuote["TotalCost"]), 2),
                    TotalDiscount = Math.Round(Convert.ToDouble(drQuote["TotalDiscount"]), 2),
                    TotalTax = Math.Round(Convert.ToDouble(drQuote["TotalTax"]), 2),
                    BalanceDue = Math.Round(Convert.ToDouble(drQuote["BalanceDue"]), 2),
                    Notes = Convert.ToString(drQuote["Comments"]),
                    Locked = Convert.ToBoolean(drQuote["Locked"]),
                    Active = Convert.ToBoolean(drQuote["QuoteActive"]),
                    Expires = Convert.ToDateTime(drQuote["QuoteExpires"]),
                };
            }

            // Line items are only fetched for a quote that was found. Otherwise the response comes
            // back without items, and GetQuoteDetails rejects it.
            if (response.Quote.Id > 0)
            {
                DataSet dsItems = this.Client.PatientChargeDetail.GetTotalsByPatientBillQuoteId(quoteId, BillQuoteFlags.Quote);

                

                if (dsItems != null && dsItems.Tables.Count > 0 && dsItems.Tables[0].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dsItems.Tables[0].Rows)
                    {
                        BillingQuoteItem item = new BillingQuoteItem
                        {
                            Id = Convert.ToInt32(dr["PatientChargeDetailId"]),
                            ItemType = Convert.ToString(dr["ChargeType"]),
                            ItemId = Convert.ToInt32(dr["ProcedureProductId"]),
                            StartDate = Convert.ToDateTime(dr["StartDate"]),
                            EndDate = Convert.ToDateTime(dr["EndDate"]),
                            Quantity = Math.Round(Convert.ToDouble(dr["Quantity"]), 2),
                            Description = Convert.ToString(dr["Description"]),
                            IncomeUserId = Convert.ToInt32(dr["IncomeUserId"]),
                            IncomeUser = Convert.ToString(dr["IncomeUser"]),
                            IncomeFacilityId = Convert.ToInt32(dr["IncomeFacilityId"]),
                            IncomeFacility = Convert.ToString(dr["IncomeFacility"]),
                            SellerUserId = Convert.ToInt32(dr["SellerUserId"]),
                            SellerUser = Convert.ToString(dr["SellerUser"]),
                            Price = Math.Round(Convert.ToDouble(dr["PriceEach"]), 2),
                            TotalPrice = Math.Round(Convert.ToDouble(dr["TotalPrice"]), 2),
                            TotalDiscount = Math.Round(Convert.ToDouble(dr["TotalDiscount"]), 2),
                            TotalFee = Math.Round(Convert.ToDouble(dr["TotalAmount"]), 2),
                            Tax1 = Convert.ToBoolean(dr["Tax1"]),
                            Tax1Label = Convert.ToString(dr["Tax1Label"]),
                            Tax1Rate = Math.Round(Convert.ToDouble(dr["Tax1Rate"]), 2),
                            Tax1Amount = Math.Round(Convert.ToDouble(dr["TaxAmount1"]), 2),
                            Tax2 = Convert.ToBoolean(dr["Tax2"]),
                            Tax2Label = Convert.ToString(dr["Tax2Label"]),
                            Tax2Rate = Math.Round(Convert.ToDouble(dr["Tax2Rate"]), 2),
                            Tax2Amount = Math.Round(Convert.ToDouble(dr["TaxAmount2"]), 2),
                            TotalTaxAmount = Math.Round(Convert.ToDouble(dr["TaxAmount"]), 2)
                        };

                        response.Items.Add(item);
                    }

                }
            }

            return response;
        }

        /// <summary>
        /// Creates an invoice from a quote and returns the new invoice id. A quote that is missing,
        /// expired or of an unsupported type throws instead.
        /// </summary>
        public BillingQuoteToInvoiceResponse ConvertQuoteToInvoice(string practiceMembershipUserName, string user, int quoteId)
        {
            BillingQuoteToInvoiceResponse response = new BillingQuoteToInvoiceResponse();
            int patientQuoteId = 0;
            // The year 1900 marks "no expiry". The value stays in place when no row is read, and
            // the expiry check below skips it.
            DateTime QuoteExpires = new DateTime(1900, 1, 1);
            int itemBillType = 0;

            string quoteName = "";
            int treatmentPlanId = 0;
            int locationId = 0;
            int providerId = 0;

            // Get quote
            DataSet dsQuote = this.Client.PatientQuotes.GetTotalsById(quoteId);

            if (dsQuote != null && dsQuote.Tables.Count > 0 && dsQuote.Tables[0].Rows.Count > 0)
            {
                DataRow drQuote = dsQuote.Tables[0].Rows[0];

                patientQuoteId = Convert.ToInt32(drQuote["PatientQuoteId"]);
                QuoteExpires = Convert.ToDateTime(drQuote["QuoteExpires"]);
                // Maps the quote type to the charge type that the new invoice will carry. This
                // mapped value decides whether conversion is allowed at all.
                itemBillType = PatientQuotes.GetInvoiceTypeFromQuoteType((QuoteTypes)Convert.ToInt32(drQuote["QuoteTypeId"]));

                quoteName = Convert.ToString(drQuote["QuoteName"]);
                treatmentPlanId = Convert.ToInt32(drQuote["PatientTreatmentPlanId"]);
                locationId = Convert.ToInt32(drQuote["LocationId"]);
                providerId = Convert.ToInt32(drQuote["ProviderId"]);
            }

            if (patientQuoteId <= 0)
                throw new Exception("Quote not found");

            // Compares calendar dates only, on the server clock. A quote that expires today can
            // still be converted, and it is rejected from tomorrow on.
            if (QuoteExpires.Year != 1900 && QuoteExpires.Date < this.Client.JaltaLioClock.GetServerDateTime().Date) 
                throw new Exception("Quote is expired");

            // Only Membership, Package and Procedure quotes can become invoices. Any other mapped
            // type throws here, before anything is written.
            if (itemBillType != ChargeTypes.Membership && itemBillType != ChargeTypes.Package && itemBillType != ChargeTypes.Procedure)
                throw new Exception("Quote type not supported");

            // Insert Invoice
            response.InvoiceId = this.Client.PatientBills.InsertFromQuote(quoteId, this.Client.JaltaLioClock.GetServerDateTime(), quoteName, itemBillType, treatmentPlanId, locationId, providerId, false);

            return response;
        }

        /// <summary>
        /// Lists the items of a sales package after checking that the package exists.
        /// </summary>
        public BillingPackageItemsResponse GetPackageItems(string practiceMembershipUserName, string user, int packageId)
        {
            BillingPackageItemsResponse response = new BillingPackageItemsResponse();

            if(!this.Client.SalesPackages.ExistsById(packageId))
                throw new Exception("Package not found");

            DataSet dsPackageItems = this.Client.SalesPackageDetails.GetBySalesPackageIdForPNPlus(packageId);

            if(dsPackageItems != null && dsPackageItems.Tables.Count > 0 && dsPackageItems.Tables[0].Rows.Count>0)
            {
                // TotalItems is the number of rows returned. It stays at its default when there
                // are no rows.
                response.TotalItems = dsPackageItems.Tables[0].Rows.Count;

                foreach(System.Data.DataRow dr in dsPackageItems.Tables[0].Rows)
                {
                    BillingPackageItem item = new BillingPackageItem()
                    {
                        Id = Convert.ToInt32(dr["salespackagedetailid"]),
                        Description = Convert.ToString(dr["description"]),
                        Type = GetInvoiceItemChargeType(Convert.ToInt32(dr["chargetypeid"]), Convert.ToString(dr["description"])),
                        Price = Convert.ToDouble(dr["priceeach"]),
                        Quantity = Convert.ToDouble(dr["Quantity"]),
                    };

                    response.Items.Add(item);
                }
            }

            return response;
        }

        /// <summary>
        /// Marks invoice items as received into the wallet. An item not listed in the request is
        /// received in full. A listed item with a smaller positive quantity is received in part. A
        /// listed item whose quantity equals the stored quantity is left unchanged.
        /// </summary>
        public void AddInvoiceItemsToWallet(BillingAddInvoiceItemsToWalletRequest request)
        {

            if (!Client.PatientBills.ExistsById(request.InvoiceId))
                throw new Exception("Invoice not found");

            var actualDateTime = Client.JaltaLioClock.GetServerDateTime();
            // Only items that are still available to redeem on this invoice are considered.
            DataSet invoiceItems = Client.PatientChargeDetail.GetAvailableToRedeemOnInvoice(request.InvoiceId, false);

            var isQuantityUpdated = false;

            // A result with no tables throws "The shopping cart is empty". A table with zero rows
            // skips the loop without throwing and without recalculating.
            if (invoiceItems != null && invoiceItems.Tables != null && invoiceItems.Tables.Count > 0)
            {
                foreach (DataRow item in invoiceItems.Tables[0].Rows)
                {
                    int itemId = Convert.ToInt32(item["patientchargedetailid"]);
                    double quantity = Convert.ToDouble(item["quantity"]);
                    var itemFromParam = request.WalletInvoiceItems?.Where(i => i.Id == itemId).FirstOrDefault();

                    if (itemFromParam is null)
                    {
                        // A row missing from the request, or a null WalletInvoiceItems list, means
                        // the whole item is received.
                        Client.PatientChargeDetail.UpdateReceivedById(itemId, actualDateTime, request.InvoiceId, Convert.ToInt32(item["ProviderId"]), request.ComputerName, request.ComputerUserName);
                        isQuantityUpdated = true;
                    }
                    else
                    {
                        if (itemFromParam.Quantity != quantity)
                        {
                            var isPartialReceived = false;
                            // A partial receive needs a requested quantity above 0 and below the
                            // stored quantity. A quantity of zero, a negative one or one above the
                            // stored quantity falls through to a full receive.
                            if (itemFromParam.Quantity > 0 && itemFromParam.Quantity < quantity)// Partial receive
                                isPartialReceived = true;

                            if (isPartialReceived)
                            {
                                // The part that stays unreceived is split off. For example, with 5
                                // stored and 2 requested, PartialReceive gets a split quantity of
                                // 3.
                                var splitQuantity = quantity - itemFromParam.Quantity;
                                Client.PatientChargeDetail.PartialReceive(itemFromParam.Id, actualDateTime, splitQuantity, Convert.ToInt32(item["ProviderId"]), false, request.ComputerName, request.ComputerUserName);
                            }
                            else
                            {
                                isQuantityUpdated = true;
                                Client.PatientChargeDetail.UpdateReceivedById(itemFromParam.Id, actualDateTime, request.InvoiceId, Convert.ToInt32(item["ProviderId"]), request.ComputerName, request.ComputerUserName);
                            }
                        }
                    }
                }

                // Recalculation runs only when a full receive happened. Partial receives on their
                // own do not set the flag.
                if (isQuantityUpdated)
                    // Recalculate the invoice
                    Client.PatientBills.Calculate(request.InvoiceId, false, false, false, false, false, false, false, false, false, true, true, false, request.ComputerName, request.ComputerUserName);
            }
            else
                throw new Exception("The shopping cart is empty");
        }

        /// <summary>
        /// Checks requested wallet quantities against the stored rows and throws one exception that
        /// lists the descriptions of every bad item. The first group holds items with a quantity of
        /// 0 or less, and the second holds items above the stored quantity.
        /// </summary>
        private void ValidateWalletItems(DataTable dtItems, List<BillingWalletInvoiceItem> walletItems)
        {
            string quantities = "The quantity should be greater than 0. Items: \n";
            string origQuantities = string.Empty;
            string quantityExceeds = "The quantity exceeds the original quantity. Items: \n";
            string origOuanities = string.Empty;
            string finalMessage = string.Empty;

            var existsQuantities = false;
            var existsQuantitiesMinors = false;

            foreach (var item in walletItems)
            {
                // Matches the request item to its stored row by patientchargedetailid. The row's
                // description and quantity feed both checks below.
                var originalQuantity = dtItems.Rows.Cast<DataRow>().Where(x => Convert.ToInt32(x["patientchargedetailid"]) == item.Id).FirstOrDefault();

                if (item.Quantity <= 0)
                {
                    origQuantities = $"{origQuantities}{originalQuantity["description"]}\n";
                    existsQuantities = true;
                }
                if (item.Quantity > Convert.ToDouble(originalQuantity["quantity"]))
                {
                    origOuanities = $"{origOuanities}{originalQuantity["description"]}\n";
                    existsQuantitiesMinors = true;
                }
            }

            if (existsQuantities)
            {
                // The first section ends with an extra blank line, so that it stays separate from
                // the "exceeds" section that may follow.
                quantities = $"{quantities}{origQuantities}\n";
                finalMessage += quantities;
            }
            if (existsQuantitiesMinors)
            {
                quantityExceeds = $"{quantityExceeds}{origOuanities}";
                finalMessage = $"{finalMessage}{quantityExceeds}";
            }
            // No exception is thrown when neither check found an item.
            if (!string.IsNullOrEmpty(finalMessage))
                throw new Exception(finalMessage);
        }
        #endregion
    }
}

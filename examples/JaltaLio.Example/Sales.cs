/*
 * Registers the database jobs for quotes, memberships, prepaid packages, discounts, gift cards,
 * award points, refunds and the cash drawer. Each job parses its arguments, opens a client with
 * OpenDatabase in a using block, and creates the procedures, products, plans or promotions it
 * needs as new rows on every run. Most jobs then build a quote or invoice, pay it through Pay and
 * print it with PrintBill and Print. A job that returns 1 before printing anything has Main show
 * its usage; 2 marks a refusal printed as "refused: ...".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// Amounts parse with the invariant culture, whatever the machine's locale, so "12.5" is
        /// twelve and a half. Commas are taken as thousands separators, so "1,5" becomes 15. Text
        /// that is not a number throws, and Main prints that as one line and returns 2.
        /// </summary>
        static Double ParseAmount(String text) => Double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>A product sold at PRICE (its client cost), added as the product list adds one.</summary>
        static Int32 InsertProduct(DataAccessClient client, String name, Double price) =>
            client.Products.Insert(0, 0, 0, name, "", false, false, false, false, 0, 0, 0, "", "", false, 0, false, price, 0, 0, "",
                0, 1, "", 1, 0, "", false, false, client.LoggedUserId, null, null, Environment.MachineName, Environment.UserName);

        /// <summary>The discounts of a new line as the quote and invoice forms hand them in: none.</summary>
        static DataTable NoDiscounts()
        {
            // The table has the seven discount columns, all of the default string type, and no
            // rows. A new table is built for each call, so every inserted line gets its own.
            var table = new DataTable();
            foreach (var column in new[] { "DiscountType", "DiscountValue", "DiscountReasonId", "DiscountNote", "DiscountUserEntry", "PatientMembershipPlanId", "PromotionalDiscountId" })
                table.Columns.Add(column);
            return table;
        }

        static void PrintBill(DataAccessClient client, Int32 bill)
        {
            // The bill's row gives its name, total and paid amounts. The balance due comes from
            // its own query, not from subtracting the two.
            var row = client.PatientBills.GetById(bill);
            Console.WriteLine(row["BillName"] + " (bill " + bill + "): total " + row["TotalCost"] + ", paid " + row["TotalPaid"] + ", balance due " + client.PatientBills.GetBalanceDueById(bill));
        }

        // JaltaLio.DataAccess.Database: sales and billing beyond one bill: quotes, memberships and prepaid packages.
        static void RegisterSales()
        {
            // Quote flow: a new procedure and product, a quote with one line for each, a
            // calculation, a read-back of the header and lines, and then an invoice made from the
            // quote.
            Job("db-quote", "PATIENTID PROCEDURE PRICE PRODUCT PRICE [QUANTITY]   (a quote with a procedure and a product, calculated, read back with its details, then invoiced)", args =>
            {
                if (args.Length < 5) return 1;
                var id = Int32.Parse(args[0]);
                // QUANTITY is optional and defaults to 1. It applies to both lines.
                var quantity = args.Length > 5 ? ParseAmount(args[5]) : 1;
                var procedurePrice = ParseAmount(args[2]);
                var productPrice = ParseAmount(args[4]);
                using (var client = OpenDatabase())
                {
                    var procedure = client.Procedures.Insert(0, args[1], "", true, "", false, false, 0, procedurePrice, 0, 0, 0, "", false);
                    var product = InsertProduct(client, args[3], productPrice);
                    var quote = client.PatientQuotes.Insert(id, 0, DateTime.Now, 0, "Quote", QuoteTypes.ImmediateSale, 0, 0, 0, MembershipPlanPaymentPlan.None, Environment.MachineName, Environment.UserName);
                    // Each line's totals are worked out here with no discount: the price times the
                    // quantity, passed both before and after discount. For example, price 80 and
                    // quantity 2.5 give 200 on both.
                    client.PatientChargeDetail.InsertQuoteProcedure(quote, procedure, quantity, 0, procedurePrice, procedurePrice * quantity, 0, procedurePrice * quantity, false, false, "", 0, 0, 0,
                        client.LoggedUserId, 0, client.LoggedUserId, NoDiscounts(), new List<Int32>(), Environment.MachineName, Environment.UserName);
                    client.PatientChargeDetail.InsertQuoteProduct(quote, product, quantity, productPrice, 0, productPrice * quantity, 0, productPrice * quantity, false, false, "", 0, 0, 0,
                        client.LoggedUserId, 0, client.LoggedUserId, NoDiscounts(), new List<Int32>(), Environment.MachineName, Environment.UserName);
                    // The calculation runs once both lines are in and before the quote is read
                    // back, so the header printed next is the calculated one.
                    client.PatientQuotes.Calculate(quote, false, false, false, false, false, false, false, false, Environment.MachineName, Environment.UserName);

                    var details = client.PatientQuotes.GetByIdWithDetails(quote, BillQuoteFlags.Quote);
                    // Table 0 holds the quote header and table 1 its lines. If the quote were not
                    // found, Rows[0] would throw and Main would report it.
                    var header = details.Tables[0].Rows[0];
                    Console.WriteLine(header["QuoteName"] + " (quote " + quote + "): total " + header["TotalCost"]);
                    Print(details.Tables[1], "patientchargedetailid", "description", "quantity", "totalprice", "totaldiscount", "totalamount");

                    // The invoice type is derived from the quote's type, and the facility and
                    // provider are copied from the quote header.
                    var bill = client.PatientBills.InsertFromQuote(quote, DateTime.Now, "Invoice from " + header["QuoteName"], PatientQuotes.GetInvoiceTypeFromQuoteType(QuoteTypes.ImmediateSale), 0,
                        Convert.ToInt32(header["IncomeFacilityId"]), Convert.ToInt32(header["ProviderId"]), false);
                    PrintBill(client, bill);
                    // The invoice's lines are read back through the bill flag, to show what
                    // carried over from the quote.
                    Print(client.PatientChargeDetail.GetQuoteItemsForSalesPackages(bill, BillQuoteFlags.Bill).Tables[0], "patientchargedetailid", "description", "quantity", "totalprice", "totalamount");
                }
                return 0;
            });

            // Membership flow: a new plan, a membership invoice that gives the plan to the
            // patient, a cash payment of its balance, then monthly runs up to the date and two
            // read-backs.
            Job("db-membership", "PATIENTID PLAN MONTHLYCOST MONTHS [YYYY-MM-DD]   (a monthly membership plan given to the patient on a paid invoice, the monthly invoices due by the date added, the active plans read back)", args =>
            {
                if (args.Length < 4) return 1;
                var id = Int32.Parse(args[0]);
                var monthly = ParseAmount(args[2]);
                // Without a date the end is one month from today, so the loop below makes exactly
                // one monthly run.
                var through = args.Length > 4 ? ParseDate(args[4]) : DateTime.Today.AddMonths(1);
                using (var client = OpenDatabase())
                {
                    // The plan gets monthly × 12 beside the monthly cost (for example, 49.5 gives
                    // 594), and its name upper-cased as a second text.
                    var plan = client.MembershipPlans.Insert(args[1], args[1].ToUpperInvariant(), monthly * 12, false, monthly, true, 0, "", false, false, false, new DataTable());
                    var bill = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.Membership), 0, "");
                    // The months come from the fourth argument, and today's day of the month is
                    // passed with the monthly payment plan.
                    client.PatientMembershipPlans.InsertToPatient(id, BillQuoteFlags.Bill, bill, client.LoggedUserId, 0, 0, DateTime.Today, 1, Int32.Parse(args[3]), plan, MembershipPlanPaymentPlan.Monthly, DateTime.Today.Day, true, false);
                    // The bill is calculated before the balance due is read for payment, so the
                    // cash paid equals the balance after the plan has been added.
                    client.PatientBills.Calculate(bill, false, false, false, false, false, false, false, false, false, true, true, false, Environment.MachineName, Environment.UserName);
                    // The first month is paid in cash, which makes the membership active.
                    Pay(client, id, bill, "Cash", client.PatientBills.GetBalanceDueById(bill));
                    PrintBill(client, bill);

                    // The monthly run, as the practice's scheduler makes it on each day a period ends, through the date.
                    for (var day = DateTime.Today.AddMonths(1); day <= through; day = day.AddMonths(1))
                        client.PatientBills.AddMonthlyMemberships(day, BillQuoteFlags.Bill, false);
                    Console.WriteLine("membership invoices through " + through.ToString("yyyy-MM-dd") + ":");
                    // The grid is limited to this plan's id and to the period from today to the
                    // end date.
                    Print(client.PatientMembershipPlans.GetForUltraGrid(MembershipStatus.None, DateTime.Today, through, new List<Int32>(), new List<Int32> { plan }).Tables[0],
                        "PatientBillId", "InvoiceDate", "MembershipPlan", "PaymentPlan", "Status", "BalanceDue", "NextDateToApplyPayment");
                    Console.WriteLine("active plans:");
                    Print(client.PatientMembershipPlans.GetActiveByPatientId(id), "Id", "Name", "Renewal", "Status", "StartDate", "EndDate");
                }
                return 0;
            });

            // Two modes, chosen by the first argument. "sell" builds a package, sells it on a
            // prepaid invoice, pays and locks that invoice. "redeem" takes some of a prepaid
            // product on a new invoice. Both modes end by listing the patient's prepaid items.
            Job("db-package", "sell PATIENTID PACKAGE PROCEDURE PRICE QUANTITY PRODUCT PRICE QUANTITY | redeem PATIENTID PRODUCTID QUANTITY   (a package of a procedure and a product sold on a paid prepaid invoice; a later invoice redeems some of the product)", args =>
            {
                // Four arguments are enough for "redeem". "sell" needs nine and otherwise falls
                // through to the final else, which returns 1 so that Main shows usage.
                if (args.Length < 4) return 1;
                var id = Int32.Parse(args[1]);
                using (var client = OpenDatabase())
                {
                    if (args[0] == "sell" && args.Length >= 9)
                    {
                        // procedurePrice and productPrice come from arguments 4 and 7, and the two
                        // quantities from 5 and 8.
                        double procedurePrice = ParseAmount(args[4]), procedureQuantity = ParseAmount(args[5]), productPrice = ParseAmount(args[7]), productQuantity = ParseAmount(args[8]);
                        var procedure = client.Procedures.Insert(0, args[3], "", true, "", false, false, 0, procedurePrice, 0, 0, 0, "", false);
                        var product = InsertProduct(client, args[6], productPrice);
                        var package = client.SalesPackages.Insert(args[2], 0);
                        // Package lines carry no discount: the total price and total amount are
                        // both the price times the quantity.
                        client.SalesPackageDetails.InsertProcedure(package, procedure, procedureQuantity, 0, procedurePrice, procedurePrice * procedureQuantity, 0, procedurePrice * procedureQuantity, false, false, "", ChargeTypes.Procedure);
                        client.SalesPackageDetails.InsertProduct(package, product, productQuantity, productPrice, 0, productPrice * productQuantity, 0, productPrice * productQuantity, false, false, ChargeTypes.Product);
                        Console.WriteLine("package " + package + " " + args[2] + ": procedure " + procedure + " " + args[3] + " x" + args[5] + ", product " + product + " " + args[6] + " x" + args[8]);

                        // Sold on a prepaid invoice, paid and locked: its items wait to be redeemed.
                        var prepaidType = BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.PrepaidPackages);
                        // The order matters: create the invoice, add the package, pay the balance
                        // that results, and only then lock the invoice.
                        var sale = client.PatientBills.InsertFromBilling(id, DateTime.Today, prepaidType, 0, "");
                        client.PatientBills.AddSalesPackage(sale, DateTime.Today, package, false, Environment.MachineName, Environment.UserName);
                        Pay(client, id, sale, "Cash", client.PatientBills.GetBalanceDueById(sale));
                        client.PatientBills.LockInvoiceProcess(id, sale, prepaidType, DateTime.Today, true, Environment.MachineName, Environment.UserName, false);
                        PrintBill(client, sale);
                    }
                    else if (args[0] == "redeem")
                    {
                        // A later invoice takes the product from what the patient prepaid; locking it redeems the items.
                        var product = Int32.Parse(args[2]);
                        // The redeeming invoice is an immediate-sale invoice, not a prepaid one.
                        var later = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), 0, "");
                        try
                        {
                            // A missing product makes GetById's row null, and
                            // Convert.ToString(null) then gives an empty ItemName.
                            client.Billing.AddInvoicePrepaidItem(new BillingAddInvoicePrepaidItemRequest
                            {
                                InvoiceId = later, PartiallyRedeemEnabled = true, ItemType = "product", ItemId = product, ItemName = Convert.ToString(client.Products.GetById(product)?["ProductName"]),
                                Quantity = ParseAmount(args[3]), RedeemDate = DateTime.Today, SellerId = client.LoggedUserId
                            });
                        }
                        catch (Exception e) when (!(e is MySql.Data.MySqlClient.MySqlException))
                        {
                            Console.WriteLine("refused: " + e.Message);
                            return 2;
                        }
                        // The invoice is locked before RedeemPrePaidItems runs, and the redeemed
                        // rows are read back after both.
                        client.PatientBills.LockInvoiceProcess(id, later, 0, DateTime.Today, true, Environment.MachineName, Environment.UserName, false);
                        client.PatientBills.RedeemPrePaidItems(later, Environment.MachineName, Environment.UserName);
                        PrintBill(client, later);
                        Console.WriteLine("redeemed:");
                        Print(client.PatientBillsPrepaidItems.GetByPatientBillId(later).Tables[0], "ItemName", "Quantity", "RedeemDate");
                    }
                    else return 1;
                    PrintPrepaidItems(client, id);
                }
                return 0;
            });
        }

        // Discounts and promotions.
        static void RegisterDiscounts()
        {
            // Discount flow: a percent promotion limited to a new procedure, applied to that
            // procedure's quote line, then the quote invoiced and a discount of the given kind and
            // value put on every invoice line.
            Job("db-discount", "PATIENTID PROCEDURE PRICE QUANTITY PROMOTION PERCENT Percent|Amount|AmountPerItem VALUE [REASON]   (a promotion of PERCENT off the procedure applied to a quote, the quote invoiced, a discount on the invoice line; totals)", args =>
            {
                if (args.Length < 8) return 1;
                var id = Int32.Parse(args[0]);
                double price = ParseAmount(args[2]), quantity = ParseAmount(args[3]);
                using (var client = OpenDatabase())
                {
                    var procedure = client.Procedures.Insert(0, args[1], "", true, "", false, false, 0, price, 0, 0, 0, "", false);
                    // The promotion runs from today to one month later. Its percent comes from
                    // argument 5, and only this procedure is in its lists.
                    var promotion = client.PromotionalDiscounts.Insert(DateTime.Today, DateTime.Today.AddMonths(1), args[4], 0, false, (Int32)PatientDiscountType.Percent, ParseAmount(args[5]), 0, 0, "",
                        true, true, false, false, true, true, true, new List<Int32>(), new List<Int32>(), new List<Int32> { procedure }, new List<Int32>(), new List<Int32>(), new List<Int32>(), new List<Int32>());
                    Console.WriteLine("promotion " + promotion + " " + args[4] + ": " + args[5] + "% off");

                    // The promotion on the quote's procedure line, then the quote turned into an invoice.
                    var quote = client.PatientQuotes.Insert(id, 0, DateTime.Now, 0, "Quote", QuoteTypes.ImmediateSale, 0, 0, 0, MembershipPlanPaymentPlan.None, Environment.MachineName, Environment.UserName);
                    // The id of the inserted line is kept, because the promotion is applied to
                    // that line alone.
                    var line = client.PatientChargeDetail.InsertQuoteProcedure(quote, procedure, quantity, 0, price, price * quantity, 0, price * quantity, false, false, "", 0, 0, 0,
                        client.LoggedUserId, 0, client.LoggedUserId, NoDiscounts(), new List<Int32>(), Environment.MachineName, Environment.UserName);
                    // The promotion goes on before Calculate, so the quote's totals and the
                    // invoice made from it include it.
                    client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Quote, quote, new List<Int32> { line });
                    client.PatientQuotes.Calculate(quote, false, false, false, false, false, false, false, false, Environment.MachineName, Environment.UserName);
                    var details = client.PatientQuotes.GetByIdWithDetails(quote, BillQuoteFlags.Quote);
                    Console.WriteLine(details.Tables[0].Rows[0]["QuoteName"] + " (quote " + quote + "): total " + details.Tables[0].Rows[0]["TotalCost"]);
                    Print(details.Tables[1], "description", "quantity", "totalprice", "totaldiscount", "totalamount");
                    // Unlike db-quote, this invoice passes 0 for the facility and provider instead
                    // of reading them from the quote header.
                    var bill = client.PatientBills.InsertFromQuote(quote, DateTime.Now, "Invoice from quote " + quote, PatientQuotes.GetInvoiceTypeFromQuoteType(QuoteTypes.ImmediateSale), 0, 0, 0, false);

                    // A discount on the invoice's line, by the reason given.
                    var reason = client.ReasonDiscount.Insert(args.Length > 8 ? args[8] : "Courtesy", false);
                    // totals is declared outside the try so the code after it can use it. Every
                    // path through the try either assigns it or returns.
                    BillingInvoiceItemsTotalsResponse totals;
                    try
                    {
                        // The ids of every line on the invoice are collected, so the discount
                        // applies to all of them.
                        var items = client.Billing.GetInvoice(client.LoggedPracticeMembershipUserName, bill).AllInvoiceItems.Select(item => item.Id).ToList();
                        // The discount kind (Percent, Amount or AmountPerItem) is passed on as
                        // typed, and its value is parsed as an amount.
                        totals = client.Billing.AddInvoiceItemsDiscounts(client.LoggedPracticeMembershipUserName, client.LoggedUserName, bill, args[6], ParseAmount(args[7]), reason, "", items);
                    }
                    catch (Exception e) when (!(e is MySql.Data.MySqlClient.MySqlException))
                    {
                        Console.WriteLine("refused: " + e.Message);
                        return 2;
                    }
                    // Beside each line's discount, the sum of that line's discount rows is printed
                    // from a separate query, so the two can be compared.
                    foreach (var item in totals.AllInvoiceItems)
                        Console.WriteLine("  " + item.Description + " | " + item.Quantity + " | " + item.TotalPrice + " | discount " + item.TotalDiscount + " (of the line's discounts: " +
                            client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(item.Id, BillQuoteFlags.Bill) + ") | " + item.TotalFee);
                    Console.WriteLine(totals.Invoice.Name + " (bill " + bill + "): subtotal " + totals.Invoice.Subtotal + ", discount " + totals.Invoice.TotalDiscount + ", tax " + totals.Invoice.TotalTax
                        + ", total " + totals.Invoice.Total + ", balance due " + totals.Invoice.BalanceDue);
                }
                return 0;
            });
        }

        // Gift cards.
        static void RegisterGiftCards()
        {
            // Three modes: "sell" issues a card on a gift card invoice, "add" loads more funds,
            // and "use" pays a new invoice from the card. After any of them, the card's balance
            // and history are printed.
            Job("db-giftcard", "sell PATIENTID CARD AMOUNT | add PATIENTID CARD AMOUNT | use PATIENTID CARD PROCEDURE PRICE   (a gift card sold on a gift card invoice and activated by its cash payment, funds added to it, or an invoice paid with it; balance and history)", args =>
            {
                // Four arguments cover "sell" and "add". "use" needs five and otherwise ends at
                // the final else with 1.
                if (args.Length < 4) return 1;
                var id = Int32.Parse(args[1]);
                var card = args[2];
                using (var client = OpenDatabase())
                {
                    if (args[0] == "sell")
                    {
                        var amount = ParseAmount(args[3]);
                        var bill = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.GiftCard), 0, "");
                        // The card's code and amount become a line of the gift card invoice. The
                        // cash payment that follows pays that invoice's balance.
                        client.PatientChargeDetail.InsertGiftCard(bill, DateTime.Today, card, amount, id, false, Environment.MachineName, Environment.UserName);
                        Pay(client, id, bill, "Cash", client.PatientBills.GetBalanceDueById(bill));
                        PrintBill(client, bill);
                    }
                    else if (args[0] == "add")
                    {
                        // The funds come on an invoice of their own; paying it activates them.
                        var bill = client.GiftCards.AddFundsByMoneyGiftCardCertificateId(card, id, DateTime.Today, ParseAmount(args[3]), false, Environment.MachineName, Environment.UserName);
                        Pay(client, id, bill, "Cash", client.PatientBills.GetBalanceDueById(bill));
                        PrintBill(client, bill);
                    }
                    else if (args[0] == "use" && args.Length >= 5)
                    {
                        // The card must be active, not deleted and have money left for this patient.
                        var found = client.GiftCards.GetByMoneyGiftCertificateIdAndPatientId(card, id).Tables[0];
                        // Without a matching row the job stops before any procedure or invoice is
                        // created.
                        if (found.Rows.Count == 0)
                        {
                            Console.WriteLine("refused: gift card " + card + " has no balance this patient can use");
                            return 2;
                        }
                        var price = ParseAmount(args[4]);
                        var procedure = client.Procedures.Insert(0, args[3], "", true, "", false, false, 0, price, 0, 0, 0, "", false);
                        var bill = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), 0, "");
                        client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, 0, client.LoggedUserId, false, Environment.MachineName, Environment.UserName, true);
                        // The card pays whichever is smaller, its remaining amount or the
                        // invoice's balance. For example, 50 left on an 80 invoice pays 50 and
                        // leaves 30 due; 100 left pays 80.
                        var amount = Math.Min(Convert.ToDouble(found.Rows[0]["RemainingAmount"]), client.PatientBills.GetBalanceDueById(bill));
                        // The certificate row's own id, not the card code, is passed as
                        // giftCardId, so the payment comes off that certificate.
                        Pay(client, id, bill, "Gift Card", amount, Convert.ToInt32(found.Rows[0]["PatientMoneyGiftCertificateId"]));
                        PrintBill(client, bill);
                    }
                    else return 1;
                    // Two balances are printed: the card's full balance and the total the patient
                    // can use across their cards.
                    Console.WriteLine("gift card " + card + ": balance " + client.GiftCards.GetFullBalanceByMoneyGiftCertificateId(card) + "; the patient's available gift card balance " + client.GiftCards.GetAvailableBalanceByPatientId(id));
                    Print(client.GiftCardsHistory.GetForListView(card).Tables[0], "date", "billname", "amount", "balance", "GiftCardActionString");
                }
                return 0;
            });
        }

        // Award points.
        static void RegisterAwardPoints()
        {
            // "earn" records points and their worth for the patient; "use" pays a new invoice with
            // part of that worth. Both end with the patient's totals and history.
            Job("db-awardpoints", "earn PATIENTID POINTS AMOUNT [DESCRIPTION] | use PATIENTID PROCEDURE PRICE AMOUNT   (award points worth AMOUNT given to the patient; or an invoice paid with AMOUNT of the patient's points; totals)", args =>
            {
                if (args.Length < 4) return 1;
                var id = Int32.Parse(args[1]);
                using (var client = OpenDatabase())
                {
                    if (args[0] == "earn")
                    {
                        double points = ParseAmount(args[2]), amount = ParseAmount(args[3]);
                        // The worth of one point is the amount divided by the points, with 0 when
                        // there are no points to avoid dividing by zero. For example, 100 points
                        // worth 25 gives 0.25 each.
                        client.PatientAwardPoints.Insert(id, args.Length > 4 ? args[4] : "Award points", 0, 0, DateTime.Today, points, amount, 0, points == 0 ? 0 : amount / points, true);
                    }
                    else if (args[0] == "use" && args.Length >= 5)
                    {
                        // The payment form offers what is left of the patient's points.
                        double price = ParseAmount(args[3]), amount = ParseAmount(args[4]), left = client.PatientAwardPoints.GetAmountRemainingByPatientId(id);
                        // Asking for more than is left is refused before any procedure or invoice
                        // is created. For example, 30 asked with 20 left stops here.
                        if (amount > left)
                        {
                            Console.WriteLine("refused: award points worth " + amount + " asked, " + left + " left");
                            return 2;
                        }
                        var procedure = client.Procedures.Insert(0, args[2], "", true, "", false, false, 0, price, 0, 0, 0, "", false);
                        var bill = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), 0, "");
                        client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, 0, client.LoggedUserId, false, Environment.MachineName, Environment.UserName, true);
                        // The payment is exactly the amount asked, which may be less than the
                        // price and leave a balance on the invoice.
                        Pay(client, id, bill, "Award Points", amount);
                        PrintBill(client, bill);
                    }
                    else return 1;
                    var totals = client.PatientAwardPoints.GetTotalsByPatientId(id);
                    // The remaining amount is printed twice, once from the totals row and once
                    // from its own query, so the two can be compared.
                    Console.WriteLine("award points: " + totals["AwardPoints"] + " points worth " + totals["AwardPointsAmount"] + ", " + totals["AwardPointsAmountRemaining"] + " left (" + client.PatientAwardPoints.GetAmountRemainingByPatientId(id) + ")");
                    Print(client.PatientAwardPoints.GetByPatientId(id, true).Tables[0], "Date", "Description", "AwardPoints", "AwardPointsAmount", "AwardPointsAmountUsed");
                }
                return 0;
            });
        }

        // Refunds, write-offs, credits and the cash drawer of this machine.
        static void RegisterRefunds()
        {
            // Refund flow: an invoice paid in cash with PAID and locked, REFUND of that payment
            // given back by the chosen method, an optional write-off, and then the bill and the
            // patient's credit balance.
            Job("db-refund", "PATIENTID PROCEDURE PRICE PAID REFUND Cash|Credit WRITEOFF   (an invoice paid in cash and locked, REFUND of it given back in cash or as credit, WRITEOFF written off; the patient's credit balance)", args =>
            {
                if (args.Length < 7) return 1;
                var id = Int32.Parse(args[0]);
                double price = ParseAmount(args[2]), paid = ParseAmount(args[3]), refund = ParseAmount(args[4]), writeOff = ParseAmount(args[6]);
                var method = args[5];
                using (var client = OpenDatabase())
                {
                    var procedure = client.Procedures.Insert(0, args[1], "", true, "", false, false, 0, price, 0, 0, 0, "", false);
                    var bill = client.PatientBills.InsertFromBilling(id, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), 0, "");
                    client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, 0, client.LoggedUserId, false, Environment.MachineName, Environment.UserName, true);
                    // The payment's id is kept, because the refund is made against that payment.
                    var payment = Pay(client, id, bill, "Cash", paid);
                    client.PatientBills.LockInvoiceProcess(id, bill, 0, DateTime.Today, true, Environment.MachineName, Environment.UserName, false);
                    PrintBill(client, bill);

                    // Cash or Credit marked as a refund method of the practice, as its payment methods setup does; the refund
                    // goes the refund form's way, whose checks come before anything of it is written.
                    var refundMethod = client.PaymentMethods.GetIdByLabel(method, method, false, false, method != "Cash");
                    client.PaymentMethods.Update(refundMethod, method, 0, false, false, method != "Cash", true);
                    // A nonzero code from Refused ends the job with that code before anything
                    // about the refund is printed.
                    var code = Refused(() => client.Billing.AddRefund(client.LoggedPracticeMembershipUserName, client.LoggedUserName, payment, DateTime.Now, refundMethod, refund, "Refund",
                        new List<BillingRefundItem>(), Environment.MachineName, Environment.MachineName, Environment.UserName));
                    if (code != 0) return code;
                    Console.WriteLine("refunded " + refund + " (" + method + ")");
                    // A write-off of zero or less is skipped.
                    if (writeOff > 0)
                    {
                        client.PatientBillPayments.InsertWriteOff(bill, DateTime.Now, writeOff, "Write-off", false, false, id, false, null);
                        Console.WriteLine("written off " + writeOff);
                    }
                    PrintBill(client, bill);
                    Console.WriteLine("credit balance of the patient: " + client.PatientCreditDetail.GetCreditBalance(id));
                }
                return 0;
            });

            // "open" starts a drawer on this machine with the opening amount; "close" closes the
            // open one with the cash counted and prints the reconciliation since it opened.
            Job("db-cashdrawer", "open AMOUNT | close COUNTED   (this machine's cash drawer opened for invoice payments with AMOUNT, or closed with the cash COUNTED and the day reconciled)", args =>
            {
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    var machine = Environment.MachineName;
                    int drawer;
                    if (args[0] == "open")
                    {
                        // Cash of invoice payments and refunds goes through the drawer from now on.
                        client.PaymentProcessingMgmt.Insert((Int32)PaymentProcessingMgmt.PaymentProcessingModes.Pre, PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, machine);
                        // The opening amount is passed on as typed, without being parsed.
                        drawer = client.CashDrawer.Insert(args[1], machine);
                    }
                    else if (args[0] == "close")
                    {
                        // Whether drawers close on their own comes from the global settings. An id
                        // of zero or less means no drawer was found, and nothing is written.
                        drawer = client.CashDrawer.GetIdByStatus(Convert.ToBoolean(client.GlobalSettings.GetById()["AutoCloseCashDrawer"]), machine);
                        if (drawer <= 0)
                        {
                            Console.WriteLine("refused: no cash drawer is open on " + machine);
                            return 2;
                        }
                        var counted = ParseAmount(args[1]);
                        var running = Convert.ToDouble(client.CashDrawer.GetById(drawer)["RunningBalance"]);
                        // The adjustment is the counted cash minus the running balance. For
                        // example, 480 counted against 500 running gives -20. Both are written as
                        // invariant-culture text, so the decimal mark is always a point.
                        client.CashDrawer.UpdateClose(drawer, counted.ToString(CultureInfo.InvariantCulture), (counted - running).ToString(CultureInfo.InvariantCulture));
                        var opened = Convert.ToDateTime(client.CashDrawer.GetById(drawer)["CashDrawerOpenDate"]).Date;
                        // The reconciliation covers the days from the drawer's opening date to
                        // today.
                        var day = client.FinancialReconciliations.GetForListViews(opened, DateTime.Today, 0, 0);
                        Console.WriteLine("payments collected:");
                        Print(day.Tables["PaymentsAmountCollected"], "Label", "AmountCollected");
                        Console.WriteLine("totals:");
                        Print(day.Tables["Totals"], "ChargeType", "TotalTax", "TotalFees");
                    }
                    else return 1;
                    // Both modes end by printing the drawer's row with its balances and
                    // adjustment.
                    PrintRow("cash drawer " + drawer, client.CashDrawer.GetById(drawer), "MachineName", "Status", "OpenBalance", "RunningBalance", "CloseBalance", "AdjustmentAmount");
                }
                return 0;
            });
        }

        /// <summary>
        /// A payment of AMOUNT on the bill as the payment form saves it: by method label (Cash goes into this machine's open cash
        /// drawer, Gift Card comes off the card GIFTCARDID, Award Points and Credit off the patient's), the bill's totals made anew.
        /// </summary>
        static Int32 Pay(DataAccessClient client, Int32 patientId, Int32 bill, String method, Double amount, Int32 giftCardId = 0, DataTable credits = null)
        {
            // The invoice type is read from the bill itself, so the bill must exist and have a row
            // before it is paid.
            var invoiceType = Convert.ToInt32(client.PatientBills.GetById(bill)["InvoiceType"]);
            // The payment type labelled "Payment" is created if missing, and the method is looked
            // up by label with its last flag true except for Cash. The result is returned to the
            // caller; db-refund uses it as the payment to refund.
            return client.PatientBillPayments.Insert(0, bill, patientId, invoiceType, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"),
                client.PaymentMethods.GetIdByLabel(method, method, false, false, method != "Cash"), method, amount, "", giftCardId, 0, 0, 0, 0, 0, "", "", "", 0, 0, credits,
                Environment.MachineName, false, false, false, null, false, Environment.MachineName, Environment.UserName, false, 0, null, "", 0, "", 0);
        }

        static void PrintPrepaidItems(DataAccessClient client, Int32 patientId)
        {
            Console.WriteLine("prepaid items:");
            // When the lookup returns null, only the heading is printed.
            var items = client.PatientChargeDetail.GetPrepaidItemsByPatientId(patientId);
            if (items != null) Print(items.Tables[0], "ItemDate", "ItemName", "QuantityPurchased", "QuantityUsed", "QuantityRemaining");
        }
    }
}

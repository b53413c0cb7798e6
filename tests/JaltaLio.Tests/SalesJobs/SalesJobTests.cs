/*
 * Sales flows run against a practice database through the data client: quotes turned into
 * invoices, monthly memberships, prepaid packages and their redemption, promotional, line and
 * per-item discounts, gift cards, award points, refunds, write-offs and the cash drawer. The
 * helpers share one patient created in the constructor. Procedure and Product add catalogue items
 * at a price, Invoice opens a bill of a named type with an optional procedure line, Pay records a
 * payment by method label and returns its id, and Total reads a bill column back as a number. Each
 * test then checks totals, balances, histories and error messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.SalesJobs
{
    /// <summary>
    /// Sales and billing beyond one bill, as the example's db-quote, db-membership, db-package, db-discount,
    /// db-giftcard, db-awardpoints, db-refund and db-cashdrawer run it on the practice database; a line added to an
    /// invoice asks the membership database whether the practice sells memberships.
    /// </summary>
    [Collection("service databases")]
    public class SalesJobTests : PracticeJobTest
    {
        readonly Int32 patient;

        public SalesJobTests() : base("t023s", "membership")
        {
            patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
        }

        Int32 Procedure(String name, Double price) => client.Procedures.Insert(0, name, "", true, "", false, false, 0, price, 0, 0, 0, "", false);

        Int32 Product(String name, Double price) => client.Products.Insert(0, 0, 0, name, "", false, false, false, false, 0, 0, 0, "", "", false, 0, false, price, 0, 0, "",
            0, 1, "", 1, 0, "", false, false, client.LoggedUserId, null, null, "pc", "user");

        /// <summary>
        /// This builds an empty table with the discount columns that the quote line calls take.
        /// Having no rows, it adds no discount to the line.
        /// </summary>
        static DataTable NoDiscounts()
        {
            var table = new DataTable();
            foreach (var column in new[] { "DiscountType", "DiscountValue", "DiscountReasonId", "DiscountNote", "DiscountUserEntry", "PatientMembershipPlanId", "PromotionalDiscountId" })
                table.Columns.Add(column);
            return table;
        }

        /// <summary>
        /// The invoice type name is turned into its number. With procedure left at 0 the bill stays
        /// empty; otherwise it gets one unit at price, dated now.
        /// </summary>
        Int32 Invoice(String invoiceType, Int32 procedure = 0, Double price = 0)
        {
            var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Today, BillingInvoiceTypes.GetInvoiceTypeNumber(invoiceType), 0, "");
            if (procedure > 0) client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, 1, 0, 1, false, "pc", "user", true);
            return bill;
        }

        /// <summary>
        /// Pay reads the bill's InvoiceType so the payment carries it, creates the "Payment" type
        /// if missing, and finds the method by label. Every method except Cash gets the last
        /// boolean set. giftCard names the card that a gift card payment draws on, and the returned
        /// payment id is what refunds and deletion take.
        /// </summary>
        Int32 Pay(Int32 bill, String method, Double amount, Int32 giftCard = 0) =>
            client.PatientBillPayments.Insert(0, bill, patient, Convert.ToInt32(client.PatientBills.GetById(bill)["InvoiceType"]), DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"),
                client.PaymentMethods.GetIdByLabel(method, method, false, false, method != "Cash"), method, amount, "", giftCard, 0, 0, 0, 0, 0, "", "", "", 0, 0, null,
                "pc", false, false, false, null, false, "pc", "user", false, 0, null, "", 0, "", 0);

        Double Total(Int32 bill, String column) => Convert.ToDouble(client.PatientBills.GetById(bill)[column]);

        [Fact]
        public void QuoteWithAProcedureAndAProductIsCalculatedAndInvoiced()
        {
            var quote = client.PatientQuotes.Insert(patient, 0, DateTime.Now, 0, "Quote", QuoteTypes.ImmediateSale, 0, 0, 0, MembershipPlanPaymentPlan.None, "pc", "user");
            // Two Facials at 50 and two Serums at 20 make 100 + 40 = 140.
            client.PatientChargeDetail.InsertQuoteProcedure(quote, Procedure("Facial", 50), 2, 0, 50, 100, 0, 100, false, false, "", 0, 0, 0, 1, 0, 1, NoDiscounts(), new List<Int32>(), "pc", "user");
            client.PatientChargeDetail.InsertQuoteProduct(quote, Product("Serum", 20), 2, 20, 0, 40, 0, 40, false, false, "", 0, 0, 0, 1, 0, 1, NoDiscounts(), new List<Int32>(), "pc", "user");
            client.PatientQuotes.Calculate(quote, false, false, false, false, false, false, false, false, "pc", "user");

            var details = client.PatientQuotes.GetByIdWithDetails(quote, BillQuoteFlags.Quote);
            Assert.Equal(140, Convert.ToDouble(details.Tables[0].Rows[0]["TotalCost"]));
            Assert.Equal(new[] { "Facial", "Serum" }, details.Tables[1].Rows.Cast<DataRow>().Select(r => r["description"]));

            var bill = client.PatientBills.InsertFromQuote(quote, DateTime.Now, "Invoice", PatientQuotes.GetInvoiceTypeFromQuoteType(QuoteTypes.ImmediateSale), 0, 0, 0, false);
            Assert.Equal(140, Total(bill, "TotalCost"));
            Assert.Equal(quote, Convert.ToInt32(client.PatientBills.GetById(bill)["PatientQuoteId"]));
            // The invoice keeps the quote's id and both of its lines.
            Assert.Equal(2, client.PatientChargeDetail.GetQuoteItemsForSalesPackages(bill, BillQuoteFlags.Bill).Tables[0].Rows.Count);
        }

        [Fact]
        public void PaidMonthlyMembershipIsActiveAndGetsTheNextMonthlyInvoice()
        {
            var plan = client.MembershipPlans.Insert("Gold", "GOLD", 360, false, 30, true, 0, "", false, false, false, new DataTable());
            var bill = Invoice(BillingInvoiceTypes.Membership);
            client.PatientMembershipPlans.InsertToPatient(patient, BillQuoteFlags.Bill, bill, 1, 0, 0, DateTime.Today, 1, 12, plan, MembershipPlanPaymentPlan.Monthly, DateTime.Today.Day, true, false);
            client.PatientBills.Calculate(bill, false, false, false, false, false, false, false, false, false, true, true, false, "pc", "user");
            // Calculated but unpaid, the membership is not yet active; paying the 30 below
            // activates it.
            Assert.Empty(client.PatientMembershipPlans.GetActiveByPatientId(patient).Rows);

            Pay(bill, "Cash", 30);
            var active = client.PatientMembershipPlans.GetActiveByPatientId(patient).Rows.Cast<DataRow>().Single();
            Assert.Equal("Monthly Gold", active["Name"]);

            // The monthly runs a month and two months on each add the invoice of the month after the membership's last one.
            client.PatientBills.AddMonthlyMemberships(DateTime.Today.AddMonths(1), BillQuoteFlags.Bill, false);
            client.PatientBills.AddMonthlyMemberships(DateTime.Today.AddMonths(2), BillQuoteFlags.Bill, false);
            // The original bill is left out and the rest ordered by date, so the two added
            // invoices are compared one and two months on.
            var invoices = client.PatientMembershipPlans.GetForUltraGrid(MembershipStatus.None, DateTime.Today, DateTime.Today, new List<Int32>(), new List<Int32> { plan }).Tables[0].Rows.Cast<DataRow>()
                .Where(r => Convert.ToInt32(r["PatientBillId"]) != bill).OrderBy(r => Convert.ToDateTime(r["InvoiceDate"])).ToList();
            Assert.Equal(new[] { DateTime.Today.AddMonths(1), DateTime.Today.AddMonths(2) }, invoices.Select(r => Convert.ToDateTime(r["InvoiceDate"])));
            // The added invoice is unpaid, so its balance due is the full monthly 30.
            Assert.Equal(30, Total(Convert.ToInt32(invoices[0]["PatientBillId"]), "BalanceDue"));
        }

        [Fact]
        public void PrepaidPackageKeepsItsItemsUntilALaterInvoiceRedeemsThem()
        {
            Int32 procedure = Procedure("Facial", 50), product = Product("Serum", 20), package = client.SalesPackages.Insert("Glow", 0);
            // Three Facials at 50 and two Serums at 20 make a package of 150 + 40 = 190, which is
            // paid in full below.
            client.SalesPackageDetails.InsertProcedure(package, procedure, 3, 0, 50, 150, 0, 150, false, false, "", ChargeTypes.Procedure);
            client.SalesPackageDetails.InsertProduct(package, product, 2, 20, 0, 40, 0, 40, false, false, ChargeTypes.Product);
            var sale = Invoice(BillingInvoiceTypes.PrepaidPackages);
            client.PatientBills.AddSalesPackage(sale, DateTime.Today, package, false, "pc", "user");
            Pay(sale, "Cash", 190);
            client.PatientBills.LockInvoiceProcess(patient, sale, 1, DateTime.Today, true, "pc", "user", false);

            // Locking a prepaid invoice leaves its items waiting: nothing of them is used yet.
            var items = client.PatientChargeDetail.GetPrepaidItemsByPatientId(patient).Tables[0].Rows.Cast<DataRow>().ToDictionary(r => (String)r["ItemName"], r => Convert.ToDouble(r["QuantityRemaining"]));
            Assert.Equal(new Dictionary<String, Double> { { "Facial", 3 }, { "Serum", 2 } }, items);

            // Each pass redeems one Serum on a new invoice: add the item, lock, redeem. After two
            // passes Serum has 0 left and drops from the list, leaving only Facial.
            for (var redeemed = 1; redeemed <= 2; redeemed++)
            {
                var later = Invoice(BillingInvoiceTypes.ImmediateSale);
                client.Billing.AddInvoicePrepaidItem(new BillingAddInvoicePrepaidItemRequest { InvoiceId = later, PartiallyRedeemEnabled = true, ItemType = "product", ItemId = product, ItemName = "Serum", Quantity = 1, RedeemDate = DateTime.Today });
                client.PatientBills.LockInvoiceProcess(patient, later, 0, DateTime.Today, true, "pc", "user", false);
                client.PatientBills.RedeemPrePaidItems(later, "pc", "user");
            }
            Assert.Equal(new[] { "Facial" }, client.PatientChargeDetail.GetPrepaidItemsByPatientId(patient).Tables[0].Rows.Cast<DataRow>().Select(r => r["ItemName"]));

            // A third Serum finds nothing remaining and is refused.
            var oneTooMany = Invoice(BillingInvoiceTypes.ImmediateSale);
            var refused = Assert.Throws<Exception>(() => client.Billing.AddInvoicePrepaidItem(new BillingAddInvoicePrepaidItemRequest { InvoiceId = oneTooMany, PartiallyRedeemEnabled = true, ItemType = "product", ItemId = product, ItemName = "Serum", Quantity = 1, RedeemDate = DateTime.Today }));
            Assert.Equal("Prepaid item not found", refused.Message);
        }

        [Fact]
        public void PromotionOnAQuoteAndALineDiscountOnItsInvoiceAddUp()
        {
            // This is a Percent promotion of 10, running from today for a month.
            client.PromotionalDiscounts.Insert(DateTime.Today, DateTime.Today.AddMonths(1), "Spring", 0, false, (Int32)PatientDiscountType.Percent, 10, 0, 0, "",
                true, true, true, true, true, true, true, new List<Int32>(), new List<Int32>(), new List<Int32>(), new List<Int32>(), new List<Int32>(), new List<Int32>(), new List<Int32>());
            var quote = client.PatientQuotes.Insert(patient, 0, DateTime.Now, 0, "Quote", QuoteTypes.ImmediateSale, 0, 0, 0, MembershipPlanPaymentPlan.None, "pc", "user");
            var line = client.PatientChargeDetail.InsertQuoteProcedure(quote, Procedure("Peel", 80), 2, 0, 80, 160, 0, 160, false, false, "", 0, 0, 0, 1, 0, 1, NoDiscounts(), new List<Int32>(), "pc", "user");
            client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Quote, quote, new List<Int32> { line });
            client.PatientQuotes.Calculate(quote, false, false, false, false, false, false, false, false, "pc", "user");

            // 10 percent of 160, stored as a percent discount of the line.
            Assert.Equal(16, client.PatientDiscounts.CalculateTotalDiscountByPatientChargeDetailId(line, BillQuoteFlags.Quote));
            // 160 - 16 = 144.
            Assert.Equal(144, Convert.ToDouble(client.PatientQuotes.GetById(quote)["TotalCost"]));

            var bill = client.PatientBills.InsertFromQuote(quote, DateTime.Now, "Invoice", 0, 0, 0, 0, false);
            var reason = client.ReasonDiscount.Insert("Courtesy", false);
            var items = client.Billing.GetInvoice("demo", bill).AllInvoiceItems.Select(item => item.Id).ToList();
            // An Amount discount of 5 on the invoice's only line adds to the 16 already there: 21,
            // leaving 160 - 21 = 139.
            var totals = client.Billing.AddInvoiceItemsDiscounts("demo", "admin", bill, "Amount", 5, reason, "", items);
            Assert.Equal(21, totals.AllInvoiceItems.Single().TotalDiscount);
            Assert.Equal(new[] { 160.0, 21, 139 }, new[] { totals.Invoice.Subtotal, totals.Invoice.TotalDiscount, totals.Invoice.Total });
            Assert.Equal(139, Total(bill, "BalanceDue"));

            // An unknown discount type is rejected, and so is a reason id with no row.
            Assert.Equal("Discount type not supported", Assert.Throws<Exception>(() => client.Billing.AddInvoiceItemsDiscounts("demo", "admin", bill, "Bogus", 5, reason, "", items)).Message);
            Assert.Equal("Discount reason not found", Assert.Throws<Exception>(() => client.Billing.AddInvoiceItemsDiscounts("demo", "admin", bill, "Percent", 5, 99, "", items)).Message);
        }

        [Fact]
        public void InvoiceWideDiscountPerItemCountsEveryUnitOfALine()
        {
            var bill = Invoice(BillingInvoiceTypes.ImmediateSale);
            var line = client.PatientChargeDetail.InsertInvoiceProcedure(bill, Procedure("Peel", 80), DateTime.Now, DateTime.Now, 2, 0, 80, 1, 0, 1, false, "pc", "user", true);
            // This applies a PerItem discount of 5 to the whole bill.
            client.PatientDiscounts.InsertPatientBillQuoteDiscountAll(bill, BillQuoteFlags.Bill, (Int32)PatientDiscountType.PerItem, 5, client.ReasonDiscount.Insert("Courtesy", false), "", false, "pc", "user");

            // 5 off each of the 2 units.
            Assert.Equal(10, client.GetValue<Double>("SELECT TotalDiscount FROM PatientChargeDetail WHERE PatientChargeDetailId = " + line));
            // 2 × 80 = 160, less 10, gives 150.
            Assert.Equal(150, Total(bill, "TotalCost"));
        }

        [Fact]
        public void GiftCardPaidInCashIsActivatedAndPaysAnotherInvoice()
        {
            var sale = Invoice(BillingInvoiceTypes.GiftCard);
            client.PatientChargeDetail.InsertGiftCard(sale, DateTime.Today, "GC-1", 100, patient, false, "pc", "user");
            // The card is not spendable until its sale invoice is paid.
            Assert.Equal(0, client.GiftCards.GetAvailableBalanceByPatientId(patient));
            Pay(sale, "Cash", 100);
            Assert.Equal(100, client.GiftCards.GetAvailableBalanceByPatientId(patient));

            var card = client.GiftCards.GetByMoneyGiftCertificateIdAndPatientId("GC-1", patient).Tables[0].Rows.Cast<DataRow>().Single();
            var bill = Invoice(BillingInvoiceTypes.ImmediateSale, Procedure("Peel", 60), 60);
            // Paying 60 with the card clears the bill and leaves 100 - 60 = 40 on it.
            Pay(bill, "Gift Card", 60, Convert.ToInt32(card["PatientMoneyGiftCertificateId"]));

            Assert.Equal(0, Total(bill, "BalanceDue"));
            Assert.Equal(40, client.GiftCards.GetAvailableBalanceByPatientId(patient));
            var history = client.GiftCardsHistory.GetForListView("GC-1").Tables[0].Rows.Cast<DataRow>().ToList();
            // The history lists creation, activation on payment and the purchase. The purchase row
            // shows -60 and the 40 left.
            Assert.Equal(new[] { "Created", "Activated", "Purchase" }, history.Select(r => r["GiftCardActionString"]));
            Assert.Equal(-60, Convert.ToDouble(history.Last()["amount"]));
            Assert.Equal(40, Convert.ToDouble(history.Last()["balance"]));
        }

        [Fact]
        public void DeletingTheSalePaymentOfAPartlySpentGiftCardLeavesItOwingWhatWasSpent()
        {
            client.CashDrawer.Insert("$50", "pc");
            var sale = Invoice(BillingInvoiceTypes.GiftCard);
            client.PatientChargeDetail.InsertGiftCard(sale, DateTime.Today, "GC-1", 100, patient, false, "pc", "user");
            var salePayment = Pay(sale, "Cash", 100);
            var card = client.GiftCards.GetByMoneyGiftCertificateIdAndPatientId("GC-1", patient).Tables[0].Rows.Cast<DataRow>().Single();
            Pay(Invoice(BillingInvoiceTypes.ImmediateSale, Procedure("Peel", 60), 60), "Gift Card", 60, Convert.ToInt32(card["PatientMoneyGiftCertificateId"]));

            // The 100 that funded the card is taken back off its 40: the card is 60 short, not credited 60.
            Assert.True(Convert.ToBoolean(client.PatientBillPayments.Delete(salePayment, "pc", false, "pc", "user")["Deleted"]));
            Assert.Equal(-60, client.GiftCards.GetFullBalanceByMoneyGiftCertificateId("GC-1"));
        }

        [Fact]
        public void AwardPointsPayPartOfAnInvoice()
        {
            // The patient gets 100 points worth 25 in money, all of it still remaining.
            client.PatientAwardPoints.Insert(patient, "Referral", 0, 0, DateTime.Today, 100, 25, 0, 0.25, true);
            var totals = client.PatientAwardPoints.GetTotalsByPatientId(patient);
            Assert.Equal(new[] { 100.0, 25, 25 }, new[] { "AwardPoints", "AwardPointsAmount", "AwardPointsAmountRemaining" }.Select(c => Convert.ToDouble(totals[c])));

            var bill = Invoice(BillingInvoiceTypes.ImmediateSale, Procedure("Facial", 60), 60);
            Pay(bill, "Award Points", 10);
            // The bill drops to 60 - 10 = 50, and the points money to 25 - 10 = 15.
            Assert.Equal(50, Total(bill, "BalanceDue"));
            Assert.Equal(15, client.PatientAwardPoints.GetAmountRemainingByPatientId(patient));
        }

        [Fact]
        public void RefundsAndWriteOffGoThroughTheOpenCashDrawerAndTheCredits()
        {
            // Payment processing is set up, and a drawer is opened with 50 before the cash payment
            // of 100.
            client.PaymentProcessingMgmt.Insert((Int32)PaymentProcessingMgmt.PaymentProcessingModes.Pre, PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, "pc");
            var drawer = client.CashDrawer.Insert("$50", "pc");
            var bill = Invoice(BillingInvoiceTypes.ImmediateSale, Procedure("Facial", 100), 100);
            var payment = Pay(bill, "Cash", 100);
            client.PatientBills.LockInvoiceProcess(patient, bill, 0, DateTime.Today, true, "pc", "user", false);

            // Cash and Credit are refund methods of the practice; refunds go the refund form's way.
            void Refund(String method, Double amount)
            {
                // The method is found or made by label, and the final true passed to Update makes
                // it a refund method before part of the payment is refunded.
                var refundMethod = client.PaymentMethods.GetIdByLabel(method, method, false, false, method != "Cash");
                client.PaymentMethods.Update(refundMethod, method, 0, false, false, method != "Cash", true);
                client.Billing.AddRefund("demo", "admin", payment, DateTime.Now, refundMethod, amount, "", new List<BillingRefundItem>(), "pc", "pc", "user");
            }
            Refund("Cash", 20);
            Refund("Credit", 10);
            // More than is left of the payment is refused and writes nothing: the totals, the credits and the drawer below stay.
            Assert.Equal("Refund amount should not be greater than remaining payment amount", Assert.Throws<Exception>(() => Refund("Cash", 80)).Message);
            client.PatientBillPayments.InsertWriteOff(bill, DateTime.Now, 30, "", false, false, patient, false, null);

            // Paid is 100 - 20 - 10 = 70, and due is 100 - 70 - 30 written off = 0. The credit
            // refund becomes the patient's 10 credit, and the drawer holds 50 + 100 - 20 = 130.
            Assert.Equal(new[] { 70.0, 0 }, new[] { Total(bill, "TotalPaid"), Total(bill, "BalanceDue") });
            Assert.Equal(10, client.PatientCreditDetail.GetCreditBalance(patient));
            Assert.Equal(130, Convert.ToDouble(client.CashDrawer.GetById(drawer)["RunningBalance"]));

            // The drawer is closed with 125 and -5, and 130 - 5 = 125.
            client.CashDrawer.UpdateClose(drawer, "125", "-5");
            // A result of 0 means no drawer is open on "pc".
            Assert.Equal(0, client.CashDrawer.GetIdByStatus(false, "pc"));
            var collected = client.FinancialReconciliations.GetForListViews(DateTime.Today, DateTime.Today, 0, 0).Tables["PaymentsAmountCollected"].Rows.Cast<DataRow>()
                .ToDictionary(r => (String)r["Label"], r => Convert.ToDouble(r["AmountCollected"]));
            // Cash nets 100 - 20 = 80, the credit refund counts -10 and the write-off 30.
            Assert.Equal(new Dictionary<String, Double> { { "Cash", 80 }, { "Credit", -10 }, { "Write-Off", 30 } }, collected);

            // With the drawer closed a cash refund is not made.
            Assert.Contains("no cash drawer currently open", Assert.Throws<Exception>(() => Refund("Cash", 5)).Message);
        }

        [Fact]
        public void RefundedWriteOffIsNotTakenOffThePatientPayments()
        {
            var bill = Invoice(BillingInvoiceTypes.ImmediateSale, Procedure("Facial", 100), 100);
            Pay(bill, "Cash", 70);
            var writeOff = client.PatientBillPayments.InsertWriteOff(bill, DateTime.Now, 30, "", false, false, patient, false, null);
            // This refunds the write-off payment itself, with method 0 and amount 0.
            client.Billing.AddRefund("demo", "admin", writeOff, DateTime.Now, 0, 0, "", new List<BillingRefundItem>(), "pc", "pc", "user");

            // Patient payments stay at 70, and the balance due returns to 100 - 70 = 30.
            Assert.Equal(70, client.PatientBillPayments.GetPatientBillPatientPaymentsTotal(bill));
            Assert.Equal(30, Total(bill, "BalanceDue"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using Newtonsoft.Json;

namespace JaltaLio.Example
{
    static partial class Program
    {
        static PartnerServices.PayrixService payrix;
        static PartnerServices.CareCreditService careCredit;
        static PartnerServices.WalnutService walnut;
        static PartnerServices.PaymentsApi paymentsApi;
        static PartnerServices.AspireService aspire;
        static PartnerServices.CoverWellService coverWell;

        /// <summary>A stand-in of stubs/PartnerServices at the address of the setting, started once.</summary>
        static T StandIn<T>(ref T service, String setting, Func<String, T> start) where T : class
        {
            return service ?? (service = start(ConfigurationManager.AppSettings[setting]));
        }

        static Double Amount(String text) => Double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>A bill of the patient with one procedure charge, at the location given (0: none); its id.</summary>
        static Int32 ProcedureBill(DataAccessClient client, Int32 patientId, String procedure, Double price, Int32 location = 0)
        {
            var procedureId = client.Procedures.Insert(0, procedure, "", true, "", false, false, 0, price, 0, 0, 0, "", false);
            var bill = client.PatientBills.InsertFromBilling(patientId, DateTime.Now, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), location, "");
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedureId, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, location, client.LoggedUserId, false, Environment.MachineName, Environment.UserName, true);
            client.PatientBills.UpdateTotalPaidById(bill, patientId, BillQuoteFlags.Bill, true, false);
            return bill;
        }

        static void PrintBill(DataAccessClient client, Int32 bill)
        {
            var row = client.PatientBills.GetById(bill);
            Console.WriteLine("  " + row["BillName"] + ": total " + row["TotalCost"] + ", paid " + row["TotalPaid"] + ", balance due " + client.PatientBills.GetBalanceDueById(bill));
        }

        /// <summary>Runs a step of the code and prints its own message when it refuses.</summary>
        static Int32 Refused(Action step)
        {
            try
            {
                step();
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("refused: " + e.Message);
                if (Environment.GetEnvironmentVariable("J30DEBUG") != null) Console.WriteLine(e);
                return 2;
            }
        }

        // Job 30, 005: card payments and patient financing against the stand-ins of stubs/PartnerServices. Payrix: the
        // practice's merchant, a card put on file, an invoice paid with it, a card-in-hand payment on the terminal, a
        // refund and a void. CareCredit: the practice's merchant account and a patient's application prefilled and
        // pulled back. Walnut: connect, map the facility, bills sent, paid, checked, cancelled and refunded, disconnect.
        // Cherry: a webhook event applied to the bill's payment. A receipt by text, Aspire enrolment, CoverWell data.
        static void RegisterPayments()
        {
            Job("db-payrix", "merchant NAME | card PATIENTID NUMBER MMYY CVV | pay PATIENTID PROCEDURE PRICE | terminal PATIENTID PROCEDURE PRICE [CARDNUMBER] | refund PAYMENTID AMOUNT | void PAYMENTID AMOUNT   (005: card payments through the Payrix stand-in)", args =>
            {
                if (args.Length < 2) return 1;
                var service = StandIn(ref payrix, "PayrixApiUrl", a => new PartnerServices.PayrixService(a));
                using (var client = OpenDatabase())
                {
                    var practice = client.LoggedPracticeMembershipUserName;
                    var user = client.LoggedUserName;
                    if (args[0] == "merchant")
                    {
                        // The processor boards the practice's merchant (once for a name); the practice adds it and maps it to
                        // all providers and locations.
                        var practicesAppId = client.Practices.getIdFromPracticesDB();
                        var known = client.PayrixMerchants.GetData(practicesAppId).Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["Name"]) == args[1]);
                        var merchant = known != null ? Convert.ToString(known["MerchantId"]) : service.Board(args[1]);
                        var added = client.PayrixMerchants.Add(practicesAppId, merchant);
                        if (added != null)
                        {
                            Console.WriteLine("refused: " + added);
                            return 2;
                        }
                        var row = client.PayrixMerchants.GetData(practicesAppId).Tables[0].Rows.Cast<DataRow>().Single(r => Convert.ToString(r["MerchantId"]) == merchant);
                        client.MerchantsMapping.Insert(Convert.ToInt32(row["Id"]), MerchantsMappingPlatform.Payrix, 0, 0);
                        Console.WriteLine("merchant " + merchant + " " + row["Name"] + " (row " + row["Id"] + "), terminals " + String.Join(", ", service.Terminals(merchant)));
                        Console.WriteLine("mapping for any provider and location: " + client.Payrix.getMerchant(0, 0));
                        return 0;
                    }
                    if (args[0] == "card" && args.Length >= 5)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var patient = client.Patients.GetFirstNameAndLastNameById(patientId);
                        var email = patient == null ? "" : client.PatientPersonalInfo.GetEmailByPatientId(patientId);
                        BillingPatientCardOnFileResponse card = null;
                        var code = Refused(() => card = client.Billing.SetPatientCardOnFile(practice, user, patientId, CardType(args[2]), args[2], args[3], args[4],
                            patient == null ? "" : patient["FirstName"] + " " + patient["LastName"], "", email));
                        if (code != 0) return code;
                        var onFile = card.PatientCardOnFile;
                        Console.WriteLine("card on file of patient " + onFile.PatientId + ": " + onFile.ThirdParty + " " + onFile.CardType + " ending " + onFile.Last4 + ", expires " + onFile.ExpirationDate?.ToString("yyyy-MM-dd") + ", " + onFile.NameOnCard);
                        return 0;
                    }
                    if (args[0] == "pay" && args.Length >= 4)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var bill = ProcedureBill(client, patientId, args[2], Amount(args[3]));
                        BillingAddInvoicePaymentResponse paid = null;
                        var code = Refused(() => paid = client.Billing.AddInvoicePayment(practice, user, bill, patientId, BillingPaymentMethods.PayrixCardOnFile, "", DateTime.Now, Amount(args[3]), 0, "", "", Environment.MachineName, Environment.MachineName, Environment.UserName, 0));
                        PrintBill(client, bill);
                        if (code != 0) return code;
                        var payment = client.PatientBillPayments.GetById(paid.Payment.Id);
                        Console.WriteLine("payment " + paid.Payment.Id + " by card on file, Payrix transaction " + payment["PayrixTransactionId"] + " (" + client.PayrixTransactions.GetById(Convert.ToInt32(payment["PayrixTransactionId"]))["ResponseId"] + "), balance due " + paid.Invoice.BalanceDue);
                        return 0;
                    }
                    if (args[0] == "terminal" && args.Length >= 4)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var price = Amount(args[3]);
                        var bill = ProcedureBill(client, patientId, args[2], price);
                        var merchant = client.Payrix.getMerchant(0, 0);
                        var terminal = service.Terminals(merchant).First();
                        BillingPayrixCardInHandPaymentRequestResponse requested = null;
                        var code = Refused(() => requested = client.Billing.RequestPayrixCardInHandPayment(practice, user, bill, patientId, terminal, price));
                        if (code != 0) return code;
                        var transaction = requested.Response.PayrixTransactionId;
                        var status = client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response;
                        Console.WriteLine("terminal " + terminal + ": transaction " + transaction + " " + status.Status);
                        if (args.Length < 5) return 0;
                        // The patient presents the card at the terminal.
                        service.PresentCard(terminal, args[4]);
                        status = client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response;
                        Console.WriteLine("card presented: " + status.Status + (String.IsNullOrEmpty(status.StatusDetails) ? "" : " (" + status.StatusDetails + ")") + ", approved " + status.Approved + ", tip " + status.Tip);
                        if (status.Status != BillingPayrixCardInHandPaymentStatus.Value.Success) return 2;
                        var paid = client.Billing.AddInvoicePayment(practice, user, bill, patientId, BillingPaymentMethods.PayrixCardInHand, "", DateTime.Now, status.Approved, 0, "", "", Environment.MachineName, Environment.MachineName, Environment.UserName, transaction);
                        Console.WriteLine("payment " + paid.Payment.Id + " by card in hand, balance due " + paid.Invoice.BalanceDue);
                        return 0;
                    }
                    if ((args[0] == "refund" || args[0] == "void") && args.Length >= 3)
                    {
                        int paymentId = Int32.Parse(args[1]);
                        var payment = client.PatientBillPayments.GetById(paymentId);
                        if (payment == null)
                        {
                            Console.WriteLine("there is no payment " + paymentId);
                            return 1;
                        }
                        int code;
                        if (args[0] == "refund")
                        {
                            // The practice's refund method for card-on-file payments.
                            var method = client.PaymentMethods.GetIdByLabel("SecurePayNOW", "SecurePayNOW", true, false, false);
                            code = Refused(() => client.Billing.AddRefund(practice, user, paymentId, DateTime.Now, method, Amount(args[2]), "Refund", new List<BillingRefundItem>(), Environment.MachineName, Environment.MachineName, Environment.UserName));
                            if (code == 0) Console.WriteLine("refunded " + args[2] + " of payment " + paymentId);
                        }
                        else
                        {
                            // A card-in-hand payment is reversed on its terminal, a card-on-file one through the processor.
                            var voided = Convert.ToInt32(payment["CCPayment"]) == (int)PCCommentStatus.PaxChargePAYRIX
                                ? client.Payrix.CreateTerminalVoid(paymentId, Amount(args[2])) : client.Payrix.CreateVoid(paymentId, Amount(args[2]));
                            code = Convert.ToBoolean(voided["Result"]) ? 0 : 2;
                            Console.WriteLine(code == 0 ? "voided " + args[2] + " of payment " + paymentId + ", Payrix transaction " + voided["payrixTransactionId"] : "refused: " + voided["errors"]);
                        }
                        PrintBill(client, Convert.ToInt32(payment["PatientBillId"]));
                        var after = client.PatientBillPayments.GetById(paymentId);
                        Console.WriteLine("  payment " + paymentId + ": amount " + after["Amount"] + ", refunded " + after["RefundAmount"] + ", void transaction " + after["PayrixVoidTransactionId"]);
                        return code;
                    }
                }
                return 1;
            });
        }

        /// <summary>The card brand of a number, as the card type the practice enters.</summary>
        static String CardType(String number)
        {
            if (number.StartsWith("4")) return "Visa";
            if (number.StartsWith("5")) return "MasterCard";
            if (number.StartsWith("34") || number.StartsWith("37")) return "American Express";
            return "Discover";
        }
    }
}

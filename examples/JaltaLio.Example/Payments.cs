/*
 * Registers command-line jobs that take card payments, patient financing, texted receipts, rewards
 * enrolment and coverage data through a DataAccessClient, with each partner reached through a
 * PartnerServices object. Every job opens a database client and maps its arguments onto calls to
 * the client's billing and partner tables. It then prints what the database holds afterwards and
 * returns 0 on success, 2 when a step refuses and 1 mostly when the arguments fit none of its
 * forms. The service objects sit in static fields that StandIn fills once from a URL setting, so
 * they persist across jobs run in one process. ProcedureBill, Refused, Amount and the Print
 * helpers are shared by the jobs.
 */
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
using Newtonsoft.Json.Linq;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// One service object per partner, null until the first job that needs it; StandIn assigns
        /// each at most once per process.
        /// </summary>
        static PartnerServices.PayrixService payrix;
        static PartnerServices.CareCreditService careCredit;
        static PartnerServices.WalnutService walnut;
        static PartnerServices.PaymentsApi paymentsApi;
        static PartnerServices.AspireService aspire;
        static PartnerServices.CoverWellService coverWell;

        /// <summary>A stand-in of stubs/PartnerServices at the address of the setting, started once.</summary>
        static T StandIn<T>(ref T service, String setting, Func<String, T> start) where T : class
        {
            // The assignment inside ?? stores the first object built, so the setting is read only
            // on the first call and a later change to it has no effect within the same process.
            return service ?? (service = start(ConfigurationManager.AppSettings[setting]));
        }

        /// <summary>
        /// With the default Float and AllowThousands styles and the invariant culture, "12.50"
        /// gives 12.5 on any machine, while "12,50" gives 1250 because the comma is taken as a
        /// thousands separator. Text that is not a number throws FormatException, which reaches
        /// Refused only where the call sits inside its lambda.
        /// </summary>
        static Double Amount(String text) => Double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>A bill of the patient with one procedure charge, at the location given (0: none); its id.</summary>
        static Int32 ProcedureBill(DataAccessClient client, Int32 patientId, String procedure, Double price, Int32 location = 0)
        {
            // Each call inserts a procedure with the given name and price and charges that
            // procedure's id, so running a job twice with the same name adds a second procedure.
            var procedureId = client.Procedures.Insert(0, procedure, "", true, "", false, false, 0, price, 0, 0, 0, "", false);
            // The bill is dated now, typed as an immediate sale and placed at the location passed
            // in; 0 is the default when the caller has none.
            var bill = client.PatientBills.InsertFromBilling(patientId, DateTime.Now, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), location, "");
            // One unit of the procedure at the full price, entered by the logged-in user from this
            // machine.
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedureId, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, location, client.LoggedUserId, false, Environment.MachineName, Environment.UserName, true);
            // Run after the charge line so the bill's totals include it before any payment job
            // reads them.
            client.PatientBills.UpdateTotalPaidById(bill, patientId, BillQuoteFlags.Bill, true, false);
            return bill;
        }

        /// <summary>Runs a step of the code and prints its own message when it refuses.</summary>
        static Int32 Refused(Action step)
        {
            // Every exception is caught here, so a step must hand its result out through a
            // captured variable, and callers read that variable only when 0 came back; on 2 it
            // still holds its initial null.
            try
            {
                step();
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("refused: " + e.Message);
                return 2;
            }
        }

        // JaltaLio.DataAccess.Database: card payments and patient financing against the stand-ins of
        // stubs/PartnerServices. Payrix: the practice's merchant, a card put on file, an invoice paid with it, a
        // card-in-hand payment on the terminal, a refund and a void. CareCredit: the practice's merchant account and a
        // patient's application prefilled and pulled back. Walnut: connect, map the facility, bills sent, paid, checked,
        // cancelled and refunded, disconnect. Cherry: a webhook event applied to the bill's payment. A receipt by text,
        // Aspire enrolment, CoverWell data.
        static void RegisterPayments()
        {
            // The first argument picks the form; each branch checks its own argument count, and
            // anything that matches no branch falls through to the final return of 1.
            Job("db-payrix", "merchant NAME | card PATIENTID NUMBER MMYY CVV | pay PATIENTID PROCEDURE PRICE | terminal PATIENTID PROCEDURE PRICE [CARDNUMBER] | refund PAYMENTID AMOUNT | void PAYMENTID AMOUNT   (card payments through the Payrix stand-in)", args =>
            {
                // Fewer than two arguments returns before the service is built or the database
                // opened.
                if (args.Length < 2) return 1;
                // The service is started even for forms that never call it, such as card, pay and
                // refund.
                var service = StandIn(ref payrix, "PayrixApiUrl", a => new PartnerServices.PayrixService(a));
                using (var client = OpenDatabase())
                {
                    // The practice's membership user name and the user name are passed as the
                    // first two arguments of every Billing call below.
                    var practice = client.LoggedPracticeMembershipUserName;
                    var user = client.LoggedUserName;
                    if (args[0] == "merchant")
                    {
                        // The processor boards the practice's merchant (once for a name); the practice adds it and maps it to
                        // all providers and locations.
                        var practicesAppId = client.Practices.getIdFromPracticesDB();
                        // Looking up the practice's merchants by name first means a second
                        // "merchant NAME" run reuses the stored MerchantId instead of boarding a
                        // new one.
                        var known = client.PayrixMerchants.GetData(practicesAppId).Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["Name"]) == args[1]);
                        var merchant = known != null ? Convert.ToString(known["MerchantId"]) : service.Board(args[1]);
                        // Add returns null when it accepts the merchant and a message otherwise;
                        // that message is printed as the refusal.
                        var added = client.PayrixMerchants.Add(practicesAppId, merchant);
                        if (added != null)
                        {
                            Console.WriteLine("refused: " + added);
                            return 2;
                        }
                        // Single requires exactly one stored row with this MerchantId and throws
                        // when there is none or several.
                        var row = client.PayrixMerchants.GetData(practicesAppId).Tables[0].Rows.Cast<DataRow>().Single(r => Convert.ToString(r["MerchantId"]) == merchant);
                        // Provider 0 and location 0 make this the mapping that the read-back below
                        // and the terminal form look up with getMerchant(0, 0).
                        client.MerchantsMapping.Insert(Convert.ToInt32(row["Id"]), MerchantsMappingPlatform.Payrix, 0, 0);
                        Console.WriteLine("merchant " + merchant + " " + row["Name"] + " (row " + row["Id"] + "), terminals " + String.Join(", ", service.Terminals(merchant)));
                        Console.WriteLine("mapping for any provider and location: " + client.Payrix.getMerchant(0, 0));
                        return 0;
                    }
                    // NUMBER, MMYY and CVV are passed as given; only the brand is derived, by
                    // CardType from the number's leading digits.
                    if (args[0] == "card" && args.Length >= 5)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var patient = client.Patients.GetFirstNameAndLastNameById(patientId);
                        // For an unknown patient the email and the name on the card are both empty
                        // strings instead of a lookup on a missing row.
                        var email = patient == null ? "" : client.PatientPersonalInfo.GetEmailByPatientId(patientId);
                        BillingPatientCardOnFileResponse card = null;
                        // card is set inside the lambda and read only after the code check below,
                        // since a refusal leaves it null.
                        var code = Refused(() => card = client.Billing.SetPatientCardOnFile(practice, user, patientId, CardType(args[2]), args[2], args[3], args[4],
                            patient == null ? "" : patient["FirstName"] + " " + patient["LastName"], "", email));
                        if (code != 0) return code;
                        var onFile = card.PatientCardOnFile;
                        // ExpirationDate is nullable; when it is null the ?. yields null and the
                        // concatenation prints nothing in its place.
                        Console.WriteLine("card on file of patient " + onFile.PatientId + ": " + onFile.ThirdParty + " " + onFile.CardType + " ending " + onFile.Last4 + ", expires " + onFile.ExpirationDate?.ToString("yyyy-MM-dd") + ", " + onFile.NameOnCard);
                        return 0;
                    }
                    if (args[0] == "pay" && args.Length >= 4)
                    {
                        int patientId = Int32.Parse(args[1]);
                        // The same PRICE text is parsed for the charge and for the payment, so the
                        // card-on-file payment always asks for the bill's full amount, e.g. "pay
                        // 12 Cleaning 80" bills 80 and pays 80.
                        var bill = ProcedureBill(client, patientId, args[2], Amount(args[3]));
                        BillingAddInvoicePaymentResponse paid = null;
                        var code = Refused(() => paid = client.Billing.AddInvoicePayment(practice, user, bill, patientId, BillingPaymentMethods.PayrixCardOnFile, "", DateTime.Now, Amount(args[3]), 0, "", "", Environment.MachineName, Environment.MachineName, Environment.UserName, 0));
                        // The bill is printed before the code check, so a refused payment still
                        // shows the bill it was tried against.
                        PrintBill(client, bill);
                        if (code != 0) return code;
                        var payment = client.PatientBillPayments.GetById(paid.Payment.Id);
                        // The payment row's PayrixTransactionId is the key into
                        // PayrixTransactions, whose ResponseId is printed beside it.
                        Console.WriteLine("payment " + paid.Payment.Id + " by card on file, Payrix transaction " + payment["PayrixTransactionId"] + " (" + client.PayrixTransactions.GetById(Convert.ToInt32(payment["PayrixTransactionId"]))["ResponseId"] + "), balance due " + paid.Invoice.BalanceDue);
                        return 0;
                    }
                    if (args[0] == "terminal" && args.Length >= 4)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var price = Amount(args[3]);
                        var bill = ProcedureBill(client, patientId, args[2], price);
                        // The terminal of the practice's merchant.
                        String terminal = null;
                        BillingPayrixCardInHandPaymentRequestResponse requested = null;
                        // First takes the first terminal of the merchant mapped for any provider
                        // and location; when the merchant has none, First throws and Refused turns
                        // that into 2.
                        var code = Refused(() => terminal = service.Terminals(client.Payrix.getMerchant(0, 0)).First());
                        // The card-in-hand request is sent only when a terminal was found, so code
                        // carries the first refusal through.
                        if (code == 0) code = Refused(() => requested = client.Billing.RequestPayrixCardInHandPayment(practice, user, bill, patientId, terminal, price));
                        if (code != 0) return code;
                        var transaction = requested.Response.PayrixTransactionId;
                        // This first status is read right after the request, before any card is
                        // presented.
                        var status = client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response;
                        Console.WriteLine("terminal " + terminal + ": transaction " + transaction + " " + status.Status);
                        // Without CARDNUMBER the job ends here, after the request and its first
                        // status.
                        if (args.Length < 5) return 0;
                        // The patient presents the card at the terminal.
                        service.PresentCard(terminal, args[4]);
                        status = client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response;
                        Console.WriteLine("card presented: " + status.Status + (String.IsNullOrEmpty(status.StatusDetails) ? "" : " (" + status.StatusDetails + ")") + ", approved " + status.Approved + ", tip " + status.Tip);
                        // Any status other than Success returns 2 before a payment is recorded on
                        // the bill.
                        if (status.Status != BillingPayrixCardInHandPaymentStatus.Value.Success) return 2;
                        // The payment's amount is the status's Approved value rather than the
                        // price, and the transaction id passed last ties the payment to that
                        // card-in-hand transaction.
                        var paid = client.Billing.AddInvoicePayment(practice, user, bill, patientId, BillingPaymentMethods.PayrixCardInHand, "", DateTime.Now, status.Approved, 0, "", "", Environment.MachineName, Environment.MachineName, Environment.UserName, transaction);
                        Console.WriteLine("payment " + paid.Payment.Id + " by card in hand, balance due " + paid.Invoice.BalanceDue);
                        return 0;
                    }
                    // Both forms need PAYMENTID and AMOUNT; AMOUNT is parsed inside the refused
                    // steps, so bad text there becomes a refusal.
                    if ((args[0] == "refund" || args[0] == "void") && args.Length >= 3)
                    {
                        int paymentId = Int32.Parse(args[1]);
                        var payment = client.PatientBillPayments.GetById(paymentId);
                        // An unknown payment id returns 1 before anything is refunded or voided.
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
                            // The refund is taken against the payment with an empty list of refund
                            // items, the label "Refund" and the amount given.
                            code = Refused(() => client.Billing.AddRefund(practice, user, paymentId, DateTime.Now, method, Amount(args[2]), "Refund", new List<BillingRefundItem>(), Environment.MachineName, Environment.MachineName, Environment.UserName));
                            if (code == 0) Console.WriteLine("refunded " + args[2] + " of payment " + paymentId);
                        }
                        else
                        {
                            // A card-in-hand payment is reversed on its terminal, a card-on-file one through the processor.
                            var terminal = Convert.ToInt32(payment["CCPayment"]) == (int)PCCommentStatus.PaxChargePAYRIX;
                            DataRow voided = null;
                            // voided is set only on success, and its Result column is read only
                            // inside the check below.
                            code = Refused(() => voided = terminal ? client.Payrix.CreateTerminalVoid(paymentId, Amount(args[2])) : client.Payrix.CreateVoid(paymentId, Amount(args[2])));
                            if (code == 0)
                            {
                                // A void the processor answers with Result false gives 2 and
                                // prints its errors column instead of the transaction.
                                code = Convert.ToBoolean(voided["Result"]) ? 0 : 2;
                                Console.WriteLine(code == 0 ? "voided " + args[2] + " of payment " + paymentId + ", Payrix transaction " + voided["payrixTransactionId"] : "refused: " + voided["errors"]);
                            }
                            // The voided amount comes off the invoice as a refund of the payment tied to the void's transaction,
                            // in the method the refund form gives back such a payment with.
                            var label = terminal ? "Credit Card" : "SecurePayNOW";
                            // The refund row is written only after a successful void; it carries
                            // the void's payrixTransactionId, the label chosen above, and 1 or 0
                            // after the false flag depending on the terminal path.
                            if (code == 0)
                                client.PatientBillPayments.InsertRefund(Convert.ToInt32(payment["PatientBillId"]), paymentId, client.PaymentMethods.GetIdByLabel(label, label, true, false, false), label, DateTime.Now, Amount(args[2]), "Void",
                                    false, terminal ? 1 : 0, "", "", "", 0, Convert.ToInt32(voided["payrixTransactionId"]), 0, null, false, Environment.MachineName, Environment.MachineName, Environment.UserName, false, "");
                        }
                        // The bill and the payment row are reread and printed on success and on
                        // refusal alike, so the payment's RefundAmount and PayrixVoidTransactionId
                        // show what was stored.
                        PrintBill(client, Convert.ToInt32(payment["PatientBillId"]));
                        var after = client.PatientBillPayments.GetById(paymentId);
                        Console.WriteLine("  payment " + paymentId + ": amount " + after["Amount"] + ", refunded " + after["RefundAmount"] + ", void transaction " + after["PayrixVoidTransactionId"]);
                        return code;
                    }
                }
                // Reached when the first argument names no form or its form has too few arguments.
                return 1;
            });

            // A single form: the account is found or created, mapped, the patient's cell updated,
            // then a prefill and a pullback are read; the optional fifth argument is the invoice
            // id, 0 when left out.
            Job("db-carecredit", "PATIENTID CELLPHONE MERCHANTNUMBER AMOUNT [INVOICEID]   (the practice's CareCredit account, a patient's application prefilled and pulled back, through the CareCredit stand-in)", args =>
            {
                if (args.Length < 4) return 1;
                // The password value is built from a new GUID on each run.
                DefaultAppSettings("CareCreditUserName=jaltalio", "CareCreditPassword=" + Guid.NewGuid().ToString("N"), "CareCreditPracticeCode=JALTALIO");
                var service = StandIn(ref careCredit, "CareCreditUrl", a => new PartnerServices.CareCreditService(a));
                // The partner credentials CareCredit issued to the suite.
                service.Partner(ConfigurationManager.AppSettings["CareCreditUserName"], ConfigurationManager.AppSettings["CareCreditPassword"]);
                int patientId = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    // The practice's CareCredit account (once), mapped to all providers and locations in place of any other.
                    client.CareCredit.UpdateEnable(true);
                    // Matching the practice's accounts on MerchantNumber lets a rerun reuse the
                    // account's Id instead of inserting it again.
                    var account = client.CareCredit.GetServicesForListView().Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["MerchantNumber"]) == args[2]);
                    int serviceId = 0;
                    // Both the lookup's Id conversion and InsertService run inside Refused, so an
                    // insert that throws returns 2 before any mapping changes.
                    var code = Refused(() => serviceId = account != null ? Convert.ToInt32(account["Id"]) : client.CareCredit.InsertService(args[2]));
                    if (code != 0) return code;
                    // First removes the practice's mappings for this platform to any account other
                    // than serviceId; the Exists check then inserts the mapping only when missing,
                    // so reruns leave exactly this account mapped.
                    client.MerchantsMapping.DeleteByPracticeIdAndPlatformAndNoMerchantIds(client.LoggedPracticeId, MerchantsMappingPlatform.CareCredit, new List<Int32> { serviceId });
                    if (!client.MerchantsMapping.Exists(serviceId, MerchantsMappingPlatform.CareCredit, client.LoggedPracticeId))
                        client.MerchantsMapping.Insert(serviceId, MerchantsMappingPlatform.CareCredit, 0, 0);
                    Console.WriteLine("CareCredit account " + serviceId + ": " + String.Join(", ", client.CareCredit.GetServicesForComboBox().Tables[0].Rows.Cast<DataRow>().Select(r => r["MerchantId"])));

                    // The patient's cell phone as the front desk confirms it.
                    client.PatientPresentAddress.InsertIfNotExits(patientId);
                    // Only digits are stored: "(555) 010-2030" becomes "5550102030".
                    // InsertIfNotExits above makes sure the row that UpdateCell writes exists.
                    client.PatientPresentAddress.UpdateCell(patientId, new String(args[1].Where(Char.IsDigit).ToArray()));
                    DataSet pullback = null;
                    // Invoice 0 stands for none; AMOUNT is passed as its text, not parsed, and
                    // "APPLY" and "Cosmetic" are fixed for every run.
                    code = Refused(() => pullback = client.CareCredit.GetDataForPullback(patientId, args.Length > 4 ? Int32.Parse(args[4]) : 0, "APPLY", "Cosmetic", args[3], "", null, 0));
                    if (code != 0) return code;
                    // The prefill's reference id, token and home page come from the first row of
                    // the DataForPullback table.
                    var data = pullback.Tables["DataForPullback"].Rows[0];
                    // Only the first eight characters of the token are printed.
                    Console.WriteLine("prefilled: reference " + data["strPrefillReferenceId"] + ", token " + Convert.ToString(data["AuthToken"]).Substring(0, 8) + "...");
                    Console.WriteLine("patient's page: " + data["strCareCreditHomeUrl"]);

                    // The pullback is asked for with the reference id the prefill just returned.
                    var response = client.CareCredit.GetPullbackResponse(Convert.ToString(data["strPrefillReferenceId"]), patientId);
                    var answer = response.Tables["PullbackResponse"].Rows[0];
                    // Empty columns are skipped, so only the fields the pullback filled are
                    // printed as name=value pairs.
                    Console.WriteLine("pulled back: " + String.Join(", ", answer.Table.Columns.Cast<DataColumn>().Where(c => Convert.ToString(answer[c]) != "").Select(c => c.ColumnName + "=" + answer[c])));
                    // TransactionDetails is printed only when the response holds that table.
                    if (response.Tables.Contains("TransactionDetails"))
                        foreach (DataRow row in response.Tables["TransactionDetails"].Rows) Console.WriteLine("  transaction " + String.Join(" | ", row.ItemArray));
                    return 0;
                }
            });

            // Every form first gives the service its platform keys and sets up a request context,
            // then opens the database.
            Job("db-walnut", "connect PROVIDERNAME WALNUTLOCATION LOCATION | bill PATIENTID CELLPHONE PROCEDURE PRICE | pay WALNUTBILLID CARDNUMBER | status WALNUTBILLID | cancel WALNUTBILLID | refund WALNUTBILLID AMOUNT REASON | disconnect   (pay-over-time bills through the Walnut stand-in)", args =>
            {
                // Only the form name is checked here; each form checks its own argument count
                // below.
                if (args.Length < 1) return 1;
                var service = StandIn(ref walnut, "WalnutApiUrl", a => new PartnerServices.WalnutService(a));
                // Both calls run before OpenDatabase on every form, so the client's Walnut code
                // finds the service configured and a current HttpContext in place.
                WalnutPlatform(service);
                WebHostContext();
                using (var client = OpenDatabase())
                {
                    if (args[0] == "connect" && args.Length >= 4)
                    {
                        // The practice's Walnut account (its sign-up, once), connected and its location mapped to the practice's.
                        var code = Refused(() => client.Walnut.Connect(service.SignUp(args[1], args[2])));
                        if (code != 0) return code;
                        // GetIdByName returns 0 when no facility has that name, and only then is a
                        // facility inserted with just its name.
                        var location = client.ServiceFacilities.GetIdByName(args[3]);
                        if (location == 0) location = client.ServiceFacilities.Insert(args[3], "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
                        // Every Walnut location whose WalnutPracticeName equals WALNUTLOCATION is
                        // pointed at that facility.
                        foreach (DataRow row in client.Walnut.GetLocations().Rows.Cast<DataRow>().Where(r => Convert.ToString(r["WalnutPracticeName"]) == args[2]).ToList())
                            client.Walnut.UpdateFacility(Convert.ToInt32(row["Id"]), location);
                        Console.WriteLine("connected to Walnut with key " + client.Walnut.Get()["PublicKey"]);
                        // Prints each Walnut location with the facility it is now mapped to.
                        Print(client.Walnut.GetLocations(), "Id", "WalnutPracticeName", "FacilityId");
                        return 0;
                    }
                    if (args[0] == "bill" && args.Length >= 5)
                    {
                        int patientId = Int32.Parse(args[1]);
                        // As in the CareCredit job, the patient's cell row is made if missing and
                        // the cell stored as digits only, e.g. "+1 555 010 2030" becomes
                        // "15550102030".
                        client.PatientPresentAddress.InsertIfNotExits(patientId);
                        client.PatientPresentAddress.UpdateCell(patientId, new String(args[2].Where(Char.IsDigit).ToArray()));
                        // The bill is made at the practice's location that Walnut's location is mapped to.
                        var location = client.Walnut.GetLocations().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["FacilityId"])).FirstOrDefault(f => f > 0);
                        var bill = ProcedureBill(client, patientId, args[3], Amount(args[4]), location);
                        DataSet result = null;
                        // AddBill sends the practice's bill, identified by its id, with this
                        // machine and user.
                        var code = Refused(() => result = client.Walnut.AddBill(bill, Environment.MachineName, Environment.MachineName, Environment.UserName));
                        if (code != 0) return code;
                        var row = result.Tables["Result"].Rows[0];
                        // Either incomplete patient data or a pending error refuses; both message
                        // columns are concatenated, so the empty one adds nothing.
                        if (Convert.ToBoolean(row["PatientDataIncomplete"]) || Convert.ToBoolean(row["PendingError"]))
                        {
                            Console.WriteLine("refused: " + row["PatientIncompleteError"] + row["Error"]);
                            return 2;
                        }
                        // The local Walnut bill is found by the practice bill it was made from,
                        // and its local Id is what status, cancel and refund expect.
                        var walnutBill = client.GetValue<Int32>("SELECT Id FROM walnut.Bills WHERE JaltaLioPatientBillId = ?bill", new Dictionary<String, Object> { { "?bill", bill } });
                        PrintWalnutBill(client, walnutBill);
                        return 0;
                    }
                    if (args[0] == "pay" && args.Length >= 3)
                    {
                        // The patient pays the first part on Walnut's side; the practice reads the bill's status.
                        var walnutId = client.GetValue<String>("SELECT WalnutId FROM walnut.Bills WHERE Id = ?id", new Dictionary<String, Object> { { "?id", Int32.Parse(args[1]) } });
                        Console.WriteLine("patient paid with the card: Walnut bill " + (walnutId == null ? "not found" : service.PatientPays(walnutId, args[2])));
                        // Replacing args makes control fall into the status branch below, so pay
                        // always ends with a status check of the same bill.
                        args = new[] { "status", args[1] };
                    }
                    if (args[0] == "status" || args[0] == "cancel" || args[0] == "refund")
                    {
                        int walnutBill = Int32.Parse(args[1]);
                        DataSet result = null;
                        int code;
                        // The status check returns no DataSet, so only an exception can make it
                        // fail.
                        if (args[0] == "status") code = Refused(() => client.Walnut.CheckBillStatusById(walnutBill));
                        else if (args[0] == "cancel") code = Refused(() => result = client.Walnut.CancelBill(walnutBill));
                        else if (args.Length >= 4) code = Refused(() => result = client.Walnut.RefundBill(walnutBill, Amount(args[2]), args[3]));
                        else return 1;
                        // result stays null for status, so only cancel and refund answers are
                        // checked for their Success column.
                        if (code == 0 && result != null && !Convert.ToBoolean(result.Tables["Result"].Rows[0]["Success"]))
                        {
                            Console.WriteLine("refused: " + result.Tables["Result"].Rows[0]["ErrorMessage"]);
                            code = 2;
                        }
                        // The bill is printed whatever the outcome.
                        PrintWalnutBill(client, walnutBill);
                        return code;
                    }
                    if (args[0] == "disconnect")
                    {
                        // Disconnect reports through the Success and ErrorMessage columns of its
                        // Result table rather than by throwing.
                        var row = client.Walnut.Disconnect().Tables["Result"].Rows[0];
                        Console.WriteLine(Convert.ToBoolean(row["Success"]) ? "disconnected from Walnut" : "refused: " + row["ErrorMessage"]);
                        return Convert.ToBoolean(row["Success"]) ? 0 : 2;
                    }
                }
                return 1;
            });

            Job("db-cherry", "pay PATIENTID CELLPHONE PROCEDURE PRICE CHERRYPAYMENTID | event FILE.json   (a bill paid through Cherry, and a Cherry webhook event applied to it)", args =>
            {
                // event needs its file and pay its five values; both take at least two arguments.
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    if (args[0] == "pay" && args.Length >= 6)
                    {
                        int patientId = Int32.Parse(args[1]);
                        var phone = new String(args[2].Where(Char.IsDigit).ToArray());
                        // The practice's Cherry connection (its API key, the link and its Cherry practice, mapped to all
                        // providers and locations), once.
                        var apiKey = "cherry-" + client.LoggedPracticeMembershipUserName;
                        var keyId = client.Cherry.GetCherryApikeyIdByApiKey(apiKey);
                        // A key id of 0 or less means no such key is stored, and only then is one
                        // inserted.
                        if (keyId <= 0) keyId = client.Cherry.InsertCherryApikey(apiKey);
                        // The key's link to the practice is inserted only when none exists for the
                        // key.
                        if (client.Cherry.GetCherryJaltaLioPracticeByCherryApiKeyId(keyId) == null) client.Cherry.InsertCherryJaltaLioPractice(keyId, client.LoggedPracticeId, client.LoggedUserId);
                        var cherryPractice = client.Cherry.GetCherryPractice(keyId, "1", client.LoggedPracticeId);
                        // The Cherry practice is reused when found for this key and practice, else
                        // inserted under the practice's name.
                        var cherryPracticeId = cherryPractice != null ? Convert.ToInt32(cherryPractice["Id"]) : client.Cherry.InsertCherryPractice(keyId, "1", client.LoggedPracticeName, "", client.LoggedPracticeId, client.LoggedUserId);
                        // As with the other partners, the mapping for all providers and locations
                        // is inserted only when missing.
                        if (!client.MerchantsMapping.Exists(cherryPracticeId, MerchantsMappingPlatform.Cherry, client.LoggedPracticeId))
                            client.MerchantsMapping.Insert(cherryPracticeId, MerchantsMappingPlatform.Cherry, 0, 0);
                        // The patient as Cherry knows it (by cell phone until Cherry names it), the bill and its payment
                        // through Cherry, which Cherry's API numbered CHERRYPAYMENTID.
                        var cherryPatient = client.Cherry.GetCherryPatient(patientId).Tables[0].Rows.Cast<DataRow>().FirstOrDefault();
                        // A new Cherry patient starts with no name, the digits of the cell and
                        // PENDING in both status positions.
                        var cherryPatientId = cherryPatient != null ? Convert.ToInt32(cherryPatient["Id"]) : client.Cherry.InsertCherryPatient(patientId, "", phone, "PENDING", 0, "PENDING", DateTime.Today, client.LoggedUserId);
                        var price = Amount(args[4]);
                        var bill = ProcedureBill(client, patientId, args[3], price);
                        // The Cherry payment row links key, practice, Cherry patient, patient and
                        // bill with the price and CHERRYPAYMENTID; its id is passed into the
                        // invoice payment below.
                        var payment = client.Cherry.InsertCherryPayment(keyId, client.LoggedPracticeId, cherryPracticeId, cherryPatientId, patientId, bill, 0, 0, price, "Payment Creation Request Accepted", args[5], client.LoggedUserId);
                        // The Cherry payment method is looked up by label and created when
                        // missing.
                        var method = client.PaymentMethods.GetIdOrCreateByLabel("Cherry", "Cherry", false);
                        // The invoice payment of the full price is recorded at once with the same
                        // accepted-request text as the Cherry row, formatted by
                        // FormatPaymentStatus; PrintCherryPayment finds it through
                        // CherryJaltaLioId.
                        client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), method, "Cherry", price, "", 0, 0, 0, 0, 0, 0, "", "", "", 0, 0, null,
                            Environment.MachineName, false, false, false, null, false, Environment.MachineName, Environment.UserName, false, 0, null, "", payment, CherryExtensions.FormatPaymentStatus(client.Cherry, "", "Payment Creation Request Accepted"));
                        PrintCherryPayment(client, args[5]);
                        return 0;
                    }
                    if (args[0] == "event")
                    {
                        // The webhook's event as Cherry posted it, a JSON object or refused before it is filed; the service's
                        // pass files it under its practice, the practice's pass applies it.
                        var posted = File.ReadAllText(args[1]);
                        dynamic sent;
                        try
                        {
                            // JObject.Parse throws JsonReaderException both for text that is not
                            // JSON and for JSON that is not an object, so an array is refused as
                            // well.
                            sent = JObject.Parse(posted);
                        }
                        catch (JsonReaderException e)
                        {
                            Console.WriteLine("refused: " + args[1] + " is not a JSON event: " + e.Message);
                            return 2;
                        }
                        // Insert files the event and returns its id; the service pass must run
                        // before the practice pass, since the practice pass applies events already
                        // filed under a practice.
                        var eventId = client.CherryEvents.Insert(posted);
                        client.CherryEvents.Process();
                        client.CherryEvents.ProcessPractice();
                        // The event's row is reread after both passes so its outcome shows what
                        // they did.
                        var row = client.GetDataRow("SELECT Processed, Error, ErrorMessage, PracticeId FROM {PracticesPrefix}CherryEvents WHERE Id = ?id", new Dictionary<String, Object> { { "?id", eventId } });
                        // Error is checked first, then Processed; an event with neither is
                        // reported as waiting.
                        Console.WriteLine("event " + eventId + ": " + (Convert.ToBoolean(row["Error"]) ? "not applied: " + row["ErrorMessage"] : Convert.ToBoolean(row["Processed"]) ? "applied for practice " + row["PracticeId"] : "waiting"));
                        // On the dynamic JObject a missing property gives null, so the ?. chain
                        // stops and an event without a payment id prints nothing more.
                        if (sent?.data?.patient?.payment?.id != null) PrintCherryPayment(client, (String)sent.data.patient.payment.id);
                        return Convert.ToBoolean(row["Error"]) ? 2 : 0;
                    }
                }
                return 1;
            });

            Job("db-receipt", "INVOICEID PATIENTID PRACTICEPHONE CELLPHONE [MESSAGE]   (an invoice's receipt token from the payments API stand-in, texted to the patient through the Twilio stand-in)", args =>
            {
                // The message argument is optional; four values are required.
                if (args.Length < 4) return 1;
                DefaultAppSettings("TwillioAccountSid=AC" + Guid.Empty.ToString("N"), "TwillioAuthToken=token", "TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx",
                    "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
                // The payments API object is only started here; the job calls it through the
                // Billing methods rather than directly.
                StandIn(ref paymentsApi, "JaltaLioApiUrl", a => new PartnerServices.PaymentsApi(a));
                int invoiceId = Int32.Parse(args[0]), patientId = Int32.Parse(args[1]);
                using (var client = OpenDatabase())
                {
                    var practice = client.LoggedPracticeMembershipUserName;
                    // The practice texts through Twilio from PRACTICEPHONE.
                    client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, client.LoggedPracticeName, practice, args[2], false, (int)SmsMessagesInterfaceType.Twilio, args[2], args[2],
                        client.Sms.GetGlobalConfigurationMessagePageLimitMaximum(), client.LoggedUserName);
                    BillingGetReceiptTokenResponse receipt = null;
                    // The token is fetched first, and the text is sent only once a token was
                    // returned.
                    var code = Refused(() => receipt = client.Billing.GetReceiptToken(practice, client.LoggedUserName, invoiceId, patientId));
                    if (code != 0) return code;
                    var token = receipt.ReceiptToken.Token;
                    Console.WriteLine("receipt token of invoice " + invoiceId + ": " + token);
                    // The cell phone without its country code, which the code puts before it.
                    var countryCode = client.Cultures.GetDefaultCountryPhoneCode();
                    var cell = SmsNumber(args[3]);
                    // With country code "1", "+15550102030" becomes "5550102030"; a number with
                    // another prefix only loses its leading "+".
                    cell = cell.StartsWith("+" + countryCode) ? cell.Substring(countryCode.Length + 1) : cell.TrimStart('+');
                    // The default text keeps its bracketed fields as written, and the token is
                    // always appended after a colon.
                    var message = (args.Length > 4 ? args[4] : "Your receipt from [PracticeDisplayName], [InvoiceLocation]") + ": receipt " + token;
                    code = Refused(() => client.Billing.SendReceiptByText(practice, client.LoggedUserName, invoiceId, patientId, cell, true, "Receipt", message, "Receipt sent by text: " + message));
                    if (code != 0) return code;
                    Console.WriteLine("texted to " + args[3] + " from " + client.Sms.GetCorrespondencePhoneNumber());
                    // Lists the patient's communications so the texted receipt shows up after the
                    // send.
                    foreach (DataRow row in client.PatientCommunications.GetByPatientForMessageListBox(patientId).Tables[0].Rows)
                        Console.WriteLine("  communication " + String.Join(" | ", row.ItemArray));
                    return 0;
                }
            });

            Job("db-aspire", "PATIENTID   (the patient enrolled in Aspire rewards by e-mail through the Aspire stand-in, and the points kept)", args =>
            {
                if (args.Length < 1) return 1;
                // The secret is a new random GUID string on each run.
                DefaultAppSettings("AspireClientId=jaltalio", "AspireClientSecret=" + Guid.NewGuid().ToString("N"));
                var service = StandIn(ref aspire, "AspireApiUrl", a => new PartnerServices.AspireService(a));
                // The client id and secret that Aspire issued to the suite.
                service.Client(ConfigurationManager.AppSettings["AspireClientId"], ConfigurationManager.AppSettings["AspireClientSecret"]);
                using (var client = OpenDatabase())
                {
                    DataSet enrolled = null;
                    // Int32.Parse sits inside the refused step, so a PATIENTID that is not a
                    // number prints a refusal and returns 2 instead of throwing.
                    var code = Refused(() => enrolled = client.PatientAspire.Enroll(Int32.Parse(args[0])));
                    if (code != 0) return code;
                    // Only the first row of the PatientAspire table is printed.
                    PrintRow("Aspire", enrolled.Tables["PatientAspire"].Rows[0], "PatientId", "Enrolled", "EnrolledDate", "Balance", "BalanceDate");
                    return 0;
                }
            });

            Job("db-coverwell", "INVOICEID EVENT [PERCENT]   (the coverage data of an invoice sent to the CoverWell stand-in, and the send logged)", args =>
            {
                if (args.Length < 2) return 1;
                // The key value is a new random GUID string on each run.
                DefaultAppSettings("CoverWellApiKey=" + Guid.NewGuid().ToString("N"));
                var service = StandIn(ref coverWell, "CoverWellApiUrl", a => new PartnerServices.CoverWellService(a));
                int invoiceId = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    // An unknown invoice returns 1 before the service is given its key or any
                    // product is made.
                    if (client.PatientBills.GetById(invoiceId) == null)
                    {
                        Console.WriteLine("there is no invoice " + invoiceId);
                        return 1;
                    }
                    // The key that CoverWell issued to the practice, and the practice's CoverWell product (once), its
                    // percentage charged on the invoices' eligible items.
                    service.Key(ConfigurationManager.AppSettings["CoverWellApiKey"], client.LoggedPracticeMembershipUserName);
                    var product = client.Products.GetCoverWellProduct();
                    // The CoverWell product is reused when found, else inserted once under
                    // CoverWellProductName.
                    var productId = product != null ? Convert.ToInt32(product["ProductId"]) : client.Products.Insert(0, 0, 0, CoverWellInterface.CoverWellProductName, "", false, false, false, false, 0, 0, 0, "", "", false, 0, false, 0, 0, 0, "",
                        0, 1, "", 1, 0, "", false, false, client.LoggedUserId, new List<Tuple<Int32, Boolean>>(), new List<Tuple<Int32, Double, Double, Double>>(), Environment.MachineName, Environment.UserName);
                    // The percent is updated only when given, so later runs without it keep the
                    // last value.
                    if (args.Length > 2) client.Products.UpdateCoverWellPercentCharge(productId, Amount(args[2]));
                    // EVENT is passed through as text; a refusal here returns 2 before the log is
                    // read.
                    var code = Refused(() => client.PatientCoverWell.SendData(invoiceId, args[1]));
                    if (code != 0) return code;
                    // Ordered by Id, the log shows every send for the invoice, earlier runs
                    // included, each as its event id or its error.
                    foreach (DataRow row in client.GetDataTable("SELECT CreatedDate, `Event`, Success, CoverWellId, ErrorMessage, Response FROM PatientBillCoverWell WHERE PatientBillId = ?id ORDER BY Id", new Dictionary<String, Object> { { "?id", invoiceId } }).Rows)
                        Console.WriteLine("  sent " + row["Event"] + ": " + (Convert.ToBoolean(row["Success"]) ? "event " + row["CoverWellId"] : "refused: " + row["ErrorMessage"]));
                    Console.WriteLine("invoice " + invoiceId + " sent to CoverWell: " + client.PatientCoverWell.IsSentByPatientBillId(invoiceId));
                    return 0;
                }
            });
        }

        /// <summary>
        /// The client id and secret that Walnut issued to the suite, kept in SSM under the names of the settings
        /// WalnutClientId and WalnutSecretKey (made once in the SSM stand-in's folder, as the operator stores them).
        /// </summary>
        static void WalnutPlatform(PartnerServices.WalnutService service)
        {
            // Both values are paths of files under the folder below, not the secrets themselves.
            DefaultAppSettings("WalnutClientId=/jaltalio/local/walnut/client-id", "WalnutSecretKey=/jaltalio/local/walnut/secret-key");
            // The app setting wins over the environment variable, and the temporary folder is used
            // only when neither is set.
            var folder = ConfigurationManager.AppSettings["SimpleSystemsManagementFolder"] ?? Environment.GetEnvironmentVariable("SimpleSystemsManagementFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "ssm");
            var values = new List<String>();
            foreach (var setting in new[] { "WalnutClientId", "WalnutSecretKey" })
            {
                // Trimming the leading "/" keeps Path.Combine from treating the path as rooted and
                // dropping the folder, so "/jaltalio/local/walnut/client-id" lands inside it.
                var file = Path.Combine(folder, ConfigurationManager.AppSettings[setting].TrimStart('/'));
                if (!File.Exists(file))
                {
                    // The file is created only when missing, so later runs read the same generated
                    // values.
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // The id gets a "jaltalio-" prefix before a random GUID; the secret is the
                    // GUID alone.
                    File.WriteAllText(file, (setting == "WalnutClientId" ? "jaltalio-" : "") + Guid.NewGuid().ToString("N"));
                }
                // Trim drops the surrounding whitespace and newlines the file may hold.
                values.Add(File.ReadAllText(file).Trim());
            }
            // values follows the array order above: the client id first, then the secret.
            service.Platform(values[0], values[1]);
        }

        /// <summary>
        /// The request context that the web host gives the code (its cache keeps the parameters read from SSM): the
        /// application's folder and virtual path, as the host records them for the app domain, and a request to it.
        /// </summary>
        static void WebHostContext()
        {
            // An existing context is left as it is, so the setup below runs only when there is
            // none.
            if (HttpContext.Current != null) return;
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            // The hosting install folder is taken from the folder of the runtime assembly that
            // defines Object.
            AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(Object).Assembly.Location));
            // A request to the local root, with a response that writes to TextWriter.Null so
            // anything written to it is discarded.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
        }

        /// <summary>A Cherry payment as the practice keeps it, with its invoice payment.</summary>
        static void PrintCherryPayment(DataAccessClient client, String cherryPaymentId)
        {
            // The row is found by Cherry's own payment id, then reread by its local Id for the
            // fields printed.
            var cherry = client.Cherry.GetCherryPaymentByCherryPaymentId(cherryPaymentId);
            if (cherry == null)
            {
                Console.WriteLine("there is no Cherry payment " + cherryPaymentId);
                return;
            }
            var payment = client.Cherry.GetCherryPaymentById(Convert.ToInt32(cherry["Id"]));
            // The invoice payment is the one whose CherryJaltaLioId holds this row's Id.
            var invoicePayment = client.GetDataRow("SELECT PatientBillPaymentId, Amount, PaymentStatus, DeletedUserId FROM PatientBillPayments WHERE CherryJaltaLioId = ?id", new Dictionary<String, Object> { { "?id", Convert.ToInt32(cherry["Id"]) } });
            // An empty CherryPaymentStatus is shown as "requested", and a non-zero DeletedUserId
            // marks the invoice payment as deleted.
            Console.WriteLine("Cherry payment " + cherryPaymentId + " (" + payment["Id"] + "): " + (payment["CherryPaymentStatus"].ToString() == "" ? "requested" : payment["CherryPaymentStatus"]) + "; invoice payment " + invoicePayment["PatientBillPaymentId"] + ": "
                + invoicePayment["Amount"] + " " + invoicePayment["PaymentStatus"] + (Convert.ToInt32(invoicePayment["DeletedUserId"]) != 0 ? " (deleted)" : ""));
            PrintBill(client, Convert.ToInt32(payment["PatientBillId"]));
        }

        /// <summary>A Walnut bill as the practice keeps it, with its invoice payment.</summary>
        static void PrintWalnutBill(DataAccessClient client, Int32 walnutBill)
        {
            // Read straight from walnut.Bills, since the printout needs the link columns to the
            // practice's bill and payment.
            var bill = client.GetDataRow("SELECT Id, WalnutId, AmountDue, BillStatus, JaltaLioPatientBillId, JaltaLioPatientBillPaymentId FROM walnut.Bills WHERE Id = ?id", new Dictionary<String, Object> { { "?id", walnutBill } });
            if (bill == null)
            {
                Console.WriteLine("there is no Walnut bill " + walnutBill);
                return;
            }
            // The payment part is left off when no invoice payment row is found.
            var payment = client.PatientBillPayments.GetById(Convert.ToInt32(bill["JaltaLioPatientBillPaymentId"]));
            Console.WriteLine("Walnut bill " + bill["Id"] + " (Walnut id " + bill["WalnutId"] + "): " + bill["AmountDue"] + " " + bill["BillStatus"] + "; invoice payment " + bill["JaltaLioPatientBillPaymentId"]
                + (payment == null ? "" : ": " + payment["Amount"] + " " + payment["PaymentStatus"] + " (" + payment["Comments"] + ")"));
            PrintBill(client, Convert.ToInt32(bill["JaltaLioPatientBillId"]));
        }

        /// <summary>The card brand of a number, as the card type the practice enters.</summary>
        static String CardType(String number)
        {
            // Only the leading digits are looked at: "4..." is Visa, "5..." MasterCard, "34..." or
            // "37..." American Express, and every other number, e.g. "6011...", falls to Discover.
            if (number.StartsWith("4")) return "Visa";
            if (number.StartsWith("5")) return "MasterCard";
            if (number.StartsWith("34") || number.StartsWith("37")) return "American Express";
            return "Discover";
        }
    }
}

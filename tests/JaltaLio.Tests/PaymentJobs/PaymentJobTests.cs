/*
 * Runs card payments, patient financing, receipts, enrolment and coverage through the billing data
 * access against partner services reached at App.config's URLs. The static constructor gives each
 * service its own state folder and creates a client for it. The tests use these clients to
 * register credentials, board merchants and act as the patient, such as presenting a card or
 * paying a bill. Each test builds a bill for seeded patient 7 with `Bill`, pays or finances it,
 * and checks both the practice database and the services' JSON files. Patient 8 has no e-mail and
 * no address, and serves the refusal cases.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.PaymentJobs
{
    /// <summary>
    /// Card payments and patient financing through the Database back end against the stand-ins of stubs/PartnerServices, as the
    /// example's db-payrix, db-carecredit, db-walnut, db-cherry, db-receipt, db-aspire and db-coverwell jobs join them.
    /// </summary>
    [Collection("service databases")]
    public class PaymentJobTests : PracticeJobTest
    {
        /// <summary>
        /// In these tests the processor approves the first number and declines the second. The
        /// declined number also makes a financing bill payment stay `INCOMPLETE`.
        /// </summary>
        const String Visa = "4111111111111111", Declined = "4000000000000002";

        // The stand-ins of one process, at the addresses of App.config, keeping their state in a folder of their own.
        static readonly String stubs = Path.Combine(Path.GetTempPath(), "t030p-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One client per partner service, shared by all tests in the class. Each test registers
        /// the credentials that its app settings name.
        /// </summary>
        static readonly PartnerServices.PayrixService payrix;
        static readonly PartnerServices.CareCreditService careCredit;
        static readonly PartnerServices.WalnutService walnut;
        static readonly PartnerServices.PaymentsApi paymentsApi;
        static readonly PartnerServices.AspireService aspire;
        static readonly PartnerServices.CoverWellService coverWell;

        static PaymentJobTests()
        {
            // Sets each service's `<Name>Folder` variable before any of the clients below is
            // created.
            foreach (var name in new[] { "PayrixService", "CareCreditService", "WalnutService", "PaymentsApi", "AspireService", "CoverWellService" })
                Environment.SetEnvironmentVariable(name + "Folder", Path.Combine(stubs, name));
            payrix = new PartnerServices.PayrixService(ConfigurationManager.AppSettings["PayrixApiUrl"]);
            careCredit = new PartnerServices.CareCreditService(ConfigurationManager.AppSettings["CareCreditUrl"]);
            walnut = new PartnerServices.WalnutService(ConfigurationManager.AppSettings["WalnutApiUrl"]);
            paymentsApi = new PartnerServices.PaymentsApi(ConfigurationManager.AppSettings["JaltaLioApiUrl"]);
            aspire = new PartnerServices.AspireService(ConfigurationManager.AppSettings["AspireApiUrl"]);
            coverWell = new PartnerServices.CoverWellService(ConfigurationManager.AppSettings["CoverWellApiUrl"]);
        }

        readonly String practice, user;

        /// <summary>
        /// The base is given the `t030p` prefix and the databases the tests use. The seeded
        /// patients go into `t030p_demo`.
        /// </summary>
        public PaymentJobTests() : base("t030p", "membership", "practices", "carecredit", "walnut", "sms")
        {
            // A request of the web host (WebHost), whose cache keeps the Walnut keys read from SSM.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            // The credentials here match what the tests register with the services. The SSM
            // parameter names map to files under `folder/ssm`, which the financing test writes
            // without the leading slash.
            SetAppSettings("CareCreditUserName=t030p", "CareCreditPassword=t030p-secret", "CareCreditPracticeCode=T030P",
                "WalnutClientId=/t030p/walnut/client-id", "WalnutSecretKey=/t030p/walnut/secret-key",
                "AspireClientId=t030p", "AspireClientSecret=t030p-secret", "CoverWellApiKey=t030p-key",
                "TwillioAccountSid=ACt030p", "TwillioAuthToken=token", "TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx",
                "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio", "SimpleSystemsManagementFolder=" + Path.Combine(folder, "ssm"));
            // Text messages are written as JSON files under this folder. The receipt test reads
            // them there.
            Environment.SetEnvironmentVariable("TwilioFolder", Path.Combine(folder, "twilio"));
            // Captured once after login and passed to every billing call as the acting practice
            // and user.
            practice = client.LoggedPracticeMembershipUserName;
            user = client.LoggedUserName;
            // The patient as the front desk keeps her: address, e-mail and cell phone.
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15');" +
                "INSERT INTO PatientPersonalInfo (PatientId, Email, Sex) VALUES (7, 'jane@example.test', 'F');" +
                "INSERT INTO PatientPresentAddress (PatientId, Address, City, State, Zip, Cell) VALUES (7, '1 Main St', 'Springfield', 'IL', '62701', '5555550199');" +
                "INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (8, 'Roe', 'Rick', '1975-05-05');" +
                "INSERT INTO PatientPersonalInfo (PatientId, Email, Sex) VALUES (8, '', 'M'); INSERT INTO PatientPresentAddress (PatientId) VALUES (8);", "t030p_demo");
        }

        /// <summary>
        /// The constructor set `HttpContext.Current`, so it is cleared before base disposal to keep
        /// it from carrying over to other tests.
        /// </summary>
        public override void Dispose()
        {
            HttpContext.Current = null;
            base.Dispose();
        }

        /// <summary>
        /// Creates a procedure at `price`, an immediate-sale bill for the patient and location, and
        /// one charge line of quantity 1 at that price, then refreshes the bill's totals. For
        /// example, `Bill("Facial", 80)` gives a bill with a balance of 80 due.
        /// </summary>
        Int32 Bill(String procedure, Double price, Int32 patientId = 7, Int32 location = 0)
        {
            var procedureId = client.Procedures.Insert(0, procedure, "", true, "", false, false, 0, price, 0, 0, 0, "", false);
            var bill = client.PatientBills.InsertFromBilling(patientId, DateTime.Now, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), location, "");
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedureId, DateTime.Now, DateTime.Now, 1, 0, price, client.LoggedUserId, location, client.LoggedUserId, false, "t030p", "t030p", true);
            client.PatientBills.UpdateTotalPaidById(bill, patientId, BillQuoteFlags.Bill, true, false);
            return bill;
        }

        /// <summary>
        /// The bill's `TotalPaid` column, which reflects payments minus refunds. It reads 50 after
        /// 80 is paid and 30 refunded.
        /// </summary>
        Double Paid(Int32 bill) => Convert.ToDouble(client.PatientBills.GetById(bill)["TotalPaid"]);

        /// <summary>The practice's merchant, boarded by the processor, added and mapped to all providers and locations.</summary>
        String Merchant()
        {
            var merchant = payrix.Board("Demo Practice");
            var practicesAppId = client.Practices.getIdFromPracticesDB();
            // `Add` returns null on success and a message when refused, so adding the same
            // merchant a second time must fail.
            Assert.Null(client.PayrixMerchants.Add(practicesAppId, merchant));
            Assert.Equal("A record with the same merchant id already exists with this practice", client.PayrixMerchants.Add(practicesAppId, merchant));
            client.MerchantsMapping.Insert(Convert.ToInt32(client.PayrixMerchants.GetData(practicesAppId).Tables[0].Rows[0]["Id"]), MerchantsMappingPlatform.Payrix, 0, 0);
            return merchant;
        }

        /// <summary>
        /// Always pays for patient 7. `transaction` stays 0 for card-on-file payments and carries
        /// the terminal's transaction id for card-in-hand payments.
        /// </summary>
        BillingAddInvoicePaymentResponse Pay(Int32 bill, String method, Double amount, Int32 transaction = 0) =>
            client.Billing.AddInvoicePayment(practice, user, bill, 7, method, "", DateTime.Now, amount, 0, "", "", "t030p", "t030p", "t030p", transaction);

        [Fact]
        public void CardOnFilePaysAnInvoiceIsRefundedAndVoided()
        {
            Merchant();
            // Storing the card keeps only its last four digits, `1111`.
            var card = client.Billing.SetPatientCardOnFile(practice, user, 7, "Visa", Visa, "1230", "123", "Jane Doe", "62701", "jane@example.test").PatientCardOnFile;
            Assert.Equal("1111", card.Last4);
            var bill = Bill("Facial", 80);

            var paid = Pay(bill, BillingPaymentMethods.PayrixCardOnFile, 80);
            Assert.Equal(0, paid.Invoice.BalanceDue);
            var payment = client.PatientBillPayments.GetById(paid.Payment.Id);
            // The payment is tied to the processor transaction that performed the sale.
            Assert.Equal("CreatePayment", client.PayrixTransactions.GetById(Convert.ToInt32(payment["PayrixTransactionId"]))["RequestType"]);

            var refundMethod = client.PaymentMethods.GetIdByLabel("SecurePayNOW", "SecurePayNOW", true, false, false);
            // Refunds 30 of the 80 paid, so the payment records `RefundAmount` 30 and the bill's
            // paid total drops to 50.
            client.Billing.AddRefund(practice, user, paid.Payment.Id, DateTime.Now, refundMethod, 30, "", new List<BillingRefundItem>(), "t030p", "t030p", "t030p");
            Assert.Equal(30, Convert.ToDouble(client.PatientBillPayments.GetById(paid.Payment.Id)["RefundAmount"]));
            Assert.Equal(50, Paid(bill));

            // Voids the 50 still left on the sale. The void transaction is recorded on the
            // payment, so a further void of 1 finds nothing left and fails.
            var voided = client.Payrix.CreateVoid(paid.Payment.Id, 50);
            Assert.True(Convert.ToBoolean(voided["Result"]));
            Assert.Equal(Convert.ToInt32(voided["payrixTransactionId"]), Convert.ToInt32(client.PatientBillPayments.GetById(paid.Payment.Id)["PayrixVoidTransactionId"]));
            // Nothing is left of the sale to void.
            Assert.False(Convert.ToBoolean(client.Payrix.CreateVoid(paid.Payment.Id, 1)["Result"]));
        }

        [Fact]
        public void CardInHandIsPaidOnTheTerminalAndVoided()
        {
            // The boarded merchant has exactly one terminal.
            var terminal = payrix.Terminals(Merchant()).Single();
            var bill = Bill("Peel", 50);
            var transaction = client.Billing.RequestPayrixCardInHandPayment(practice, user, bill, 7, terminal, 50).Response.PayrixTransactionId;
            // The request stays `InProgress` until a card is presented at the terminal. After
            // that, the status reports the approved amount, which is then recorded as the payment.
            Assert.Equal(BillingPayrixCardInHandPaymentStatus.Value.InProgress, client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response.Status);

            payrix.PresentCard(terminal, Visa);
            var status = client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, transaction).Response;
            Assert.Equal(BillingPayrixCardInHandPaymentStatus.Value.Success, status.Status);
            Assert.Equal(50, status.Approved);
            var paid = Pay(bill, BillingPaymentMethods.PayrixCardInHand, status.Approved, transaction);
            Assert.Equal(0, paid.Invoice.BalanceDue);
            Assert.True(Convert.ToBoolean(client.Payrix.CreateTerminalVoid(paid.Payment.Id, 50)["Result"]));

            // A declined card at the terminal.
            var second = client.Billing.RequestPayrixCardInHandPayment(practice, user, Bill("Peel", 50), 7, terminal, 50).Response.PayrixTransactionId;
            payrix.PresentCard(terminal, Declined);
            Assert.Equal(BillingPayrixCardInHandPaymentStatus.Value.Denied, client.Billing.GetPayrixCardInHandPaymentStatus(practice, user, second).Response.Status);
        }

        [Fact]
        public void CardPaymentsAreRefusedWithTheCodesMessages()
        {
            var bill = Bill("Facial", 40);
            // The checks fail in a fixed order: first a missing card on file, then a missing
            // merchant mapping, and only then the processor's decline. The decline message carries
            // the processor's text, and nothing is recorded as paid.
            Assert.Equal("Payrix card on file not found", Assert.Throws<Exception>(() => Pay(bill, BillingPaymentMethods.PayrixCardOnFile, 40)).Message);
            client.Billing.SetPatientCardOnFile(practice, user, 7, "Visa", Declined, "1230", "123", "Jane Doe", "62701", "jane@example.test");
            Assert.Equal("Payrix merchant mapping not found", Assert.Throws<Exception>(() => Pay(bill, BillingPaymentMethods.PayrixCardOnFile, 40)).Message);
            Merchant();
            Assert.Equal("Payrix card on file payment error: Transaction declined", Assert.Throws<Exception>(() => Pay(bill, BillingPaymentMethods.PayrixCardOnFile, 40)).Message);
            Assert.Equal(0, Paid(bill));
            // An invalid number is refused while the card is being stored, with the processor's
            // exception, before any payment is attempted.
            Assert.Equal("Invalid card number", Assert.Throws<PayrixException>(() => client.Billing.SetPatientCardOnFile(practice, user, 7, "Visa", "4111111111111112", "1230", "123", "Jane Doe", "62701", "")).Message);
        }

        [Fact]
        public void CareCreditApplicationIsPrefilledAndPulledBack()
        {
            // Registers the credentials that the app settings give, then enables the feature and
            // maps the service's merchant number.
            careCredit.Partner("t030p", "t030p-secret");
            client.CareCredit.UpdateEnable(true);
            var service = client.CareCredit.InsertService("6019170000001234");
            client.MerchantsMapping.Insert(service, MerchantsMappingPlatform.CareCredit, 0, 0);

            // Patient 7, amount `1500`, no estimated fee. The returned prefill reference id is
            // then used to pull back the application, whose answer carries the patient's first
            // name and the merchant number.
            var data = client.CareCredit.GetDataForPullback(7, 0, "APPLY", "Cosmetic", "1500", "", null, 0).Tables["DataForPullback"].Rows[0];
            Assert.Contains("tms/home?code=\"", Convert.ToString(data["strCareCreditHomeUrl"]));
            var answer = client.CareCredit.GetPullbackResponse(Convert.ToString(data["strPrefillReferenceId"]), 7).Tables["PullbackResponse"].Rows[0];
            Assert.Equal("Jane", answer["clientFName"]);
            Assert.Equal("6019170000001234", answer["merchantNumber"]);
            // An estimated fee reaches CareCredit as it was given.
            var withFee = client.CareCredit.GetDataForPullback(7, 0, "APPLY", "Cosmetic", "1500", "", 10.05, 0).Tables["DataForPullback"].Rows[0];
            // The service stores each prefill as JSON named by its reference id, so the fee can be
            // checked there as sent, 10.05.
            Assert.Equal(10.05, (Double)JObject.Parse(File.ReadAllText(Path.Combine(careCredit.Folder, "prefills", withFee["strPrefillReferenceId"] + ".json")))["estimatedFeeAmount"]);

            // Patient 8 has an address row with no fields in it, so prefill is refused.
            Assert.Equal("Address is missing", Assert.Throws<Exception>(() => client.CareCredit.GetDataForPullback(8, 0, "APPLY", "Cosmetic", "1500", "", null, 0)).Message);
        }

        [Fact]
        public void WalnutBillIsPaidRefundedOrCancelled()
        {
            // The platform's keys in SSM, the practice's Walnut account and location.
            foreach (var (name, value) in new[] { ("t030p/walnut/client-id", "t030p-client"), ("t030p/walnut/secret-key", "t030p-secret") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, "ssm", name)));
                File.WriteAllText(Path.Combine(folder, "ssm", name), value);
            }
            // The platform credentials match the SSM files just written. The signed-up account is
            // connected and its single location is mapped to the new facility.
            walnut.Platform("t030p-client", "t030p-secret");
            client.Walnut.Connect(walnut.SignUp("Demo Practice", "Main Street"));
            var location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            client.Walnut.UpdateFacility(Convert.ToInt32(client.Walnut.GetLocations().Rows[0]["Id"]), location);

            // Local helpers: the financing bill row for a practice bill, and the status of the
            // invoice payment linked to it.
            DataRow WalnutBill(Int32 bill) => client.GetDataRow("SELECT Id, WalnutId, BillStatus, JaltaLioPatientBillPaymentId FROM walnut.Bills WHERE JaltaLioPatientBillId = ?bill", new Dictionary<String, Object> { { "?bill", bill } });
            String PaymentStatus(DataRow walnutBill) => Convert.ToString(client.PatientBillPayments.GetById(Convert.ToInt32(walnutBill["JaltaLioPatientBillPaymentId"]))["PaymentStatus"]);

            var paidBill = Bill("Filler", 1000, 7, location);
            // Adding the bill creates a pending invoice payment. While it is pending, the account
            // cannot be disconnected.
            Assert.False(Convert.ToBoolean(client.Walnut.AddBill(paidBill, "t030p", "t030p", "t030p").Tables["Result"].Rows[0]["PendingError"]));
            var first = WalnutBill(paidBill);
            Assert.Equal("Pending", PaymentStatus(first));
            Assert.Equal("Your Walnut account cannot be disconnected because there are pending Walnut payments.", client.Walnut.Disconnect().Tables["Result"].Rows[0]["ErrorMessage"]);

            // The patient's first attempt with the declined card leaves the bill `INCOMPLETE`, and
            // the second attempt completes it. `CheckBillStatusById` pulls that status in as
            // `Complete`.
            Assert.Equal("INCOMPLETE", walnut.PatientPays(Convert.ToString(first["WalnutId"]), Declined));
            Assert.Equal("COMPLETED", walnut.PatientPays(Convert.ToString(first["WalnutId"]), Visa));
            client.Walnut.CheckBillStatusById(Convert.ToInt32(first["Id"]));
            Assert.Equal("Complete", PaymentStatus(first));
            // Refunding 300 of 1000 makes the bill `PARTIALLY_REFUNDED`, after which it can no
            // longer be cancelled.
            Assert.True(Convert.ToBoolean(client.Walnut.RefundBill(Convert.ToInt32(first["Id"]), 300, "Changed").Tables["Result"].Rows[0]["Success"]));
            Assert.Equal("PARTIALLY_REFUNDED", WalnutBill(paidBill)["BillStatus"]);
            Assert.Equal("Payment partially refunded.", client.Walnut.CancelBill(Convert.ToInt32(first["Id"])).Tables["Result"].Rows[0]["ErrorMessage"]);

            var cancelledBill = Bill("Filler", 1200, 7, location);
            client.Walnut.AddBill(cancelledBill, "t030p", "t030p", "t030p");
            var second = WalnutBill(cancelledBill);
            // A bill cancelled before payment marks its payment `Request Cancelled` and adds
            // nothing to the paid total. A second cancel is refused, and a refund throws.
            Assert.True(Convert.ToBoolean(client.Walnut.CancelBill(Convert.ToInt32(second["Id"])).Tables["Result"].Rows[0]["Success"]));
            Assert.Equal("Request Cancelled", PaymentStatus(second));
            Assert.Equal(0, Paid(cancelledBill));
            Assert.Equal("Payment already cancelled.", client.Walnut.CancelBill(Convert.ToInt32(second["Id"])).Tables["Result"].Rows[0]["ErrorMessage"]);
            Assert.Throws<WalnutException>(() => client.Walnut.RefundBill(Convert.ToInt32(second["Id"]), 100, "Changed"));

            // With no pending payments left, disconnecting succeeds and removes the connection.
            Assert.True(Convert.ToBoolean(client.Walnut.Disconnect().Tables["Result"].Rows[0]["Success"]));
            Assert.Null(client.Walnut.Get());
        }

        /// <summary>A bill paid through Cherry, as the web host records it: the practice's Cherry connection, the patient, the Cherry payment and the invoice payment.</summary>
        Int32 CherryBill(String cherryPaymentId, Double price)
        {
            // `GetCherryApikeyIdByApiKey` returns 0 or less when the key is missing. The first
            // call creates the key, the practice links and the patient, and later calls reuse
            // them.
            var key = client.Cherry.GetCherryApikeyIdByApiKey("cherry-t030p");
            if (key <= 0)
            {
                key = client.Cherry.InsertCherryApikey("cherry-t030p");
                client.Cherry.InsertCherryJaltaLioPractice(key, client.LoggedPracticeId, client.LoggedUserId);
                client.Cherry.InsertCherryPractice(key, "1", "Demo", "", client.LoggedPracticeId, client.LoggedUserId);
                client.Cherry.InsertCherryPatient(7, "", "5555550199", "PENDING", 0, "PENDING", DateTime.Today, client.LoggedUserId);
            }
            var bill = Bill("Botox", price);
            // The payment row keeps the external payment id that events name. The invoice payment
            // is created as `Processing` and linked to it.
            var payment = client.Cherry.InsertCherryPayment(key, client.LoggedPracticeId, 1, 1, 7, bill, 0, 0, price, "Payment Creation Request Accepted", cherryPaymentId, client.LoggedUserId);
            client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), client.PaymentMethods.GetIdOrCreateByLabel("Cherry", "Cherry", false), "Cherry", price,
                "", 0, 0, 0, 0, 0, 0, "", "", "", 0, 0, null, "t030p", false, false, false, null, false, "t030p", "t030p", false, 0, null, "", payment, "Processing");
            return bill;
        }

        /// <summary>
        /// The event's amount is always 300, whatever the bill. The test checks that the approved
        /// bill's paid total is its own 500.
        /// </summary>
        static String CherryEvent(String name, String paymentId, String status) => new JObject
        {
            ["event"] = name,
            ["data"] = new JObject { ["patient"] = new JObject { ["id"] = "PT-1", ["phone"] = "5555550199", ["payment"] = new JObject { ["id"] = paymentId, ["dateCreated"] = "2026-12-13T17:58:00Z", ["amount"] = 300, ["status"] = status, ["statusDate"] = "2026-12-13T18:02:00Z", ["cherryContractId"] = "CT-1" } } }
        }.ToString();

        DataRow CherryEventRow(Int32 id) => client.GetDataRow("SELECT Processed, Error, ErrorMessage FROM {PracticesPrefix}CherryEvents WHERE Id = ?id", new Dictionary<String, Object> { { "?id", id } });

        [Fact]
        public void CherryEventsUpdateThePaymentOfTheBill()
        {
            var approved = CherryBill("PAY-1", 500);
            var failed = CherryBill("PAY-2", 300);
            // Three events: a success, a failure, and a success for a payment id that no practice
            // has.
            var events = new[] { client.CherryEvents.Insert(CherryEvent("payment_successful", "PAY-1", "SUCCESS")), client.CherryEvents.Insert(CherryEvent("payment_failed", "PAY-2", "FAIL")),
                client.CherryEvents.Insert(CherryEvent("payment_successful", "PAY-9", "SUCCESS")) };
            // Both processing steps are called, `Process` and then `ProcessPractice`.
            client.CherryEvents.Process();
            client.CherryEvents.ProcessPractice();

            Assert.Equal("Approved", client.GetValue<String>("SELECT PaymentStatus FROM PatientBillPayments WHERE PatientBillId = ?bill", new Dictionary<String, Object> { { "?bill", approved } }));
            Assert.Equal(500, Paid(approved));
            Assert.Equal(0, Paid(failed));
            // Payment row 1 is `PAY-1`, the first one inserted in this test.
            Assert.Equal("SUCCESS", client.Cherry.GetCherryPaymentById(1)["CherryPaymentStatus"]);
            // A failed payment is still processed without error and leaves nothing paid. The
            // unknown id is recorded as an error on its event row.
            Assert.True(Convert.ToBoolean(CherryEventRow(events[1])["Processed"]) && !Convert.ToBoolean(CherryEventRow(events[1])["Error"]));
            Assert.Equal("Cherry payment with id PAY-9 not found or not associated to a practice.", CherryEventRow(events[2])["ErrorMessage"]);
        }

        [Fact]
        public void ReceiptIsTextedToThePatient()
        {
            // Texts are dated in the practice's time zone, which the database server must know by name as well.
            using (var connection = new MySqlConnection(Database.ConnectionString("mysql")))
            {
                connection.Open();
                // MySQL's time zone tables may lack `UTC`. If so, a zone with a zero offset and no
                // leap seconds is added under that name, so the practice's zone can be resolved by
                // name.
                if (Convert.ToInt32(new MySqlCommand("SELECT COUNT(*) FROM time_zone_name WHERE Name = 'UTC'", connection).ExecuteScalar()) == 0)
                    new MySqlScript(connection, "INSERT INTO time_zone (Use_leap_seconds) VALUES ('N'); SET @id = LAST_INSERT_ID(); INSERT INTO time_zone_name (Name, Time_zone_id) VALUES ('UTC', @id); " +
                        "INSERT INTO time_zone_transition_type (Time_zone_id, Transition_type_id, `Offset`, Is_DST, Abbreviation) VALUES (@id, 0, 0, 0, 'UTC');").Execute();
            }
            Database.Run("UPDATE Practices SET TimeZone = 'UTC'; ", "t030p_practices");
            // Reloads the practice after its time zone changes, before the SMS settings are
            // written.
            client.ChangeTo("demo");
            client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, client.LoggedPracticeName, practice, "+15555550100", false, (int)SmsMessagesInterfaceType.Twilio, "+15555550100", "+15555550100", client.Sms.GetGlobalConfigurationMessagePageLimitMaximum(), user);
            var bill = Bill("Facial", 50);

            // A second request for the same bill and patient returns the same token.
            var token = client.Billing.GetReceiptToken(practice, user, bill, 7).ReceiptToken.Token;
            Assert.Equal(token, client.Billing.GetReceiptToken(practice, user, bill, 7).ReceiptToken.Token);
            // `[PracticeDisplayName]` in the text is replaced with the practice's name, as the
            // message found in the text folder shows.
            client.Billing.SendReceiptByText(practice, user, bill, 7, "5555550199", true, "Receipt", "Your receipt from [PracticeDisplayName]: " + token, "Receipt " + token);
            var communication = client.PatientCommunications.GetByPatientForMessageListBox(7).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Contains("Receipt " + token, String.Join("|", communication.ItemArray));
            var sent = Directory.GetFiles(Path.Combine(folder, "twilio"), "*.json", SearchOption.AllDirectories).Select(File.ReadAllText).Single();
            Assert.Contains("Your receipt from Demo Practice: " + token, sent);

            // Patient 8 does not own the bill, so no token is issued.
            Assert.Equal("Invoice does not belong to patient", Assert.Throws<Exception>(() => client.Billing.GetReceiptToken(practice, user, bill, 8)).Message);
        }

        [Fact]
        public void PatientIsEnrolledInAspireOnce()
        {
            // Registers the client credentials that the app settings give.
            aspire.Client("t030p", "t030p-secret");
            var enrolled = client.PatientAspire.Enroll(7).Tables["PatientAspire"].Rows[0];
            Assert.True(Convert.ToBoolean(enrolled["Enrolled"]));
            // A second enrolment finds the participant and does not register it again.
            client.PatientAspire.Enroll(7);
            // The service keys participants by e-mail. Exactly one entry after two enrolments
            // shows that the second found the existing participant.
            Assert.Single(JObject.Parse(File.ReadAllText(Path.Combine(stubs, "AspireService", "participants.json"))).Properties().Where(p => p.Name == "jane@example.test"));
            Assert.Equal("The patient does not have email", Assert.Throws<Exception>(() => client.PatientAspire.Enroll(8)).Message);
        }

        [Fact]
        public void InvoiceCoverageIsSentToCoverWellAndLogged()
        {
            // Registers the app settings' key for this practice. The coverage product must exist
            // before data is sent.
            coverWell.Key("t030p-key", practice);
            client.Products.Insert(0, 0, 0, CoverWellInterface.CoverWellProductName, "", false, false, false, false, 0, 0, 0, "", "", false, 0, false, 0, 0, 0, "",
                0, 1, "", 1, 0, "", false, false, client.LoggedUserId, new List<Tuple<Int32, Boolean>>(), new List<Tuple<Int32, Double, Double, Double>>(), "t030p", "t030p");
            var bill = Bill("Botox", 400);
            client.PatientCoverWell.SendData(bill, "InitialPay");
            Assert.True(client.PatientCoverWell.IsSentByPatientBillId(bill));

            var other = Bill("Botox", 400, 8);
            // Sent with a different key, the bill is not marked as sent and the service's refusal
            // is logged on its row.
            client.PatientCoverWell.SendData(other, "InitialPay", "wrong-key");
            Assert.False(client.PatientCoverWell.IsSentByPatientBillId(other));
            Assert.Equal("Forbidden: invalid API key", client.GetValue<String>("SELECT ErrorMessage FROM PatientBillCoverWell WHERE PatientBillId = ?bill", new Dictionary<String, Object> { { "?bill", other } }));
        }

        [Fact]
        public void CoverageOfABillWithoutInvoiceRowIsStillSentAndLogged()
        {
            coverWell.Key("t030p-key", practice);
            client.Products.Insert(0, 0, 0, CoverWellInterface.CoverWellProductName, "", false, false, false, false, 0, 0, 0, "", "", false, 0, false, 0, 0, 0, "",
                0, 1, "", 1, 0, "", false, false, client.LoggedUserId, new List<Tuple<Int32, Boolean>>(), new List<Tuple<Int32, Double, Double, Double>>(), "t030p", "t030p");
            // Bill 999 has no invoice or patient data. The send is still made, and its failure is
            // logged against that id.
            client.PatientCoverWell.SendData(999, "InitialPay");

            Assert.Equal("Success: False, Error: missing Invoice_Id, patient name, e-mail or phone",
                client.GetValue<String>("SELECT ErrorMessage FROM PatientBillCoverWell WHERE PatientBillId = ?bill", new Dictionary<String, Object> { { "?bill", 999 } }));
        }
    }
}

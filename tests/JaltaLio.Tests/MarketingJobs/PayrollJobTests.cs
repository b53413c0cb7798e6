/*
 * These tests exercise time clock pay, user commissions and their sliding scales, service
 * commissions through TeamManagement, gratuity assignment, and the catalog reports commissions.sql
 * and payroll.sql. Each test builds its own rows through the client, starting from the location
 * and the nurse user made in the constructor. Report reads a SQL file from the source tree, and
 * RunReport stores it as a catalog report's SQL and runs it over yesterday and today. Invoice
 * makes a locked, fully paid invoice that other tests use as sales and tips.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.TeamManagement;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.MarketingJobs
{
    /// <summary>
    /// The time clock, commission and gratuity jobs (db-timeclock, db-commission, db-gratuity) and the report catalog
    /// (db-report-catalog) running the commission and payroll reports that ship in JaltaLio.DataAccess.Database's sql/reports.
    /// </summary>
    [Collection("service databases")]
    public class PayrollJobTests : PracticeJobTest
    {
        /// <summary>
        /// These are set in the constructor, so each test gets its own location and nurse ids.
        /// </summary>
        readonly int location, nurse;

        public PayrollJobTests() : base("t028p", "membership")
        {
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, true, "", "", "", "", "", "", "", "", "");
            nurse = client.Users.Insert("nurse", "N#1", "");
        }

        /// <summary>
        /// CallerFilePath is this source file's path at compile time. Three ".." steps go from the
        /// MarketingJobs folder up past tests, so the SQL is read from the repository's
        /// JaltaLio.DataAccess.Database/sql/reports folder, which must exist where the tests run.
        /// </summary>
        static String Report(String name, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "JaltaLio.DataAccess.Database", "sql", "reports", name));

        /// <summary>A catalog report with its SQL kept in storage, run over yesterday and today.</summary>
        DataTable RunReport(String name, int type, int subType, String sql, Dictionary<String, Object> filters)
        {
            // The report row is created first because the storage id for its SQL is looked up from
            // the report id.
            var report = client.Reports35.Insert(name, type, subType, "", "", "en-US", false);
            client.Storage.Upload(client.Reports35.GetReportSqlStorageIdById(report), Encoding.ASCII.GetBytes(sql));
            // Only the first table of the result is returned, and the filters go through to
            // GetData unchanged.
            return client.Reports.GetData(report, DateTime.Today.AddDays(-1), DateTime.Today, DateTime.Now, filters).Tables[0];
        }

        /// <summary>
        /// The provider is tied to the given user id, and gratuity shares are assigned to this
        /// provider id.
        /// </summary>
        int Provider(String name, int user) => client.Providers.Insert(name, "", name, "", "", "", "", "", "", "", "", "", "", "", "", false, user, 0, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");

        /// <summary>A locked invoice of one procedure that the user provided and admin sold, paid with the gratuity given.</summary>
        int Invoice(int patient, double price, int incomeUser, double gratuity)
        {
            var procedure = client.Procedures.Insert(0, "Massage", "", true, "", false, false, 0, price, 0, 0, 0, "", false);
            var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, 0, 0, "", "", 0);
            // One unit at the full price is charged, with incomeUser as the user the line is
            // credited to.
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, incomeUser, 0, 1, false, "pc", "user", true);
            // The payment covers the whole price in cash and carries the gratuity amount.
            client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), client.PaymentMethods.GetIdOrCreateByLabel("Cash", "Cash", false),
                price, "", 0, 0, 0, 0, 0, 0, "", "", "", gratuity, "", 0, "", 0);
            client.PatientBills.LockInvoiceProcess(patient, bill, 0, DateTime.Now, false, "pc", "user", false);
            return bill;
        }

        [Fact]
        public void ClockOutPaysTheWorkedTimeAtTheLocationsRate()
        {
            client.TimeClockPayRates.UpdateUserPayPerHour(nurse, 20, location);
            // The second rate replaces the first, since the expected payrate below is 22.00, not
            // 20.00.
            client.TimeClockPayRates.UpdateUserPayPerHour(nurse, 22, location);
            var session = client.TimeClockSesions.InsertInfo(location, nurse, "pc");
            Assert.True(client.TimeClockSesions.GetUserLastSessionStillOpenOnSystem(nurse, "pc"));
            // The update has no WHERE clause, so it backdates every session in that database; only
            // the one just opened exists.
            Database.Run("UPDATE TimeClockSesions SET StartTime = NOW() - INTERVAL 90 MINUTE", "t028p_demo");
            // Closing the session gives 90 minutes, which is 1.50 hours, and 1.50 × 22 = 33.00
            // pay.
            client.TimeClockSesions.UpdateStopTimeAndWorkedTime(session);

            Assert.False(client.TimeClockSesions.GetUserLastSessionStillOpenOnSystem(nurse, "pc"));
            var row = client.TimeClockSesions.GetForListView(0, 0, false, DateTime.Today.AddDays(-1), DateTime.Today).Tables[0].Rows.Cast<DataRow>().Single();
            // The list view returns these values as strings with two decimals.
            Assert.Equal(new object[] { "nurse", "Main Office", "1.50", "22.00", "33.00" }, new[] { row["name"], row["FacilityName"], row["workedHours"], row["payrate"], row["totalPay"] });
        }

        [Fact]
        public void CommissionKeepsItsSlidingScale()
        {
            var type = client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommissionType, "Provider");
            var commission = client.UserCommissions.Insert(nurse, type, true, true, true, true, 1, 2, 5, DateTime.Today, false, new DateTime(1900, 1, 1), false, new List<int>(), new List<int>(), new List<int>(), new List<int>());
            // The bands are inserted high one first, yet the lookup below lists them in ascending
            // order of their start.
            client.UserCommissionSliding.Insert(commission, 8, 100, 100000);
            client.UserCommissionSliding.Insert(commission, 5, 0, 100);

            // The commission is read back as the first row of Get(), which is the only commission
            // this test inserts.
            Assert.Equal(new object[] { nurse, type, 2 }, new[] { client.UserCommissions.Get().Tables[0].Rows[0]["UserId"], client.UserCommissions.Get().Tables[0].Rows[0]["CommissionTypeId"], client.UserCommissions.Get().Tables[0].Rows[0]["Calc"] });
            Assert.Equal(new[] { "0-100 5", "100-100000 8" }, client.UserCommissionSliding.GetByUserCommissionId(commission).Tables[0].Rows.Cast<DataRow>()
                .Select(r => Convert.ToDouble(r["SlidingStart"]) + "-" + Convert.ToDouble(r["SlidingEnd"]) + " " + Convert.ToDouble(r["Percent"])));
        }

        /// <summary>
        /// A null costType is passed as is; the tests below expect it to be listed as Gross.
        /// </summary>
        void Commission(String type, String costType, double percentage, params int[] procedures) => client.TeamManagement.InsertCommission(new InsertCommissionInputDto
            { UserId = nurse, Category = "Services", CommissionType = type, CostType = costType, Percentage = percentage, Procedures = procedures.ToList() });

        /// <summary>
        /// Each item becomes "name cost seller% provider%", and a side with no commission leaves an
        /// empty slot, for example "Peel Gross 5 " with a trailing space.
        /// </summary>
        IEnumerable<String> Services() => client.TeamManagement.GetCommission(new GetCommissionInputDto { UserId = nurse, Category = "Services" }).Categories
            .SelectMany(c => c.Items).Select(i => i.Name + " " + i.CostType + " " + i.Seller?.Percentage + " " + i.Provider?.Percentage);

        /// <summary>
        /// Every procedure made here is priced at 50.
        /// </summary>
        int Procedure(String name) => client.Procedures.Insert(0, name, "", true, "", false, false, 0, 50, 0, 0, 0, "", false);

        [Fact]
        public void CommissionsOfServicesListOnlyTheServicesTheyCover()
        {
            Commission("Seller", null, 5, Procedure("Facial"));

            // Only the one procedure named in the commission is listed, not every service.
            Assert.Equal(new[] { "Facial Gross 5 " }, Services());
        }

        [Fact]
        public void NewSellerCommissionLeavesTheProvidersItemsOutOfTheOldSellerRule()
        {
            int facial = Procedure("Facial"), peel = Procedure("Peel"), wax = Procedure("Wax");
            Commission("Seller", null, 5, peel);
            Commission("Provider", null, 10, facial, wax);
            // The new seller rule takes Facial away from the 5% seller rule, which keeps only
            // Peel; the provider rule's 10% on Facial and Wax is untouched.
            Commission("Seller", null, 7, facial);

            Assert.Equal(new[] { "Facial Gross 7 10", "Peel Gross 5 ", "Wax Gross  10" }, Services());
        }

        [Fact]
        public void CommissionOfTheOtherTypeKeepsItsItemsWhenItsCostBasisChanges()
        {
            int facial = Procedure("Facial"), peel = Procedure("Peel"), wax = Procedure("Wax");
            Commission("Seller", "Gross", 5, facial);
            Commission("Provider", "Gross", 10, peel);
            // After the Net seller rule, the provider rule still holds Peel but is listed with a
            // Net basis, while the first seller rule stays Gross on Facial.
            Commission("Seller", "Net", 7, wax);

            Assert.Equal(new[] { "Facial Gross 5 ", "Peel Net  10", "Wax Net 7 " }, Services());
        }

        [Fact]
        public void GratuityIsSharedOnlyAsPaid()
        {
            var patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            int admin = Provider("admin", 1), other = Provider("nurse", nurse);
            // The invoice is 80 with 20 of gratuity, so any shares must add up to 20.
            var bill = Invoice(patient, 80, nurse, 20);
            // The local function returns the thrown exception so that each case can check its
            // message.
            Exception Refused(int onPatient, params BillingProvidersGratuity[] shares) =>
                Assert.Throws<Exception>(() => client.Billing.AssignInvoiceGratuity("demo", "admin", bill, onPatient, shares.ToList()));

            // A 15 share against a 20 gratuity is refused for the mismatch.
            Assert.Equal("Previously allocated gratuity does not match with the total gratuity", Refused(patient, new BillingProvidersGratuity { ProviderId = admin, Gratuity = 15 }).Message);
            // patient + 1 is not the invoice's patient.
            Assert.Equal("Invoice does not belong to patient", Refused(patient + 1, new BillingProvidersGratuity { ProviderId = admin, Gratuity = 20 }).Message);
            Assert.Equal("All provider ids must be greater than 0", Refused(patient, new BillingProvidersGratuity { ProviderId = 0, Gratuity = 20 }).Message);

            // Shares of 12 and 8 match the 20 total and are stored one row per provider.
            client.Billing.AssignInvoiceGratuity("demo", "admin", bill, patient, new List<BillingProvidersGratuity> { new BillingProvidersGratuity { ProviderId = admin, Gratuity = 12 }, new BillingProvidersGratuity { ProviderId = other, Gratuity = 8 } });
            Assert.Equal(new[] { "admin 12", "nurse 8" }, client.PatientBillPaymentGratuity.GetByPatientBillId(bill).Tables[0].Rows.Cast<DataRow>().Select(r => r["Provider"] + " " + Convert.ToDouble(r["TotalGratuity"])));
        }

        [Fact]
        public void CommissionReportOfTheCatalogPaysBySellerScaleAndTips()
        {
            int seller = client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommissionType, "Seller"),
                provider = client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommissionType, "Provider");
            // User 1 gets a seller commission, and the report pays it 10% of the 80 sale, which is
            // 8.
            client.UserCommissions.Insert(1, seller, true, true, true, true, 1, 1, 10, DateTime.Today, false, new DateTime(1900, 1, 1), false, new List<int>(), new List<int>(), new List<int>(), new List<int>());
            // The nurse's provider commission uses Calc 2 with a zero base percent and the 5% and
            // 8% bands added after it.
            var scale = client.UserCommissions.Insert(nurse, provider, true, true, true, true, 1, 2, 0, DateTime.Today, false, new DateTime(1900, 1, 1), false, new List<int>(), new List<int>(), new List<int>(), new List<int>());
            client.UserCommissionSliding.Insert(scale, 5, 0, 100);
            client.UserCommissionSliding.Insert(scale, 8, 100, 100000);
            var patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            var tipped = Provider("nurse", nurse);
            var first = Invoice(patient, 80, nurse, 10);
            // The whole 10 tip goes to the provider tied to the nurse and shows up as the report's
            // Tip row.
            client.Billing.AssignInvoiceGratuity("demo", "admin", first, patient, new List<BillingProvidersGratuity> { new BillingProvidersGratuity { ProviderId = tipped, Gratuity = 10 } });

            // 80 sold is on the first step of the nurse's scale (5%); with another 80 the period's 160 is on the second (8%).
            var rows = RunReport("Commissions", 8, 25, Report("commissions.sql"), new Dictionary<String, Object>()).Rows.Cast<DataRow>()
                .Select(r => r["CommissionType"] + " " + Convert.ToDouble(r["Amount"]) + " " + Convert.ToDouble(r["Commission"])).ToList();
            // Seller pays 10% of 80 = 8, Provider pays 5% of 80 = 4 on the first band, and Tip
            // pays the full 10.
            Assert.Equal(new[] { "Seller 80 8", "Provider 80 4", "Tip 10 10" }, rows);
            Invoice(patient, 80, nurse, 0);
            // The filters keep only the nurse's Provider rows.
            var table = RunReport("Commissions of the nurse", 8, 25, Report("commissions.sql"), new Dictionary<String, Object> { { "IncomeUserId", nurse }, { "CommissionTypes", "Provider" } });
            // With 160 sold in the period, the 8% band applies to both sales, so each 80 pays 6.4.
            Assert.Equal(new[] { 6.4, 6.4 }, table.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["Commission"])));
        }

        [Fact]
        public void PayrollReportOfTheCatalogSumsTheClosedSessions()
        {
            client.TimeClockPayRates.UpdateUserPayPerHour(nurse, 20, location);
            foreach (var minutes in new[] { 60, 30 })
            {
                var session = client.TimeClockSesions.InsertInfo(location, nurse, "pc");
                // Unlike the test above, the WHERE clause backdates only this session, so the two
                // sessions get 60 and 30 minutes.
                Database.Run("UPDATE TimeClockSesions SET StartTime = NOW() - INTERVAL " + minutes + " MINUTE WHERE TimeClockSesionId = " + session, "t028p_demo");
                client.TimeClockSesions.UpdateStopTimeAndWorkedTime(session);
            }
            // User 1's session is left open, and the asserts below show that open sessions are not
            // counted.
            client.TimeClockSesions.InsertInfo(location, 1, "pc");

            var row = RunReport("Payroll", 3, 8, Report("payroll.sql"), new Dictionary<String, Object> { { "DateRange", true } }).Rows.Cast<DataRow>().Single();
            // Two closed sessions give 1.5 hours, and 1.5 × 20 = 30 pay.
            Assert.Equal(new object[] { "nurse", "Main Office", 2L, 1.5, 30.0 }, new object[] { row["Employee"], row["Location"], Convert.ToInt64(row["Sessions"]), Convert.ToDouble(row["Hours"]), Convert.ToDouble(row["Pay"]) });
            // User 1 has only the open session, so filtering on that user returns no rows.
            Assert.Empty(RunReport("Payroll of admin", 3, 8, Report("payroll.sql"), new Dictionary<String, Object> { { "UserIds", "1" } }).Rows);
        }
    }
}

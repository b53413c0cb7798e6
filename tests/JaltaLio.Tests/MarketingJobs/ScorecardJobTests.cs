/*
 * These tests build a patient and a location in the constructor, then add appointments of a
 * treatment plan, a partly paid cash invoice and a locked insurance invoice. They read the results
 * back from GetPracticeScoreCards, the insurance charge amount and the conversion counts, all over
 * yesterday and today. The scorecards come back as several tables, and Row picks one row of a
 * table by its Concept. The conversion counts are read only after their cache and temporary tables
 * are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.MarketingJobs
{
    /// <summary>
    /// The scorecards of db-scorecards over yesterday and today: a consult and a surgery of one pathway, booked and checked in, an
    /// invoice partly paid and an insurance invoice, both locked; the practice scorecards and the conversion counts that
    /// have SQL. Booking reads the practice's roles in the membership database.
    /// </summary>
    [Collection("service databases")]
    public class ScorecardJobTests : PracticeJobTest
    {
        readonly int patient, location;

        public ScorecardJobTests() : base("t028s", "membership")
        {
            // The practice time zone is set before any data is created, so the rows made afterward
            // are made under it.
            PracticeTimeZoneUtc("t028s");
            patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
        }

        /// <summary>An appointment of a new type of the pathway today at the hour, checked in (with a provider the practice has
        /// not set up, whom no check-in notification goes to).</summary>
        int CheckedIn(int plan, String type, bool surgery, int hour)
        {
            // The type's code is its name in upper case, and the surgery flag is passed once as
            // given and once negated.
            var typeId = client.EventType.Insert(type.ToUpperInvariant(), type, 30, "", false, false, "", "", plan, 0, 0, false, surgery, !surgery, 0, false, 0, false, 0, "", "",
                false, "", 0, 0, 0, DateTime.Today, DateTime.Today, 0, "", 0, "", "", "", 0, false, false, 0, 0, 0, "", 0, 0, false, 0);
            // The appointment is booked today at the given hour, for 30 minutes, at the
            // constructor's location.
            var appointment = client.PatientAppointments.Insert(patient, "", DateTime.Today.AddHours(hour), 30, "Dr Smith", type, true, "test", "", "Main Office", typeId, 0, new DateTime(1900, 1, 1), 0, location, 0,
                "pc", "user", 0, DateTime.Now, 0, false, 0, new List<int>(), new List<int>(), 0, 0);
            client.PatientAppointments.CheckIn(patient, appointment, "Checked In", "pc", "user", patient, 0, null);
            return appointment;
        }

        /// <summary>A locked invoice of one procedure, paid in part in cash.</summary>
        void Invoice(double price, double paid)
        {
            // The procedure's price is also the invoice total that the scorecards report as
            // charges.
            var procedure = client.Procedures.Insert(0, "Facial", "", true, "", false, false, 0, price, 0, 0, 0, "", false);
            var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, 0, 0, "", "", 0);
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, 0, 0, 1, false, "pc", "user", true);
            // Only the paid amount is paid in cash, so the rest stays open as receivables.
            client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), client.PaymentMethods.GetIdOrCreateByLabel("Cash", "Cash", false),
                paid, "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, "", 0);
            client.PatientBills.LockInvoiceProcess(patient, bill, 0, DateTime.Now, false, "pc", "user", false);
        }

        /// <summary>A locked insurance invoice of an office visit (120) with its diagnosis, on the patient's one policy.</summary>
        void InsuranceInvoice()
        {
            // The policy starts one year back and is the one the insurance bill is written on.
            var policy = client.PatientInsurance.Insert(patient, 0, "Self", 0, "Doe", "Jane", "", new DateTime(1980, 2, 15), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                "Acme Health", "ACME01", "POL123", "", "", "", "", "", "", "", "", "", DateTime.Today.AddYears(-1), new DateTime(1900, 1, 1), 0, DateTime.Today, "admin", 0, "", "", 0);
            // The 99213 price of 120 is the amount the insurance charges below are expected to
            // show.
            client.BillingPrice.Insert("99213", "Office visit", "", "", "", "", "Office visit", "", "", "120", "", "", "", 0, false, false, false, false, "", "", 0);
            var bill = client.PatientBills.Insert(patient, "Claim", DateTime.Now, location, 0, 0, "", "", "", "", "", "", "", "", 4, location, 0, policy, 0, 0, 0, 0, 0);
            // The procedure and diagnosis tables are built with the column names the insert reads.
            var procedures = new DataTable();
            foreach (var column in new[] { "Code", "Description", "Modifier1", "Modifier2", "Modifier3", "Modifier4", "ShortDescription" }) procedures.Columns.Add(column);
            procedures.Rows.Add("99213", "Office visit", "", "", "", "", "Visit");
            var diagnoses = new DataTable();
            diagnoses.Columns.Add("Code");
            diagnoses.Columns.Add("Description");
            diagnoses.Columns.Add("Version", typeof(int));
            diagnoses.Rows.Add("J30.1", "Allergic rhinitis", 10);
            client.PatientChargeDetail.InsertInsuranceInvoiceProceduresAndDiagnoses(bill, procedures, diagnoses, DateTime.Today, DateTime.Today, false, false, "pc", "user");
            client.PatientBills.LockInvoiceProcess(patient, bill, 0, DateTime.Now, false, "pc", "user", false);
        }

        /// <summary>
        /// Single throws when the concept is missing or appears twice, so a missing scorecard row
        /// fails the test here.
        /// </summary>
        static DataRow Row(DataTable table, String concept) => table.Rows.Cast<DataRow>().Single(r => Convert.ToString(r["Concept"]) == concept);

        [Fact]
        public void ScorecardsCountThePracticesAppointmentsPatientsInvoicesAndConversions()
        {
            var plan = client.TreatmentPlans.Insert("Rhinoplasty", false);
            CheckedIn(plan, "Consult", false, 9);
            CheckedIn(plan, "Surgery", true, 11);
            Invoice(100, 30);
            InsuranceInvoice();

            var cards = client.Reports.GetPracticeScoreCards(DateTime.Today.AddDays(-1), DateTime.Today, false, "", "", 0);
            // One consult booked and one checked in gives a 100.0% completion rate.
            Assert.Equal(new object[] { "1", "1", "1", "100.0%" }, new[] { "strScheduledAnyDate", "strScheduledDateRange", "strCompletedNum", "strCompletedPerc" }.Select(c => Row(cards.Tables[0], "Consults")[c]));
            Assert.Equal(new object[] { "2", "2", "2" }, new[] { "strScheduledAnyDate", "strScheduledDateRange", "strCompletedNum" }.Select(c => Row(cards.Tables[0], "Total Appointments")[c]));
            // The expected age subtracts one year until the February 15 birthday has passed this
            // year.
            var age = DateTime.Today.Year - 1980 - (DateTime.Today < new DateTime(DateTime.Today.Year, 2, 15) ? 1 : 0);
            Assert.Equal(new object[] { "1", "1", age.ToString() }, new[] { "strPatients", "strTreatmentPathways", "strAverageAge" }.Select(c => Row(cards.Tables[1], "New")[c]));
            // The insurance invoice charges 120 with no payment, so the ending receivable is 120.
            Assert.Equal(new object[] { "0", "120", "0", "120", "120" }, new[] { "strBeginningAR", "strCharges", "strPayments", "strEndAR", "strEndAR_Current" }.Select(c => Row(cards.Tables[2], "Insurance")[c]));
            // The Total row shows only the cash invoice: 100 charged, 30 paid, 70 still owed.
            Assert.Equal(new object[] { "0", "100", "30", "70", "70" }, new[] { "strBeginningAR", "strCharges", "strPayments", "strEndAR", "strEndAR_Current" }.Select(c => Row(cards.Tables[3], "Total")[c]));

            // The resource cache and the consult and surgery conversion tables are refreshed
            // before the counts, which read them.
            client.Reports.RefreshResourceDataCache();
            client.Reports.RefreshConversionTemporaryTableConsults(true, DateTime.Today.AddDays(-1), DateTime.Today);
            client.Reports.RefreshConversionTemporaryTableSurgeries(true, DateTime.Today.AddDays(-1), DateTime.Today);
            // One empty list is passed for every list filter.
            var all = new List<int>();
            // One lead, one consult, one win/lost, and one surgery within both one year and 30
            // days are expected. The last value, 0 days to convert, holds because the consult and
            // the surgery are on the same day.
            Assert.Equal(new[] { 1.0, 1, 1, 1, 1, 0 }, new[] { ConversionQueries.LeadCount, ConversionQueries.ConsultCount, ConversionQueries.WinLostsCountConsult, ConversionQueries.Surgeries1yCount, ConversionQueries.Surgeries30dCount }
                .Select(item => client.Reports.GetConversionQueryCount(item, DateTime.Today.AddDays(-1), DateTime.Today, all, all, all, all, all, ""))
                .Concat(new[] { client.Reports.GetConversionQueryDaysToConvert(ConversionQueries.Surgeries30dCount, DateTime.Today.AddDays(-1), DateTime.Today, all, all, all, all, all, "") }));
        }

        [Fact]
        public void InsuranceAmountWithoutProviderOrFacilityListIsNotFiltered()
        {
            InsuranceInvoice();

            // Null provider and facility lists leave the amount unfiltered, so the whole 120 is
            // returned.
            Assert.Equal(120, client.Reports.GetPracticeScoreCardInsuranceChargeAmount(DateTime.Today.AddDays(-1), DateTime.Today, null, null, true, true));
        }

        [Fact]
        public void TotalScorecardKeepsTheCentsOfPayments()
        {
            Invoice(100, 30.75);

            var cards = client.Reports.GetPracticeScoreCards(DateTime.Today.AddDays(-1), DateTime.Today, false, "", "", 0);
            // Payments and the ending receivable are shown as whole numbers: 30.75 shows as 31,
            // and 100 − 30.75 = 69.25 shows as 69.
            Assert.Equal(new object[] { "100", "31", "69" }, new[] { "strCharges", "strPayments", "strEndAR" }.Select(c => Row(cards.Tables[3], "Total")[c]));
        }
    }
}

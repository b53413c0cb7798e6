// The chart and CCD, billing and report tests of the Database back end. Their paths send commands that
// hold several statements (ClinicalAllergies.GetNoSelectionsInfoForHL7 after every chart insert,
// PatientChargeDetail.updateTaxAmountsByPatientBillQuoteId after every invoice line), which run because
// DataAccessBaseClient.GetCommand does not prepare commands on the server: a server prepared statement holds
// one statement.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JaltaLio.Cda;
using JaltaLio.DataAccess;
using Xunit;

namespace JaltaLio.Tests.DatabaseJobs
{
    public partial class DatabaseJobsTests
    {
        /// <summary>
        /// Records one item of each chart kind for the given patient: an allergy, a medication, a
        /// diagnosis, a problem tied to that diagnosis, and a set of vital signs. Callers read
        /// these back or look up their ids for the CCD, since no id is returned from here.
        /// </summary>
        void RecordChart(int id)
        {
            client.ClinicalAllergies.Insert(id, now, "Penicillin", "", "Hives", true, "Moderate", "", false, 0, "");
            client.ClinicalMedications.Insert(id, now, true, "Ibuprofen 200 MG", "", "", "admin", 0, 0, false, "", "", false, 0, new DateTime(1900, 1, 1), 0, "", "");
            // As db-chart records it: the problem is the patient's diagnosis too (health status 4, Chronically ill).
            var diagnosis = client.ClinicalDiagnoses.Insert(id, now, "", "Migraine", false, new DateTime(1900, 1, 1), true, true, "", 4, 10);
            // InsertIfNotExists gives the id of the problem text in the Problems list, and the
            // diagnosis id from the line above links the clinical problem to that diagnosis.
            client.ClinicalProblems.Insert(id, now, client.Problems.InsertIfNotExists("Migraine"), "", true, now, "", "", 0, now, 0, diagnosis,
                now, now, now, now, now, now, now, now, 0, 0, now, now, now, now, now, now, 0, 0);
            client.ClinicalVitalSigns.Insert(id, now, 65, 150, 120, 80, 70, 16, 98.6, "Oral", 25, 1.8, 0, 165, 68, 0, 46, 0, 0, 0, 0, 0, 0);
        }

        [Fact]
        public void RecordAndReadTheChart()
        {
            // Each test adds its own patient, so each GetByPatientId query below expects exactly
            // one row; Single fails on none or on several.
            var id = AddPatient();
            RecordChart(id);

            Assert.Equal("Hives", client.ClinicalAllergies.GetByPatientId(id).Tables[0].Rows.Cast<DataRow>().Single()["Reaction"]);
            Assert.Equal("Ibuprofen 200 MG", client.ClinicalMedications.GetByPatientId(id).Tables[0].Rows.Cast<DataRow>().Single()["MedName"]);
            Assert.Equal("Migraine", client.ClinicalProblems.GetByPatientId(id, true).Tables[0].Rows.Cast<DataRow>().Single()["Problem"]);
            Assert.Equal("Migraine", client.ClinicalDiagnoses.GetByPatientForListView(id).Tables[0].Rows.Cast<DataRow>().Single()["Description"]);
            // Convert.ToInt32 copes with whatever CLR type the column comes back as; only the
            // value 120 passed to Insert is compared.
            Assert.Equal(120, Convert.ToInt32(client.ClinicalVitalSigns.GetByPatientId(id).Tables[0].Rows.Cast<DataRow>().Single()["BPSystolic"]));
        }

        [Fact]
        public void AProblemRecordedTwiceIsStoredOnceUnderOneId()
        {
            // A second InsertIfNotExists with the same text must return the first id, and
            // GetByProblem must find that same row.
            var problem = client.Problems.InsertIfNotExists("Migraine");
            Assert.Equal(problem, client.Problems.InsertIfNotExists("Migraine"));
            Assert.Equal(problem, Convert.ToInt32(client.Problems.GetByProblem("Migraine")["ProblemId"]));
        }

        [Fact]
        public void TheCcdHoldsThePatientAndEverySectionWithTheChartItemsGiven()
        {
            var id = AddPatient();
            RecordChart(id);
            var appt = client.PatientAppointments.Insert(id, "", now, 30, "Dr Smith", "Consult", true, "test", "", "", 0);
            // The options DataSet handed to GetXml has six tables, all with the same three
            // columns: id, ParentId and value.
            var ds = new DataSet();
            foreach (var name in new[] { "Demographics", "Provider", "Facility", "Data", "VitalSigns", "ClinicalSummaryTypes" })
            {
                var table = ds.Tables.Add(name);
                table.Columns.Add("id", typeof(int));
                table.Columns.Add("ParentId", typeof(int));
                table.Columns.Add("value", typeof(bool));
            }
            ds.Tables["Demographics"].Rows.Add(1, 1, true);
            // Every section is ticked; the allergy and the diagnosis are the items given.
            foreach (CommonClinicalSummaryTypes section in Enum.GetValues(typeof(CommonClinicalSummaryTypes)))
                ds.Tables["ClinicalSummaryTypes"].Rows.Add((int)section, 0, true);
            // A Data row names a chart item by its id, with its section as ParentId; the ids are
            // read back from the lists because RecordChart returns none.
            ds.Tables["Data"].Rows.Add(client.ClinicalAllergies.GetByPatientId(id).Tables[0].Rows[0]["CAllergyId"], (int)CommonClinicalSummaryTypes.Allergies, true);
            ds.Tables["Data"].Rows.Add(client.ClinicalDiagnoses.GetByPatientForListView(id).Tables[0].Rows[0]["cdiagnosisid"], (int)CommonClinicalSummaryTypes.Problems, true);

            // The XML goes through a uniquely named temp file and XDocument.Load, and the file is
            // removed once parsed; the Guid keeps concurrent runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), "t015-ccd-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(file, client.CdaDocument.GetXml(id, appt, ds, true));
            var document = XDocument.Load(file);
            File.Delete(file);

            XNamespace v3 = "urn:hl7-org:v3";
            Assert.Equal(v3 + "ClinicalDocument", document.Root.Name);
            var patient = document.Root.Element(v3 + "recordTarget").Element(v3 + "patientRole").Element(v3 + "patient");
            Assert.Equal("Jane", (string)patient.Element(v3 + "name").Element(v3 + "given"));
            Assert.Equal("Doe", (string)patient.Element(v3 + "name").Element(v3 + "family"));
            // Sections are keyed by title, and ToDictionary throws on a duplicate key, so two
            // sections sharing a title also fail the test.
            var sections = document.Root.Descendants(v3 + "section").Where(s => s.Element(v3 + "title") != null).ToDictionary(s => (string)s.Element(v3 + "title"));
            Assert.Contains("Penicillin", sections["Allergies"].Value);
            // The problem section's text is compared whole, so any change to its wording or
            // spacing fails here.
            Assert.Equal("Migraine: Status - Active Health Status: Chronically ill", sections["Problems"].Element(v3 + "text").Value);
            // A ticked section with no items of the patient's comes out as "No Information"; so does the care plan.
            foreach (var title in new[] { "Immunzations", "Laboratory Results", "Clinical Instructions", "Care Plan, Diagnostic Tests Pending, Future Appointments, Referrals to Other Providers" })
            {
                Assert.Equal("NI", (string)sections[title].Attribute("nullFlavor"));
                Assert.Equal("No Information", sections[title].Element(v3 + "text").Value);
            }
        }

        [Fact]
        public void TheCcdTakesAPhoneWrittenWithPunctuationAndTellsTheImmunizationGivenAndItsTimes()
        {
            var id = AddPatient();
            client.PatientPresentAddress.InsertIfNotExits(id);
            // The phone is stored with brackets, a space and a hyphen; the telecom value below
            // must carry it unchanged after the tel: prefix.
            client.PatientPresentAddress.UpdateHomePhone(id, "(555) 555-0142");
            var none = new DateTime(1900, 1, 1);
            // The id is kept so the Data table can name this immunization; the vaccine is looked
            // up by name, and the mL unit passed here is checked later on doseQuantity.
            var immunization = client.ClinicalImmunizations.Insert(id, none, 0, client.Vaccines.GetIdByName("Influenza"), now, "0.5", "mL", "L123", "", "", true, now, 0, "CP", 0, 0, 0, 0, 0, false, 0, 0,
                1, 0, none, none, none, 0, none, none, 0, none, none, 0, none, none);
            var ds = new DataSet();
            foreach (var name in new[] { "Demographics", "Provider", "Facility", "Data", "VitalSigns", "ClinicalSummaryTypes" })
            {
                var table = ds.Tables.Add(name);
                table.Columns.Add("id", typeof(int));
                table.Columns.Add("ParentId", typeof(int));
                table.Columns.Add("value", typeof(bool));
            }
            ds.Tables["Demographics"].Rows.Add(1, 1, true);
            // Only the immunizations section is ticked, with its one item given in Data.
            ds.Tables["ClinicalSummaryTypes"].Rows.Add((int)CommonClinicalSummaryTypes.Immunizations, 0, true);
            ds.Tables["Data"].Rows.Add(immunization, (int)CommonClinicalSummaryTypes.Immunizations, true);

            var document = XDocument.Parse(client.CdaDocument.GetXml(id, 0, ds, true));

            XNamespace v3 = "urn:hl7-org:v3";
            Assert.Equal("tel:(555) 555-0142", (string)document.Root.Element(v3 + "recordTarget").Element(v3 + "patientRole").Element(v3 + "telecom").Attribute("value"));
            var given = document.Descendants(v3 + "substanceAdministration").Single();
            // negationInd false marks the substance as given rather than refused.
            Assert.Equal("false", (string)given.Attribute("negationInd"));
            Assert.Equal("mL", (string)given.Element(v3 + "doseQuantity").Attribute("unit"));
            // The document's times are the time it is made: digits after a sign are a time-zone offset (TS: YYYYMMDDHHMMSS[.S][+/-ZZZZ]).
            foreach (var time in new[] { document.Root.Element(v3 + "effectiveTime"), document.Root.Element(v3 + "author").Element(v3 + "time"), document.Root.Element(v3 + "legalAuthenticator").Element(v3 + "time") })
            {
                // Group 1 is the 14-digit local time and group 2 an optional fraction; group 3 is
                // the optional offset, split into sign (4), hours (5) and minutes (6).
                var ts = System.Text.RegularExpressions.Regex.Match((string)time.Attribute("value"), @"^(\d{14})(\.\d+)?(([+-])(\d\d)(\d\d))?$");
                Assert.True(ts.Success, (string)time.Attribute("value"));
                var local = DateTime.ParseExact(ts.Groups[1].Value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // With no offset, the local zone's offset at that time is used instead. For
                // example, a value ending in -0530 gives -(5 × 60 + 30) = -330 minutes, and
                // subtracting it adds 5.5 hours to reach UTC.
                var offset = ts.Groups[3].Success ? TimeSpan.FromMinutes((ts.Groups[4].Value == "-" ? -1 : 1) * (Int32.Parse(ts.Groups[5].Value) * 60 + Int32.Parse(ts.Groups[6].Value))) : TimeZoneInfo.Local.GetUtcOffset(local);
                // The document time, converted to UTC, must be within five minutes of now in
                // either direction.
                Assert.InRange((local - offset - DateTime.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromMinutes(5));
            }
        }

        [Fact]
        public void ABillWithAChargeAndAPaymentHasItsBalance()
        {
            var id = AddPatient();
            var procedure = client.Procedures.Insert(0, "Facial", "F1", true, "", false, false, 0, 50, 1, 0, 0, "", false);
            var type = client.PaymentTypes.Insert("Payment", 0, false, false, "");
            var method = client.PaymentMethods.Insert("Cash", 0, false, false, false, false);

            var bill = client.PatientBills.InsertFromBilling(id, now, BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale), 0, "");
            // The bill's name is built from its own id.
            Assert.Equal("Invoice #" + bill, client.PatientBills.GetById(bill)["BillName"]);
            // The expected balance of 70 matches 2 × 50 = 100 charged on this line, less the
            // payment of 30 below.
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, now, now, 2, 0, 50, 1, 0, 1, false, "pc", "user", true);
            client.PatientBillPayments.Insert(0, bill, now, type, method, 30, "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, "", 0);
            // The paid total is updated after the payment is inserted, so the balance read next
            // includes it.
            client.PatientBills.UpdateTotalPaidById(bill, id, BillQuoteFlags.Bill, true, false);

            // Both the bill's balance and the patient's total balance must show 70, as the patient
            // has only this bill.
            Assert.Equal(70, client.PatientBills.GetBalanceDueById(bill));
            Assert.Equal(70, Convert.ToDouble(client.PatientBills.GetPatientBalancesByPatientId(id, false, false)["TotalBalance"]));
        }

        [Fact]
        public void NetRevenueByPatientCountsLockedBills()
        {
            var id = AddPatient();
            var procedure = client.Procedures.Insert(0, "Peel", "P1", true, "", false, false, 0, 80, 1, 0, 0, "", false);
            var bill = client.PatientBills.InsertFromBilling(id, now, 0, 0, "");
            client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, now, now, 1, 0, 80, 1, 0, 1, false, "pc", "user", true);
            // Before the bill is locked, tabla1 of the report has no rows, so an unlocked bill is
            // not counted.
            Assert.Equal(0, client.Reports.GetNetRevenueByPatient(now.AddDays(-1), now, "", "", "", 10).Tables["tabla1"].Rows.Count);

            client.PatientBills.LockById(bill, 0, now);
            // Once locked, the same one-day range yields a single row for the patient, family name
            // first, with the 80 charged.
            var report = client.Reports.GetNetRevenueByPatient(now.AddDays(-1), now, "", "", "", 10);
            var row = report.Tables["tabla1"].Rows.Cast<DataRow>().Single();
            Assert.Equal("Doe Jane", row["Patients"]);
            Assert.Equal(80, Convert.ToDouble(row["Total"]));
            // tabla3's Total is expected to be 1 for this single bill.
            Assert.Equal(1, Convert.ToInt32(report.Tables["tabla3"].Rows[0]["Total"]));
        }
    }
}

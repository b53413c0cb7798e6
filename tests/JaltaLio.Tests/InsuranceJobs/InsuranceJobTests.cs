using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.InsuranceJobs
{
    /// <summary>
    /// Insurance and claims as the example runs them: a plan, the patient's policy, an insurance invoice with its procedure and diagnosis,
    /// its claim through the clearinghouse stand-in (kept under a folder of this class), the insurer's check, and a
    /// pre-certification.
    /// </summary>
    public class InsuranceJobTests : PracticeJobTest
    {
        readonly int patient, provider, location, account;

        public InsuranceJobTests() : base("t024i")
        {
            Environment.SetEnvironmentVariable("ENSFolder", Path.Combine(folder, "ens"));
            patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            account = client.EnsAccounts.Insert("ENS", "Demo Practice", "demo", "", false, "", "", "", "", "", "", "", 0, 0, 0, 0, 0, "");
            provider = client.Providers.Insert("Dr Smith", "", "", "", "Smith", "", "", "", "", "", "", "", "", "", "", false, 0, 0, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            client.BillingPrice.Insert("99213", "Office visit", "", "", "", "", "Office visit", "", "", "120", "", "", "", 0, false, false, false, false, "", "", 0);
        }

        int Policy(String company, String payerId, String policy)
        {
            var plan = client.InsurancePlans.Insert(company, payerId, "", "", "", "", "", "", "", false, "", "", "", false, false, "", account, 0, 0, 0, false, true, "");
            return client.PatientInsurance.Insert(patient, 0, "Self", 0, "Doe", "Jane", "", new DateTime(1980, 2, 15), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                company, payerId, policy, "", "", "", "", "", "", "", "", "", DateTime.Today.AddYears(-1), new DateTime(1900, 1, 1), 0, DateTime.Today, "admin", plan, "", "", 0);
        }

        int Invoice(int policy, String icd)
        {
            var invoice = client.PatientBills.Insert(patient, "Claim", DateTime.Now, location, 0, provider, "", "", "", "", "", "", "", "", 4, location, account, policy, 0, 0, 0, 0, 0);
            var procedures = new DataTable();
            foreach (var column in new[] { "Code", "Description", "Modifier1", "Modifier2", "Modifier3", "Modifier4", "ShortDescription" }) procedures.Columns.Add(column);
            procedures.Rows.Add("99213", "Office visit", "", "", "", "", "Visit");
            var diagnoses = new DataTable();
            diagnoses.Columns.Add("Code");
            diagnoses.Columns.Add("Description");
            diagnoses.Columns.Add("Version", typeof(int));
            if (icd != null) diagnoses.Rows.Add(icd, "Allergic rhinitis", 10);
            client.PatientChargeDetail.InsertInsuranceInvoiceProceduresAndDiagnoses(invoice, procedures, diagnoses, DateTime.Today, DateTime.Today, false, false, "PC1", "user");
            return invoice;
        }

        String ClaimResult(int invoice) => Convert.ToString(client.PatientBills.GetById(invoice)["ClaimResult"]);

        [Fact]
        public void ClaimIsCheckedSentAndItsStatusAsked()
        {
            var invoice = Invoice(Policy("Acme Health", "ACME01", "POL123"), "J30.1");
            var bill = client.PatientBills.GetById(invoice);
            Assert.Equal(120, Convert.ToDouble(bill["TotalCost"]));
            Assert.Equal("J30.1", bill["DiagCode1"]);
            Assert.Equal(0, client.ENSInterface.ValidateInvoice(invoice, "PC1").Rows.Count);
            var form = client.PatientBills.GetDataToPrintClaim(invoice);
            Assert.Equal("POL123", form.Tables["PatientInsurance1"].Rows[0]["Policy"]);
            Assert.Equal("99213", form.Tables["PatientChargeDetail"].Rows[0]["ProcCode"]);

            Assert.True(Convert.ToBoolean(client.PatientBills.SendClaim(invoice, InsuranceTypes.PatientInsurance, true, 0, false, "PC1").Tables["Result"].Rows[0]["Result"]));
            Assert.Equal("Sent", ClaimResult(invoice));

            Assert.Equal(0, client.PatientBills.CheckClaimStatus(invoice, InsuranceTypes.PatientInsurance, 0).Tables["Conflicts"].Rows.Count);
            Assert.Equal("Accepted", ClaimResult(invoice));
        }

        [Fact]
        public void ClaimFailingTheInvoiceChecksIsRefusedAndOneMissingPolicyDataIsRejected()
        {
            var policy = Policy("Acme Health", "ACME01", "POL123");
            var refused = Invoice(policy, null);
            var result = client.PatientBills.SendClaim(refused, InsuranceTypes.PatientInsurance, true, 0, false, "PC1");
            Assert.False(Convert.ToBoolean(result.Tables["Result"].Rows[0]["Result"]));
            Assert.Equal("Each procedure must be associated with at least one diagnosis.", result.Tables["Conflicts"].Rows[0][0]);
            Assert.Equal("Error", ClaimResult(refused));
            client.PatientBills.CheckClaimStatus(refused, InsuranceTypes.PatientInsurance, 0);
            Assert.Equal("Not Sent", ClaimResult(refused));

            var noPolicyNumber = Invoice(Policy("Beta Care", "", ""), "J30.1");
            client.PatientBills.SendClaim(noPolicyNumber, InsuranceTypes.PatientInsurance, true, 0, false, "PC1");
            var status = client.PatientBills.CheckClaimStatus(noPolicyNumber, InsuranceTypes.PatientInsurance, 0);
            Assert.Equal("Rejected", ClaimResult(noPolicyNumber));
            Assert.Equal(new[] { "The payer id is missing.", "The subscriber's policy number is missing." }, status.Tables["Conflicts"].Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void BatchLocksTheInvoicesAndSendsTheirClaims()
        {
            var policy = Policy("Acme Health", "ACME01", "POL123");
            var invoices = new List<int> { Invoice(policy, "J30.1"), Invoice(policy, "J01.90") };
            var result = client.PatientBills.SendClaims(invoices, BillQuoteFlags.Bill, false, 0, false, "PC1", "user", false).Tables[0].Rows[0];
            Assert.True(Convert.ToBoolean(result["Result"]));
            Assert.True(Convert.ToBoolean(result["InvoiceLocked"]));
            foreach (var invoice in invoices)
            {
                Assert.True(client.PatientBills.IsLockedById(invoice));
                Assert.Equal("Sent", ClaimResult(invoice));
            }
        }

        [Fact]
        public void InsurersCheckIsPostedToTheInvoiceAndTheBatchCheck()
        {
            var policy = Policy("Acme Health", "ACME01", "POL123");
            var invoice = Invoice(policy, "J30.1");
            var plan = Convert.ToInt32(client.PatientInsurance.GetById(policy)["InsuranceId"]);
            var check = client.BatchChecks.Insert(plan, DateTime.Today, 80, "CHK1");
            var screen = client.PatientBillPayments.GetToInsertInsurancePayment(invoice, check);
            var payment = Convert.ToInt32(screen.Tables["Result"].Rows[0]["InsurancePaymentId"]);
            var details = screen.Tables["Items"].Copy();
            details.Columns.Add("Adjust", typeof(double));
            details.Rows[0]["Allowed"] = 120;
            details.Rows[0]["Payment"] = 80;
            details.Rows[0]["Adjust"] = 0;
            client.PatientBillPayments.UpdateInsurancePayment(payment, true, DateTime.Now, DateTime.Today, "CHK1", 80, policy, Convert.ToInt32(client.PatientBillPayments.GetById(payment)["PaymentMethodId"]), details, null, true, check, false);

            var bill = client.PatientBills.GetById(invoice);
            Assert.Equal(80, Convert.ToDouble(bill["TotalPaid"]));
            Assert.Equal(40, Convert.ToDouble(bill["InsuranceDue"]));
            Assert.Equal(0, Convert.ToDouble(bill["PatientDue"]));
            Assert.Equal(40.0, client.PatientBills.GetBalanceDueById(invoice));
            Assert.Equal("$0.00", client.BatchChecks.Get().Tables[0].Rows[0]["Remain"]);
            Assert.Equal(40, Convert.ToDouble(client.PatientBills.GetPatientBalancesByPatientId(patient, false, false)["InsuranceBalance"]));
        }

        [Fact]
        public void PreCertificationIsRecordedWithThePrimaryPolicyAndNamedOnTheClaim()
        {
            var policy = Policy("Acme Health", "ACME01", "POL123");
            var invoice = Invoice(policy, "J34.2");
            Assert.Equal(policy, client.PatientInsurance.GetPrimaryDefautlIdByPatientId(patient));
            var id = client.PatientPreCertifications.Insert(patient, "Septoplasty", DateTime.Now, 0, false, false, true, "Acme Health", "Deviated septum", "1 day", "", "", policy, 0, false, false, DateTime.Today, DateTime.Today);
            client.PatientPreCertifications.UpdateDiagnosis(id, 1, "J34.2", "Deviated nasal septum", 10);
            client.PatientBills.UpdatePatientPrecertificationIdById(invoice, id);

            var row = client.PatientPreCertifications.GetByPatientForListView(patient).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Septoplasty", row["PreCertificationName"]);
            Assert.Equal("Acme Health", row["InsuranceId"]);
            Assert.Equal("Open", row["CertStatus"]);
            Assert.Equal(invoice.ToString(), row["Tag1"]);
            Assert.Equal("J34.2", client.PatientPreCertifications.GetById(id)["diagcode1"]);
            Assert.Equal("Septoplasty", client.PatientBills.GetDataToPrintClaim(invoice).Tables["PatientPreCertification"].Rows[0]["precertificationname"]);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("ENSFolder", null);
            base.Dispose();
        }
    }
}

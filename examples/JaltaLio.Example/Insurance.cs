/*
 * Registers the db-insurance job, which opens one DataAccessClient per run and hands it to the
 * handler chosen by the first argument. The claim path builds any missing setup, makes two
 * invoices through InsuranceInvoice, checks and prints the first with PrintClaimForm, and reports
 * each send or status answer through PrintClaimResult. Batch, status, pay and precert each work on
 * invoices already in the database and check that those exist before changing anything. Every
 * handler returns the process exit code, 0 or 1.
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
        // JaltaLio.DataAccess.Database: insurance billing. A plan and the patient's policy, an insurance invoice with
        // its procedure and diagnosis, the claim checked, its form read and the claim sent to the clearinghouse
        // stand-in (ENSInterface, which keeps what it receives under the setting ENSFolder), a batch of claims, a
        // claim's status, the insurer's check posted to an invoice with the balances, and a surgical pre-certification.
        static void RegisterInsurance()
        {
            Job("db-insurance", "claim PATIENTID PROVIDER LOCATION COMPANY PAYERID POLICY CPT PRICE ICD10 | batch INVOICEID... | status INVOICEID | pay INVOICEID AMOUNT CHECKNUMBER | precert PATIENTID NAME ICD10 REASON [INVOICEID]   (insurance claims through the clearinghouse stand-in)", args =>
            {
                // Two arguments cover a subcommand and one value; a subcommand with fewer than its
                // own count, or an unknown one, falls through to the final return 1.
                if (args.Length < 2) return 1;
                // The using disposes the client on every return from inside the block.
                using (var client = OpenDatabase())
                {
                    if (args[0] == "claim" && args.Length >= 10) return InsuranceClaim(client, args);
                    // Every argument after "batch" must be an integer id; a non-numeric one throws
                    // from Int32.Parse, and nothing in this job catches it.
                    if (args[0] == "batch") return ClaimBatch(client, args.Skip(1).Select(Int32.Parse).ToList());
                    if (args[0] == "status") return ClaimStatus(client, Int32.Parse(args[1]));
                    // The amount is parsed with the invariant culture, so "12.50" means twelve and
                    // a half whatever the machine's locale.
                    if (args[0] == "pay" && args.Length >= 4) return InsurancePayment(client, Int32.Parse(args[1]), Double.Parse(args[2], CultureInfo.InvariantCulture), args[3]);
                    // The sixth argument is optional; 0 stands for no invoice to link.
                    if (args[0] == "precert" && args.Length >= 5) return PreCertification(client, Int32.Parse(args[1]), args[2], args[3], args[4], args.Length > 5 ? Int32.Parse(args[5]) : 0);
                }
                return 1;
            });
        }

        // The practice's setup as far as it is missing (its clearinghouse account, the provider, the location, the price
        // of the code and the plan), the patient's policy, the invoice and its claim; then an invoice whose procedure has
        // no diagnosis, whose claim is refused.
        static int InsuranceClaim(DataAccessClient client, String[] args)
        {
            int patientId = Int32.Parse(args[1]);
            // Argument positions: 1 patient, 2 provider, 3 location, 4 company, 5 payer id, 6
            // policy number, 7 CPT, 8 price, 9 ICD-10 code.
            String company = args[4], payerId = args[5], policy = args[6], cpt = args[7], icd = args[9];
            var patient = client.Patients.GetById(patientId);
            if (patient == null)
            {
                Console.WriteLine("patient " + patientId + " not found");
                return 1;
            }

            // FirstOrDefault yields 0 on an empty table, so 0 is read as no clearinghouse account
            // yet and one is inserted.
            var account = client.EnsAccounts.Get().Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["EnsAccountId"])).FirstOrDefault();
            if (account == 0)
                account = client.EnsAccounts.Insert("ENS", client.LoggedPracticeName, client.LoggedPracticeMembershipUserName, "", false, client.LoggedPracticeName, client.LoggedUserName, "", "", "", "", "", 0, 0, 0, 0, 0, "");
            // The provider and location as the schedule jobs set them up (with the provider's user and calendar resource).
            var setup = ProviderAt(client, args[2], args[3], "Consult", 30);
            int provider = setup.ProviderId, location = setup.LocationId;
            // The price is added only when none is found; it is parsed invariantly and written
            // back in the current culture, so an argument of 12.5 is stored as "12,5" under a
            // comma-decimal locale.
            if (client.BillingPrice.GetProcedureCodePrice(cpt, provider, location, 0, 0) == null)
                client.BillingPrice.Insert(cpt, "Procedure " + cpt, "", "", "", "", "Procedure " + cpt, "", "", Double.Parse(args[8], CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture),
                    "", "", "", 0, false, false, false, false, "", "", 0);
            // A result of 0 means no plan for this company, and a new plan is tied to the
            // clearinghouse account found or created above.
            var plan = client.InsurancePlans.GetIdByCompany(company, "", "");
            if (plan == 0)
                plan = client.InsurancePlans.Insert(company, payerId, "", "", "", "", "", "", "", false, "", "", "", false, false, "", account, 0, 0, 0, false, true, "");
            // The policy is looked up for this patient and plan; a new one is made with
            // relationship Self, the patient's own name and birth date, and an effective date one
            // year before today.
            var policyId = client.PatientInsurance.GetIdByPatientId(patientId, plan);
            if (policyId == 0)
                policyId = client.PatientInsurance.Insert(patientId, 0, "Self", 0, Convert.ToString(patient["LastName"]), Convert.ToString(patient["FirstName"]), "", Convert.ToDateTime(patient["DOB"]), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                    company, payerId, policy, "", "", "", "", "", "", "", "", "", DateTime.Today.AddYears(-1), new DateTime(1900, 1, 1), 0, DateTime.Today, client.LoggedUserName, plan, "", "", 0);
            // These values are read back from the stored rows, so they show what the database kept
            // rather than the arguments.
            Console.WriteLine("plan " + plan + " " + company + " (payer " + client.InsurancePlans.GetById(plan)["Code"] + ", clearinghouse account " + client.EnsAccounts.GetNameById(account) + "), policy " + policyId + " " + client.PatientInsurance.GetById(policyId)["Policy"]);

            var invoice = InsuranceInvoice(client, patientId, provider, location, account, policyId, cpt, icd);
            // An empty conflicts table means the invoice passed; otherwise the first column of
            // each row is joined with "; ".
            var conflicts = client.ENSInterface.ValidateInvoice(invoice, Environment.MachineName);
            Console.WriteLine("invoice " + invoice + " checked: " + (conflicts.Rows.Count == 0 ? "no conflicts" : String.Join("; ", conflicts.Rows.Cast<DataRow>().Select(r => r[0]))));
            PrintClaimForm(client.PatientBills.GetDataToPrintClaim(invoice));
            // The plan's default clearinghouse account is used for both the send and the status
            // request below.
            var defaultAccount = client.InsurancePlans.GetDefaultEnsAccountIdById(plan);
            PrintClaimResult("invoice " + invoice + " claim sent", client, invoice, client.PatientBills.SendClaim(invoice, InsuranceTypes.PatientInsurance, true, defaultAccount, false, Environment.MachineName));
            PrintClaimResult("invoice " + invoice + " claim status", client, invoice, client.PatientBills.CheckClaimStatus(invoice, InsuranceTypes.PatientInsurance, defaultAccount));

            // Passing null for the diagnosis leaves the diagnosis table empty, so this second
            // invoice has a procedure without a diagnosis.
            var refused = InsuranceInvoice(client, patientId, provider, location, account, policyId, cpt, null);
            // The exit code comes from this second send: a refused claim returns 0, and a claim
            // that is accepted despite the missing diagnosis returns 1.
            var sent = PrintClaimResult("invoice " + refused + " (no diagnosis) claim sent", client, refused, client.PatientBills.SendClaim(refused, InsuranceTypes.PatientInsurance, true, defaultAccount, false, Environment.MachineName));
            Console.WriteLine("claim history of invoice " + invoice + ":");
            // Only the first invoice's processing history is printed.
            Print(client.PatientBillsClaimProcessing.GetByPatientBillId(invoice, false).Tables[0], "Action", "Result", "Amount");
            return sent ? 1 : 0;
        }

        /// <summary>An insurance invoice of the patient with the procedure CPT (at the practice's price) and, when given, the ICD-10 diagnosis.</summary>
        static int InsuranceInvoice(DataAccessClient client, int patientId, int provider, int location, int account, int policyId, String cpt, String icd)
        {
            // The invoice is of the Insurance_Professional type and carries the clearinghouse
            // account and the policy, which later claim calls use.
            var invoice = client.PatientBills.Insert(patientId, "Claim", DateTime.Now, location, 0, provider, "", "", "", "", "", "", "", "",
                BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.Insurance_Professional), location, account, policyId, 0, 0, 0, 0, 0);
            var procedures = new DataTable();
            // The column order has to match the values in the Rows.Add call that follows.
            foreach (var column in new[] { "Code", "Description", "Modifier1", "Modifier2", "Modifier3", "Modifier4", "ShortDescription" }) procedures.Columns.Add(column);
            procedures.Rows.Add(cpt, "Procedure " + cpt, "", "", "", "", cpt);
            var diagnoses = new DataTable();
            diagnoses.Columns.Add("Code");
            diagnoses.Columns.Add("Description");
            // Version is typed int and set to 10 for ICD-10 codes.
            diagnoses.Columns.Add("Version", typeof(int));
            // With a null code the table keeps its columns but has no rows.
            if (icd != null) diagnoses.Rows.Add(icd, "Diagnosis " + icd, 10);
            client.PatientChargeDetail.InsertInsuranceInvoiceProceduresAndDiagnoses(invoice, procedures, diagnoses, DateTime.Today, DateTime.Today, false, false, Environment.MachineName, Environment.UserName);
            return invoice;
        }

        /// <summary>What the claim form shows: patient, payer and policy, provider and location, the lines and the total.</summary>
        static void PrintClaimForm(DataSet form)
        {
            // Returns the first row of the named table, or null when that table has no rows.
            DataRow First(String table) => form.Tables[table].Rows.Cast<DataRow>().FirstOrDefault();
            var patient = First("Patients");
            var policy = First("PatientInsurance1");
            var plan = First("InsurancePlan1");
            // Only the pre-certification is checked for null; it is printed only when the invoice
            // has been linked to one, as PreCertification does.
            var preCertification = First("PatientPreCertification");
            Console.WriteLine("claim form: " + patient["LastName"] + ", " + patient["FirstName"] + " (" + Convert.ToDateTime(patient["DOB"]).ToString("yyyy-MM-dd") + "), payer " + plan["Company"] + " " + plan["Code"] + ", policy " + policy["Policy"]
                + ", provider " + First("Provider")["Provider"] + ", location " + First("ServiceFacility")["Name"] + ", diagnosis " + First("PatientBills")["DiagCode1"]
                + (preCertification == null ? "" : ", pre-certification " + preCertification["precertificationname"]));
            // Prints one line per charge, with the diagnosis pointer that ties the charge to a
            // diagnosis code.
            foreach (DataRow line in form.Tables["PatientChargeDetail"].Rows)
                Console.WriteLine("  " + Convert.ToDateTime(line["StartDate"]).ToString("yyyy-MM-dd") + " " + line["ProcCode"] + " " + line["Description"] + " x" + line["Quantity"] + " pointer " + line["DiagCode"] + ": " + line["TotalPrice"]);
            Console.WriteLine("  total " + First("AdditionalFields")["TotalBalanceDue"]);
        }

        /// <summary>Prints the code's answer to a claim sent or asked after, with the claim result it stored on the invoice; true when it is not an error.</summary>
        static bool PrintClaimResult(String title, DataAccessClient client, int invoice, DataSet result)
        {
            // The success flag comes from the first row of the Result table.
            var ok = Convert.ToBoolean(result.Tables["Result"].Rows[0]["Result"]);
            // The Conflicts table is optional; when it is absent, no conflicts are appended.
            var conflicts = result.Tables.Contains("Conflicts") ? result.Tables["Conflicts"].Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList() : new List<String>();
            // The printed text is the ClaimResult stored on the invoice, re-read after the call,
            // followed by each conflict prefixed with "; ".
            Console.WriteLine(title + ": " + client.PatientBills.GetById(invoice)["ClaimResult"] + String.Concat(conflicts.Select(c => "; " + c)));
            return ok;
        }

        // The claims of the invoices given, sent in one batch (the invoices are locked first).
        static int ClaimBatch(DataAccessClient client, List<int> invoices)
        {
            // All ids are checked before anything is sent, and every missing one is reported
            // together, so a single unknown id stops the whole batch.
            var missing = invoices.Where(i => client.PatientBills.GetById(i) == null).ToList();
            if (missing.Count > 0)
            {
                Console.WriteLine("invoice " + String.Join(", ", missing) + " not found");
                return 1;
            }
            // All invoices go in one call, and the first row of its first table gives the overall
            // Result and InvoiceLocked flags.
            var row = client.PatientBills.SendClaims(invoices, BillQuoteFlags.Bill, false, 0, false, Environment.MachineName, Environment.UserName, false).Tables[0].Rows[0];
            Console.WriteLine("batch sent: " + (Convert.ToBoolean(row["Result"]) ? "all invoices" : "not every invoice could be locked") + (Convert.ToBoolean(row["InvoiceLocked"]) ? ", invoices locked" : ""));
            foreach (var invoice in invoices)
            {
                var bill = client.PatientBills.GetById(invoice);
                // Each invoice is re-read so that its stored claim result and lock state after the
                // batch are shown.
                Console.WriteLine("  invoice " + invoice + " claim " + bill["ClaimResult"] + (Convert.ToBoolean(bill["Locked"]) ? ", locked" : ""));
            }
            return Convert.ToBoolean(row["Result"]) ? 0 : 1;
        }

        // The status of the invoice's claim, as the clearinghouse answers it.
        static int ClaimStatus(DataAccessClient client, int invoice)
        {
            if (client.PatientBills.GetById(invoice) == null)
            {
                Console.WriteLine("invoice " + invoice + " not found");
                return 1;
            }
            // Account 0 is passed here, whereas InsuranceClaim passes the plan's default account.
            return PrintClaimResult("invoice " + invoice + " claim status", client, invoice, client.PatientBills.CheckClaimStatus(invoice, InsuranceTypes.PatientInsurance, 0)) ? 0 : 1;
        }

        // The insurer's check: a batch check of the plan, posted to the invoice as an insurance payment that pays its
        // lines in turn (each allowed at its price); the balances of the invoice, the check and the patient.
        static int InsurancePayment(DataAccessClient client, int invoice, double amount, String checkNumber)
        {
            var bill = client.PatientBills.GetById(invoice);
            // An invoice without a policy id cannot take an insurance payment and is rejected.
            if (bill == null || Convert.ToInt32(bill["PatientInsuranceId"]) == 0)
            {
                Console.WriteLine("invoice " + invoice + " not found or without insurance");
                return 1;
            }
            var policyId = Convert.ToInt32(bill["PatientInsuranceId"]);
            // The plan comes from the policy's InsuranceId, and the batch check is recorded
            // against that plan.
            var plan = Convert.ToInt32(client.PatientInsurance.GetById(policyId)["InsuranceId"]);
            var check = client.BatchChecks.Insert(plan, DateTime.Today, amount, checkNumber);
            // The returned screen data supplies the new payment's id and the invoice lines to be
            // paid.
            var screen = client.PatientBillPayments.GetToInsertInsurancePayment(invoice, check);
            var payment = Convert.ToInt32(screen.Tables["Result"].Rows[0]["InsurancePaymentId"]);
            // A copy is edited, so the added Adjust column and the new values leave the screen's
            // own table untouched.
            var details = screen.Tables["Items"].Copy();
            details.Columns.Add("Adjust", typeof(double));
            var left = amount;
            foreach (DataRow item in details.Rows)
            {
                // The check is spread over the lines in order, each taking at most its total
                // price. For example, 150 over lines of 100 and 80 pays 100 and then 50, and a
                // third line would get 0. Money beyond the sum of all lines is left unassigned.
                var paid = Math.Min(left, Convert.ToDouble(item["totalprice"]));
                item["Allowed"] = item["totalprice"];
                item["Payment"] = paid;
                item["Adjust"] = 0;
                left -= paid;
            }
            // The payment method is read from the payment row the screen created, so the update
            // keeps it unchanged.
            client.PatientBillPayments.UpdateInsurancePayment(payment, true, DateTime.Now, DateTime.Today, checkNumber, amount, policyId, Convert.ToInt32(client.PatientBillPayments.GetById(payment)["PaymentMethodId"]),
                details, null, true, check, false);

            // The bill is re-read so that the totals reflect the posted payment.
            bill = client.PatientBills.GetById(invoice);
            Console.WriteLine("check " + checkNumber + " posted as payment " + payment + " to invoice " + invoice + ": total " + bill["TotalCost"] + ", paid " + bill["TotalPaid"] + ", insurance due " + bill["InsuranceDue"]
                + ", patient due " + bill["PatientDue"] + ", balance due " + client.PatientBills.GetBalanceDueById(invoice));
            Console.WriteLine("batch checks:");
            Print(client.BatchChecks.Get().Tables[0], "batchcheckID", "company", "checknumber", "checkamount", "appliedamount", "Remain");
            Console.WriteLine("insurance balance of the invoice:");
            Print(client.PatientInsurance.GetBalances(Convert.ToInt32(bill["PatientId"]), invoice).Tables[0], "DetailType", "Amount", "Insurance");
            var balances = client.PatientBills.GetPatientBalancesByPatientId(Convert.ToInt32(bill["PatientId"]), false, false);
            // The patient balances are a single row, printed as each column name followed by its
            // value.
            Console.WriteLine("patient balances: " + String.Join(", ", balances.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " " + balances[c])));
            return 0;
        }

        // A surgical pre-certification with the patient's primary policy and the diagnosis, as an outpatient stay; when an
        // invoice is given, its claim names the pre-certification.
        static int PreCertification(DataAccessClient client, int patientId, String name, String icd, String reason, int invoice)
        {
            // The bill is fetched only when an invoice id was given.
            var bill = invoice > 0 ? client.PatientBills.GetById(invoice) : null;
            if (invoice > 0 && (bill == null || Convert.ToInt32(bill["PatientInsuranceId"]) == 0))
            {
                Console.WriteLine("invoice " + invoice + " not found or without insurance");
                return 1;
            }
            // When the patient has no primary policy, the id is 0 and the company is left empty.
            var policyId = client.PatientInsurance.GetPrimaryDefautlIdByPatientId(patientId);
            var company = policyId > 0 ? Convert.ToString(client.PatientInsurance.GetById(policyId)["Company"]) : "";
            var id = client.PatientPreCertifications.Insert(patientId, name, DateTime.Now, 0, false, false, true, company, reason, "1 day", "", "", policyId, 0, false, false, DateTime.Today, DateTime.Today);
            // The diagnosis fills slot 1 with version 10, matching how InsuranceInvoice marks
            // ICD-10 codes.
            client.PatientPreCertifications.UpdateDiagnosis(id, 1, icd, "Diagnosis " + icd, 10);
            // Linking the invoice is what makes the claim form show the pre-certification name.
            if (invoice > 0) client.PatientBills.UpdatePatientPrecertificationIdById(invoice, id);
            PrintRow("pre-certification " + id, client.PatientPreCertifications.GetById(id), "precertificationname", "certstatus", "outpatient", "insuranceid", "phonenumber", "reason", "diagcode1");
            Console.WriteLine("pre-certifications of patient " + patientId + " (with their invoices):");
            Print(client.PatientPreCertifications.GetByPatientForListView(patientId).Tables[0], "PatientPreCertificationId", "PreCertificationName", "InsuranceId", "CertStatus", "Tag1");
            // Printing the claim form again lets the new pre-certification appear on it.
            if (invoice > 0) PrintClaimForm(client.PatientBills.GetDataToPrintClaim(invoice));
            return 0;
        }
    }
}

// Stands for the remote claims clearinghouse (ENS): professional claims sent, their status, and the
// check of an invoice before sending. It can't be had here, so this is a plain in-process stand-in
// that keeps what it receives in a folder, the setting ENSFolder (app setting or environment
// variable, else <temp>/jaltalio-stubs/ens), so that a later run sees the claims of an earlier one.
// Each submitter account is a folder named by its user name: account.json (the account as the
// practice enrolled it), one file per claim received under claims/ (the claim form's data) and
// statuses.json (each claim's status, by invoice and policy). A claim is worked out when it is
// received: Accepted when it names the payer, the subscriber's policy number and a charged line,
// Rejected (with what is missing) otherwise; a status request answers what was recorded.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class ENSInterface : DataAccessObject, IENSInterface
    {
        private static readonly object folderLock = new object();

        private static string folder => ConfigurationManager.AppSettings["ENSFolder"] ?? Environment.GetEnvironmentVariable("ENSFolder")
            ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "ens");

        private static string claimKey(int nPatientBillId, int nPatientInsuranceId) => nPatientBillId + "-" + nPatientInsuranceId;

        /// <summary>
        /// The conflicts that stop the invoice from being sent (one row per conflict): the invoice
        /// must exist, pass the claim form's own checks (PatientBills.CanPrintClaimById) and be
        /// open on no other workstation.
        /// </summary>
        public DataTable ValidateInvoice(int nPatientBillId, string strComputerName)
        {
            DataTable dtConflicts = conflictsTable();
            if (Client.PatientBills.GetById(nPatientBillId) == null)
            {
                dtConflicts.Rows.Add("Invoice " + nPatientBillId + " not found");
                return dtConflicts;
            }
            foreach (DataRow drCheck in new[] { Client.PatientBills.CanPrintClaimById(nPatientBillId), Client.PatientBills.CanBeLockedById(nPatientBillId, strComputerName) })
                if (!Convert.ToBoolean(drCheck["Result"]))
                    dtConflicts.Rows.Add(Convert.ToString(drCheck["Message"]));
            return dtConflicts;
        }

        /// <summary>
        /// Sends the claim under the invoice's account (else the default one) and returns the
        /// tables Status (one row) and Conflicts: a claim with conflicts, or with no account, is not
        /// sent and its status is "Error". Each sending is logged on the invoice's claim history.
        /// </summary>
        public DataSet SendProfessionalClaim(int nPatientBillId, int nPatientInsuranceId, int nEnsAccountId, int nInsuranceNumber, bool bSendAsOriginalClaim, int nDefaultEnsAccountId, bool bRenameProblemsTab, DataTable dtConflicts)
        {
            DataTable conflicts = dtConflicts != null ? dtConflicts.Copy() : ValidateInvoice(nPatientBillId, "");
            conflicts.TableName = "Conflicts";
            int nAccountId = nEnsAccountId > 0 ? nEnsAccountId : nDefaultEnsAccountId;
            DataRow drAccount = Client.EnsAccounts.GetById(nAccountId);
            if (conflicts.Rows.Count == 0 && drAccount == null)
                conflicts.Rows.Add("No clearinghouse account is set for the claim.");

            string strStatus = "Error";
            string strClaimFile = "";
            double dAmount = 0;
            if (conflicts.Rows.Count == 0)
            {
                DataSet dsClaim = Client.PatientBills.GetDataToPrintClaim(nPatientBillId);
                dAmount = Convert.ToDouble(dsClaim.Tables["PatientBills"].Rows[0]["TotalCost"]);
                List<string> lstMissing = missing(dsClaim, nInsuranceNumber);
                var claim = new JObject
                {
                    ["Received"] = DateTime.Now,
                    ["Practice"] = Client.LoggedPracticeName,
                    ["PatientBillId"] = nPatientBillId,
                    ["PatientInsuranceId"] = nPatientInsuranceId,
                    ["InsuranceNumber"] = nInsuranceNumber,
                    ["OriginalClaim"] = bSendAsOriginalClaim,
                    ["Status"] = lstMissing.Count == 0 ? "Accepted" : "Rejected",
                    ["Problems"] = new JArray(lstMissing),
                    ["Claim"] = JObject.Parse(JsonConvert.SerializeObject(dsClaim))
                };
                lock (folderLock)
                {
                    string strAccountFolder = accountFolder(drAccount);
                    string strClaims = Path.Combine(strAccountFolder, "claims");
                    Directory.CreateDirectory(strClaims);
                    File.WriteAllText(Path.Combine(strAccountFolder, "account.json"), new JObject
                    {
                        ["Name"] = Convert.ToString(drAccount["Name"]),
                        ["Organization"] = Convert.ToString(drAccount["Organization"]),
                        ["Username"] = Convert.ToString(drAccount["Username"]),
                        ["BillingNPI"] = Convert.ToString(drAccount["BillingNPI"])
                    }.ToString());
                    strClaimFile = Path.Combine(strClaims, claimKey(nPatientBillId, nPatientInsuranceId) + "-" + (Directory.GetFiles(strClaims).Length + 1) + ".json");
                    File.WriteAllText(strClaimFile, claim.ToString());
                    JObject statuses = loadStatuses(strAccountFolder);
                    statuses[claimKey(nPatientBillId, nPatientInsuranceId)] = new JObject { ["Status"] = claim["Status"], ["Problems"] = claim["Problems"], ["Claim"] = Path.GetFileName(strClaimFile) };
                    File.WriteAllText(Path.Combine(strAccountFolder, "statuses.json"), statuses.ToString());
                }
                strStatus = "Sent";
            }
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dAmount, strStatus, nAccountId, strClaimFile, strStatus, "Send Claim",
                string.Join(" ", conflicts.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0]))));
            return result(strStatus, conflicts);
        }

        /// <summary>
        /// The status recorded for the claim under the account (else the default one), with the
        /// problems of a rejected claim as conflicts, or "Not Sent" for one never received.
        /// </summary>
        public DataSet RequestProfessionalClaimStatus(int nPatientBillId, int nPatientInsuranceId, int nEnsAccountId, int nDefaultEnsAccountId)
        {
            int nAccountId = nEnsAccountId > 0 ? nEnsAccountId : nDefaultEnsAccountId;
            DataRow drAccount = Client.EnsAccounts.GetById(nAccountId);
            DataTable conflicts = conflictsTable();
            string strStatus = "Not Sent";
            if (drAccount != null)
                lock (folderLock)
                {
                    JToken status = loadStatuses(accountFolder(drAccount))[claimKey(nPatientBillId, nPatientInsuranceId)];
                    if (status != null)
                    {
                        strStatus = (string)status["Status"];
                        foreach (JToken problem in status["Problems"]) conflicts.Rows.Add((string)problem);
                    }
                }
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, 0, strStatus, nAccountId, "", strStatus, "Claim Status",
                string.Join(" ", conflicts.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0]))));
            return result(strStatus, conflicts);
        }

        /// <summary>What the clearinghouse needs of a claim and does not find in it.</summary>
        private static List<string> missing(DataSet dsClaim, int nInsuranceNumber)
        {
            var lstMissing = new List<string>();
            DataTable dtPlan = dsClaim.Tables["InsurancePlan" + nInsuranceNumber];
            DataTable dtPolicy = dsClaim.Tables["PatientInsurance" + nInsuranceNumber];
            if (dtPlan == null || dtPlan.Rows.Count == 0 || Convert.ToString(dtPlan.Rows[0]["Code"]).Trim() == "")
                lstMissing.Add("The payer id is missing.");
            if (dtPolicy == null || dtPolicy.Rows.Count == 0 || Convert.ToString(dtPolicy.Rows[0]["Policy"]).Trim() == "")
                lstMissing.Add("The subscriber's policy number is missing.");
            DataTable dtLines = dsClaim.Tables["PatientChargeDetail"];
            if (dtLines == null || !dtLines.Rows.Cast<DataRow>().Any(r => Convert.ToString(r["ProcCode"]).Trim() != "" && Convert.ToDouble(r["TotalPrice"]) > 0))
                lstMissing.Add("The claim has no charged procedure line.");
            return lstMissing;
        }

        private static string accountFolder(DataRow drAccount)
        {
            string strName = Convert.ToString(drAccount["Username"]).Trim();
            if (strName == "") strName = "account" + drAccount["EnsAccountId"];
            foreach (char c in Path.GetInvalidFileNameChars()) strName = strName.Replace(c, '_');
            return Path.Combine(folder, strName);
        }

        private static JObject loadStatuses(string strAccountFolder)
        {
            string strFile = Path.Combine(strAccountFolder, "statuses.json");
            return File.Exists(strFile) ? JObject.Parse(File.ReadAllText(strFile)) : new JObject();
        }

        private static DataTable conflictsTable()
        {
            DataTable dtConflicts = new DataTable("Conflicts");
            dtConflicts.Columns.Add("Conflict", typeof(string));
            return dtConflicts;
        }

        private static DataSet result(string strStatus, DataTable conflicts)
        {
            DataSet ds = new DataSet();
            DataTable dtStatus = ds.Tables.Add("Status");
            dtStatus.Columns.Add("Status", typeof(string));
            dtStatus.Rows.Add(strStatus);
            ds.Tables.Add(conflicts);
            return ds;
        }
    }
}

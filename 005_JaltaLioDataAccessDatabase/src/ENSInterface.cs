// Stands for the remote claims clearinghouse (ENS): professional claims sent, their status, and the
// check of an invoice before sending. It can't be had here, so this is a plain in-process
// stand-in: claims are kept in this process and their status is what was recorded when sent.
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ENSInterface : DataAccessObject, IENSInterface
    {
        private static readonly Dictionary<string, string> claims = new Dictionary<string, string>();

        private static string claimKey(int nPatientBillId, int nPatientInsuranceId) => nPatientBillId + ":" + nPatientInsuranceId;

        /// <summary>
        /// The conflicts that stop the invoice from being sent (one row per conflict); an invoice
        /// that does not exist is the only one found here.
        /// </summary>
        public DataTable ValidateInvoice(int nPatientBillId, string strComputerName)
        {
            DataTable dtConflicts = new DataTable("Conflicts");
            dtConflicts.Columns.Add("Conflict", typeof(string));
            if (Client.PatientBills.GetById(nPatientBillId) == null)
                dtConflicts.Rows.Add("Invoice " + nPatientBillId + " not found");
            return dtConflicts;
        }

        /// <summary>
        /// Records the claim and returns the tables Status (one row) and Conflicts: a claim with
        /// conflicts is not sent and its status is "Error".
        /// </summary>
        public DataSet SendProfessionalClaim(int nPatientBillId, int nPatientInsuranceId, int nEnsAccountId, int nInsuranceNumber, bool bSendAsOriginalClaim, int nDefaultEnsAccountId, bool bRenameProblemsTab, DataTable dtConflicts)
        {
            DataTable conflicts = dtConflicts != null ? dtConflicts.Copy() : ValidateInvoice(nPatientBillId, "");
            conflicts.TableName = "Conflicts";
            string strStatus = conflicts.Rows.Count > 0 ? "Error" : "Sent";
            if (conflicts.Rows.Count == 0)
                lock (claims) claims[claimKey(nPatientBillId, nPatientInsuranceId)] = strStatus;
            return result(strStatus, conflicts);
        }

        /// <summary>
        /// The recorded status of the claim, or "Not Sent" for one never sent.
        /// </summary>
        public DataSet RequestProfessionalClaimStatus(int nPatientBillId, int nPatientInsuranceId, int nEnsAccountId, int nDefaultEnsAccountId)
        {
            string strStatus;
            lock (claims)
                if (!claims.TryGetValue(claimKey(nPatientBillId, nPatientInsuranceId), out strStatus)) strStatus = "Not Sent";
            DataTable conflicts = new DataTable("Conflicts");
            conflicts.Columns.Add("Conflict", typeof(string));
            return result(strStatus, conflicts);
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

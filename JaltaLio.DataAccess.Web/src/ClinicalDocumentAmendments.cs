/*
 * Sends clinical document amendment calls through the inherited Client, each time copying the
 * arguments into a dictionary whose keys are the names the service receives. Insert and Update
 * share the bare ClinicalDocumentAmendments route and differ by verb and by the
 * nClinicalDocumentAmendmentId key. The read is keyed by document Id, not by amendment Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web access to the ClinicalDocumentAmendments records: each call goes to the "ClinicalDocumentAmendments" routes of the service,
    /// with the parameters named as in the interface.
    /// </summary>
    public class ClinicalDocumentAmendments : DataAccessObject, IClinicalDocumentAmendments
    {
        /// <summary>
        /// Returns the int the service sends back from the POST; strAuditLogComments travels with
        /// the amendment fields in the same request.
        /// </summary>
        public int Insert(int nPatientId, int nCDocumentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDocumentId", nCDocumentId },
                { "strRequestor", strRequestor },
                { "strRequestDetail", strRequestDetail },
                { "strChangeRequested", strChangeRequested },
                { "strStatus", strStatus },
                { "strComments", strComments },
                { "strAuditLogComments", strAuditLogComments }
            };
            return this.Client.Execute<int>("ClinicalDocumentAmendments", "POST", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// Sends every field, so fields that are not changing must be passed with their current
        /// values; nothing is returned.
        /// </summary>
        public void Update(int nPatientId, int nCDocumentId, int nClinicalDocumentAmendmentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nPatientId", nPatientId },
                { "nCDocumentId", nCDocumentId },
                { "nClinicalDocumentAmendmentId", nClinicalDocumentAmendmentId },
                { "strRequestor", strRequestor },
                { "strRequestDetail", strRequestDetail },
                { "strChangeRequested", strChangeRequested },
                { "strStatus", strStatus },
                { "strComments", strComments },
                { "strAuditLogComments", strAuditLogComments }
            };
            this.Client.Execute("ClinicalDocumentAmendments", "PUT", args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        /// <summary>
        /// GetDataRow gives back a single row, even though the lookup is by document Id rather than
        /// amendment Id.
        /// </summary>
        public DataRow GetByDocumentId(int nCDocumentId)
        {
            var args = new Dictionary<string, dynamic>
            {
                { "nCDocumentId", nCDocumentId }
            };
            return this.Client.GetDataRow("ClinicalDocumentAmendments/GetByDocumentId", "GET", args);
        }
    }
}

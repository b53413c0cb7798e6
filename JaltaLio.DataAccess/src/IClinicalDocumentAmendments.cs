/*
 * Defines the data-access contract for amendment requests on a clinical document. Insert records
 * the requestor, request details, requested change, status and comments for a patient's document
 * and returns an int. Update rewrites those fields by amendment id, and GetByDocumentId reads a
 * single DataRow by document id.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDocumentAmendments : IDataAccessObject
    {
        /// <summary>
        /// strAuditLogComments is a separate argument from strComments, so callers supply both
        /// texts.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentAmendmentId)]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nCDocumentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments);

        /// <summary>
        /// The amendment is identified by nClinicalDocumentAmendmentId, the third argument, after
        /// the patient and document ids.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentAmendmentId, "nClinicalDocumentAmendmentId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCDocumentId, int nClinicalDocumentAmendmentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments);
        /// <summary>
        /// Returns one DataRow, not a set, for a document id.
        /// </summary>
        DataRow GetByDocumentId(int nCDocumentId);
    }
}

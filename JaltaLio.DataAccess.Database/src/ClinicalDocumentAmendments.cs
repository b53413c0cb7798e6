/*
 * Stores amendment requests made against clinical documents. After each insert or update it writes
 * a clinical audit trail entry, tagged with the amendments table and an add or edit action. The
 * patient id passed to Insert and Update is used only for that audit entry and is not stored on
 * the amendment row. The lookup method searches by the clinical document id.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalDocumentAmendments : DataAccessObject, IClinicalDocumentAmendments
    {
		public int Insert(int nPatientId, int nCDocumentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments)
        {
			string strSQL = @"INSERT INTO ClinicalDocumentAmendments (
                CDocumentId,
                Requestor,
                RequestDetail,
                ChangeRequested,
                Status,
                Comments) 
            VALUES (
                ?CDocumentId,
                ?Requestor,
                ?RequestDetail,
                ?ChangeRequested,
                ?Status,
                ?Comments)";

			Dictionary<string, object> p = new Dictionary<string, object>()
            {
				{ "?CDocumentId", nCDocumentId },
                { "?Requestor", strRequestor },
                { "?RequestDetail", strRequestDetail },
                { "?ChangeRequested", strChangeRequested},
				{ "?Status", strStatus },
                { "?Comments", strComments }
            };

			// The value returned by Client.Execute is taken as the new amendment's id. Both the
			// audit entry and the caller use it, so the insert has to run before the audit call.
			int nClinicalDocumentAmendmentId = Client.Execute(strSQL, p);

            // Audit Log
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocumentAmendments, nClinicalDocumentAmendmentId, (int)Actions.ActionAdd, strAuditLogComments);

			return nClinicalDocumentAmendmentId;
		}

        public void Update(int nPatientId, int nCDocumentId, int nClinicalDocumentAmendmentId, string strRequestor, string strRequestDetail, string strChangeRequested, string strStatus, string strComments, string strAuditLogComments)
        {
			// The row must match both the document id and the amendment id. If an amendment id is
			// paired with another document, nothing is updated, but the audit entry below is still
			// written.
			string strSQL = @"UPDATE ClinicalDocumentAmendments SET 
                Requestor=?Requestor, 
                RequestDetail=?RequestDetail, 
                ChangeRequested=?ChangeRequested, 
                Status=?Status, 
                Comments=?Comments
            WHERE CDocumentId=?CDocumentId 
              AND ClinicalDocumentAmendmentId=?ClinicalDocumentAmendmentId";

            Dictionary<string, object> p = new Dictionary<string, object>()
			{
                { "?Requestor", strRequestor },
                { "?RequestDetail", strRequestDetail },
                { "?ChangeRequested", strChangeRequested},
				{ "?Status", strStatus },
                { "?Comments", strComments },
				{ "?CDocumentId", nCDocumentId },
                { "?ClinicalDocumentAmendmentId", nClinicalDocumentAmendmentId }
            };

            Client.Execute(strSQL, p);

            // Audit Log
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocumentAmendments, nClinicalDocumentAmendmentId, (int)Actions.ActionEdit, strAuditLogComments);
        }

		public DataRow GetByDocumentId(int nCDocumentId)
        {          
			// The match is on the document id alone, with no status or deleted-flag filter, and
			// the result is returned as one DataRow.
			string strSQL = "SELECT * FROM ClinicalDocumentAmendments WHERE CDocumentId=?cdocumentid";
            Dictionary<string, object> p = new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId },
            };

            return Client.GetDataRow(strSQL, p);
        }
    }
}

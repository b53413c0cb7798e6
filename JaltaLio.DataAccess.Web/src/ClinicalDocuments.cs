using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Thin client over the ClinicalDocuments web service; each method packs its arguments into a
    /// name-to-value dictionary and hands it to Client, so the dictionary keys must match the
    /// service's parameter names exactly, including case.
    /// </summary>
    public class ClinicalDocuments : DataAccessObject, IClinicalDocuments
    {
        #region Methods

        #region Get

        /// <summary>
        /// Query the documents and pages.
        /// </summary>
        /// <param name="nPatientId">The Patient Id</param>
        /// <returns>The documents and pages for that patient</returns>
        public DataSet GetByPatientId(int nPatientId, bool bShowDisabled, List<int> lstPatientDocumentViewsIds)
        {
            // The list of view Ids travels in the request body, which is why this lookup uses POST
            // while the single-Id lookups use GET.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                {"bShowDisabled", bShowDisabled },
                { "lstPatientDocumentViewsIds", lstPatientDocumentViewsIds }
            };

            // Returns the whole DataSet as the service sends it, so callers depend on the table
            // order and column names chosen on the service side.
            return Client.GetDataSet("ClinicalDocuments/GetByPatientId", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Query the documents and pages that are assigned to a given user.
        /// </summary>
        /// <param name="nAssignedUserId">The assigned user Id</param>
        /// <returns>The documents and pages that are assigned to the user</returns>
        public DataSet GetByAssignedUserId(int nAssignedUserId)
        {
            // Only the assigned user's Id is sent; any further narrowing of the result happens on
            // the service side.
            var parameters = new Dictionary<string, object>
            {
                { "nAssignedUserId", nAssignedUserId }
            };

            // GET with a single scalar parameter, in the same pattern as the other single-Id
            // lookups in this class.
            return Client.GetDataSet("ClinicalDocuments/GetByAssignedUserId", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Query the documents and pages of all patients that user has access.
        /// </summary>
        /// <returns>The documents and pages of all patients that security allows</returns>
        public DataSet GetDocumentMaintenance()
        {
            // Passes null instead of an empty dictionary because the call takes no filter; which
            // patients come back is decided by the service for the calling user.
            return Client.GetDataSet("ClinicalDocuments/GetDocumentMaintenance", HttpMethods.GET, null);
        }

        /// <summary>
        /// Query the clinical documents details and pages by Clinical Document Id.
        /// </summary>
        /// <param name="nCDocumentId">The Document Id</param>
        /// <returns>Details of the clinical document</returns> 
        public DataRow GetById(int nCDocumentId)
        {
            // The same key name is used by every single-document call here; renaming it on one
            // side breaks all of them.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // Uses the bare resource route with GET; Insert posts to this same route and Update
            // and Delete reuse it with PUT and DELETE, so the HTTP verb alone selects the
            // operation.
            return Client.GetDataRow("ClinicalDocuments", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Query the clinical documents details by Clinical Document Id.
        /// </summary>
        /// <param name="nCDocumentId">The Document Id</param>
        /// <returns>Details of the clinical document</returns> 
        public DataRow GetDetailsById(int nCDocumentId, bool bInsertClinicalAuditTrail = false, int nActionType = 0)
        {
            // Defaults leave bInsertClinicalAuditTrail false and nActionType 0, so a plain read
            // writes no audit entry unless the caller asks for one.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "bInsertClinicalAuditTrail", bInsertClinicalAuditTrail },
                { "nActionType", nActionType},
            };

            // Unlike GetById, this goes to its own sub-route and carries the audit flags along
            // with the Id.
            return Client.GetDataRow("ClinicalDocuments/GetDetailsById", HttpMethods.GET, parameters);
        }


        /// <summary>
        /// Query the clinical documents details and pages by Clinical Document Id.
        /// </summary>
        /// <param name="nCDocumentId">The Document Id</param>
        /// <returns>Details and pages of the clinical document</returns>
        public DataSet GetDetailsAndDocumentsPagesById(int nCDocumentId)
        {
            // One round trip returns both the details and the pages, instead of calling
            // GetDetailsById and the pages lookup separately.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            return Client.GetDataSet("ClinicalDocuments/GetDetailsAndDocumentsPagesById", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Query the clinical documents needed for the DocumentListViewItem by Clinical Document Id.
        /// </summary>
        /// <param name="lstDocumentIds">The Document Ids</param>
        /// <returns>Details of the clinical documents for DocumentListViewItem</returns>
        public DataTable GetForListViewItemById(List<int> lstDocumentIds)
        {
            // The Ids go as a list in the body; the route is POSTed so a long list is not limited
            // by URL length.
            var parameters = new Dictionary<string, object>
            {
                { "lstDocumentIds", lstDocumentIds }
            };

            // Returns one table with one row per requested document; an empty list simply yields
            // whatever the service returns for no Ids.
            return Client.GetDataTable("ClinicalDocuments/GetForListViewItemById", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Query the patient Id by clinical document Id.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        /// <returns>The patient Id</returns>
        public int GetPatientIdById(int nCDocumentId)
        {
            // Single-value lookup; WebExecuteType.GetOne below makes Client return one scalar
            // converted to int.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // When no row matches, the int that comes back depends on how Client converts the
            // service response.
            return Client.Execute<int>("ClinicalDocuments/GetPatientIdById",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Query the document Id by externalId2.
        /// </summary>
        /// <param name="strExternalId2">The External Id2</param>
        /// <param name="strDocType">The Doc Type</param>
        /// <returns>The document Id</returns>
        public int GetDocumentIDbyExternalID2(string strExternalId2, string strDocType)
        {
            // These keys are lower-case, unlike the prefixed names used elsewhere, and must stay
            // exactly as written to match the service.
            var parameters = new Dictionary<string, object>
            {
                { "externalid2", strExternalId2 },
                { "doctype", strDocType }
            };

            // Looks up a document by the pair of external Id and document type, returning a single
            // scalar through GetOne.
            return Client.Execute<int>("ClinicalDocuments/GetDocumentIDbyExternalID2",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Query the file storage Id by clinical document Id.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        /// <returns>The file storage Id</returns>
        public int GetFileStorageIdById(int nCDocumentId)
        {
            // The file storage Id links the document to its stored file; the request has the same
            // shape as GetPatientIdById.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // Returns one value through GetOne, in the same way as the other Id lookups in this
            // class.
            return Client.Execute<int>("ClinicalDocuments/GetFileStorageIdById",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Reads the sticky notes text; the route name GetStickyNotes differs from the method name,
        /// so search by route when tracing calls.
        /// </summary>
        public string GetStickyNotesById(int nCDocumentId)
        {
            // Same single-key payload as the other Id lookups.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // Returns the notes as a string scalar.
            return Client.Execute<string>("ClinicalDocuments/GetStickyNotes",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Reads the stored header text; UpdateHeader writes the same value.
        /// </summary>
        public string GetHeaderById(int nCDocumentId)
        {
            // Same single-key payload as the other Id lookups.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // Returns the header as a string scalar.
            return Client.Execute<string>("ClinicalDocuments/GetHeaderById",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }
        #endregion

        #region Insert

        /// <summary>
        /// Inserts a new clinical document.
        /// </summary>
        /// <param name="nPatientId">The patient Id</param>
        /// <param name="strDocType">The type of the document</param>
        /// <param name="strTabName">The tab field of the document</param>
        /// <param name="strDescription">The description of the document</param>
        /// <param name="dtDocument">The document Date</param>
        /// <param name="nExternalDocId">ExternalDocId</param>
        /// <returns>The new inserted document</returns>
        public DataRow Insert(int nPatientId, string strDocType, string strTabName, string strDescription,
            DateTime dtDocument, int nExternalDocId, string strExternalId2 = "",
            int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0, int nActionType = 0,
            bool bAllRecordsIncluded = false, bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true,
            bool bInsertClinicalAuditTrail = false, int nTableId = 0, List<int> lstCDocumentIds = null,
            string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0)
        {
            // Every optional argument is always sent, defaults included, so the service receives
            // the full key set even when the caller leaves them out; a null lstCDocumentIds is
            // sent as null.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "strDocType", strDocType },
                { "strTabName", strTabName },
                { "strDescription", strDescription },
                { "dtDocument", dtDocument },
                { "nExternalDocId", nExternalDocId },
                { "strExternalId2", strExternalId2 },
                { "nPrescriptionDetailId", nPrescriptionDetailId },
                { "nDocumentTemplateId", nDocumentTemplateId },
                { "nApptId", nApptId },
                { "nActionType", nActionType },
                { "bAllRecordsIncluded", bAllRecordsIncluded },
                { "bTransitionOfCare", bTransitionOfCare },
                { "bInsertTabName", bInsertTabName },
                { "bGenerateStorageId", bGenerateStorageId},
                { "bInsertClinicalAuditTrail", bInsertClinicalAuditTrail },
                { "nTableId", nTableId },
                { "lstCDocumentIds", lstCDocumentIds },
                { "strCommentsClinicalAuditTrail", strCommentsClinicalAuditTrail },
                { "bInsertAsDeleted", bInsertAsDeleted },
                { "nUserId", nUserId }
            };

            // POST to the bare resource route creates the document and returns the new row, so
            // callers read the generated Id from it.
            return Client.GetDataRow("ClinicalDocuments", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Same arguments and payload as Insert plus strGmailEmailId, posted to a separate Insert2
        /// route; keep both key lists in step when adding a field.
        /// </summary>
        public DataRow Insert2(int nPatientId, string strDocType, string strTabName, string strDescription,
            DateTime dtDocument, int nExternalDocId, string strExternalId2 = "",
            int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0, int nActionType = 0,
            bool bAllRecordsIncluded = false, bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true,
            bool bInsertClinicalAuditTrail = false, int nTableId = 0, List<int> lstCDocumentIds = null,
            string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0,
            string strGmailEmailId = "")
        {
            // Keys match Insert one for one except the final strGmailEmailId entry.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "strDocType", strDocType },
                { "strTabName", strTabName },
                { "strDescription", strDescription },
                { "dtDocument", dtDocument },
                { "nExternalDocId", nExternalDocId },
                { "strExternalId2", strExternalId2 },
                { "nPrescriptionDetailId", nPrescriptionDetailId },
                { "nDocumentTemplateId", nDocumentTemplateId },
                { "nApptId", nApptId },
                { "nActionType", nActionType },
                { "bAllRecordsIncluded", bAllRecordsIncluded },
                { "bTransitionOfCare", bTransitionOfCare },
                { "bInsertTabName", bInsertTabName },
                { "bGenerateStorageId", bGenerateStorageId },
                { "bInsertClinicalAuditTrail", bInsertClinicalAuditTrail },
                { "nTableId", nTableId },
                { "lstCDocumentIds", lstCDocumentIds },
                { "strCommentsClinicalAuditTrail", strCommentsClinicalAuditTrail },
                { "bInsertAsDeleted", bInsertAsDeleted },
                { "nUserId", nUserId },
                { "strGmailEmailId", strGmailEmailId }
            };

            // Returns the inserted row, like Insert.
            return Client.GetDataRow("ClinicalDocuments/Insert2", HttpMethods.POST, parameters);
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates an existing clinical document.
        /// </summary>
        /// <param name="nPatientId">The patient Id</param>
        /// <param name="nCDocumentId">The document Id</param>
        /// <param name="nDocumentTypeId">type of the document</param>
        /// <param name="dtDocument">The date of the document</param>
        /// <param name="strTabName">The tab field of the document</param>
        /// <param name="strDescription">The description of the document</param>
        public void Update(int nPatientId, int nCDocumentId, int nDocumentTypeId, DateTime dtDocument,
            string strTabName, string strDescription)
        {
            // Sends every editable field, so the caller must pass the current values of the fields
            // it does not mean to change.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nCDocumentId", nCDocumentId },
                { "nDocumentTypeId", nDocumentTypeId },
                { "dtDocument", dtDocument },
                { "strTabName", strTabName },
                { "strDescription", strDescription },
            };

            // PUT to the bare route updates the record; nothing comes back, so errors surface only
            // through Client.
            Client.Execute("ClinicalDocuments", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Updates an existing clinical document description.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        /// <param name="strDescription">The description of the document</param>
        public void UpdateDescription(int nCDocumentId, string strDescription)
        {
            // Changes only the description; the other fields are not sent.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "strDescription", strDescription },
            };

            // PUT on a dedicated route, leaving the remaining columns untouched.
            Client.Execute("ClinicalDocuments/UpdateDescription", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Changes the description and passes nAction, nPatientId and the comments along in the
        /// same request.
        /// </summary>
        public void UpdateDescriptionAndActionType(int nCDocumentId, string strDescription, int nAction, int nPatientId, string strCommentsClinicalAuditTrail)
        {
            // nPatientId and the comments are sent together with nAction in one call.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "strDescription", strDescription },
                { "nAction", nAction },
                { "nPatientId", nPatientId },
                { "strCommentsClinicalAuditTrail", strCommentsClinicalAuditTrail }
            };

            // One PUT carries all of them, so there is no separate audit call to keep in step.
            Client.Execute("ClinicalDocuments/UpdateDescriptionAndActionType", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Writes the header text read back by GetHeaderById.
        /// </summary>
        public void UpdateHeader(int nCDocumentId, string strHeader)
        {
            // Same Id key as the read, plus the new header.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "strHeader", strHeader },
            };

            // No return value; the header is replaced with the given string.
            Client.Execute("ClinicalDocuments/UpdateHeader", HttpMethods.PUT, parameters);
        }



        /// <summary>
        /// Updates a clinical document as viewed.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        public void UpdateAsViewed(int nCDocumentId)
        {
            // Only the Id is sent; what changes on the record is handled by the service.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // PUT on a dedicated route with no response body.
            Client.Execute("ClinicalDocuments/UpdateAsViewed", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Updates a clinical document sticky note.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        /// <param name="strStickyNotes">The new sticky notes</param>
        public void UpdateStickyNotes(int nCDocumentId, string strStickyNotes)
        {
            // The given string is sent as the new notes value.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "strStickyNotes", strStickyNotes }
            };

            // Counterpart of GetStickyNotesById.
            Client.Execute("ClinicalDocuments/UpdateStickyNotes", HttpMethods.PUT, parameters);
        }
        #endregion

        #region Assign
        /// <summary>
        /// Assign a document to a new user or update the doctor that is assigned.
        /// </summary>
        /// <param name="nPatientId">The patient Id</param>
        /// <param name="nCDocumentId">The document Id</param>
        /// <param name="nAssignedUserId">The user id</param>
        public void Assign(int nPatientId, int nCDocumentId, int nAssignedUserId, string strTaskDesc, int nUserId)
        {
            // nUserId is passed separately from nAssignedUserId, so the user doing the assigning
            // is identified apart from the assignee.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nCDocumentId", nCDocumentId },
                { "nAssignedUserId", nAssignedUserId },
                { "strTaskDesc", strTaskDesc },
                { "nUserId", nUserId }
            };

            // PUT with no result; task creation, if any, is up to the service.
            Client.Execute("ClinicalDocuments/Assign", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Assign a document Id to a new user or update the doctor that is assigned.
        /// </summary>
        /// <param name="nDocumentIds">The list of document Ids</param>
        /// <param name="nAssignedUserId">The user id</param>
        /// <param name="strTaskDesc">the task description</param>
        public void AssignList(List<int> nDocumentIds, int nAssignedUserId, string strTaskDesc)
        {
            // Batch form of Assign with no patient Id or acting user; every document in the list
            // gets the same assignee and task text.
            var parameters = new Dictionary<string, object>
            {
                { "nDocumentIds", nDocumentIds },
                { "nAssignedUserId", nAssignedUserId },
                { "strTaskDesc", strTaskDesc }
            };

            // One request for the whole list, so the service handles the batch in one call.
            Client.Execute("ClinicalDocuments/AssignList", HttpMethods.PUT, parameters);
        }
        #endregion

        #region Copy

        /// <summary>
        /// Copy a clinical document to another document.
        /// </summary>
        /// <param name="nPatientId">The patient Id</param>
        /// <param name="nCDocumentId">The document Id</param>
        public int Copy(int nPatientId, int nCDocumentId)
        {
            // The key is spelled nCDocumentID with a capital D here, unlike the other calls, and
            // must match the service.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nCDocumentID", nCDocumentId }
            };

            // Returns the new document's Id; pages are copied through ClinicalDocumentsPages.Copy
            // with these two Ids.
            return Client.Execute<int>("ClinicalDocuments/Copy", HttpMethods.POST, parameters, WebExecuteType.GetOne);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes a clinical document.
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        public void Delete(int nCDocumentId, bool bPermanently)
        {
            // bPermanently chooses between a recoverable delete and a permanent one; only a
            // recoverable delete can be reversed with Undelete.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "bPermanently", bPermanently }
            };

            // HTTP DELETE on the bare resource route, with the flag sent alongside the Id.
            Client.Execute("ClinicalDocuments", HttpMethods.DELETE, parameters);
        }

        /// <summary>
        /// Undeletes a clinical document
        /// </summary>
        /// <param name="nCDocumentId">The document Id</param>
        /// <param name="bUndeleteAllPages">bool indicating if all pages will be undeleted</param>
        public void Undelete(int nCDocumentId, bool bUndeleteAllPages)
        {
            // bUndeleteAllPages controls whether the document's pages are restored along with it.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "bUndeleteAllPages", bUndeleteAllPages }
            };

            // PUT rather than DELETE or POST, because the existing record is being changed.
            Client.Execute("ClinicalDocuments/Undelete", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Clears only the stored deleting user for a document; nothing else is sent.
        /// </summary>
        public void ClearDeletedUserId(int nCDocumentId)
        {
            // Same single-key payload as the other Id calls.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // PUT on its own route, separate from Undelete.
            Client.Execute("ClinicalDocuments/ClearDeletedUserId", HttpMethods.PUT, parameters);
        }
        #endregion

        #region Email
        /// <summary>
        /// Applies the signature to a clinical document
        /// </summary>
        /// <param name="nClinicalDocumentId">The document Id</param>
        /// <param name="bDictatedButNotreviewed">A bool indicating if the Document had the option Dictated but not reviewed checked</param>
        public void ApplySignatureById(int nClinicalDocumentId, bool bDictatedButNotreviewed)
        {
            // The key is nClinicalDocumentId, not nCDocumentId as in most calls; the flag records
            // the dictated but not reviewed option.
            var parameters = new Dictionary<string, object>
            {
                { "nClinicalDocumentId", nClinicalDocumentId },
                { "bDictatedButNotreviewed", bDictatedButNotreviewed}
            };

            // The signature is applied by the service; the client sends only the Id and the flag.
            Client.Execute("ClinicalDocuments/ApplySignatureById", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Sends a clinical document by email
        /// </summary>
        /// <param name="nClinicalDocumentId">The document Id</param>
        /// <returns>true or false based on if the email was successfully sent</returns>
        public bool SendEmailById(int nClinicalDocumentId)
        {
            // Uses the same nClinicalDocumentId key as the signature call.
            var parameters = new Dictionary<string, object>
            {
                { "nClinicalDocumentId", nClinicalDocumentId }
            };

            // Returns whether sending succeeded; false comes back as a value, not as an exception.
            return Client.Execute<bool>("ClinicalDocuments/SendEmailById",
                    HttpMethods.POST, parameters, WebExecuteType.GetOne);
        }
        #endregion

        /// <summary>
        /// Returns the clinical summary as one HTML string produced by the service.
        /// </summary>
        public string GetClinicalSummaryAsHtmlById(int nClinicalDocumentId)
        {
            // Same key as the other nClinicalDocumentId calls.
            var parameters = new Dictionary<string, object>
            {
                { "nClinicalDocumentId", nClinicalDocumentId }
            };

            // The HTML comes back as a single scalar through GetOne.
            return Client.Execute<string>("ClinicalDocuments/GetClinicalSummaryAsHtmlById",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        #endregion
    }
}

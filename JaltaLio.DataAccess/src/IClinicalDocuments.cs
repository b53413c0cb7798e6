/*
 * Defines the data-access contract for a patient's clinical documents. It covers reads by patient,
 * assigned user, id or external id, and single-field getters and setters for the header,
 * description and sticky notes. It also covers assignment to users, copy, delete and undelete,
 * signature, email and an HTML summary. Insert and Insert2 create a document and return its
 * DataRow, with many optional arguments for tab name, storage id, audit trail and
 * inserted-as-deleted state. GetDetailsById takes the same audit trail flag and action type as
 * Insert.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDocuments : IDataAccessObject
    {
        /// <summary>
        /// lstPatientDocumentViewsIds is a required list argument, alongside bShowDisabled.
        /// </summary>
        DataSet GetByPatientId(int nPatientId, bool bShowDisabled, List<int> lstPatientDocumentViewsIds);
        DataSet GetByAssignedUserId(int nAssignedUserId);
        DataSet GetDocumentMaintenance();
        DataRow GetById(int nCDocumentId);

        /// <summary>
        /// bInsertClinicalAuditTrail and nActionType default to false and 0, the same defaults
        /// Insert uses.
        /// </summary>
        DataRow GetDetailsById(int nCDocumentId, bool bInsertClinicalAuditTrail = false, int nActionType = 0);

        DataSet GetDetailsAndDocumentsPagesById(int nCDocumentId);

        /// <summary>
        /// Takes a list of ids and returns one DataTable, so several list view items come back from
        /// a single call.
        /// </summary>
        DataTable GetForListViewItemById(List<int> lstDocumentIds);

        int GetPatientIdById(int nCDocumentId);
        /// <summary>
        /// Looks up a document by a second external id string plus a document type string.
        /// </summary>
        int GetDocumentIDbyExternalID2(string externalid2, string strDocType);

        int GetFileStorageIdById(int nCDocumentId);
        string GetStickyNotesById(int nCDocumentId);
        string GetHeaderById(int nCDocumentId);

        /// <summary>
        /// Has twenty-one parameters, fifteen of them optional. Several consecutive ones share a
        /// type (int or bool), so pass them by name, because a positional slip binds silently to
        /// the wrong parameter. bGenerateStorageId is the only boolean that defaults to true.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        DataRow Insert(int nPatientId, string strDocType, string strTabName, string strDescription, DateTime dtDocument, int nExternalDocId, string strExternalId2 = "", int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0
            , int nActionType = 0, bool bAllRecordsIncluded = false, bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true, bool bInsertClinicalAuditTrail = false, int nTableId = 0, List<int> lstCDocumentIds = null, string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0);

        /// <summary>
        /// Takes the same parameters as Insert plus a trailing string that defaults to empty.
        /// Because it has a different name, overload resolution never chooses between Insert and
        /// Insert2.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        DataRow Insert2(int nPatientId, string strDocType, string strTabName, string strDescription, DateTime dtDocument, int nExternalDocId, string strExternalId2 = "", int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0
            , int nActionType = 0, bool bAllRecordsIncluded = false, bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true, bool bInsertClinicalAuditTrail = false, int nTableId = 0, List<int> lstCDocumentIds = null, string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0, string strGmailEmailId = "");

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCDocumentId, int nDocumentTypeId, DateTime dtDocument, string strTabName, string strDescription);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        void UpdateDescription(int nCDocumentId, string strDescription);

        /// <summary>
        /// Unlike UpdateDescription, also takes an action type, a patient id and an audit trail
        /// comment.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        void UpdateDescriptionAndActionType(int nCDocumentId, string strDescription, int nAction, int nPatientId, string strCommentsClinicalAuditTrail);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        void UpdateHeader(int nCDocumentId, string strHeader);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsViewed(int nCDocumentId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        void UpdateStickyNotes(int nCDocumentId, string strStickyNotes);

        /// <summary>
        /// Assign takes a user id and carries tracing attributes. AssignList, below, takes a list
        /// of document ids and has neither.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.LoggedUserId, "nUserId")]
        void Assign(int nPatientId, int nCDocumentId, int nAssignedUserId, string strTaskDesc, int nUserId);

        void AssignList(List<int> nDocumentIds, int nAssignedUserId, string strTaskDesc);

        /// <summary>
        /// Returns an int, unlike the void update methods.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Copy(int nPatientId, int nCDocumentId);

        /// <summary>
        /// bPermanently has no default, so each caller chooses explicitly between the two delete
        /// modes.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nCDocumentId, bool bPermanently);

        /// <summary>
        /// bUndeleteAllPages has no default either.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Undelete(int nCDocumentId, bool bUndeleteAllPages);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentId, "nCDocumentId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void ClearDeletedUserId(int nCDocumentId);

        /// <summary>
        /// These last three methods carry no tracing attributes, and SendEmailById returns a bool.
        /// </summary>
        void ApplySignatureById(int nClinicalDocumentId, bool bDictatedButNotreviewed);
        bool SendEmailById(int nClinicalDocumentId);
        string GetClinicalSummaryAsHtmlById(int nClinicalDocumentId);
    }
}

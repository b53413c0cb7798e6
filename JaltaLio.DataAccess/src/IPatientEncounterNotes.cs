/*
 * Declares data access for patient encounter notes. It has reads shaped for list views, combo
 * boxes, a patient's notes and single rows. It has several insert paths: from one template, from a
 * list of templates, from a clinical document and from a patient communication. It also has status
 * and open/closed updates, deletion, signature-document creation, and conversion of a note body
 * between RTF and HTML. GetById takes a computer name and a bMarkAsOpen flag, so a read can record
 * an open note. UpdateAsOpen and UpdateAsClosed take the same note id.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientEncounterNotes : IDataAccessObject
    {
        DataSet GetForListView(int nUserOwnerId);
        DataSet GetForComboBox(int nPatientId);
        DataTable GetByPatientId(int nPatientId);
        DataRow GetById(int nPatientEncounterNoteId, string strComputerName, bool bMarkAsOpen);

        /// <summary>
        /// nPatientCommunicationId is optional and defaults to 0. A call that leaves it out passes
        /// zero.
        /// </summary>
        int Insert(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId, System.DateTime dtService, int nProviderId, int nChiefComplaintId1,
            int nChiefComplaintId2, int nChiefComplaintId3, int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3, int nReferringDoctorId,
            int nNoteType, string strDescription, string strDocumentType, string strTabValue, int nPatientCommunicationId = 0);

        /// <summary>
        /// Takes a List&lt;int&gt; of template ids where Insert takes one template id, yet it still
        /// returns a single int.
        /// </summary>
        int InsertForEncounterNote(int nPatientId, List<int> nDocumentTemplateIds, int nAssignedUserId, int nUserOwnerId, System.DateTime dtCreate, System.DateTime dtService,
            int nProviderId, int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3, int nPatientTreatmentPlanId, int nReferringDoctorId,
            bool bUseMRPatientCommunication);

        /// <summary>
        /// The parameter list is the same as InsertForEncounterNote's, except that it takes one
        /// template id instead of a list. It returns HTML text rather than an id.
        /// </summary>
        string GetEncounterNoteAsHtml(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId, System.DateTime dtCreate, System.DateTime dtService,
            int nProviderId, int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3, int nPatientTreatmentPlanId, int nReferringDoctorId,
            bool bUseMRPatientCommunication);

        int InsertByClinicalDocumentId(int nPatientId, int nClinicalDocumentId, System.DateTime dtCreate, System.DateTime dtService, int nProviderId, string strDescription, string strDocumentType,
            string strTabValue);

        int InsertFromPatientCommunication(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId,  System.DateTime dtCreate, System.DateTime dtService, int nProviderId, int nPatientCommunicationId);

        void Update(int nPatientEncounterNoteID, int nUserOwnerId, string strStatus);
        void UpdateAsOpen(int nPatientEncounterNoteID, string strComputerName);
        void UpdateAsClosed(int nPatientEncounterNoteID);

        void Delete(int nPatientEncounterNoteID);

        /// <summary>
        /// Takes a list of ids, a quote id, two treatment plan ids and a template type, and returns
        /// the created documents as a DataSet.
        /// </summary>
        DataSet CreateSignatureDocuments(int nPatientId, List<int> listIds, int nPatientQuoteId, int nPatientTreatmentPlanId, int nPatientTreatmentPlanId2, int nTemplateType);

        /// <summary>
        /// The RTF version returns a string, while GetEmailBodyHTML below returns a DataRow for the
        /// same three ids.
        /// </summary>
        string GetEmailBodyRTF(int nPatientId, int nDocumentTemplatedId, int nPatientTreatmentPlanId);

        DataRow GetEmailBodyHTML(int nPatientId, int nDocumentTemplatedId, int nPatientTreatmentPlanId);
        /// <summary>
        /// GetNoteRtfAsHtmlById and UpdateNoteRtfFromHtml form a pair. The first reads a note's RTF
        /// as HTML, and the second writes HTML back as the note's RTF.
        /// </summary>
        string GetNoteRtfAsHtmlById(int nPatientEncounterNoteId);
        void UpdateNoteRtfFromHtml(int nPatientEncounterNoteId, string strNote);
    }
}

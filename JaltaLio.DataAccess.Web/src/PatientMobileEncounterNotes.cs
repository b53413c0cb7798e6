/*
 * Reads, creates, edits, files and deletes patient mobile encounter notes through the inherited
 * Client, sending each call as a route, an HTTP verb and a dictionary of named values. Queries
 * return a DataSet for lists, a single DataRow for one note, or a bare integer for the storage id
 * of one part of a note. Insert returns the new note id, and the id-based calls take that value as
 * nId. No call here clears a cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientMobileEncounterNotes : DataAccessObject, DataAccess.IPatientMobileEncounterNotes
    {
        /// <summary>
        /// Lists notes by owner, keyed by nUserOwnerId, the same value that Insert records for a
        /// new note.
        /// </summary>
        public DataSet GetForListView(int nUserOwnerId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nUserOwnerId", nUserOwnerId);

            return Client.GetDataSet("PatientMobileEncounterNotes/GetForListView", "GET", parameters);
        }

        /// <summary>
        /// Uses the same patient key as GetByPatientId but is sent to the separate GetForComboBox
        /// route.
        /// </summary>
        public DataSet GetForComboBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.GetDataSet("PatientMobileEncounterNotes/GetForComboBox", "GET", parameters);
        }

        /// <summary>
        /// Returns one DataRow rather than a DataSet, for the note whose id is nId.
        /// </summary>
        public DataRow GetById(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.GetDataRow("PatientMobileEncounterNotes/GetById", "GET", parameters);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.GetDataSet("PatientMobileEncounterNotes/GetByPatientId", "GET", parameters);
        }

        /// <summary>
        /// Each of the four storage id lookups sends only nId and returns the int from
        /// Execute&lt;int&gt;. They differ only in route, so each can be called alone or in any
        /// order.
        /// </summary>
        public int GetNoteStorageId(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.Execute<int>("PatientMobileEncounterNotes/GetNoteStorageId", "GET", parameters);
        }

        public int GetPhotoStorageId(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.Execute<int>("PatientMobileEncounterNotes/GetPhotoStorageId", "GET", parameters);
        }

        public int GetSiteMapDrawingStorageId(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.Execute<int>("PatientMobileEncounterNotes/GetSiteMapDrawingStorageId", "GET", parameters);
        }

        public int GetPhotoDrawingStorageId(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.Execute<int>("PatientMobileEncounterNotes/GetPhotoDrawingStorageId", "GET", parameters);
        }

        /// <summary>
        /// Creates a note and returns its new id. The three chief complaint ids and the three
        /// patient chief complaint ids come as numbered slots 1 to 3, and all six are sent on every
        /// call, so a caller with fewer complaints still passes a value for each slot. Patient,
        /// template and owner are sent only here, not by Update.
        /// </summary>
        public int Insert(
                            int nPatientId,
                            int nDocumentTemplateId,
                            int nUserOwnerId,
                            DateTime dtService,
                            int nProviderId,
                            int nChiefComplaintId1,
                            int nChiefComplaintId2,
                            int nChiefComplaintId3,
                            int nPatientChiefComplaintId1,
                            int nPatientChiefComplaintId2,
                            int nPatientChiefComplaintId3,
                            int nReferringDoctorId,
                            int nNoteType,
                            string strDescription,
                            string strDocumentType,
                            string strTabValue,
                            int nPatientTreatmentPlanId
        )
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nDocumentTemplateId", nDocumentTemplateId);
            parameters.Add("nUserOwnerId", nUserOwnerId);
            parameters.Add("dtService", dtService);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nChiefComplaintId1", nChiefComplaintId1);
            parameters.Add("nChiefComplaintId2", nChiefComplaintId2);
            parameters.Add("nChiefComplaintId3", nChiefComplaintId3);
            parameters.Add("nPatientChiefComplaintId1", nPatientChiefComplaintId1);
            parameters.Add("nPatientChiefComplaintId2", nPatientChiefComplaintId2);
            parameters.Add("nPatientChiefComplaintId3", nPatientChiefComplaintId3);
            parameters.Add("nReferringDoctorId", nReferringDoctorId);
            parameters.Add("nNoteType", nNoteType);
            parameters.Add("strDescription", strDescription);
            parameters.Add("strDocumentType", strDocumentType);
            parameters.Add("strTabValue", strTabValue);
            parameters.Add("nPatientTreatmentPlanId", nPatientTreatmentPlanId);

            return Client.Execute<int>("PatientMobileEncounterNotes", "POST", parameters);
        }

        /// <summary>
        /// Takes the same fields as Insert from dtService onward, plus nId. It does not take
        /// nPatientId, nDocumentTemplateId or nUserOwnerId, so this call cannot move a note to
        /// another patient, template or owner. Every field is sent on each call, so callers supply
        /// all of them, not only the ones that change.
        /// </summary>
        public void Update(
                      int nId,
                      DateTime dtService,
                      int nProviderId,
                      int nChiefComplaintId1,
                      int nChiefComplaintId2,
                      int nChiefComplaintId3,
                      int nPatientChiefComplaintId1,
                      int nPatientChiefComplaintId2,
                      int nPatientChiefComplaintId3,
                      int nReferringDoctorId,
                      int nNoteType,
                      string strDescription,
                      string strDocumentType,
                      string strTabValue,
                      int nPatientTreatmentPlanId
        )
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("dtService", dtService);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nChiefComplaintId1", nChiefComplaintId1);
            parameters.Add("nChiefComplaintId2", nChiefComplaintId2);
            parameters.Add("nChiefComplaintId3", nChiefComplaintId3);
            parameters.Add("nPatientChiefComplaintId1", nPatientChiefComplaintId1);
            parameters.Add("nPatientChiefComplaintId2", nPatientChiefComplaintId2);
            parameters.Add("nPatientChiefComplaintId3", nPatientChiefComplaintId3);
            parameters.Add("nReferringDoctorId", nReferringDoctorId);
            parameters.Add("nNoteType", nNoteType);
            parameters.Add("strDescription", strDescription);
            parameters.Add("strDocumentType", strDocumentType);
            parameters.Add("strTabValue", strTabValue);
            parameters.Add("nPatientTreatmentPlanId", nPatientTreatmentPlanId);

            Client.Execute("PatientMobileEncounterNotes", "PUT", parameters);
        }

        /// <summary>
        /// Files the note nId with a filing type and the id of the user it is assigned to, in one
        /// PUT.
        /// </summary>
        public void UpdateAsFiled(int nId, int nFilingType, int nAssignToUserId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("nFilingType", nFilingType);
            parameters.Add("nAssignToUserId", nAssignToUserId);

            Client.Execute("PatientMobileEncounterNotes/UpdateAsFiled", "PUT", parameters);
        }

        /// <summary>
        /// Unlike the other writes, this one takes no note id. It sends the patient, template,
        /// assigned user, a status description and the document as HTML text in one PUT.
        /// </summary>
        public void FileSignatureDocument(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, string strStatusDesc, string strHTML)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nDocumentTemplateId", nDocumentTemplateId);
            parameters.Add("nAssignedUserId", nAssignedUserId);
            parameters.Add("strStatusDesc", strStatusDesc);
            parameters.Add("strHTML", strHTML);

            Client.Execute("PatientMobileEncounterNotes/FileSignatureDocument", "PUT", parameters);
        }

        /// <summary>
        /// Removes one note by id with a DELETE on the base route.
        /// </summary>
        public void Delete(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            Client.Execute("PatientMobileEncounterNotes", "DELETE", parameters);
        }
    }
}

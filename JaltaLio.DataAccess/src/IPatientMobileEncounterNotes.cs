/*
 * Declares data access for encounter notes entered on mobile. It has list-view, combo-box, patient
 * and single-row reads. It has getters for the storage ids of a note's parts, plus insert, update,
 * filing, signature-document filing and delete. Insert and Update take the same clinical fields.
 * Insert adds the template and owner ids and returns the new id, while Update takes the existing
 * id.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientMobileEncounterNotes : IDataAccessObject
    {
        #region Functions

        DataSet GetForListView(int nUserOwnerId);

        DataSet GetForComboBox(int nPatientId);

        DataRow GetById(int nId);

        DataSet GetByPatientId(int nPatientId);

        /// <summary>
        /// Four getters each return an int storage id for one part of the note: the note itself,
        /// the photo, the site-map drawing and the photo drawing.
        /// </summary>
        int GetNoteStorageId(int nId);

        int GetPhotoStorageId(int nId);

        int GetSiteMapDrawingStorageId(int nId);

        int GetPhotoDrawingStorageId(int nId);

        int Insert(int nPatientId, int nDocumentTemplateId, int nUserOwnerId, DateTime dtService, int nProviderId,
            int nChiefComplaintId1, int nChiefComplaintId2, int nChiefComplaintId3,
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2,
            int nPatientChiefComplaintId3, int nReferringDoctorId, int nNoteType, string strDescription, string strDocumentType, string strTabValue,
            int nPatientTreatmentPlanId);

        /// <summary>
        /// The parameter order matches Insert from dtService onward, ending with
        /// nPatientTreatmentPlanId.
        /// </summary>
        void Update(int nId, DateTime dtService, int nProviderId, int nChiefComplaintId1, int nChiefComplaintId2, int nChiefComplaintId3,
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2,
            int nPatientChiefComplaintId3, int nReferringDoctorId, int nNoteType, string strDescription, string strDocumentType, string strTabValue,
            int nPatientTreatmentPlanId);

        /// <summary>
        /// Filing takes a filing type and the user the note is assigned to.
        /// </summary>
        void UpdateAsFiled(int nId, int nFilingType, int nAssignToUserId);

        /// <summary>
        /// Takes HTML text and a status description, and does not take a note id.
        /// </summary>
        void FileSignatureDocument(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, string strStatusDesc, string strHTML);

        void Delete(int nId);

        #endregion
    }
}

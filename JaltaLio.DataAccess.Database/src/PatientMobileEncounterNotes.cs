/*
 * Reads, writes and files rows of the PatientMobileEncounterNotes table through the shared Client,
 * always as parameterized SQL. The list and combo queries build their display text in SQL, GetById
 * and GetByPatientId return raw rows, and Insert, Update and Delete change one row at a time.
 * UpdateAsFiled reads a note by id and turns its text into RTF, adding a resized photo and
 * numbered sitemap texts for note types 2 and 3. It then files the result as a clinical document
 * or a patient encounter note, uploads the text to the new record's storage and stamps the note
 * with the logged-in user. FileSignatureDocument builds and files a clinical document from HTML
 * filled with patient, treatment plan and appointment data points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class PatientMobileEncounterNotes : DataAccessObject, IPatientMobileEncounterNotes
    {
        /// <summary>
        /// Returns the notes for the list view, newest service date first, with the patient,
        /// provider, owner and creator already turned into display text and the ids the caller
        /// needs exposed as Tag2 to Tag7.
        /// </summary>
        public DataSet GetForListView(int nUserOwnerId)
        {
            // Description falls back from strDescription to DisplayName to TemplateName: a NULL or
            // empty value fails LENGTH(...) > 0, so the next one is tried, and 'Unknown' is used
            // when all are NULL, for example when no template row joined. A user name is "First
            // Last" unless that trims to empty, then Username, and '' when no user row joined.
            // Tag2 is -1 when the patient row is missing.
            string SQL = @"SELECT
                            PatientMobileEncounterNotes.Id,
                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName,
                            Patients.DOB,
                            IFNULL(IF(LENGTH(PatientMobileEncounterNotes.strDescription) > 0, PatientMobileEncounterNotes.strDescription, IF(LENGTH(DocumentTemplates.DisplayName) > 0, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName)), 'Unknown') AS Description,
                            PatientMobileEncounterNotes.ServiceDate,
                            IFNULL(Providers.Provider, '') AS Provider,
                            IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.Username), '') AS OwnerUser,
                            IFNULL(IF(TRIM(CONCAT(Users2.FirstName, ' ', Users2.LastName)) != '', CONCAT(Users2.FirstName, ' ', Users2.LastName), Users2.Username), '') AS CreateUser,
                            PatientMobileEncounterNotes.strStatus,
                            IFNULL(Patients.PatientId, -1) AS Tag2,
                            PatientMobileEncounterNotes.UserOwnerId AS Tag3,
                            NoteStorageId AS Tag4,                            
                            PhotoStorageId AS Tag5,
                            SiteMapDrawingStorageId AS Tag6,
                            PhotoDrawingStorageId AS Tag7
                        FROM PatientMobileEncounterNotes
                            LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientMobileEncounterNotes.DocumentTemplateId
                            LEFT JOIN Providers ON Providers.ProviderId = PatientMobileEncounterNotes.ProviderId
                            LEFT JOIN Patients ON Patients.PatientId = PatientMobileEncounterNotes.PatientId
                            LEFT JOIN Users ON Users.UserId = PatientMobileEncounterNotes.UserOwnerId
                            LEFT JOIN Users AS Users2 ON Users2.UserId = PatientMobileEncounterNotes.UserCreateId
                        WHERE ?UserOwnerId <= 0 OR PatientMobileEncounterNotes.UserOwnerId = ?UserOwnerId
                        ORDER BY PatientMobileEncounterNotes.ServiceDate DESC, PatientMobileEncounterNotes.strDescription, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName";

            // With nUserOwnerId 0 or negative the WHERE test ?UserOwnerId <= 0 is true for every
            // row, so all notes are returned; a positive id limits the list to notes owned by that
            // user.
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?UserOwnerId", nUserOwnerId }
            };

            return Client.GetDataSet(SQL, Parameters);
        }

        /// <summary>
        /// Returns one patient's notes for a combo box, newest first, with each row's text built in
        /// SQL as "Owner: Description - MM/DD/YYYY - Provider", using the same owner-name and
        /// description fallbacks as GetForListView.
        /// </summary>
        public DataSet GetForComboBox(int nPatientId)
        {
            // templatetype is 0 when the note has no matching template, so callers always get a
            // number in that column.
            string SQL = @"SELECT 
                            PatientMobileEncounterNotes.Id, 
                            CONCAT(
                                IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.Username), ''),
                                ': ',
                                IFNULL(IF(LENGTH(PatientMobileEncounterNotes.strDescription) > 0, PatientMobileEncounterNotes.strDescription, IF(LENGTH(DocumentTemplates.DisplayName) > 0, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName)), 'Unknown'),
                                ' - ',
                                DATE_FORMAT(PatientMobileEncounterNotes.ServiceDate, '%m/%d/%Y'),
                                ' - ',
                                IFNULL(Providers.Provider, '')) AS Name,
                                PatientMobileEncounterNotes.UserOwnerId,
                                PatientMobileEncounterNotes.strStatus,
                                IFNULL(DocumentTemplates.templatetype,0) As templatetype
                        FROM PatientMobileEncounterNotes 
                            LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientMobileEncounterNotes.DocumentTemplateId
                            LEFT JOIN Providers ON Providers.ProviderId = PatientMobileEncounterNotes.ProviderId
                            LEFT JOIN Users ON Users.UserId = PatientMobileEncounterNotes.UserOwnerId
                        WHERE PatientMobileEncounterNotes.PatientId = ?PatientId 
                        ORDER BY PatientMobileEncounterNotes.ServiceDate Desc";

            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(SQL, Parameters);
        }

        /// <summary>
        /// Runs the four storage id lookups for this note first and only then reads the row, joined
        /// with the template's templatetype; the returned ids are not kept here.
        /// </summary>
        public DataRow GetById(int nId)
        {
            GetNoteStorageId(nId);
            GetPhotoStorageId(nId);
            GetSiteMapDrawingStorageId(nId);
            GetPhotoDrawingStorageId(nId);

            // The LEFT JOIN keeps the note row even when its template is missing, in which case
            // templatetype is NULL.
            string SQL = "SELECT en.*, dt.templatetype FROM PatientMobileEncounterNotes en LEFT JOIN DocumentTemplates dt ON en.DocumentTemplateId = dt.DocumentTemplateId WHERE Id = ?Id";

            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };

            // UpdateAsFiled relies on this row carrying every column of the note (en.*), including
            // the storage ids and chief complaint ids it reads.
            return Client.GetDataRow(SQL, Parameters);
        }

        /// <summary>
        /// Builds one DataSet holding two tables: this patient's notes, newest first, added as
        /// "EncounterNotes", and the sitemaps returned by
        /// PatientMobileEncounterNotesSitemaps.GetByPatientId for the same patient, added as
        /// "Sitemaps".
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            DataSet dsResult = new DataSet();

            StringBuilder SQL = new StringBuilder(@"SELECT PatientMobileEncounterNotes.*, DocumentTemplates.templatetype 
                          FROM PatientMobileEncounterNotes
                          LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientMobileEncounterNotes.DocumentTemplateId
                          LEFT JOIN Providers ON Providers.ProviderId = PatientMobileEncounterNotes.ProviderId
                          LEFT JOIN Users ON Users.UserId = PatientMobileEncounterNotes.UserOwnerId
                          WHERE PatientMobileEncounterNotes.PatientId = ?PatientId
                          ORDER BY PatientMobileEncounterNotes.ServiceDate Desc;");

            Dictionary<string, object> Parameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };

            dsResult.AddDataTables(Client.GetDataSet(SQL.ToString(), Parameters), "EncounterNotes");

            dsResult.AddDataTables(Client.PatientMobileEncounterNotesSitemaps.GetByPatientId(nPatientId), "Sitemaps");
            

            return dsResult;

        }

        /// <summary>
        /// Gets the storage id for the note text, passing the table, the Id key column, the note
        /// id, the NoteStorageId column, the "MobileEncounterNotes/Note" folder, true and ".txt".
        /// </summary>
        public int GetNoteStorageId(int nId)
        {
            string strStoragePrefix = ".txt";
            return Client.Storage.GetStorageIdBy(
                "PatientMobileEncounterNotes",
                "Id",
                nId,
                "NoteStorageId",
                "MobileEncounterNotes/Note",
                true,
                strStoragePrefix);
        }

        /// <summary>
        /// Same lookup as GetNoteStorageId, for the PhotoStorageId column under
        /// "MobileEncounterNotes/Photo" with ".jpg".
        /// </summary>
        public int GetPhotoStorageId(int nId)
        {
            string strStoragePrefix = ".jpg";
            return Client.Storage.GetStorageIdBy(
                "PatientMobileEncounterNotes",
                "Id",
                nId,
                "PhotoStorageId",
                "MobileEncounterNotes/Photo",
                true,
                strStoragePrefix);
        }

        /// <summary>
        /// Same lookup for the SiteMapDrawingStorageId column under
        /// "MobileEncounterNotes/SiteMapDrawing" with ".draw".
        /// </summary>
        public int GetSiteMapDrawingStorageId(int nId)
        {
            string strStoragePrefix = ".draw";
            return Client.Storage.GetStorageIdBy(
                "PatientMobileEncounterNotes",
                "Id",
                nId,
                "SiteMapDrawingStorageId",
                "MobileEncounterNotes/SiteMapDrawing",
                true,
                strStoragePrefix);
        }

        /// <summary>
        /// Same lookup for the PhotoDrawingStorageId column under
        /// "MobileEncounterNotes/PhotoDrawing" with ".draw"; the folder is what tells it apart from
        /// the site map drawing.
        /// </summary>
        public int GetPhotoDrawingStorageId(int nId)
        {
            string strStoragePrefix = ".draw";
            return Client.Storage.GetStorageIdBy(
                "PatientMobileEncounterNotes",
                "Id",
                nId,
                "PhotoDrawingStorageId",
                "MobileEncounterNotes/PhotoDrawing",
                true,
                strStoragePrefix);
        }

        /// <summary>
        /// Adds one note and returns what Client.Execute returns. CreateTime comes from the
        /// database's NOW(), not from the caller, and the service date is stored without its time
        /// part.
        /// </summary>
        public int Insert(int nPatientId, int nDocumentTemplateId, int nUserOwnerId, DateTime dtService, int nProviderId, int nChiefComplaintId1, int nChiefComplaintId2, int nChiefComplaintId3,
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3, int nReferringDoctorId, int nNoteType, string strDescription, string strDocumentType, string strTabValue, int nPatientTreatmentPlanId)
        {
            string SQL = "INSERT INTO PatientMobileEncounterNotes (PatientId, DocumentTemplateId, UserOwnerId, CreateTime, ServiceDate, ChiefComplaintId1, ChiefComplaintId2, ChiefComplaintId3, " +
                "PatientChiefComplaintId1, PatientChiefComplaintId2, PatientChiefComplaintId3, ProviderId, ReferringDoctorId, NoteType, strDescription, DocumentType, TabValue, PatientTreatmentPlanId) " +
                "VALUES (?patientid, ?documenttemplateid, ?userownerid, NOW(), ?dtservice, ?chiefcomplaintid1, ?chiefcomplaintid2, ?chiefcomplaintid3, ?patientchiefcomplaintid1, ?patientchiefcomplaintid2, " +
                "?patientchiefcomplaintid3, ?providerid, ?referringdoctorid, ?notetype, ?description, ?DocumentType, ?TabValue, ?PatientTreatmentPlanId)";

            // Every placeholder in the SQL needs a key here with the same name, so renaming one
            // side means renaming the other.
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?documenttemplateid", nDocumentTemplateId },
                { "?userownerid", nUserOwnerId},
                { "?dtservice", dtService.Date},
                { "?chiefcomplaintid1", nChiefComplaintId1},
                { "?chiefcomplaintid2", nChiefComplaintId2 },
                { "?chiefcomplaintid3", nChiefComplaintId3 },
                { "?patientchiefcomplaintid1", nPatientChiefComplaintId1 },
                { "?patientchiefcomplaintid2", nPatientChiefComplaintId2 },
                { "?patientchiefcomplaintid3", nPatientChiefComplaintId3 },
                { "?providerid", nProviderId },
                { "?referringdoctorid", nReferringDoctorId },
                { "?notetype", nNoteType },
                { "?description", strDescription },
                { "?DocumentType", strDocumentType },
                { "?TabValue", strTabValue },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId }
            };

            return Client.Execute(SQL, Parameters);
        }

        /// <summary>
        /// Overwrites the editable fields of the note with the given Id. PatientId,
        /// DocumentTemplateId and UserOwnerId are not in the SET list, so they keep the values set
        /// at insert.
        /// </summary>
        public void Update(int nId, DateTime dtService, int nProviderId, int nChiefComplaintId1, int nChiefComplaintId2, int nChiefComplaintId3, int nPatientChiefComplaintId1, int nPatientChiefComplaintId2,
            int nPatientChiefComplaintId3, int nReferringDoctorId, int nNoteType, string strDescription, string strDocumentType, string strTabValue, int nPatientTreatmentPlanId)
        {
            string SQL = "UPDATE PatientMobileEncounterNotes SET ServiceDate = ?dtservice, ChiefComplaintId1 = ?chiefcomplaintid1, ChiefComplaintId2 = ?chiefcomplaintid2, ChiefComplaintId3 = ?chiefcomplaintid3, PatientChiefComplaintId1 = ?patientchiefcomplaintid1, PatientChiefComplaintId2 = ?patientchiefcomplaintid2, PatientChiefComplaintId3 = ?patientchiefcomplaintid3," + 
                "ProviderId = ?providerid, ReferringDoctorId = ?referringdoctorid, NoteType = ?notetype, strDescription = ?description, DocumentType = ?DocumentType, TabValue = ?TabValue, PatientTreatmentPlanId = ?PatientTreatmentPlanId WHERE Id = ?Id";

            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?Id", nId },
                { "?dtservice", dtService.Date},
                { "?chiefcomplaintid1", nChiefComplaintId1},
                { "?chiefcomplaintid2", nChiefComplaintId2 },
                { "?chiefcomplaintid3", nChiefComplaintId3 },
                { "?patientchiefcomplaintid1", nPatientChiefComplaintId1 },
                { "?patientchiefcomplaintid2", nPatientChiefComplaintId2 },
                { "?patientchiefcomplaintid3", nPatientChiefComplaintId3 },
                { "?providerid", nProviderId },
                { "?referringdoctorid", nReferringDoctorId },
                { "?notetype", nNoteType },
                { "?description", strDescription },
                { "?DocumentType", strDocumentType },
                { "?TabValue", strTabValue },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId }
            };

            Client.Execute(SQL, Parameters);
        }

        /// <summary>
        /// Files a note: nFilingType 1 creates a clinical document (assigned to nAssignToUserId
        /// when positive), any other value creates a patient encounter note with nAssignToUserId
        /// passed in. The note's text, as RTF, is uploaded to the new record's file and FiledUserId
        /// is set to the logged-in user. Nothing happens when the note id is not found.
        /// </summary>
        public void UpdateAsFiled(int nId, int nFilingType, int nAssignToUserId)
        {
            DataRow drPatientMobileEncounterNote = GetById(nId);

            if (drPatientMobileEncounterNote != null)
            {
                // PatientMobileEncounterNote Data
                int nPatientId = Convert.ToInt32(drPatientMobileEncounterNote["patientid"]);
                string strDocumentTypeName = Convert.ToString(drPatientMobileEncounterNote["DocumentType"]);
                string strTabValue = Convert.ToString(drPatientMobileEncounterNote["TabValue"]);
                DateTime dtService = Convert.ToDateTime(drPatientMobileEncounterNote["servicedate"]);
                int nDocumentTemplateId = Convert.ToInt32(drPatientMobileEncounterNote["documenttemplateid"]);
                // Looks up the document type by the name stored on the note; a result below 1 is
                // treated as not found and a new type is created below.
                int nDocumentTypeId = Client.DocumentTypes.GetIdByDocumentTypeName(strDocumentTypeName);
                string strDescription = Convert.ToString(drPatientMobileEncounterNote["strDescription"]);
                int nNoteType = Convert.ToInt32(drPatientMobileEncounterNote["notetype"]); //2 - Note with Photos; 3 - Note with site map
                // Read but not used by the filing steps below; the photo is taken from
                // nPhotoStorageId.
                int nFileStorageId = Convert.ToInt32(drPatientMobileEncounterNote["PhotoDrawingStorageId"]);
                int nPhotoStorageId = Convert.ToInt32(drPatientMobileEncounterNote["PhotoStorageId"]);
                int nUserOwnerId = Convert.ToInt32(drPatientMobileEncounterNote["userownerid"]);
                int nProviderId = Convert.ToInt32(drPatientMobileEncounterNote["providerid"]);
                int nChiefComplaintId1 = Convert.ToInt32(drPatientMobileEncounterNote["chiefcomplaintid1"]);
                int nChiefComplaintId2 = Convert.ToInt32(drPatientMobileEncounterNote["chiefcomplaintid2"]);
                int nChiefComplaintId3 = Convert.ToInt32(drPatientMobileEncounterNote["chiefcomplaintid3"]);
                int nPatientChiefComplaintId1 = Convert.ToInt32(drPatientMobileEncounterNote["patientchiefcomplaintid1"]);
                int nPatientChiefComplaintId2 = Convert.ToInt32(drPatientMobileEncounterNote["patientchiefcomplaintid2"]);
                int nPatientChiefComplaintId3 = Convert.ToInt32(drPatientMobileEncounterNote["patientchiefcomplaintid3"]);
                int nReferringDoctorId = Convert.ToInt32(drPatientMobileEncounterNote["referringdoctorid"]);
                
                // Document Template Data
                string strDocumentTemplateName = "";

                // The template's display name becomes the filed record's name; it stays "" when
                // the template row is missing.
                DataRow drDocumentTemplate = Client.DocumentTemplates.GetById(nDocumentTemplateId);

                if (drDocumentTemplate != null)
                {
                    strDocumentTemplateName = Convert.ToString(drDocumentTemplate["displayname"]);
                }

                // Document Type Data
                if (nDocumentTypeId < 1)
                {
                    // Creates a document type named after the note's DocumentType, used as both
                    // name and description, with ".rtf" as its extension, so the filed document
                    // always has a type id.
                    nDocumentTypeId = Client.DocumentTypes.Insert(strDocumentTypeName, strDocumentTypeName, 0, "", ".rtf", 0, 0, false, false, true, "Black", false, false, 0);
                }

                int nStorageLocationDocumentStorageId = 0;
                int nStorageLocationMetaDataStorageId = 0;

                // The document type's storage locations decide where the filed document and its
                // metadata are stored; both stay 0 when the type row is not found.
                DataRow drDocumentType = Client.DocumentTypes.GetById(nDocumentTypeId);

                if (drDocumentType != null)
                {
                    nStorageLocationDocumentStorageId = Convert.ToInt32(drDocumentType["documentstoragelocationid"]);
                    nStorageLocationMetaDataStorageId = Convert.ToInt32(drDocumentType["metadatastoragelocationid"]);
                }

                // GlobalSettings Data
                DataRow drGlobalSettings = Client.GlobalSettings.GetById();
                

                int nClinicalDocumentStorageLocationDocumentStorageId = 0;
                int nStorageLocationClinicalDocumentMetaDataStorageId = 0;
                // A location of 0 or -1 is replaced by the fallback value, which is 0 here, so -1
                // becomes 0 before Insert is called.
                if (nStorageLocationDocumentStorageId == 0 || nStorageLocationDocumentStorageId == -1)
                {
                    nStorageLocationDocumentStorageId = nClinicalDocumentStorageLocationDocumentStorageId;
                }
                if (nStorageLocationMetaDataStorageId == 0 || nStorageLocationMetaDataStorageId == -1)
                {
                    nStorageLocationMetaDataStorageId = nStorageLocationClinicalDocumentMetaDataStorageId;
                }

                string strFileAsText = strDescription;

                // Check if the file is in RTF format
                bool blnNeedConvertHTMLToRTF = false;
                // Text that does not start with the RTF header {\rtf1\ is treated as HTML and
                // converted; text already in RTF is used as is.
                if (!strDescription.StartsWith(@"{\rtf1\"))
                {
                    blnNeedConvertHTMLToRTF = true;
                }

                if (blnNeedConvertHTMLToRTF)
                {
                    strFileAsText = FullTextControl.ConvertHTMLToRTF(Client, strDescription);
                }

                //2 - Note with Photos; 3 - Note with site map
                if (nNoteType == 2 || nNoteType == 3)
                {
                    // The control is cleared and loaded with the note's RTF, so the photo and list
                    // below are appended after the existing text.
                    FullTextControl oFullTextControl = new FullTextControl(Client);
                    oFullTextControl.Clear();
                    oFullTextControl.insertRTF(strFileAsText);

                    Image oPhotoImage = Client.Storage.DownloadImage(nPhotoStorageId);

                    // rtf frame page width/height
                    float nRatio = 1.333333f; // 1 pixel = 1.333333 p
                    // The frame is 595 x 842 points, an A4 page in points, and the photo is scaled
                    // to fit inside it.
                    int nWidth = 595; // in p
                    int nHeight = 842; // in p

                    // Image width/height in pixel
                    int nImageWidth = 0;
                    int nImageHeight = 0;
                    nImageWidth = Convert.ToInt32(oPhotoImage.Width / nRatio);
                    nImageHeight = Convert.ToInt32(oPhotoImage.Height / nRatio);

                    // Image ratio width/height in pixel
                    int nImageRatioWidth = 0;
                    int nImageRatioHeight = 0;
                    // For the 1200 x 900 example, the width ratio 595/1200 is below the height
                    // ratio 842/900, so the photo is resized to 595 x 446.
                    double nImageRatio = getImageRatio(nWidth, nHeight, nImageWidth, nImageHeight, out nImageRatioWidth, out nImageRatioHeight);
                    oPhotoImage = ImageUtilities.Resize(oPhotoImage, nImageRatioWidth, nImageRatioHeight);

                    // Each sitemap row's Text becomes one entry of the numbered list; an empty or
                    // missing result gives an empty list.
                    DataSet dsTreeviewSitemaps = Client.PatientMobileEncounterNotesSitemaps.GetByPatientMobileEncounterNoteId(nId);
                    List<string> oDescriptions = new List<string>();

                    if (dsTreeviewSitemaps != null && dsTreeviewSitemaps.Tables.Count > 0 && dsTreeviewSitemaps.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow drSitemap in dsTreeviewSitemaps.Tables[0].Rows)
                        {
                            string Text = Convert.ToString(drSitemap["Text"]);
                            oDescriptions.Add(Text);
                        }
                    }

                    // Order matters: a new line, the photo, another new line, then the numbered
                    // sitemap list, all at the end of the document.
                    oFullTextControl.insertNewLineRTFAtTheEnd();
                    oFullTextControl.insertImageJPG(oPhotoImage);
                    oFullTextControl.insertNewLineRTFAtTheEnd();

                    oFullTextControl.InsertListNumering(oDescriptions, "SiteMaps");

                    // The RTF is read from the control before both the control and the resized
                    // image are disposed.
                    strFileAsText = oFullTextControl.getRtf();

                    oPhotoImage.Dispose();
                    oFullTextControl.Dispose();

                    // Narrows the page margins from 1440 to 1080 twips (1 inch to 0.75 inch) in
                    // both the document and section margin groups; only exact runs of all four
                    // values are replaced.
                    strFileAsText = strFileAsText.Replace("margl1440\\margr1440\\margt1440\\margb1440", "margl1080\\margr1080\\margt1080\\margb1080").Replace("marglsxn1440\\margrsxn1440\\margtsxn1440\\margbsxn1440", "marglsxn1080\\margrsxn1080\\margtsxn1080\\margbsxn1080");
                }

                // Filed Selection
                int nNewFileStorageId = 0;
                // The storage id of the new record's file is what the RTF text is uploaded to
                // below; it stays 0 if neither branch yields one.
                if (nFilingType == 1)
                {
                    // The clinical document gets the note's service date, tab value and template,
                    // with the display name as its name.
                    int nClinicalDocumentId = Client.ClinicalDocuments.Insert(nPatientId, nStorageLocationDocumentStorageId, nStorageLocationMetaDataStorageId, nDocumentTypeId, dtService, strTabValue,
                        strDocumentTemplateName, 0, "", 0, nDocumentTemplateId, 0, 0, false, false, false, 0, "");
                    nNewFileStorageId = Client.ClinicalDocuments.GetFileStorageIdById(nClinicalDocumentId);

                    if (nAssignToUserId > 0)
                    {
                        // Assignment is recorded by the logged-in user with an empty status text.
                        Client.ClinicalDocuments.Assign(nPatientId, nClinicalDocumentId, nAssignToUserId, "", Client.LoggedUserId);
                    }
                }
                else
                {
                    // The encounter note receives the note's owner, provider, complaints and
                    // referring doctor; the template's display name is passed in the description
                    // position.
                    int nPatientEncounterNoteId = Client.PatientEncounterNotes.Insert(nPatientId, nDocumentTemplateId, nAssignToUserId, nUserOwnerId, dtService, nProviderId, nChiefComplaintId1, nChiefComplaintId2, nChiefComplaintId3,
                        nPatientChiefComplaintId1, nPatientChiefComplaintId2, nPatientChiefComplaintId3, nReferringDoctorId, nNoteType, strDocumentTemplateName, strDocumentTypeName, strTabValue, 0);
                    nNewFileStorageId = Client.PatientEncounterNotes.GetNoteRtfStorageIdById(nPatientEncounterNoteId);
                }

                // New text file content changed
                if (nNewFileStorageId > 0)
                {
                    Client.Storage.UploadString(nNewFileStorageId, strFileAsText);
                }

                // Update FiledUserId
                string SQL = "UPDATE PatientMobileEncounterNotes SET FiledUserId = ?FiledUserId WHERE Id = ?Id";

                Dictionary<string, object> Parameters = new Dictionary<string, object>()
                {
                    { "?Id", nId },
                    { "?FiledUserId", Client.LoggedUserId }
                };

                Client.Execute(SQL, Parameters);
            }
        }

        /// <summary>
        /// Files an HTML signature document for a patient as a clinical document dated with the
        /// server time, after filling the patient, treatment plan and appointment data points, and
        /// assigns it when nAssignedUserId is positive.
        /// </summary>
        public void FileSignatureDocument(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, string strStatusDesc, string strHTML)
        {
            // Get Today Appointment
            int nTodayOrNextAppointmentId = Client.PatientAppointments.GetTodayOrNextIdByPatientId(nPatientId);

            DataSet dsData = Client.DataPoints.GetByPatientIdAndOthers2(nPatientId, -1, -1, -1, -1, -1, true, -1, nTodayOrNextAppointmentId, -1, -1, true, false);
            DataPointControls oDataPointControls = new DataPointControls(Client);

            // The HTML is first converted to RTF, then passed through three data point fills in
            // order, each taking the previous step's output: patient, treatment plan, appointment.
            StringBuilder sbHtml = new StringBuilder(FullTextControl.ConvertHTMLToRTF(Client, strHTML));
            sbHtml = new StringBuilder(oDataPointControls.GetPatient(sbHtml.ToString(), dsData));
            sbHtml = new StringBuilder(oDataPointControls.GetPatientTreatmentPlan(sbHtml.ToString(), dsData));
            sbHtml = new StringBuilder(oDataPointControls.GetPatientAppointment(sbHtml.ToString(), dsData));



            // These fixed values file the document with no linked encounter note, note type 0, no
            // document name and date shown, and no PDF.
            string strDocumentTemplateName = "";
            int nClinicalDocumentTypeId = 0;
            string strClinicalNoteText = "";
            int nPatientEncounterNoteId = 0;
            int constNoteType = 0;
            bool constShowDocNameAndDate = false;
            bool constGeneratePDF = false;

            DateTime constServerTime = Client.JaltaLioClock.GetServerDateTime();
            string constTabValue = "";
            int nStorageDocumentStorageId = 0;
            int nStorageMetaDataStorageId = 0;
            string strDocumentType = "";

            // Document type, tab value and name come from the template; if the template is missing
            // they stay "" and the type is looked up by an empty name.
            DataRow drDocumentTemplate = Client.DocumentTemplates.GetById(nDocumentTemplateId);

            if (drDocumentTemplate != null)
            {
                strDocumentType = Convert.ToString(drDocumentTemplate["documenttype"]);
                constTabValue = Convert.ToString(drDocumentTemplate["tabvalue"]);
                strDocumentTemplateName = Convert.ToString(drDocumentTemplate["displayname"]);
            }

            nClinicalDocumentTypeId = Client.DocumentTypes.GetIdByDocumentTypeName(strDocumentType);
            DataRow drDocumentType = Client.DocumentTypes.GetById(nClinicalDocumentTypeId);

            if (drDocumentType != null)
            {
                nStorageDocumentStorageId = Convert.ToInt32(drDocumentType["documentstoragelocationid"]);
                nStorageMetaDataStorageId = Convert.ToInt32(drDocumentType["metadatastoragelocationid"]);
            }

            int nStorageLocationDocumentStorageId = 0;
            int nStorageLocationMetaDataStorageId = 0;

            DataRow drGlobalSetting = Client.GlobalSettings.GetById();

            // CASE: storage location id is null
            if (nStorageDocumentStorageId == 0 || nStorageDocumentStorageId == -1)
            {
                nStorageDocumentStorageId = nStorageLocationDocumentStorageId;
            }
            if (nStorageMetaDataStorageId == 0 || nStorageMetaDataStorageId == -1)
            {
                nStorageMetaDataStorageId = nStorageLocationMetaDataStorageId;
            }

            int nClinicalDocumentId = Client.ClinicalDocuments.Insert(nPatientId, nStorageDocumentStorageId, nStorageMetaDataStorageId, nClinicalDocumentTypeId, constServerTime, constTabValue,
                strDocumentTemplateName, nPatientEncounterNoteId, strClinicalNoteText, constNoteType, nDocumentTemplateId, nTodayOrNextAppointmentId, 0, constShowDocNameAndDate, constGeneratePDF, false, 0, "");

            // The filled RTF is uploaded only when the new document has a positive file storage
            // id.
            int nClinicalDocumentStorageId = Client.ClinicalDocuments.GetFileStorageIdById(nClinicalDocumentId);

            // nClinicalDocument File content changed
            if (nClinicalDocumentStorageId > 0)
            {

                Client.Storage.UploadString(nClinicalDocumentStorageId, sbHtml.ToString());
            }

            if (nAssignedUserId > 0)
            {
                Client.ClinicalDocuments.Assign(nPatientId, nClinicalDocumentId, nAssignedUserId, strStatusDesc, Client.LoggedUserId);
            }
        }

        /// <summary>
        /// Computes the size that fits the image inside the frame with its aspect ratio kept,
        /// through the two out values, and returns the scale used, or 0 when the image already
        /// fits. The smaller of the two ratios is applied to the other side. For example, a 3000 x
        /// 1 image gives width 595 and a height of (int)(1 x 0.198) = 0, raised to 1 so the resize
        /// never gets a zero size.
        /// </summary>
        private double getImageRatio(int nFrameWidth, int nFrameHeight, int nImageWidth, int nImageHeight, out int nRatioWidth, out int nRatioHeight)
        {
            double result = 0;

            nRatioWidth = nFrameWidth;
            nRatioHeight = nFrameHeight;

            // Only an image larger than the frame in either direction is scaled down; smaller
            // images are never enlarged.
            if (nImageWidth > nFrameWidth || nImageHeight > nFrameHeight)
            {
                double nRatioW = nFrameWidth / (double)nImageWidth;
                double nRatioH = nFrameHeight / (double)nImageHeight;

                if (nRatioW < nRatioH)
                {
                    nRatioHeight = (int)(nImageHeight * nRatioW);
                    result = nRatioW;
                }
                else
                {
                    nRatioWidth = (int)(nImageWidth * nRatioH);
                    result = nRatioH;
                }

                if (nRatioWidth <= 0)
                {
                    nRatioWidth = 1;
                }

                if (nRatioHeight <= 0)
                {
                    nRatioHeight = 1;
                }
            }
            else
            {
                // image smaller than frame - use original sizes
                nRatioHeight = nImageHeight;
                nRatioWidth = nImageWidth;
            }

            return result;
        }

        /// <summary>
        /// Deletes the note row with the given Id; no storage or sitemap rows are removed by this
        /// SQL.
        /// </summary>
        public void Delete(int nId)
        {
            string SQL = "DELETE FROM PatientMobileEncounterNotes WHERE Id = ?Id";

            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?Id", nId }
            };

            Client.Execute(SQL, Parameters);
        }
    }
}

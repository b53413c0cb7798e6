/*
 * Reads and writes encounter notes, whose display labels are built in SQL and whose body is kept
 * in separate storage referenced by NoteRtfStorageId. Every method works through the inherited
 * Client, which runs the SQL, reaches the storage and the other data access objects, and supplies
 * the logged user. Notes are created by calling Insert, then resolving the new row's storage id
 * with GetNoteRtfStorageIdById, then uploading the body; Delete reads that id before removing the
 * row. The builder methods download a template's RTF into a FullTextControl, fill its fields from
 * data-point sets through DataPointControls, then store the RTF or convert it to HTML. GetById can
 * mark a note as open for the logged user and computer, and UpdateAsClosed resets that marker.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Implements IPatientEncounterNotes on top of DataAccessObject, whose Client member is the
    /// single route to the database, storage and sibling objects.
    /// </summary>
    public class PatientEncounterNotes : DataAccessObject, IPatientEncounterNotes
    {
        /// <summary>
        /// Load all visits data into a dataset to be plugged into DataGridView, for viewing purpose only
        /// </summary>
        /// <returns>A dataset of all visits order by date desc</returns>
        public DataSet GetForListView(int nUserOwnerId)
        {
            // Description falls back from strDescription to DisplayName to TemplateName, and each
            // step is skipped when empty or NULL. If no template row joins, the result is
            // 'Unknown'. A user shows as "First Last" unless that trims to empty or is NULL, and
            // then the Username is used. Tag2 is -1 when no patient row matches. In the WHERE
            // clause an id of 0 or less returns every note; an id of 7 returns only notes owned by
            // user 7.
            string strSql = @"SELECT
                            PatientEncounterNotes.PatientEncounterNoteId,
                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName,
                            Patients.DOB,
                            IFNULL(IF(LENGTH(PatientEncounterNotes.strDescription) > 0, PatientEncounterNotes.strDescription, IF(LENGTH(DocumentTemplates.DisplayName) > 0, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName)), 'Unknown') AS Description,
                            PatientEncounterNotes.ServiceDate,
                            IFNULL(Providers.Provider, '') AS Provider,
                            IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.Username), '') AS OwnerUser,
                            IFNULL(IF(TRIM(CONCAT(Users2.FirstName, ' ', Users2.LastName)) != '', CONCAT(Users2.FirstName, ' ', Users2.LastName), Users2.Username), '') AS CreateUser,
                            PatientEncounterNotes.strStatus,
                            IFNULL(Patients.PatientId, -1) AS Tag2,
                            PatientEncounterNotes.UserOwnerId AS Tag3
                        FROM PatientEncounterNotes
                            LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientEncounterNotes.DocumentTemplateId
                            LEFT JOIN Providers ON Providers.ProviderId = PatientEncounterNotes.ProviderId
                            LEFT JOIN Patients ON Patients.PatientId = PatientEncounterNotes.PatientId
                            LEFT JOIN Users ON Users.UserId = PatientEncounterNotes.UserOwnerId
                            LEFT JOIN Users AS Users2 ON Users2.UserId = PatientEncounterNotes.UserCreateId
                        WHERE ?UserOwnerId <= 0 OR PatientEncounterNotes.UserOwnerId = ?UserOwnerId
                        ORDER BY PatientEncounterNotes.ServiceDate DESC, PatientEncounterNotes.strDescription, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName";

            // The single ?UserOwnerId entry feeds both placeholders in the WHERE clause.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserOwnerId", nUserOwnerId}
            };
            // Runs with the shared default timeout, so a slow list query fails at the same limit
            // as the other default-timeout calls.
            return Client.GetDataSet(strSql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Get all visits by a given patient for combobox usage
        /// </summary>
        /// <returns>A dataset of all visits for a given patient</returns>
        public DataSet GetForComboBox(int nPatientId)
        {
            // Name is built as "Owner: Description - MM/DD/YYYY - Provider", using the same
            // fallback rules as GetForListView. Because MySQL CONCAT returns NULL when any
            // argument is NULL, a NULL ServiceDate makes the whole Name NULL. templatetype is
            // reported as 0 when the note has no matching template.
            string strSql = @"SELECT 
                            PatientEncounterNotes.PatientEncounterNoteId, 
                            CONCAT(
                                IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.Username), ''),
                                ': ',
                                IFNULL(IF(LENGTH(PatientEncounterNotes.strDescription) > 0, PatientEncounterNotes.strDescription, IF(LENGTH(DocumentTemplates.DisplayName) > 0, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName)), 'Unknown'),
                                ' - ',
                                DATE_FORMAT(PatientEncounterNotes.ServiceDate, '%m/%d/%Y'),
                                ' - ',
                                IFNULL(Providers.Provider, '')) AS Name,
                                PatientEncounterNotes.UserOwnerId,
                                PatientEncounterNotes.strStatus,
                                IFNULL(DocumentTemplates.templatetype,0) As templatetype
                        FROM PatientEncounterNotes 
                            LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientEncounterNotes.DocumentTemplateId
                            LEFT JOIN Providers ON Providers.ProviderId = PatientEncounterNotes.ProviderId
                            LEFT JOIN Users ON Users.UserId = PatientEncounterNotes.UserOwnerId
                        WHERE PatientEncounterNotes.PatientId = ?PatientId 
                        ORDER BY PatientEncounterNotes.ServiceDate Desc";

            // The patient id is the only filter, so every owner's notes for that patient are
            // returned, newest service date first.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId}
            };
            return Client.GetDataSet(strSql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Get all patient visits by patientid
        /// </summary>
        public DataTable GetByPatientId(int nPatientId)
        {
            // Unlike the list view, owner and creator names are formatted "Last, First". The row
            // also carries NoteRtfStorageId, DocumentType, TabValue and the creator id, so callers
            // can open the stored body without another lookup.
            string strSql = @"SELECT 
                            PatientEncounterNotes.PatientEncounterNoteId, 
                            IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.LastName, ', ', Users.FirstName), Users.Username), '') as UserOwner,
                            IFNULL(IF(LENGTH(PatientEncounterNotes.strDescription) > 0, PatientEncounterNotes.strDescription, IF(LENGTH(DocumentTemplates.DisplayName) > 0, DocumentTemplates.DisplayName, DocumentTemplates.TemplateName)), 'Unknown') as Description,
                            DATE_FORMAT(PatientEncounterNotes.ServiceDate, '%m/%d/%Y') as DocumentDate,
                            IFNULL(Providers.Provider, '') AS Provider,
                            PatientEncounterNotes.UserOwnerId,
                            PatientEncounterNotes.strStatus,
                            patientencounternotes.DocumentType,
                            patientencounternotes.TabValue,
                            patientencounternotes.NoteRtfStorageId,
                            IFNULL(IF(TRIM(CONCAT(CreatedUser.FirstName, ' ', CreatedUser.LastName)) != '', CONCAT(CreatedUser.LastName, ', ', CreatedUser.FirstName), CreatedUser.Username), '') as UserCreated,
                            PatientEncounterNotes.usercreateid,
                            IFNULL(DocumentTemplates.templatetype,0) As templatetype
                        FROM PatientEncounterNotes 
                            LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId = PatientEncounterNotes.DocumentTemplateId
                            LEFT JOIN Providers ON Providers.ProviderId = PatientEncounterNotes.ProviderId
                            LEFT JOIN Users ON Users.UserId = PatientEncounterNotes.UserOwnerId
                            LEFT JOIN Users as CreatedUser ON CreatedUser.UserId = PatientEncounterNotes.usercreateid
                        WHERE PatientEncounterNotes.PatientId = ?PatientId 
                        ORDER BY PatientEncounterNotes.ServiceDate Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId}
            };
            // Returns a bare DataTable and passes no timeout, unlike the DataSet queries above.
            return Client.GetDataTable(strSql, parameters);
        }

        /// <summary>
        /// Get visit by id
        /// </summary>
        public DataRow GetById(int nPatientEncounterNoteId, string strComputerName, bool bMarkAsOpen)
        {
            // Selects every note column plus templatetype from the joined template. templatetype
            // is NULL when DocumentTemplateId has no matching template.
            string strSql = @"SELECT en.*, dt.templatetype FROM PatientEncounterNotes en LEFT JOIN DocumentTemplates dt ON en.DocumentTemplateId = dt.DocumentTemplateId WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientEncounterNoteId", nPatientEncounterNoteId}
            };
            // The code treats a null result as "no such note" and returns it unchanged.
            DataRow dr = Client.GetDataRow(strSql, parameters);

            // The note is marked open only when the row exists, OpenUser is 0 (the value
            // UpdateAsClosed writes), and the caller asked for it. A note already held by another
            // user keeps its marker.
            if (dr != null && Convert.ToInt32(dr["OpenUser"]) == 0 && bMarkAsOpen)
            {
                // The returned row was read before this update, so its OpenUser and OpenComputer
                // still show the closed values.
                UpdateAsOpen(nPatientEncounterNoteId, strComputerName);
            }

            return dr;
        }

        /// <summary>
        /// Get PatientId By Id
        /// </summary>
        public int GetPatientIdById(int nPatientEncounterNoteId)
        {
            string strSql = @"SELECT PatientId FROM PatientEncounterNotes WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientEncounterNoteId", nPatientEncounterNoteId}
            };
            // Returns only the PatientId column of the single matching note.
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Every storage-backed operation here gets the note body's storage id through this method.
        /// </summary>
        public int GetNoteRtfStorageIdById(int nPatientEncounterNoteId)
        {
            // Passes the table, key column, note id and storage column to the shared storage
            // helper, along with "PatientEncounterNotes" and "rtf" as further arguments.
            return Client.Storage.GetStorageIdBy("PatientEncounterNotes", "PatientEncounterNoteId", nPatientEncounterNoteId, "NoteRtfStorageId", "PatientEncounterNotes", true, "rtf", null);
        }

        /// <summary>
        /// Get count of all visits per logged user
        /// </summary>
        /// <returns>int</returns>
        public int CountByUserOwnerId()
        {
            // Counts only notes owned by Client.LoggedUserId; the method takes no user argument.
            string strSql = @"SELECT COUNT(*) FROM PatientEncounterNotes WHERE UserOwnerId = ?UserOwnerId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserOwnerId", Client.LoggedUserId
                }
            };
            return Client.GetValue<int>(strSql,parameters);
        }

        /// <summary>
        /// Save new visit record 
        /// </summary>      
        /// <returns>int PatienEncounterNoteId</returns>
        public int Insert(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId, DateTime dtService,
            int nProviderId, int nChiefComplaintId1, int nChiefComplaintId2, int nChiefComplaintId3,
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3, int nReferringDoctorId, 
            int nNoteType, string strDescription, string strDocumentType, string strTabValue, int nPatientCommunicationId = 0)
        {            
            // CreateTime comes from the database server's NOW(), not the client clock.
            // NoteRtfStorageId and strStatus are not set here; callers resolve the storage id
            // afterwards, and Update sets the status.
            string strSql = "INSERT INTO PatientEncounterNotes (" +
                "PatientId, DocumentTemplateId, UserCreateId, UserOwnerId, CreateTime, ServiceDate, " +
                "ChiefComplaintId1, ChiefComplaintId2, ChiefComplaintId3, PatientChiefComplaintId1, PatientChiefComplaintId2, PatientChiefComplaintId3, " +
                "ProviderId, ReferringDoctorId, NoteType, strDescription, DocumentType, TabValue) VALUES (" +
                "?patientid, ?documenttemplateid, ?usercreateid, ?userownerid, NOW(), ?dtservice, " +
                "?chiefcomplaintid1, ?chiefcomplaintid2, ?chiefcomplaintid3, ?patientchiefcomplaintid1, ?patientchiefcomplaintid2, ?patientchiefcomplaintid3, " +
                "?providerid, ?referringdoctorid, ?notetype, ?description, ?DocumentType, ?TabValue)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?documenttemplateid", nDocumentTemplateId},
                {"?usercreateid", nAssignedUserId},
                {"?userownerid", nUserOwnerId},
                {"?dtservice", dtService.Date},
                {"?chiefcomplaintid1", nChiefComplaintId1},
                {"?chiefcomplaintid2", nChiefComplaintId2},
                {"?chiefcomplaintid3", nChiefComplaintId3},
                {"?patientchiefcomplaintid1", nPatientChiefComplaintId1},
                {"?patientchiefcomplaintid2", nPatientChiefComplaintId2},
                {"?patientchiefcomplaintid3", nPatientChiefComplaintId3},
                {"?providerid", nProviderId},
                {"?referringdoctorid", nReferringDoctorId},
                {"?notetype", nNoteType},
                {"?description", strDescription},
                {"?DocumentType", strDocumentType},
                {"?TabValue", strTabValue},
            };
            // Callers treat the value returned by Client.Execute as the new
            // PatientEncounterNoteId, which is used to find the note's storage.
            int nId = Client.Execute(strSql, parameters);

            // The communication is flagged only after the note row exists, and only for ids above
            // 0. The default 0 skips it.
            if(nPatientCommunicationId > 0)
            {
                Client.PatientCommunications.UpdateNoteCreated(nPatientId, nPatientCommunicationId);
            }

            return nId;
        }

        /// <summary>
        /// Update PatientEncounterNote
        /// </summary>
        public void Update(int nPatientEncounterNoteID, int nUserOwnerId, string strStatus)
        {
            // Changes only the owner and the status. Open markers, dates and the body storage stay
            // as they were.
            string strSql = "UPDATE PatientEncounterNotes " +
                "SET UserOwnerId = ?UserOwnerId, strStatus = ?strStatus " +
                " WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?UserOwnerId", nUserOwnerId},
                {"?strStatus", strStatus},
                {"?PatientEncounterNoteId", nPatientEncounterNoteID}
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Update record with current open user and computer
        /// </summary>
        public void UpdateAsOpen(int nPatientEncounterNoteID, string strComputerName)
        {
            // Overwrites any existing marker with the logged user and the given computer name,
            // without checking who held it.
            string sql = "UPDATE PatientEncounterNotes SET OpenUser = ?OpenUser, OpenComputer = ?OpenComputer WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?OpenUser", Client.LoggedUserId},
                {"?OpenComputer", strComputerName},
                {"?PatientEncounterNoteId", nPatientEncounterNoteID}
            };
            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Update record status as closed
        /// </summary>
        public void UpdateAsClosed(int nPatientEncounterNoteID)
        {
            // Writes 0 and an empty string, which are the values GetById checks before it will
            // mark the note open again.
            string sql = "UPDATE PatientEncounterNotes SET OpenUser = 0, OpenComputer = '' WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientEncounterNoteId", nPatientEncounterNoteID}
            };
            Client.Execute(sql, parameters);
        }
        /// <summary>
        /// Delete PatientEncounterNote record
        /// </summary>
        public void Delete(int nPatientEncounterNoteID)
        {
            // The storage id must be read before the row is deleted, because the lookup goes
            // through this note's row.
            int nStorageId = GetNoteRtfStorageIdById(nPatientEncounterNoteID);

            string sql = "DELETE FROM PatientEncounterNotes " +
                " WHERE PatientEncounterNoteId = ?PatientEncounterNoteId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?PatientEncounterNoteId", nPatientEncounterNoteID}
            };
            Client.Execute(sql, parameters);

            // Storage is removed only after the row delete returns, so a failed row delete leaves
            // the body in place.
            Client.Storage.Delete(nStorageId);
        }

        /// <summary>
        /// Return all PatientEncounterNoteIds with NoteRtf so that it can be migrated
        /// </summary>
        public DataSet GetAllIdsWithNoteRtf()
        {
            // Lists notes whose inline NoteRtf column still holds data, as opposed to a body in
            // storage. It uses a 1000 timeout instead of the default because it scans the whole
            // table.
            string sql = "SELECT PatientEncounterNoteId FROM PatientEncounterNotes WHERE !ISNULL(NoteRtf)";

            return Client.GetDataSet(sql, null, 1000);
        }

        /// <summary>
        /// Return NoteRtf by Id
        /// </summary>
        public byte[] GetNoteRtfById(int nPatientEncounterNoteId)
        {
            string strSql = "SELECT NoteRtf FROM PatientEncounterNotes WHERE PatientEncounterNoteId = ?nPatientEncounterNoteId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientEncounterNoteId", nPatientEncounterNoteId}
            };
            // Returns the raw bytes of the inline column, with no text decoding.
            return Client.GetValue<byte[]>(strSql, parameters);
        }

        /// <summary>
        /// Delete NoteRtf for a PatientEncounterNoteId
        /// </summary>
        public void DeleteNoteRtfById(int nPatientEncounterNoteId)
        {
            // Setting the column to NULL removes the note from the results of
            // GetAllIdsWithNoteRtf.
            string strSql = "UPDATE PatientEncounterNotes SET NoteRtf = NULL WHERE PatientEncounterNoteId = ?nPatientEncounterNoteId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nPatientEncounterNoteId", nPatientEncounterNoteId}
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// This is used for creating encounter notes
        /// </summary>
        public int InsertForEncounterNote(int nPatientId, List<int> nDocumentTemplateIds, int nAssignedUserId, int nUserOwnerId, DateTime dtCreate, DateTime dtService,
            int nProviderId, 
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3,
            int nPatientTreatmentPlanId, int nReferringDoctorId, bool bUseMRPatientCommunication)
        {
            // If nDocumentTemplateIds is empty, no note is inserted and 0 is returned. Otherwise
            // the id of the last note inserted is returned.
            int nNoteId = 0;
            // Both data-point sets are fetched once and shared by every template in the loop.
            GetDataSetsForEncounterNote(nPatientId, nPatientTreatmentPlanId, bUseMRPatientCommunication, out DataSet dataSetDataPointsHeader, out DataSet dataSetDataPoints);


            // Converts each patient chief-complaint id to its chief-complaint id, so the insert
            // stores both forms.
            int nChiefComplaintId1 = Client.ClinicalChiefComplaints.GetChiefComplaintIdById(nPatientChiefComplaintId1);
            int nChiefComplaintId2 = Client.ClinicalChiefComplaints.GetChiefComplaintIdById(nPatientChiefComplaintId2);
            int nChiefComplaintId3 = Client.ClinicalChiefComplaints.GetChiefComplaintIdById(nPatientChiefComplaintId3);

            // A single control is reused for every template. GetRtfForEncounterNote clears it at
            // the start of each pass.
            using (FullTextControl fullTextControl1 = new FullTextControl(Client))
            {
                foreach (int nDocumentTemplateId in nDocumentTemplateIds)
                {
                    string strRtf = GetRtfForEncounterNote(nPatientId, nDocumentTemplateId, dtService, nProviderId, nReferringDoctorId, dataSetDataPointsHeader, dataSetDataPoints, fullTextControl1);

                    // Referring doctor and note type are stored as 0, and description, document
                    // type and tab value as empty strings. The referring doctor only reaches the
                    // note through the generated RTF.
                    nNoteId = Insert(nPatientId, nDocumentTemplateId, nAssignedUserId, nUserOwnerId, dtService, nProviderId,
                            nChiefComplaintId1, nChiefComplaintId2, nChiefComplaintId3,
                            nPatientChiefComplaintId1, nPatientChiefComplaintId2, nPatientChiefComplaintId3,
                            0, 0, "", "", "");
                    // Runs after Insert, because the storage id is resolved through the new note's
                    // row.
                    int nStorageId = GetNoteRtfStorageIdById(nNoteId);
                    Client.Storage.UploadString(nStorageId, strRtf);
                }
            }
            return nNoteId;
        }

        /// <summary>
        /// Create html based on the encounter note that will be added.
        /// </summary>
        public string GetEncounterNoteAsHtml(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId, DateTime dtCreate, DateTime dtService,
            int nProviderId,
            int nPatientChiefComplaintId1, int nPatientChiefComplaintId2, int nPatientChiefComplaintId3,
            int nPatientTreatmentPlanId, int nReferringDoctorId, bool bUseMRPatientCommunication)
        {
            // Builds the same RTF as InsertForEncounterNote for one template, but inserts no note
            // and stores nothing in the database.
            string strHtml = "";
            string strRtf = "";

            //Get In RTF
            GetDataSetsForEncounterNote(nPatientId, nPatientTreatmentPlanId, bUseMRPatientCommunication, out DataSet dataSetDataPointsHeader, out DataSet dataSetDataPoints);
            using (FullTextControl fullTextControl1 = new FullTextControl(Client))
            {
                // Runs inside the using block because ConvertRTFToHTML is called before the
                // control is disposed.
                strRtf = GetRtfForEncounterNote(nPatientId, nDocumentTemplateId, dtService, nProviderId, nReferringDoctorId, dataSetDataPointsHeader, dataSetDataPoints, fullTextControl1);

                //Save the images used to a location
                string strImageOutputPath = System.IO.Path.Combine(Client.Storage.GetPracticeDirectory(), "DocumentTemplateImages", nDocumentTemplateId.ToString());
                strHtml = FullTextControl.ConvertRTFToHTML(Client, strRtf, strImageOutputPath);
            }
            return strHtml;
        }

        /// <summary>
        /// GetDataSets for EncounterNotes
        /// </summary>
        public void GetDataSetsForEncounterNote(int nPatientId, int nPatientTreatmentPlanId, bool bUseMRPatientCommunication, out DataSet dataSetDataPointsHeader, out DataSet dataSetDataPoints)
        {
            // -1 is the value passed when communication data is not wanted.
            int nPatientCommunicationId = -1;

            if (bUseMRPatientCommunication)
            {
                // Uses only the patient's last communication; earlier ones are not included.
                nPatientCommunicationId = Client.PatientCommunications.GetLastIdByPatientId(nPatientId);
            }

            // The header set combines patient, treatment plan and, when one was found,
            // communication data. The second set holds the patient's data points alone.
            dataSetDataPointsHeader = Client.DataPoints.GetByPatientIdAndOthers(nPatientId, -1, -1, -1, -1, nPatientTreatmentPlanId, true, nPatientCommunicationId, -1, -1, false);
            dataSetDataPoints = Client.DataPoints.GetByPatientId(nPatientId);
        }

        /// <summary>
        /// Get Encounter Note Rtf for EncounterNote creation
        /// </summary>
        public string GetRtfForEncounterNote(int nPatientId, int nDocumentTemplateId, DateTime dtService, int nProviderId, int nReferringDoctorId, DataSet dataSetDataPointsHeader, DataSet dataSetDataPoints, FullTextControl fullTextControl1)
        {
            string strRtf = "";
            // The control is shared across loop passes in InsertForEncounterNote, so without this
            // the previous template's content would carry over.
            fullTextControl1.Clear();  //Need to clear this first

            // Get the Template
            int nTemplateRTFStorageId = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nDocumentTemplateId);

            strRtf = Client.Storage.DownloadString(nTemplateRTFStorageId);
            // The template must be loaded before the header is inserted and before any fields are
            // filled.
            fullTextControl1.setRtf(strRtf);

            fullTextControl1.insertDocumentHeader(FullTextControl.getDocumentHeaderString(Client, nPatientId, nDocumentTemplateId, 0, 0));

            // Fields are filled in this order: patient, treatment plan, referral, and
            // communication from the header set, then patient again from the patient-only set.
            DataPointControls dataPointControls1 = new DataPointControls(Client);
            dataPointControls1.LoadPatient(fullTextControl1, dataSetDataPointsHeader, false);
            dataPointControls1.LoadPatientTreatmentPlan(fullTextControl1, dataSetDataPointsHeader, false);
            // The referral block gets the service date, the provider's name and id, and the
            // referring doctor id.
            dataPointControls1.GetReferral(fullTextControl1, dtService, Client.Providers.GetNameById(nProviderId), nProviderId, nReferringDoctorId);
            dataPointControls1.LoadPatientCommunication(fullTextControl1, dataSetDataPointsHeader);

            // Patient fields are run a second time, this time against the set from
            // DataPoints.GetByPatientId.
            dataPointControls1.LoadPatient(fullTextControl1, dataSetDataPoints, false);



            //Get appointment for today if any
            int nPatientAppointmentId = Client.PatientAppointments.GetTodayOrNextIdByPatientId(nPatientId);
            // Here every id filter except patient and appointment is -1, so only
            // appointment-related data is loaded for this step.
            DataSet dataSetPatientAppointment = Client.DataPoints.GetByPatientIdAndOthers2(nPatientId, -1, -1, -1, -1, -1, true, -1, nPatientAppointmentId, -1, -1, true, false);
            dataPointControls1.LoadPatientAppointment(fullTextControl1, dataSetPatientAppointment);

            // The result is read after all fields are filled, so it reflects every step above.
            strRtf = fullTextControl1.getRtf();

            return strRtf;
        }
        /// <summary>
        /// This is used for creating encounter notes from patient communications
        /// </summary>
        public int InsertFromPatientCommunication(int nPatientId, int nDocumentTemplateId, int nAssignedUserId, int nUserOwnerId, DateTime dtCreate, DateTime dtService,
            int nProviderId, int nPatientCommunicationId)
        {
            // If the template row is not found, strRtf stays empty and the note is built from an
            // empty document with just the header.
            int nNoteId = 0;
            string strRtf = "";

            //Get The Document Template
            DataRow dr = Client.DocumentTemplates.GetById(nDocumentTemplateId);
            if (dr != null)
            {
                int nTemplateRTFStorageId = Convert.ToInt32(dr["TemplateRtfStorageId"]);
                strRtf = Client.Storage.DownloadString(nTemplateRTFStorageId);
            }

            using (FullTextControl fullTextControl1 = new FullTextControl(Client))
            {
                // The control is new here, but it is cleared anyway before the template is loaded.
                fullTextControl1.Clear();  //Need to clear this first

                fullTextControl1.setRtf(strRtf);

                fullTextControl1.insertDocumentHeader(FullTextControl.getDocumentHeaderString(Client, nPatientId, nDocumentTemplateId, 0, 0));

                // One data-point set is used, filtered by the given communication and with no
                // treatment plan.
                DataSet dataSetDataPoints = Client.DataPoints.GetByPatientIdAndOthers(nPatientId, -1, -1, -1, -1, -1, true, nPatientCommunicationId, -1, -1, false);

                DataPointControls dataPointControls1 = new DataPointControls(Client);
                // From here on, fields are filled on the RTF string through the string-returning
                // overloads rather than on the control. Each result feeds the next call.
                strRtf = fullTextControl1.getRtf();
                strRtf = dataPointControls1.GetPatient(strRtf, dataSetDataPoints);
                strRtf = dataPointControls1.GetPatientTreatmentPlan(strRtf, dataSetDataPoints);
                strRtf = dataPointControls1.GetPatientCommunication(strRtf, dataSetDataPoints);
                // The referral uses -1 as the referring doctor id.
                strRtf = dataPointControls1.GetReferral(strRtf, dtService, Client.Providers.GetNameById(nProviderId), nProviderId, -1);

                // The transformed RTF is loaded back into the control, and that is what is read
                // and uploaded below.
                fullTextControl1.setRtf(strRtf);

                // Passing nPatientCommunicationId makes Insert flag that communication once the
                // note row exists.
                nNoteId = Insert(nPatientId, nDocumentTemplateId, nAssignedUserId, nUserOwnerId, dtService, nProviderId,
                            0, 0, 0,
                            0, 0, 0,
                            0, 0, "", "", "", nPatientCommunicationId);

                //Need to save It
                int nNoteRtfStorageId = GetNoteRtfStorageIdById(nNoteId);
                string strNote = fullTextControl1.getRtf();
                Client.Storage.UploadString(nNoteRtfStorageId, strNote);
            }

            return nNoteId;
        }

        /// <summary>
        /// This is used for creating Encounter Notes from Clinical Documents
        /// </summary>
        public int InsertByClinicalDocumentId(int nPatientId, int nClinicalDocumentId, DateTime dtCreate, DateTime dtService, int nProviderId, string strDescription, string strDocumentType, string strTabValue)
        {
            // The clinical document's stored file is copied unchanged into the new note's body
            // storage.
            int nStorageId = Client.ClinicalDocuments.GetFileStorageIdById(nClinicalDocumentId);

            string strDocumentContents = Client.Storage.DownloadString(nStorageId);
            int nDocumentTemplateId = Client.ClinicalDocuments.GetDocumentTemplateIdById(nClinicalDocumentId);

            // The logged user is both creator and owner. Chief-complaint ids are -1 here, while
            // the other insert paths pass 0.
            int nNoteId = Insert(nPatientId, nDocumentTemplateId, Client.LoggedUserId, Client.LoggedUserId, dtService, nProviderId, -1, -1, -1, -1, -1, -1, 0, 0, strDescription, strDocumentType, strTabValue);

            // Must follow Insert, because the storage id is resolved through the new note's row.
            int nNoteStorageId = GetNoteRtfStorageIdById(nNoteId);
            Client.Storage.UploadString(nNoteStorageId, strDocumentContents);
            return nNoteId;
        }

        /// <summary>
        /// Create Multiple Signature Documents at a time (This could be Quote, PrintOut or just all data points)
        /// </summary>
        public DataSet CreateSignatureDocuments(int nPatientId, List<int> listIds, int nPatientQuoteId, int nPatientTreatmentPlanId, int nPatientTreatmentPlanId2, int nTemplateType)
        {
            // The result holds one table with DocumentTemplateId and RTF columns and one row per
            // entry in listIds, in list order. A repeated id produces a repeated row.
            DataSet dsRet = new DataSet();

            DataTable dt = new DataTable();
            dt.Columns.Add("DocumentTemplateId", Type.GetType("System.Int32"));
            dt.Columns.Add("RTF", Type.GetType("System.String"));
            dsRet.Tables.Add(dt);

            // The appointment id feeds the single data-point set, which every template in the list
            // shares.
            int nPatientAppointmentId = Client.PatientAppointments.GetTodayOrNextIdByPatientId(nPatientId);

            // This set combines patient, quote, two treatment-plan ids and the appointment.
            DataSet dataSetDataPoints = Client.DataPoints.GetByPatientIdAndOthers2(nPatientId, -1, -1, nPatientQuoteId, -1, nPatientTreatmentPlanId, true, -1, nPatientAppointmentId, -1, nPatientTreatmentPlanId2, true, false);

            using (FullTextControl fullTextControl1 = new FullTextControl(Client))
            {
                fullTextControl1.Clear();  //Need to clear this first


                DataPointControls dataPointControls1 = new DataPointControls(Client);
                // Each pass downloads its own template, so templates do not share content.
                for (int i = 0; i < listIds.Count; i++)
                { 
                    //Get RTF
                    int nDocumentTemplateId = listIds[i];
                    int nTemplateRTFStorageId = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nDocumentTemplateId);
                    string strRtf = Client.Storage.DownloadString(nTemplateRTFStorageId);

                    fullTextControl1.setRtf(strRtf);

                    fullTextControl1.insertDocumentHeader(FullTextControl.getDocumentHeaderString(Client, nPatientId, nDocumentTemplateId, 0, 0));
                    dataPointControls1.GetPatient(dataSetDataPoints, fullTextControl1);
                    dataPointControls1.GetPatientTreatmentPlan(dataSetDataPoints, fullTextControl1);
                    dataPointControls1.GetPatientAppointment(dataSetDataPoints, fullTextControl1);

                    // Only when nTemplateType is 11 is a PatientPrintOuts row inserted, one per
                    // template, so quote and print-field data are added.
                    if (nTemplateType == 11)
                    {
                        int nPatientPrintOutId = Client.PatientPrintOuts.Insert(nPatientId, nDocumentTemplateId, nTemplateType, nPatientQuoteId);
                        // The ?. skips tracing when no tracing client is set.
                        Client.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentPatientPrintOutId, nPatientPrintOutId);
                        // Print fields are filled using the print-out id just inserted.
                        dataPointControls1.GetPatientPrintFields(nPatientId, nPatientPrintOutId, fullTextControl1);
                        dataPointControls1.GetPatientQuote(dataSetDataPoints, fullTextControl1);
                        dataPointControls1.GetPatientTreatmentPlan(dataSetDataPoints, true, fullTextControl1);  //Showall
                    }

                    //Buildup output
                    string strRtf2 = fullTextControl1.getRtf();
                    // Clearing after each template means the next pass starts from an empty
                    // control before its template is loaded.
                    fullTextControl1.Clear();

                    DataRow drOut = dt.NewRow();
                    drOut["DocumentTemplateId"] = nDocumentTemplateId;
                    drOut["RTF"] = strRtf2;
                    dt.Rows.Add(drOut);
                }
            }

            return dsRet;
        }
        /// <summary>
        /// Sets up the template for email sending.
        /// </summary>
        public string GetEmailBodyRTF(int nPatientId, int nDocumentTemplatedId, int nPatientTreatmentPlanId)
        {
            // This is how the email gets set
            string strRtf = "";
            // Builds an RTF email body from a template filled with patient, treatment-plan and
            // appointment data, with the logged user's signature appended.
            using (FullTextControl fullTextControl1 = new FullTextControl(Client))
            {

                DataPointControls dataPointControls1 = new DataPointControls(Client);

                int nTemplateRTFStorageId = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nDocumentTemplatedId);
                string strEmailTemplate = Client.Storage.DownloadString(nTemplateRTFStorageId);

                // The template is loaded into an empty control before the header and footer are
                // inserted.
                fullTextControl1.Clear();
                fullTextControl1.setRtf(strEmailTemplate);
                fullTextControl1.insertHeaderAndFooterOnce(nPatientId, nDocumentTemplatedId);


                // Only the patient and the treatment plan are used as filters for the email data.
                DataSet dataSetDataPoints = Client.DataPoints.GetByPatientIdAndOthers1(nPatientId, -1, -1, -1, -1, nPatientTreatmentPlanId, true, -1, -1);

                dataPointControls1.LoadPatient(fullTextControl1, dataSetDataPoints, false);
                dataPointControls1.LoadPatientTreatmentPlan(fullTextControl1, dataSetDataPoints, false);
                dataPointControls1.LoadPatientAppointment(fullTextControl1, dataSetDataPoints);

                // Clears the patient membership plan link fields after the data fields are filled.
                dataPointControls1.ClearPatientMembershipPlanLinkFields(fullTextControl1);

                // ASCII decoding turns any byte above 127 into '?', so the signature must be plain
                // ASCII RTF to keep its characters.
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] storageBytes = Client.Users.GetEmailNowSignatureByIdFromStorage(Client.LoggedUserId);
                // The separating new line and the signature are added only when the user has one
                // stored.
                if (storageBytes != null)
                {
                    string strRtfSignature = encoding.GetString(storageBytes);

                    fullTextControl1.insertNewLineRTFAtTheEnd();
                    fullTextControl1.insertRTF(strRtfSignature);
                }

                strRtf = fullTextControl1.getRtf();
            }

            return strRtf;
        } // GetEmailBodyRTF

        /// <summary>
        /// Set up the email HTML string.
        /// </summary>
        public DataRow GetEmailBodyHTML(int nPatientId, int nDocumentTemplatedId, int nPatientTreatmentPlanId)
        {
            // Passes the template id negated, so 12 becomes -12. Body and footer come back as out
            // values, and the other id arguments are -1 or null.
            Client.EmailSendingInterface.GetEmailBody(-nDocumentTemplatedId, null, nPatientId, nPatientTreatmentPlanId,
                            -1, -1, -1, out string strBody, out string strFooter);
            // Combines the two strings into a single DataRow with ToDataRow, so callers get one
            // row holding both.
            return (new { strBody, strFooter }).ToDataRow();
        }

        /// <summary>
        /// Converts a stored note body to HTML. A storage id of 0 or less yields an empty string.
        /// </summary>
        public string GetNoteRtfAsHtmlById(int nPatientEncounterNoteId)
        {
            string strHtml = "";
            int nStorageId = GetNoteRtfStorageIdById(nPatientEncounterNoteId);
            if (nStorageId > 0)
            {
                string strRTFText = Client.Storage.DownloadString(nStorageId);

                //Save the images used to a location
                string strImageOutputPath = Path.Combine(Client.Storage.GetPracticeDirectory(), "EncounterNotesImages", nStorageId.ToString());
                strHtml = FullTextControl.ConvertRTFToHTML(Client, strRTFText, strImageOutputPath);
            }

            return strHtml;
        }

        /// <summary>
        /// Converts the HTML to RTF and overwrites the note's stored body with it. Owner, status
        /// and open markers are not changed.
        /// </summary>
        public void UpdateNoteRtfFromHtml(int nPatientEncounterNoteId, string strNote)
        {
            string strRtf = FullTextControl.ConvertHTMLToRTF(Client, strNote);

            // The storage id is used as returned, with no check for a value of 0 or less, unlike
            // GetNoteRtfAsHtmlById.
            int nStorageId = GetNoteRtfStorageIdById(nPatientEncounterNoteId);

            Client.Storage.UploadString(nStorageId, strRtf);
        }
    } // PatientEncounterNotes
}

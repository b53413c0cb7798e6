/*
 * Records handouts given to patients in the PatientHandouts table and links each one to a clinical
 * document. Insert writes the handout row, logs an audit entry, and creates the clinical document
 * through Client.ClinicalDocuments. It then stores that document's id back on the handout with
 * UpdateClinicalDocument. Deletion is soft: Delete stamps DeletedUserId and DeletedDate, and both
 * listing queries keep only rows whose DeletedUserId is 0. Insert, Update and Delete each add a
 * ClinicalAuditTrail entry keyed by the handout id.
 */
namespace JaltaLio.DataAccess.Database
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;

    #endregion
    using JaltaLio.DataAccess.Database;

    /// <summary>
    /// Summary description for PatientHandouts.
    /// </summary>
    /// 
    public class PatientHandouts : DataAccessObject, IPatientHandouts
    {
        /// <summary>
        /// Tag1 to Tag4 carry the clinical document id, template id, entry date and file storage
        /// id. The IFNULLs turn links missing from the left joins into 0 or an empty name instead
        /// of DBNull. Newest entries come first, and ties are ordered by template display name.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            const string strQuery = @"SELECT 
	                        PatientHandouts.PatientHandoutId, 
	                        PatientHandouts.EntryDate, 
	                        IFNULL(DocumentTemplates.DisplayName, '') AS DisplayName, 
	                        Users.Username, 
	                        Users.FirstName, 
	                        Users.LastName,
                            IFNULL(PatientHandouts.ClinicalDocumentId, 0) AS Tag1,
                            IFNULL(PatientHandouts.DocumentTemplateId, 0) AS Tag2,
	                        PatientHandouts.EntryDate AS Tag3,
	                        IFNULL(ClinicalDocuments.FileStorageId, 0) AS Tag4
                        FROM PatientHandouts
                        LEFT JOIN ClinicalDocuments ON PatientHandouts.ClinicalDocumentId = ClinicalDocuments.CDocumentId
                        LEFT JOIN DocumentTemplates ON PatientHandouts.DocumentTemplateId = DocumentTemplates.DocumentTemplateId 
                        LEFT JOIN Users ON Users.UserId=PatientHandouts.UserId
                        WHERE PatientHandouts.PatientId = ?patientid 
                        AND PatientHandouts.DeletedUserId = 0 
                        ORDER BY PatientHandouts.EntryDate DESC, 
                        DocumentTemplates.DisplayName";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?patientid", nPatientId}
                                };

            return Client.GetDataSet(strQuery, dictParams);
        }

        /// <summary>
        /// Returns the full PatientHandouts row for one handout id, including soft-deleted ones,
        /// since there is no DeletedUserId filter.
        /// </summary>
        public DataRow GetById(int nHandoutID)
        {
            const string strQuery = "SELECT * FROM " +
                                    "PatientHandouts " +
                                    "WHERE PatientHandoutId=?handoutid";

            var dictParams = new Dictionary<string, object>
            {
                {"?handoutid", nHandoutID}
            };

            return Client.GetDataRow(strQuery, dictParams);
        }

        /// <summary>
        /// Gives the same listing as GetByPatientForListView without the Tag columns or the
        /// ClinicalDocuments join; ties on EntryDate are ordered by TemplateName rather than
        /// DisplayName.
        /// </summary>
        public DataSet GetAllByPatientId(int nPatientId)
        {
            const string strQuery = @"SELECT PatientHandouts.PatientHandoutId,
                                PatientHandouts.EntryDate,
                                IFNULL(DocumentTemplates.`DisplayName`, '') AS DisplayName,
                                Users.Username,
                                Users.FirstName,
                                Users.LastName 
                            FROM PatientHandouts
                            LEFT JOIN DocumentTemplates ON PatientHandouts.DocumentTemplateId = DocumentTemplates.DocumentTemplateId 
                            LEFT JOIN Users ON Users.UserId=PatientHandouts.UserId
                            WHERE PatientHandouts.PatientId = ?patientid 
                                AND PatientHandouts.DeletedUserId = 0 
                            ORDER BY PatientHandouts.EntryDate DESC, 
                                DocumentTemplates.TemplateName;";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?PatientId", nPatientId}
                                };

            return Client.GetDataSet(strQuery, dictParams);
        }

        /// <summary>
        /// Returns a one-row DataRow holding PatientHandoutId, CDocumentId and StorageId; the last
        /// two stay 0 when ClinicalDocuments.Insert returns null.
        /// </summary>
        public DataRow Insert(int nPatientId, DateTime dtEntry, int nDocumentTemplateId, string strDocType, string strTabName, string strDescription, DateTime dtCreated, DateTime dtDocument, bool bInsertTabName)
        {
            // UserId comes from Client.LoggedUserId rather than from a parameter, so the handout
            // is attributed to whoever is logged in.
            const string strQuery = "INSERT INTO PatientHandouts (PatientId, EntryDate, DocumentTemplateId, UserId) VALUES (?patientid,?entrydate,?documenttemplateid,?userid)";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?patientid", nPatientId},
                                    {"?entrydate", dtEntry},
                                    {"?documenttemplateid", nDocumentTemplateId},
                                    {"?userid", Client.LoggedUserId}
                                };

            // The result is used as the new handout's id for the audit entry, the link step and
            // the returned row.
            int nHandoutId = Client.Execute(strQuery, dictParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientHandouts, nHandoutId, (int)Actions.ActionAdd, "");

            // need to insert clinical document
            DataRow dataRow = Client.ClinicalDocuments.Insert(nPatientId, strDocType, strTabName, strDescription, dtDocument, 0, "", 0, 0, 0, 0, false, false, bInsertTabName, true, false, 0, null, "");
            int nHandoutInsertedId = 0;
            int nStorageId = 0;
            if (dataRow != null)
            {
                string strError = Convert.ToString(dataRow["Error"]);
                // A non-empty Error column aborts with that text; by then the handout row and its
                // audit entry have already been written.
                if (strError.Length > 0)
                {
                    throw new Exception(strError);
                }
                else
                {
                    nHandoutInsertedId = Convert.ToInt32(dataRow["CDocumentId"]);
                    nStorageId = Convert.ToInt32(dataRow["StorageId"]);
                    // Linking the handout to its new document lets GetByPatientForListView join
                    // ClinicalDocuments and return the document's FileStorageId as Tag4.
                    Client.PatientHandouts.UpdateClinicalDocument(nHandoutId, nHandoutInsertedId);
                }
            }

            return (
                new
                {
                    PatientHandoutId = nHandoutId,
                    CDocumentId = nHandoutInsertedId,
                    StorageId = nStorageId
                }
                ).ToDataRow();
        }

        /// <summary>
        /// Changes only EntryDate and ProductId; nPatientId is used only for the audit entry.
        /// </summary>
        public void Update(int nPatientId, int nHandoutID, DateTime dtEntry, int nProductId)
        {
            const string strQuery = "UPDATE PatientHandouts SET EntryDate=?entrydate, ProductId=?productid WHERE PatientHandoutId=?handoutid";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?entrydate", dtEntry},
                                    {"?productid", nProductId},
                                    {"?handoutid", nHandoutID}
                                };

            Client.Execute(strQuery, dictParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientHandouts, nHandoutID, (int)Actions.ActionEdit, "");
        }

        /// <summary>
        /// Sets the ClinicalDocumentId that the listing joins on; Insert calls this once the
        /// clinical document exists.
        /// </summary>
        public void UpdateClinicalDocument(int nHandoutID, int nClinicalDocumentId)
        {
            const string strQuery = "UPDATE PatientHandouts SET ClinicalDocumentId=?ClinicalDocumentId WHERE PatientHandoutId=?handoutid";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?ClinicalDocumentId", nClinicalDocumentId},
                                    {"?handoutid", nHandoutID}
                                };

            Client.Execute(strQuery, dictParams);
        }

        /// <summary>
        /// The row stays in place, marked with the logged-in user and the database's current time,
        /// and drops out of both listings because they require DeletedUserId = 0.
        /// </summary>
        public void Delete(int nPatientId, int nHandoutID)
        {
            const string strQuery = "UPDATE PatientHandouts SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientHandoutId = ?handoutid";

            var dictParams = new Dictionary<string, object>
                                {
                                    {"?userid", Client.LoggedUserId},
                                    {"?handoutid", nHandoutID}
                                };

            Client.Execute(strQuery, dictParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientHandouts, nHandoutID, (int)Actions.ActionDelete, "");
        }
    }
}

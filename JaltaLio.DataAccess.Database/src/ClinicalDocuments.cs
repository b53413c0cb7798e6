/*
 * Reads and writes clinical document rows through the shared Client, using SQL with ?name
 * placeholders, and follows most writes with a Client.ClinicalAuditTrail entry. Insert2 is the
 * full creation path. It validates the external id and document type, takes storage locations from
 * the document type or the global settings, and calls the raw Insert. It then resolves a file
 * storage id and returns a one-row result with any error text. ApplySignatureById downloads stored
 * page images, a PDF, an RTF or a TIFF, stamps the logged user's signature and a dated footer on
 * it, and uploads the result under the same storage id. Clinical summaries stored as XML are
 * rendered to HTML through an XSL stylesheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using GdPicture12;
using ExpertPdf.PdfCreator;
using JaltaLio.Tracing;
using System.Xml;
using System.Xml.Xsl;
using System.Drawing.Drawing2D;
using MimeKit;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// All queries, storage calls and audit writes go through the Client member inherited from
    /// DataAccessObject. Several methods call each other (GetById, GetPatientIdById,
    /// GetFileStorageIdById) instead of repeating SQL, so changing one of them changes many
    /// callers.
    /// </summary>
    public class ClinicalDocuments : DataAccessObject, IClinicalDocuments
    {
        /// <summary>
        /// Get documents for a patient.
        /// If bShowDeleted = true get all
        /// If bShowDeleted = false return 
        ///     deleteduserid is 0
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="bShowDeleted"></param>
        /// <returns></returns>
        public DataSet GetByPatientId(int nPatientId, bool bShowDeleted, List<int> lstPatientDocumentViewsIds)
        {
            // The LEFT JOINs to pages, history and amendments multiply rows per document before
            // GROUP BY collapses them. That is why the page lists use GROUP_CONCAT DISTINCT and
            // Tag9 counts DISTINCT history ids. A document with 3 pages and 2 history rows yields
            // 6 joined rows, yet Tag7 lists 3 page ids and Tag9 is 2. Description gains ' -
            // Amendment <Status>' only when an amendment row joined, e.g. 'Lab result - Amendment
            // Approved'. The same status appends a colour token to rowformat after any
            // sticky-note, deleted and type-colour tokens.
            string strSql = @"SELECT 
                            ClinicalDocuments.CDocumentId,
                            '' AS tmpSpace,
                            CONCAT(ClinicalDocuments.Description, IFNULL(CONCAT(' - Amendment ', ClinicalDocumentAmendments.Status), '')) Description,
                            DocumentTypes.DocumentTypeName,
                            ClinicalDocuments.CreatedDate,
                            ClinicalDocuments.DocumentDate,
                            ClinicalDocuments.TabName,
                            ClinicalDocuments.TaskDesc,
                            CONCAT(IFNULL(Users.LastName, ''), IF(IFNULL(Users.LastName, '')!='' AND IFNULL(Users.FirstName, '')!='', ', ', ''),  IFNULL(Users.FirstName, '')) AS user,
                            CONCAT(
                                IF(ClinicalDocuments.HasStickyNote, '|sn|', ''),
                                IF(ClinicalDocuments.DeletedUserId > 0, '|del|', ''),
                                IF(DocumentTypes.RowColor = 'black' OR DocumentTypes.RowColor = '', '', CONCAT('|fg:', DocumentTypes.RowColor, '|')),
                                CASE IFNULL(ClinicalDocumentAmendments.Status, '')
                                WHEN 'Under Review' THEN '|fg:Orange|'
                                WHEN 'Denied' THEN '|fg:Red|'
                                WHEN 'Approved' THEN '|fg:DarkGreen|'
                                ELSE ''
                            END) AS rowformat,
                            DocumentTypes.AutoPreview AS Tag1,
                            ClinicalDocuments.PatientId AS Tag2,
                            ClinicalDocuments.FileStorageId AS Tag3,
                            ClinicalDocuments.Pages AS Tag4,
                            ClinicalDocuments.Header AS Tag5,
                            ClinicalDocuments.AssignedUserId AS Tag6,
                            IFNULL(GROUP_CONCAT(DISTINCT ClinicalDocumentsPages.Id ORDER BY ClinicalDocumentsPages.Id SEPARATOR ','), '') AS Tag7,
                            IFNULL(GROUP_CONCAT(DISTINCT ClinicalDocumentsPages.PageStorageId ORDER BY ClinicalDocumentsPages.PageStorageId SEPARATOR ','), '') AS Tag8,
                            (SELECT COUNT(DISTINCT ClinicalDocumentsHistory.Id)) AS Tag9,
                            DocumentTypes.DocumentType AS Tag10
                        FROM ClinicalDocuments 
                            INNER JOIN DocumentTypes ON(DocumentTypes.DocumentTypeId=ClinicalDocuments.DocumentTypeId) 
                            LEFT JOIN Users ON(Users.UserId = ClinicalDocuments.CreatedUserId) 
                            LEFT JOIN ClinicalDocumentAmendments ON ClinicalDocuments.cdocumentid = ClinicalDocumentAmendments.cdocumentid
                            LEFT JOIN ClinicalDocumentsPages ON(ClinicalDocumentsPages.CDocumentId = ClinicalDocuments.CDocumentId)
                            LEFT JOIN ClinicalDocumentsHistory ON (ClinicalDocuments.cdocumentid = ClinicalDocumentsHistory.clinicaldocumentid)
                        WHERE ClinicalDocuments.PatientId = ?patientid 
                            AND ClinicalDocuments.DeletedUserId = 0 
                        GROUP BY ClinicalDocuments.CDocumentId
                        ORDER BY ClinicalDocuments.DocumentDate DESC, ClinicalDocuments.CDocumentId DESC";

            // The deleted filter is removed by exact text match, so the Replace argument must stay
            // identical to the WHERE clause text above. If either one is edited so they differ,
            // deleted documents stay hidden and nothing reports it.
            if (bShowDeleted)
            {
                strSql = strSql.Replace("AND ClinicalDocuments.DeletedUserId = 0", "");
            }

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            // The first table of this DataSet is the grouped document list, one row per
            // CDocumentId, newest DocumentDate first and ties broken by the higher id.
            DataSet ds = Client.GetDataSet(strSql, dic);

            // The PhotosPages table is added only for a non-empty list, so callers must check
            // ds.Tables for it before reading. Each row pairs a view's patientdocumentviewid with
            // the number of this patient's pages matching that view.
            if (lstPatientDocumentViewsIds != null && lstPatientDocumentViewsIds.Count > 0)
            {
                ds.Tables.Add("PhotosPages");
                ds.Tables["PhotosPages"].Columns.AddRange(new DataColumn[]{
                    new DataColumn("Id", typeof(Int32)),
                    new DataColumn("PagesCount", typeof(Int32))
                });

                foreach (int patientDocumentViewsId in lstPatientDocumentViewsIds)
                {
                    // Ids of zero or below are skipped, so PhotosPages can hold fewer rows than
                    // the list has entries.
                    if (patientDocumentViewsId > 0)
                    {
                        DataRow drPatientDocViews = Client.PatientDocumentViews.GetById(patientDocumentViewsId);
                        // The view row supplies the document types and tab values to match, and
                        // its And_Or flag is passed negated. bShowDeleted is passed through, so
                        // the page count follows the same deleted-document choice as the list
                        // above.
                        int photosPageCount = Client.ClinicalDocumentsPages.CountByPatientId(nPatientId, !Convert.ToBoolean(drPatientDocViews["And_Or"]), Convert.ToString(drPatientDocViews["doctypes"]), Convert.ToString(drPatientDocViews["tabvalues"]), bShowDeleted);
                        ds.Tables["PhotosPages"].Rows.Add(new object[]{
                            Convert.ToInt32(drPatientDocViews["patientdocumentviewid"]), photosPageCount
                        });
                    }
                }
            }

            return ds;
        }

        /// <summary>
        /// Get consent documents for a patient.
        /// deleteduserid is 0
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public DataSet GetConsentDocumentsByPatientId(int nPatientId)
        {
            // The inner join to documenttemplates drops documents that have no template. Only
            // templates with SyncToMyPN set and non-deleted documents are returned, newest first,
            // and FormId carries the template id.
            string strSql = @"SELECT clinicaldocuments.CDocumentId, clinicaldocuments.Description, clinicaldocuments.patientid, clinicaldocuments.createddate, clinicaldocuments.documenttemplateid AS FormId
                            FROM clinicaldocuments
                                INNER JOIN documenttemplates ON (clinicaldocuments.documenttemplateid = documenttemplates.documenttemplateid)
                            WHERE clinicaldocuments.patientid = ?patientid
                                AND documenttemplates.SyncToMyPN AND clinicaldocuments.DeletedUserId = 0
                            ORDER BY clinicaldocuments.createddate DESC";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strSql, dic);
        }
        /// <summary>
        /// Get documents which are assigned to a user
        /// </summary>
        /// <param name="nAssignedUserId"></param>
        /// <returns></returns>
        public DataSet GetByAssignedUserId(int nAssignedUserId)
        {
            // The comparison operator is chosen in code and put into the SQL at {0}. For a real
            // user id the list is that user's documents, while 0 switches to != so the list holds
            // every document whose AssignedUserId is not 0.
            string between = "=";
            if (nAssignedUserId == 0)
            {
                between = "!=";
            }

            // The comma joins behave as inner joins, so documents whose assigned user or patient
            // row is missing drop out, as do those of deleted patients. rowformat adds a |bn|
            // token while DocumentViewed is 0; Assign resets that flag and UpdateAsViewed sets it.
            string strSql = @"
                        SELECT
                            ClinicalDocuments.CDocumentId,
                            '' AS tmpSpace,
                            IF(CONCAT(Users.FirstName, Users.LastName)='', Users.Username, CONCAT(Users.FirstName, ' ', Users.LastName)) AS assignedUser,
                            ClinicalDocuments.TaskDesc,
                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS patientname,
                            ClinicalDocuments.Description,
                            DocumentTypes.DocumentTypeName,
                            ClinicalDocuments.CreatedDate,
                            ClinicalDocuments.DocumentDate,
                            ClinicalDocuments.TabName,
                            CONCAT(
                                IF(ClinicalDocuments.HasStickyNote, '|sn|', ''),
                                IF(DocumentTypes.RowColor = 'black' OR DocumentTypes.RowColor = '', '', CONCAT('|fg:', DocumentTypes.RowColor, '|')),
                                IF(ClinicalDocuments.DocumentViewed = 0, '|bn|','')
                            ) AS rowformat,
                            ClinicalDocuments.AssignedUserId AS Tag1,
                            ClinicalDocuments.PatientId AS Tag2,
                            ClinicalDocuments.DocumentViewed AS Tag3,
                            DocumentTypes.AutoPreview AS Tag4,
                            ClinicalDocuments.FileStorageId AS Tag5,
                            ClinicalDocuments.Pages AS Tag6,
                            ClinicalDocuments.Header AS Tag7
                        FROM ClinicalDocuments, DocumentTypes, Users, Patients
                        WHERE ClinicalDocuments.AssignedUserId {0} ?assigneduserid
                            AND ClinicalDocuments.DeletedUserId=0 AND DocumentTypes.DocumentTypeId=ClinicalDocuments.DocumentTypeId 
                            AND Users.UserId=ClinicalDocuments.AssignedUserId AND Patients.PatientId=ClinicalDocuments.PatientID 
                            AND Patients.DeletedUserId=0 
                        ORDER BY ClinicalDocuments.DocumentDate Desc, DocumentTypes.DocumentTypeName;";

            // String.Format works on this text only because it contains no braces besides {0}, so
            // any literal brace added to the SQL must be doubled.
            strSql = String.Format(strSql, between);

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?assigneduserid", nAssignedUserId }
            };

            return Client.GetDataSet(strSql, dic);
        }
        /// <summary>
        /// Get documents and retentions to delete
        /// based on document maintenance settings
        /// </summary>
        /// <returns></returns>
        public DataSet GetDocumentMaintenance()
        {
            // Returns every document, deleted or not, whose type has a retention rule, along with
            // the rule's start-date type, time units, time type and delete type. The inner joins
            // leave out documents whose type has no rule, and applying the rules is up to the
            // caller.
            string strSql = @"SELECT ClinicalDocuments.PatientId, ClinicalDocuments.CDocumentId, ClinicalDocuments.CreatedDate, ClinicalDocuments.DocumentDate, DocumentTypes.DocumentTypeId, RuleStartDateType, RuleTimeUnits, RuleTimeType, DeleteType FROM ClinicalDocuments, DocumentTypes, DocumentRetentionRules WHERE DocumentTypes.DocumentTypeId=ClinicalDocuments.DocumentTypeId AND DocumentRetentionRules.DocumentRetentionRuleId=DocumentTypes.DocumentRetentionRuleId";

            return Client.GetDataSet(strSql);
        }

        /// <summary>
        /// Get document row by id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public DataRow GetById(int nCDocumentId)
        {
            // Returns the whole row, and callers such as GetStickyNotesById,
            // GetDocumentTemplateIdById, Copy and GetClinicalSummaryAsHtmlById read columns by
            // name from it. A null result means no such id.
            string strSql = "SELECT * FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetDataRow(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        public DataRow GetDetailsById(int nCDocumentId, bool bInsertClinicalAuditTrail = false, int nActionType = (int)Actions.ActionView)
        {
            // ExportImageDocumentAsPdf is 0 when any PatientDocumentViews row has this document's
            // TabName inside its TabValues and is either a photo view or has 'touchmd' in TabName;
            // otherwise it is 1. INSTR is a substring test, so a TabName of 'Lab' also matches
            // TabValues of 'Labs'.
            string strSql = @"
                SELECT DocumentTypes.AutoPreview, DocumentTypes.DocumentType, DocumentTypes.OpenInExternalApp,
                    ClinicalDocuments.PatientId, ClinicalDocuments.Description, ClinicalDocuments.DocumentDate, ClinicalDocuments.Header, 
                    ClinicalDocuments.DocumentTypeId, ClinicalDocuments.Pages, ClinicalDocuments.FileStorageId,
                    IF((SELECT COUNT(*) FROM PatientDocumentViews WHERE INSTR(TabValues, ClinicalDocuments.TabName) AND (Photos = 1 OR INSTR(TabName, 'touchmd'))) > 0, 0, 1) AS ExportImageDocumentAsPdf
                FROM ClinicalDocuments
                    INNER JOIN DocumentTypes ON (DocumentTypes.DocumentTypeId = ClinicalDocuments.DocumentTypeId)
                WHERE ClinicalDocuments.CDocumentId = ?cdocumentid
                ";
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            };
            DataRow dr = Client.GetDataRow(strSql, dic);
            // The audit entry is written only when the row exists and the caller asked for it. The
            // action defaults to ActionView, and the patient id comes from the row just read.
            if (dr != null & bInsertClinicalAuditTrail)
            {
                Client.ClinicalAuditTrail.Insert(Convert.ToInt32(dr["PatientId"]), (int)Tables.TableClinicalDocuments, nCDocumentId, nActionType);
            }
            return dr;
        }

        public DataSet GetDetailsAndDocumentsPagesById(int nCDocumentId)
        {
            DataSet result = new DataSet();
            // The details row is stored as a table named ClinicalDocuments. The pages table is
            // added only when its Pages count is above 0, so callers must not assume a
            // ClinicalDocumentsPages table exists.
            result.AddDataTables(GetDetailsById(nCDocumentId), "ClinicalDocuments");
            // Do not make any changes in Clinical document table or clinicaldocumentpagetable during this fetch because it will lead to locking issue.
            if (Convert.ToInt32(result.Tables["ClinicalDocuments"].Rows.FirstOrDefault()["Pages"]) > 0)
            {
                result.AddDataTables(Client.ClinicalDocumentsPages.GetByClinicalDocumentId(nCDocumentId), "ClinicalDocumentsPages");
            }
            return result;
        }

        public DataRow GetByPatientIdAndDescription(int nPatientId, string strDescription)
        {
            // LIKE lets the caller pass % or _ wildcards in strDescription. Deleted documents are
            // skipped, and LIMIT 1 after ORDER BY createddate desc picks the most recent match.
            string strSql = "SELECT * FROM clinicaldocuments WHERE patientid = ?nPatientId AND deleteduserid = 0 AND description LIKE ?strDescription ORDER BY createddate desc LIMIT 1;";

            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                { "?nPatientId", nPatientId },
                { "?strDescription", strDescription }
            };

            return Client.GetDataRow(strSql, dict);
        }

        /// <summary>
        /// Get all clinical documents for the list view item with Pagestorageid and Pagestorageids for scroll function
        /// </summary>
        /// <returns></returns>
        public DataTable GetForListViewItemById(List<int> lstDocumentIds)
        {
            // The ids are spliced into the SQL text as a comma list instead of being bound, since
            // one placeholder cannot expand into several IN values.
            string strDocumentIds = string.Join(",", lstDocumentIds);
            if (strDocumentIds == "")
            {
                // An empty list would leave IN() with nothing inside, which is a SQL syntax error.
                // 0 keeps the statement valid, and the result is empty unless a document has id 0.
                strDocumentIds = "0";
            }

            string strSql = @"SELECT 
                            ClinicalDocuments.CDocumentId,
                            ClinicalDocuments.Description,
                            DocumentTypes.DocumentTypeName,
                            ClinicalDocuments.CreatedDate,
                            ClinicalDocuments.DocumentDate,
                            ClinicalDocuments.TabName,
                            ClinicalDocuments.TaskDesc,
                            CONCAT(
                                IF(ClinicalDocuments.HasStickyNote, '|sn|', ''),
                                IF(DocumentTypes.RowColor = 'black' OR DocumentTypes.RowColor = '', '', CONCAT('|fg:', DocumentTypes.RowColor, '|'))
                            ) AS rowformat,
                            ClinicalDocuments.FileStorageId AS Tag3,
                            ClinicalDocuments.Pages AS Tag4,
                            ClinicalDocuments.Header AS Tag5,
                            ClinicalDocuments.AssignedUserId AS Tag6,
                            IFNULL(GROUP_CONCAT(ClinicalDocumentsPages.Id ORDER BY ClinicalDocumentsPages.Id SEPARATOR ','), '') AS Tag7,
                            IFNULL(GROUP_CONCAT(ClinicalDocumentsPages.PageStorageId ORDER BY ClinicalDocumentsPages.PageStorageId SEPARATOR ','), '') AS Tag8
                        FROM ClinicalDocuments
                            INNER JOIN DocumentTypes ON(DocumentTypes.DocumentTypeId = ClinicalDocuments.DocumentTypeId)
                            LEFT JOIN ClinicalDocumentsPages ON(ClinicalDocumentsPages.CDocumentId = ClinicalDocuments.CDocumentId)
                        WHERE ClinicalDocuments.DeletedUserId = 0 
                            AND ClinicalDocuments.CDocumentId IN(?DocumentIds) 
                        GROUP BY ClinicalDocuments.CDocumentId
                        ORDER BY ClinicalDocuments.DocumentDate DESC, DocumentTypes.DocumentTypeName";

            // GetDataTable gets the statement with the ids already in place and no parameters.
            // Unlike GetByPatientId, GROUP_CONCAT here has no DISTINCT, which still lists each
            // page once because ClinicalDocumentsPages is the only one-to-many join.
            strSql = strSql.Replace("?DocumentIds", strDocumentIds);
            return Client.GetDataTable(strSql);
        }

        /// <summary>
        /// For the logged user get count of not viewed
        /// items, used to update tab color in tabmanager
        /// </summary>
        /// <returns></returns>
        public int GetCountNotViewedByAssignedUserId()
        {
            // Counts the logged user's unviewed, non-deleted documents of non-deleted patients,
            // the same rows GetByAssignedUserId marks with |bn| for that user.
            string strSql = "SELECT COUNT(*) AS notviewed FROM ClinicalDocuments, Patients WHERE ClinicalDocuments.AssignedUserId = ?assigneduserid AND ClinicalDocuments.DeletedUserId=0 AND ClinicalDocuments.DocumentViewed=0 AND Patients.PatientId=ClinicalDocuments.PatientID AND Patients.DeletedUserId=0;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?assigneduserid", Client.LoggedUserId }
            };

            return Client.GetValue<int>(strSql, dic);
        }

        /// <summary>
        /// Get patient id by clinical documents id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public int GetPatientIdById(int nCDocumentId)
        {
            // UpdateAsViewed, AssignList, Delete and Undelete call this first to get the patient
            // id for their audit entry.
            string strSql = "SELECT patientid FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<int>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }
        /// <summary>
        /// Get document type id by clinical
        /// documents id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public int GetDocumentTypeIdById(int nCDocumentId)
        {
            string strSql = "SELECT documenttypeid FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<int>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }
        /// <summary>
        /// Get file extension by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public string GetDocumentExtensionById(int nCDocumentId)
        {
            // The extension belongs to the document type, not to the stored file.
            // GetFileStorageIdById strips dots from it before use, so '.pdf' and 'pdf' give the
            // same result.
            string strSql = @"SELECT Extension FROM DocumentTypes 
                        INNER JOIN ClinicalDocuments ON DocumentTypes.documenttypeid = ClinicalDocuments.documenttypeid 
                        WHERE ClinicalDocuments.CDocumentId = ?cdocumentid;";

            return Client.GetValue<string>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Get clinicaldocument id by
        /// externalid2 and document type
        /// </summary>
        /// <param name="strExternalId2"></param>
        /// <param name="strDocType"></param>
        public int GetDocumentIDbyExternalID2(string strExternalId2, string strDocType)
        {
            // The type is given by name and resolved to an id through Client.DocumentTypes before
            // the lookup, so both the external id and the type must match.
            int nDocumentTypeId = Client.DocumentTypes.GetIdByDocumentTypeName(strDocType);

            // Deleted documents are not excluded, and when several match they are ordered newest
            // first.
            string strSql = "SELECT cdocumentid FROM ClinicalDocuments WHERE externalid2 = ?externalid2 AND documenttypeid = ?documenttypeid ORDER BY createddate desc;";
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                { "?externalid2", strExternalId2 },
                { "?documenttypeid", nDocumentTypeId }
            };
            return Client.GetValue<int>(strSql, dict);
        }
        /// <summary>
        /// Get file storage id by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public int GetFileStorageIdById(int nCDocumentId)
        {
            // The document type's extension, with every dot removed, is passed to
            // Client.Storage.GetStorageIdBy together with the table, key column, storage-id column
            // and storage folder. Insert2 and Copy use the returned id for a new document's file.
            string strExtension = GetDocumentExtensionById(nCDocumentId).Replace(".", "");

            return Client.Storage.GetStorageIdBy("ClinicalDocuments",
                "CDocumentId", nCDocumentId,
                "FileStorageId",
                "ClinicalDocuments/File",
                true, strExtension);
        }

        /// <summary>
        /// Get file storage id by clinical document id and extension.
        /// addgmail pdf file in clinical docoument directory based on last inserted
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <param name="strExtension"></param>
        /// <returns></returns>
        public int GetFileStorageIdByIdAndExtension(int nCDocumentId, string strExtension)
        {
            // Same call as GetFileStorageIdById, but the caller supplies the extension instead of
            // taking it from the document type.
            return Client.Storage.GetStorageIdBy("ClinicalDocuments",
                "CDocumentId", nCDocumentId,
                "FileStorageId",
                "ClinicalDocuments/File",
                true, strExtension);
        }

        /// <summary>
        /// Get annotation storage id by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public int GetAnnotationStorageIdById(int nCDocumentId)
        {
            // Annotations use their own column and folder, and the extension passed is always
            // pnannotation whatever the document type.
            return Client.Storage.GetStorageIdBy("ClinicalDocuments",
                "CDocumentId", nCDocumentId,
                "AnnotationStorageId",
                "ClinicalDocuments/Annotation",
                true, "pnannotation");
        }

        /// <summary>
        /// Get stickynotes by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public string GetStickyNotesById(int nCDocumentId)
        {
            // An unknown id yields an empty string, the same value a document with an empty note
            // gives.
            DataRow dr = GetById(nCDocumentId);
            if (dr != null)
            {
                return dr["StickyNote"].ToString();
            }

            return "";
        }

        /// <summary>
        /// Get header by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public string GetHeaderById(int nCDocumentId)
        {
            string strSql = "SELECT header FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<string>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Get document template id by clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public int GetDocumentTemplateIdById(int nCDocumentId)
        {
            // Returns 0 when the document does not exist, which is also the value Insert2 stores
            // by default when no template is given.
            DataRow dr = GetById(nCDocumentId);
            if (dr != null)
            {
                return Convert.ToInt32(dr["documenttemplateid"]);
            }

            return 0;
        }

        public bool ExistsByExternalDocId(int nExternalDocId)
        {
            // Only non-deleted documents count, so an external id held only by a deleted document
            // is treated as free by Insert2's duplicate check.
            string strSql = "SELECT CDocumentId FROM ClinicalDocuments WHERE ExternalDocId = ?externaldocid AND DeletedUserId = 0;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?externaldocid", nExternalDocId }
            };

            if (Client.GetDataRow(strSql, dic) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Insert new document, don't call this directly, use
        /// JaltaLioClient Insert()
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nDocumentStorageLocationId"></param>
        /// <param name="nMetaDataStorageLocationId"></param>
        /// <param name="nDocumentTypeId"></param>
        /// <param name="dtDocument"></param>
        /// <param name="strTabName"></param>
        /// <param name="strDescription"></param>
        /// <param name="nExternalDocId"></param>
        /// <param name="strExternalId2"></param>
        /// <param name="nPrescriptionDetailId"></param>
        /// <param name="nDocumentTemplateId"></param>
        /// <param name="nApptId"></param>
        /// <returns></returns>
        public int Insert(int nPatientId, int nDocumentStorageLocationId,
            int nMetaDataStorageLocationId, int nDocumentTypeId,
            DateTime dtDocument, string strTabName, string strDescription,
            int nExternalDocId, string strExternalId2, int nPrescriptionDetailId,
            int nDocumentTemplateId, int nApptId, int nActionType, bool bAllRecordsIncluded,
            bool bTransitionOfCare, bool bInsertAsDeleted = false, int nUserId = 0, string strGmailEmailId = "")
        {
            // CreatedDate comes from the database's NOW(), while DocumentDate is the caller's
            // dtDocument. FileStorageId, Pages, Header and AssignedUserId are not part of this
            // insert.
            var strSql = @"INSERT INTO ClinicalDocuments (PatientId, DocumentStorageLocationId, MetaDataStorageLocationId, DocumentTypeId, DocumentDate, TabName, Description, ExternalDocId, CreatedUserID, CreatedDate, ExternalId2, PrescriptionDetailId, DocumentTemplateId, ApptId, ActionType, AllRecordsIncluded, TransitionOfCare, DeletedUserId, GmailEmailId) VALUES (?patientid,?documentstoragelocationid,?metadatastoragelocationid,?documenttypeid,?documentdate,?tabname,?description,?externaldocid,?createduserid,NOW(),?externalid2,?PrescriptionDetailId, ?documenttemplateid, ?ApptId, ?ActionType, ?AllRecordsIncluded, ?TransitionOfCare, ?deleteduserid, ?GmailEmailId)";

            // CreatedUserID falls back to the logged user when nUserId is 0. bInsertAsDeleted
            // stores the logged user as DeletedUserId, so the new row is at once hidden from every
            // query here that filters on DeletedUserId = 0.
            var dict = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?documentstoragelocationid", nDocumentStorageLocationId },
                { "?metadatastoragelocationid", nMetaDataStorageLocationId },
                { "?documenttypeid", nDocumentTypeId },
                { "?documentdate", dtDocument },
                { "?tabname", strTabName },
                { "?description", strDescription },
                { "?externaldocid", nExternalDocId },
                { "?createduserid", (nUserId == 0) ? Client.LoggedUserId : nUserId },
                { "?externalid2", strExternalId2 },
                { "?PrescriptionDetailId", nPrescriptionDetailId },
                { "?documenttemplateid", nDocumentTemplateId },
                { "?ApptId", nApptId },
                { "?ActionType", nActionType },
                { "?AllRecordsIncluded", bAllRecordsIncluded },
                { "?TransitionOfCare", bTransitionOfCare },
                { "?deleteduserid", bInsertAsDeleted == true ? Client.LoggedUserId : 0 },
                { "?GmailEmailId", strGmailEmailId }
            };

            // The value returned by Execute is taken as the new CDocumentId, and it is the id used
            // by the audit entry and returned to Insert2.
            int id = Client.Execute(strSql, dict);

            // Creation is audited with the ActionView action code.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, id, (int)Actions.ActionView);

            return id;
        }

        /// <summary>
        /// Update given clinical document
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCDocumentId"></param>
        /// <param name="nDocumentTypeId"></param>
        /// <param name="dtDocument"></param>
        /// <param name="strTabName"></param>
        /// <param name="strDescription"></param>
        public void Update(int nPatientId, int nCDocumentId,
            int nDocumentTypeId, DateTime dtDocument, string strTabName, string strDescription)
        {
            // Only type, date, tab and description change; storage locations, pages and storage
            // ids keep their values. The audit entry uses the nPatientId passed in, not one read
            // from the row.
            string strSql = "UPDATE ClinicalDocuments SET DocumentTypeId = ?documenttypeid, DocumentDate = ?documentdate, TabName = ?tabname, Description = ?description WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?documenttypeid", nDocumentTypeId },
                { "?documentdate", dtDocument },
                { "?tabname", strTabName },
                { "?description", strDescription },
                { "?cdocumentid", nCDocumentId }
            });
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId, (int)Actions.ActionEdit);
        }

        public void UpdateDescription(int nCDocumentId, string strDescription)
        {
            // Unlike Update, this writes no audit entry.
            string strSql = "UPDATE ClinicalDocuments SET Description=?description WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?description", strDescription },
                { "?cdocumentid", nCDocumentId }
            });
        }

        public void UpdateDescriptionAndActionType(int nCDocumentId, string strDescription, int nActionType, int nPatientId, string strCommentsClinicalAuditTrail)
        {
            // Description and ActionType change in one statement, and the caller's action type is
            // reused as the audit action along with the supplied comments.
            string strSql = "UPDATE ClinicalDocuments SET Description = ?description, ActionType = ?ActionType WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?description", strDescription },
                { "?ActionType", nActionType },
                { "?cdocumentid", nCDocumentId }
            });
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId, nActionType, strCommentsClinicalAuditTrail);
        }

        public void UpdateHeader(int nCDocumentId, string strHeader)
        {
            // No audit entry is written. The header comes back as Tag5 from GetByPatientId and as
            // Header from GetDetailsById.
            string strSql = "UPDATE ClinicalDocuments SET header = ?header WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?header", strHeader },
                { "?cdocumentid", nCDocumentId }
            });
        }

        public void UpdateAsViewed(int nCDocumentId)
        {
            // The patient id is read before the update because the audit insert below needs it and
            // this method is given only the document id.
            int nPatientId = GetPatientIdById(nCDocumentId);
            string strSql = "UPDATE ClinicalDocuments SET DocumentViewed = 1 WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
            // No action code is passed here, unlike the other audit calls in this class.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId);
        }
        /// <summary>
        /// Update sticky notes for given clinical document
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <param name="strStickyNotes"></param>
        public void UpdateStickyNotes(int nCDocumentId, string strStickyNotes)
        {
            // HasStickyNote is set to 1 on every call, even for an empty note, and that flag alone
            // drives the |sn| token in the list queries.
            string strSql = "UPDATE ClinicalDocuments SET StickyNote = ?stickynotes, HasStickyNote = 1 WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?stickynotes", strStickyNotes },
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Update pages for given clinical document
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <param name="nPages"></param>
        public void UpdatePages(int nCDocumentId, int nPages)
        {
            // Pages decides flow elsewhere. GetDetailsAndDocumentsPagesById loads page rows only
            // when it is above 0, and ApplySignatureById then stamps the page images instead of
            // the stored file.
            string strSql = "UPDATE ClinicalDocuments SET Pages = ?pages WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?pages", nPages },
                { "?cdocumentid", nCDocumentId }
            });
        }

        public void Assign(int nPatientId, int nCDocumentId, int nAssignedUserId, string strTaskDesc, int nUserId)
        {
            // DocumentViewed is reset to 0 on each assignment, so the document counts as unviewed
            // for the new assignee in GetCountNotViewedByAssignedUserId and gets the |bn| token in
            // GetByAssignedUserId.
            string strSql = "UPDATE ClinicalDocuments SET AssignedUserId = ?assigneduserid, TaskDesc = ?taskdesc, DocumentViewed=0 WHERE CDocumentId = ?cdocumentid;";

            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?assigneduserid", nAssignedUserId },
                { "?taskdesc", strTaskDesc },
                { "?cdocumentid", nCDocumentId },
            });

            // The audit entry records the edit against the supplied patient id with no comments.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId, (int)Actions.ActionEdit);
        }

        public void AssignList(List<int> nDocumentIds, int nAssignedUserId, string strTaskDesc)
        {
            // Each document costs a patient-id query, an update and an audit insert, and an empty
            // list does nothing. The logged user id is passed as Assign's nUserId.
            foreach (var nDocumentId in nDocumentIds)
            {
                var nPatientId = GetPatientIdById(nDocumentId);
                Assign(nPatientId, nDocumentId, nAssignedUserId, strTaskDesc, Client.LoggedUserId);
            }
        }

        public int Copy(int nPatientId, int nCDocumentId)
        {
            // INSERT ... SELECT copies only the listed columns. FileStorageId,
            // AnnotationStorageId, ExternalId2, DocumentTemplateId, ApptId and Header are left
            // out, and createddate and the deletion fields are copied from the source instead of
            // being set fresh.
            string strSql = @"INSERT INTO ClinicalDocuments 
                                (patientid, documentstoragelocationid, metadatastoragelocationid, documenttypeid, documentdate, tabname, pages, description, externaldocid, 
                                    assigneduserid, createduserid, createddate, deleteduserid, deleteddate, taskdesc, stickynote, hasstickynote, documentviewed )
			            SELECT
					            patientid, documentstoragelocationid, metadatastoragelocationid, documenttypeid, documentdate, tabname, pages, description, externaldocid,
					                assigneduserid, createduserid, createddate, deleteduserid, deleteddate, taskdesc, stickynote, hasstickynote, documentviewed
			            FROM ClinicalDocuments
                            WHERE cdocumentid = ?cdocumentid;";

            // The copy's new id is taken from Execute, as in Insert.
            var nId = Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });

            // The copy is audited with ActionView under the nPatientId passed in.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nId, (int)Actions.ActionView);

            // The source row is read after the insert to learn which stored files it has. A
            // missing source row skips the storage copy.
            DataRow dr = GetById(nCDocumentId);

            if (dr != null)
            {
                // A FileStorageId above 0 means the source has a file. A storage id is resolved
                // for the copy through GetFileStorageIdById, and the source bytes are copied into
                // it.
                int nFileStorageId = Convert.ToInt32(dr["FileStorageId"]);
                if (nFileStorageId > 0)
                {
                    int nNewFileStorageId = GetFileStorageIdById(nId);
                    Client.Storage.Copy(nFileStorageId, nNewFileStorageId);
                }
                // Annotations get the same treatment through their own column and folder.
                int nAnnotationStorageId = Convert.ToInt32(dr["AnnotationStorageId"]);
                if (nAnnotationStorageId > 0)
                {
                    int nNewFileStorageId = GetAnnotationStorageIdById(nId);
                    Client.Storage.Copy(nAnnotationStorageId, nNewFileStorageId);
                }
            }

            return nId;
        }

        /// <summary>
        /// Delete clinical document
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <param name="bPermanently">delete permanently if true</param>
        public void Delete(int nCDocumentId, bool bPermanently)
        {
            string strSql = "";
            Dictionary<string, object> dict = new Dictionary<string, object>();

            // The patient id is read first because after a permanent delete the row is gone, and
            // the audit entry still needs it.
            int nPatientId = GetPatientIdById(nCDocumentId);

            // Permanent removal deletes the row. Otherwise the row is kept and marked with the
            // logged user and the time, which hides it from every query here that filters on
            // DeletedUserId = 0. Neither path touches page rows or stored files.
            if (bPermanently)
            {
                strSql = "DELETE FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

                dict = new Dictionary<string, object>()
                {
                    { "?cdocumentid", nCDocumentId }
                };
            }
            else
            {
                strSql = "UPDATE ClinicalDocuments SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CDocumentId = ?cdocumentid;";

                dict = new Dictionary<string, object>()
                {
                    { "?userid", Client.LoggedUserId },
                    { "?cdocumentid", nCDocumentId }
                };
            }

            Client.Execute(strSql, dict);
            // Both paths are audited as ActionDelete.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Undelete clinical document, and if
        /// bUndeleteAllPagesif true undelete pages also
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <param name="bUndeleteAllPages"></param>
        public void Undelete(int nCDocumentId, bool bUndeleteAllPages)
        {
            int nPatientId = GetPatientIdById(nCDocumentId);

            // Setting DeletedUserId back to 0 brings the document into the filtered queries again.
            string strSql = "UPDATE ClinicalDocuments SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?userid", 0 },
                { "?cdocumentid", nCDocumentId }
            });

            // Pages stay deleted unless bUndeleteAllPages is set, in which case
            // ClinicalDocumentsPages restores them for this document.
            if (bUndeleteAllPages)
            {
                Client.ClinicalDocumentsPages.UndeleteByClinicalDocument(nCDocumentId);
            }

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDocuments, nCDocumentId, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Clear deleted user id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        public void ClearDeletedUserId(int nCDocumentId)
        {
            // Unlike Undelete, this only resets DeletedUserId. DeletedDate, pages and the audit
            // trail are left alone.
            string strSql = "UPDATE ClinicalDocuments SET deleteduserid = '0' WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        public bool ExistsWithDifferentDocumentStorageLocationId(int nDefaultDocumentStorageLocationId)
        {
            // COUNT(*) is read as bool, so any nonzero count is true. For example, 3 documents
            // stored outside the default location give true, and none gives false.
            string strSql = "SELECT COUNT(*) FROM ClinicalDocuments WHERE DocumentStorageLocationId != ?nDefaultDocumentStorageLocationId;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?nDefaultDocumentStorageLocationId", nDefaultDocumentStorageLocationId }
            };

            return Client.GetValue<bool>(strSql, dic);
        }

        /// <summary>
        /// Get all clinicaldocuments ids having filepath for multipage convertions
        /// used in Freestyle function
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllMultipageIdsWithFilePath()
        {
            // Picks documents whose FilePath ends in one of the listed image extensions.
            // GetAllNonMultipageIdsWithFilePath uses the same list negated, so the two split every
            // non-empty FilePath between them, e.g. 'scan.tif' here and 'note.pdf' there.
            string strSql = "SELECT CDocumentId FROM ClinicalDocuments WHERE FilePath != '' AND (FilePath LIKE '%.tif' OR FilePath LIKE '%.tiff' OR FilePath LIKE '%.jpg' OR FilePath LIKE '%.jpeg' OR FilePath LIKE '%.png' OR FilePath LIKE '%.bmp' OR FilePath LIKE '%.gif')";

            return Client.GetDataSet(strSql);
        }

        /// <summary>
        /// Get all clinicaldocuments ids not having filepath for multipage convertions
        /// used in Freestyle function
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllNonMultipageIdsWithFilePath()
        {
            string strSql = "SELECT CDocumentId FROM ClinicalDocuments WHERE FilePath != '' AND NOT (FilePath LIKE '%.tif' OR FilePath LIKE '%.tiff' OR FilePath LIKE '%.jpg' OR FilePath LIKE '%.jpeg' OR FilePath LIKE '%.png' OR FilePath LIKE '%.bmp' OR FilePath LIKE '%.gif')";

            return Client.GetDataSet(strSql);
        }

        /// <summary>
        /// Get all clinicaldocuments ids having annotathonpath for multipage convertions
        /// used in Freestyle function
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllIdsWithAnnotationPath()
        {
            // Any non-empty AnnotationPath qualifies; there is no extension filter.
            string strSql = "SELECT CDocumentId FROM ClinicalDocuments WHERE AnnotationPath != ''";

            return Client.GetDataSet(strSql);
        }

        /// <summary>
        /// Get the fullpath for filepath by
        /// clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public string GetFullFilePathById(int nCDocumentId)
        {
            // The full path is the storage location's server directory plus the stored relative
            // path. They are joined by plain concatenation, so one of the two must supply the
            // separator.
            int nStorageLocationId = this.getStorageLocationIdById(nCDocumentId);
            string strPath = Client.StorageLocations.GetServerDirectoryById(nStorageLocationId);
            string strFilePath = this.getFilePathById(nCDocumentId);

            string strFullPath = strPath + strFilePath;
            // A file that does not exist gives null.
            if (File.Exists(strFullPath))
            {
                // When the storage client's age limit is on, only files written after midnight
                // today minus LastModifiedTimeDays are returned. For example, with 30 days a file
                // last written 31 days ago yields null even though it exists.
                if (Client.StorageClient.LastModifiedTimeEnabled)
                {
                    if (File.GetLastWriteTime(strFullPath) > System.DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays))
                    {
                        return strFullPath;
                    }
                    return null;
                }
                else
                {
                    return strFullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the fullpath for annotationpath by
        /// clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public string GetFullAnnotationPathById(int nCDocumentId)
        {
            // Uses the same resolution and age rule as GetFullFilePathById, reading AnnotationPath
            // instead of FilePath.
            int nStorageLocationId = this.getStorageLocationIdById(nCDocumentId);
            string strPath = Client.StorageLocations.GetServerDirectoryById(nStorageLocationId);
            string strAnnotationPath = this.getAnnotationPathById(nCDocumentId);

            string strFullPath = strPath + strAnnotationPath;
            if (File.Exists(strFullPath))
            {
                if (Client.StorageClient.LastModifiedTimeEnabled)
                {
                    if (File.GetLastWriteTime(strFullPath) > System.DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays))
                    {
                        return strFullPath;
                    }
                    return null;
                }
                else
                {
                    return strFullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the file contents by
        /// clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public byte[] GetFileById(int nCDocumentId)
        {
            // GetFullFilePathById returns null for a missing or too-old file, and
            // File.Exists(null) is false. Both cases therefore end with null here, not an
            // exception.
            string strFullPath = this.GetFullFilePathById(nCDocumentId);
            if (File.Exists(strFullPath))
            {
                return File.ReadAllBytes(strFullPath);
            }
            return null;
        }

        /// <summary>
        /// Get annotation pn contents by
        /// clinical document id
        /// </summary>
        /// <param name="nCDocumentId"></param>
        /// <returns></returns>
        public byte[] GetAnnotationById(int nCDocumentId)
        {
            // Missing and too-old annotations both end as null, as in GetFileById.
            string strFullPath = this.GetFullAnnotationPathById(nCDocumentId);
            if (File.Exists(strFullPath))
            {
                return File.ReadAllBytes(strFullPath);
            }
            return null;
        }

        /// <summary>
        /// Delete file by clinical document id,
        /// just remove filepath from db
        /// </summary>
        /// <param name="nCDocumentId"></param>
        public void DeleteFileById(int nCDocumentId)
        {
            // Only the path column is cleared; the file on disk is not touched.
            string strSql = "UPDATE ClinicalDocuments SET FilePath = '' WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Delete annotation by clinical document id,
        /// just remove annotationpath from db
        /// </summary>
        /// <param name="nCDocumentId"></param>
        public void DeleteAnnotationById(int nCDocumentId)
        {
            // Only AnnotationPath is cleared; the annotation file itself stays where it is.
            string strSql = "UPDATE ClinicalDocuments SET AnnotationPath = '' WHERE CDocumentId = ?cdocumentid;";
            Client.Execute(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Get all clinical documents ids and filepath
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllIdsAndFilePaths()
        {
            // Rows with an empty FilePath are skipped.
            string strSql = "SELECT CDocumentId, FilePath FROM ClinicalDocuments WHERE FilePath != '';";

            return Client.GetDataTable(strSql);
        }

        /// <summary>
        /// Check if document exists with given parameters
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nDocumentTypeId"></param>
        /// <param name="nApptId"></param>
        /// <returns>Boolean</returns>
        public bool CheckIfExists(int nPatientId, int nDocumentTypeId, int nApptId)
        {
            // Deleted documents also count, since there is no DeletedUserId filter.
            string strSql = @"SELECT CDocumentId
                            FROM ClinicalDocuments
                            WHERE PatientId = ?PatientId AND
                            DocumentTypeId = ?DocumentTypeId AND
                            ApptId = ?ApptId";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?DocumentTypeId", nDocumentTypeId },
                { "?ApptId", nApptId }
            };

            return Client.GetDataRow(strSql, dic) != null;
        }

        /// <summary>
        /// Reads the document's DocumentStorageLocationId, whose server directory is put in front
        /// of FilePath and AnnotationPath.
        /// </summary>
        private int getStorageLocationIdById(int nCDocumentId)
        {
            string strSql = "SELECT DocumentStorageLocationId FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<int>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        /// <summary>
        /// Returns the relative FilePath stored on the row, which GetFullFilePathById appends to
        /// the location directory.
        /// </summary>
        private string getFilePathById(int nCDocumentId)
        {
            string strSql = "SELECT filepath FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<string>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }

        private string getAnnotationPathById(int nCDocumentId)
        {
            string strSql = "SELECT annotationpath FROM ClinicalDocuments WHERE CDocumentId = ?cdocumentid;";

            return Client.GetValue<string>(strSql, new Dictionary<string, object>()
            {
                { "?cdocumentid", nCDocumentId }
            });
        }
        //extra overload function created for not to disturb existing database.
        public DataRow Insert(int nPatientId, string strDocType,
            string strTabName, string strDescription,
            DateTime dtDocument, int nExternalDocId, string strExternalId2 = "",
            int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0, int nActionType = 0, bool bAllRecordsIncluded = false,
            bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true, bool bInsertClinicalAuditTrail = false, int nTableId = 0,
            List<int> lstCDocumentIds = null, string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0)
        {
            // Forwards every argument to Insert2 unchanged with an empty Gmail email id, so both
            // names share one code path and return the same one-row result.
            return Insert2(nPatientId, strDocType, strTabName, strDescription, dtDocument, nExternalDocId, strExternalId2, nPrescriptionDetailId,
                nDocumentTemplateId, nApptId, nActionType, bAllRecordsIncluded, bTransitionOfCare, bInsertTabName, bGenerateStorageId, bInsertClinicalAuditTrail,
                nTableId, lstCDocumentIds, strCommentsClinicalAuditTrail, bInsertAsDeleted, nUserId, "");
            
        }
        /// <summary>
        /// Inserts a document for a patient
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strDocType"></param>
        /// <param name="strTabName"></param>
        /// <param name="strDescription"></param>
        /// <param name="dtDocument"></param>
        /// <param name="nExternalDocId"></param>
        /// <returns></returns>
        public DataRow Insert2(int nPatientId, string strDocType,
            string strTabName, string strDescription,
            DateTime dtDocument, int nExternalDocId, string strExternalId2 = "",
            int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0, int nActionType = 0, bool bAllRecordsIncluded = false,
            bool bTransitionOfCare = false, bool bInsertTabName = false, bool bGenerateStorageId = true, bool bInsertClinicalAuditTrail = false, int nTableId = 0,
            List<int> lstCDocumentIds = null, string strCommentsClinicalAuditTrail = "", bool bInsertAsDeleted = false, int nUserId = 0, string strGmailEmailId = "")
        {
            int nDocumentStorageLocationId = 0;
            int nMetaDataStorageLocationId = 0;
            // -1 marks a document that was not inserted. It is returned in the result when
            // validation fails and is skipped by the audit loop below.
            int nCDocumentId = -1;
            string strErrorMessage = "";
            int nFileStorageId = 0;

            // The duplicate check runs only for a real external id: 0 and the
            // ExternalDocIdMustUnique constant skip it. Only non-deleted documents count as
            // duplicates.
            if (nExternalDocId != Constant.ClinicalDocument.ExternalDocIdMustUnique
                && nExternalDocId != 0
                && Client.ClinicalDocuments.ExistsByExternalDocId(nExternalDocId))
            {
                strErrorMessage = "Internal document exists!";
            }

            // A bad type name overwrites any duplicate message, so when both checks fail only the
            // type error is reported.
            int nDocumentTypeId = Client.DocumentTypes.GetIdByDocumentTypeName(strDocType);
            if (nDocumentTypeId <= 0)
            {
                strErrorMessage = $"Invalid document type {strDocType}!";
            }

            // Nothing below runs if either check failed, which leaves nCDocumentId at -1 and
            // StorageId at 0.
            if (string.IsNullOrEmpty(strErrorMessage))
            {
                var nTabId = Client.Tabs.GetIdByName(strTabName);

                // A missing tab is created only when bInsertTabName is set; otherwise the document
                // is still stored with that tab name.
                if (nTabId <= 0 & bInsertTabName)
                {
                    Client.Tabs.Insert(strTabName, false, "");
                }

                // Storage locations come from the document type row. If that row is missing they
                // stay 0 and fall through to the defaults.
                DataRow dr = Client.DocumentTypes.GetById(nDocumentTypeId);
                if (dr != null)
                {
                    nDocumentStorageLocationId = Convert.ToInt32(dr["documentstoragelocationid"]);
                    nMetaDataStorageLocationId = Convert.ToInt32(dr["metadatastoragelocationid"]);
                }

                DataRow drGlobalSettings = Client.GlobalSettings.GetById();
                int nDefaultDocumentStorageLocationId = 0;
                int nDefaultMetaDataStorageLocationId = 0;
                if (drGlobalSettings != null)
                {
                    nDefaultDocumentStorageLocationId = Convert.ToInt32(drGlobalSettings["defaultdocumentstoragelocationid"]);
                    nDefaultMetaDataStorageLocationId = Convert.ToInt32(drGlobalSettings["defaultmetadatastoragelocationid"]);
                }

                // 0 and -1 both take the global default. For example, a type with location -1 and
                // a default of 4 stores 4, while a type with 7 keeps 7. If global settings are
                // missing, the default is 0.
                if (nDocumentStorageLocationId == 0 || nDocumentStorageLocationId == -1)
                {
                    nDocumentStorageLocationId = nDefaultDocumentStorageLocationId;
                }
                if (nMetaDataStorageLocationId == 0 || nMetaDataStorageLocationId == -1)
                {
                    nMetaDataStorageLocationId = nDefaultMetaDataStorageLocationId;
                }
                
                // The raw Insert writes the row and its ActionView audit entry and returns the new
                // id.
                nCDocumentId = Insert(nPatientId, nDocumentStorageLocationId, 
                    nMetaDataStorageLocationId, nDocumentTypeId, dtDocument, strTabName, 
                    strDescription, nExternalDocId, strExternalId2,
                    nPrescriptionDetailId, nDocumentTemplateId, nApptId, nActionType, bAllRecordsIncluded, 
                    bTransitionOfCare, bInsertAsDeleted, nUserId, strGmailEmailId);

                // The null-conditional call skips tracing when no tracing client is set.
                this.Client.TracingClient?.SetParameter(TracingParameter.CurrentClinicalDocumentId, nCDocumentId);

                // The storage id is resolved only on request and returned as StorageId; otherwise
                // StorageId stays 0.
                if (bGenerateStorageId)
                {
                    nFileStorageId = GetFileStorageIdById(nCDocumentId);
                }
            }

            // This second audit block runs even when validation failed.
            if (bInsertClinicalAuditTrail)
            {
                // With no list given, only the new document is audited, and because a failed
                // insert leaves -1 the loop then writes nothing. A caller-supplied list is audited
                // entry by entry under nTableId, which defaults to 0.
                if (lstCDocumentIds == null)
                {
                    lstCDocumentIds = new List<int>() { nCDocumentId };
                }

                foreach (int nGenericCDocument in lstCDocumentIds)
                {
                    if (nGenericCDocument != -1)
                    {
                        Client.ClinicalAuditTrail.Insert(nPatientId, nTableId, nGenericCDocument, nActionType, strCommentsClinicalAuditTrail);
                    }
                }
            }
            
            // Callers read CDocumentId, Error and StorageId from this one row. An empty Error
            // means the insert happened.
            return new { CDocumentId = nCDocumentId, Error = strErrorMessage, StorageId = nFileStorageId }.ToDataRow();
        }

        /// <summary>
        /// Apply signature by clinical document id,
        /// depending on document extension call
        /// approprite method to apply signature
        /// </summary>
        /// <param name="nClinicalDocumentId"></param>
        public void ApplySignatureById(int nClinicalDocumentId, bool bDictatedButNotreviewed)
        {
            // GetDetailsById is called without auditing, and an unknown id makes the method return
            // without doing anything.
            DataRow dr = GetDetailsById(nClinicalDocumentId);
            if (dr == null)
            {
                return;
            }

            // Every catch block in this method only rethrows, so each failure reaches the caller.
            try
            {

                int nFileStorageId = Convert.ToInt32(dr["FileStorageId"]);

                // Pages chooses the branch. Above 0, the page images are signed and the method
                // returns; otherwise the stored file's extension picks PDF, RTF or TIFF handling.
                int nPages = Convert.ToInt32(dr["Pages"]);

                //FileStorageId's extension wont be 'pn' so get "jpg"  asalternative
                string strExt = (nPages == 0) ? Client.Storage.GetExtensionById(nFileStorageId) : ".jpg";
                // The footer name is first and last name, trimmed, falling back to the username
                // when both are empty. It stays empty if the logged user has no row.
                string strUserName = "";

                DataRow drUser = Client.Users.GetById(Client.LoggedUserId);
                if (drUser != null)
                {
                    strUserName = Convert.ToString(drUser["firstname"]) + " " + Convert.ToString(drUser["lastname"]);
                    strUserName = strUserName.Trim();

                    if (strUserName.Length == 0)
                    {
                        strUserName = Convert.ToString(drUser["username"]);
                    }
                }

                if (nPages > 0)
                {
                    using (GdPictureImaging gdPictureImaging = ImageUtilities.GetGdPictureImagingNewInstance())
                    {
                        // The signature image is read from storage for the logged user, loaded
                        // once, and drawn on every page.
                        var drUserSignature = Client.Users.GetSignatureByIdFromStorage(Client.LoggedUserId);

                        int imageIdForsignature;
                        using (var stream = new MemoryStream(drUserSignature))
                        {
                            imageIdForsignature = gdPictureImaging.CreateGdPictureImageFromStream(stream);
                        }

                        //get all pages for clinical document
                        DataSet ds = Client.ClinicalDocumentsPages.GetByClinicalDocumentId(nClinicalDocumentId, true);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            string strFooter = "";
                            // The footer text is built once before the loop, so every page carries
                            // the same date and time.
                            if (bDictatedButNotreviewed)
                            {
                                strFooter = "Dictated but not reviewed on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
                            }
                            else
                            {
                                strFooter = "Electronically signed by " + strUserName + " on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString();
                            }

                            foreach (DataRow drPage in ds.Tables[0].Rows)
                            {
                                int nPageStorageId = Convert.ToInt32(drPage["PageStorageId"]);

                                // Each page is downloaded, edited in memory and uploaded back
                                // under the same PageStorageId, replacing the old image.
                                byte[] imageAsByte = Client.Storage.Download(nPageStorageId);

                                int nPageId = gdPictureImaging.CreateGdPictureImageFromByteArray(imageAsByte);

                                float fDrawFontSize = 6;
                                string strDrawFontName = "Microsoft Sans Serif";
                                GdPicture12.FontStyle drawFontStyle = GdPicture12.FontStyle.FontStyleBold;
                                // The signature box is sized from the page resolution: width is
                                // twice the horizontal resolution and height is half the vertical.
                                // For example, a 1700 by 2200 page at 200 dpi gives a 400 by 100
                                // box with its top-left at 1700-400-10 = 1290 and 2200-100-10 =
                                // 2090, 10 pixels in from the bottom-right corner.
                                int xPosition = (int)(gdPictureImaging.GetHorizontalResolution(nPageId) * 2.0);
                                int yPosition = (int)(gdPictureImaging.GetVerticalResolution(nPageId) * .50);

                                // get width and height of footnote
                                float fFootnoteHeight = gdPictureImaging.GetTextHeight(nPageId, strFooter, strDrawFontName, fDrawFontSize, drawFontStyle);
                                float fFootnoteWidth = gdPictureImaging.GetTextWidth(nPageId, strFooter, strDrawFontName, fDrawFontSize, drawFontStyle);

                                //add signature at the bottom of the page
                                gdPictureImaging.DrawGdPictureImage(imageIdForsignature, nPageId, gdPictureImaging.GetWidth(nPageId) - xPosition - 10, gdPictureImaging.GetHeight(nPageId) - yPosition - 10, xPosition, yPosition, InterpolationMode.High);
                                // The footer is right-aligned 10 pixels from the same corner using
                                // the measured text size. It is drawn after the signature, so it
                                // sits on top of the lower part of the signature box.
                                gdPictureImaging.DrawText(nPageId, strFooter, gdPictureImaging.GetWidth(nPageId) - (int)fFootnoteWidth - 10, gdPictureImaging.GetHeight(nPageId) - (int)fFootnoteHeight - 10, fDrawFontSize, drawFontStyle, Color.Black, strDrawFontName, true);

                                int byteArrayLength = 0;
                                byte[] imageAsByteArray = null;

                                // Pages are always saved back as PNG, whatever format they had
                                // before.
                                gdPictureImaging.SaveAsByteArray(nPageId, ref imageAsByteArray, ref byteArrayLength, DocumentFormat.DocumentFormatPNG);

                                // Each page image is released once its bytes are saved, so only
                                // one page is held by the imaging instance at a time besides the
                                // signature.
                                gdPictureImaging.ReleaseGdPictureImage(nPageId);

                                Client.Storage.Upload(nPageStorageId, imageAsByteArray);
                            }

                            gdPictureImaging.ReleaseGdPictureImage(imageIdForsignature);
                        }
                    }
                    // Returning here keeps page-based documents out of the file-extension branches
                    // below.
                    return;
                }

                // Only an extension equal to pdf, rtf, tif or tiff after lowercasing is handled;
                // any other value leaves the file unchanged.
                if (strExt.ToLower().CompareTo("pdf") == 0)
                {
                    ExpertPDFInterface.SetLicenseExpertPDF();
                    int textSize = 7;
                    string comment;
                    if (bDictatedButNotreviewed)
                    {
                        comment = "\nDictated but not reviewed on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
                    }
                    else
                    {
                        comment = "\nElectronically signed by " + strUserName + " on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString();
                    }

                    var drUserSignature = Client.Users.GetSignatureByIdFromStorage(Client.LoggedUserId);
                    byte[] drClinicalDocument = Client.Storage.Download(nFileStorageId);
                    try
                    {
                        using (Stream fileStream = new MemoryStream(drClinicalDocument))
                        using (Stream imageStream = new MemoryStream(drUserSignature))
                        using (var outputStream = new MemoryStream())
                        {
                            ExpertPDFInterface.SetLicenseExpertPDF();

                            ExpertPdf.PdfCreator.Document doc = new ExpertPdf.PdfCreator.Document(fileStream);

                            // A PDF with no pages is left unchanged. Returning inside the using
                            // blocks still disposes the three streams.
                            if (doc.Pages.Count == 0)
                            {
                                return;
                            }

                            // Only the last page is signed.
                            PdfPage lastPage = doc.Pages[doc.Pages.Count - 1];

                            ExpertPdf.PdfCreator.PageSize pz = lastPage.PageSize;
                            System.Drawing.Image img = System.Drawing.Image.FromStream(imageStream);
                            // The signature image is scaled to 40 percent; for example, 500 by 200
                            // pixels becomes 200 by 80.
                            float imageWidth = img.Width * 0.4f;
                            float imageHeight = img.Height * 0.4f;
                            PdfFont font = doc.AddFont(ExpertPdf.PdfCreator.StdFontBaseFamily.Helvetica);
                            font.Size = textSize;

                            // The text line is placed at the page height minus 25, right-aligned.
                            // The image is set flush with the right edge and ends at the text's Y,
                            // so the signature sits directly above the footer text.
                            TextElement t = new TextElement(0, pz.Height - 25, comment, font);
                            t.TextAlign = HorizontalTextAlign.Right;

                            ExpertPdf.PdfCreator.ImageElement imgElement = new ExpertPdf.PdfCreator.ImageElement(pz.Width - imageWidth, t.Y - imageHeight, imageWidth, imageHeight, img);
                            
                            lastPage.AddElement(imgElement);
                            lastPage.AddElement(t);

                            // The saved PDF overwrites the original under the same FileStorageId.
                            byte[] result = doc.Save();
                            Client.Storage.Upload(nFileStorageId, result);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else if (strExt.ToLower().CompareTo("rtf") == 0)
                {
                    // The RTF text is loaded into a FullTextControl, which adds the signature from
                    // the user name and the dictated flag. The resulting RTF then replaces the
                    // stored file.
                    using (FullTextControl c = new FullTextControl(Client))
                    {
                        c.Clear();

                        var drStorage = Client.Storage.DownloadString(nFileStorageId);
                        c.insertRTF(drStorage);

                        c.applySignature2(strUserName, bDictatedButNotreviewed);

                        string content = c.getRtf();

                        Client.Storage.UploadString(nFileStorageId, content);
                    }
                }
                else if (strExt.ToLower().CompareTo("tif") == 0 || strExt.ToLower().CompareTo("tiff") == 0)
                {
                    try
                    {
                        var drUserSignature = Client.Users.GetSignatureByIdFromStorage(Client.LoggedUserId);
                        var drClinicalDocument = Client.Storage.Download(nFileStorageId);

                        // The page count is read from the raw bytes and bounds the stamping loop
                        // below.
                        int nNumberOfPages = ImageUtilities.GetNumberOfPages(drClinicalDocument);

                        using (GdPictureImaging gdPictureImaging = ImageUtilities.GetGdPictureImagingNewInstance())
                        {
                            // Multi-page write mode is switched on before the image is created, so
                            // the pages selected below can be drawn on and saved back as one TIFF.
                            gdPictureImaging.TiffOpenMultiPageForWrite(true);
                            int nClinicalDocumentImageId = gdPictureImaging.CreateGdPictureImageFromByteArray(drClinicalDocument);

                            int imageIdForsignature;
                            using (var stream = new MemoryStream(drUserSignature))
                            {
                                imageIdForsignature = gdPictureImaging.CreateGdPictureImageFromStream(stream);
                            }

                            string strFooter = "";
                            if (bDictatedButNotreviewed)
                            {
                                strFooter = "Dictated but not reviewed on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
                            }
                            else
                            {
                                strFooter = "Electronically signed by " + strUserName + " on " + Client.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + Client.JaltaLioClock.GetServerDateTime().ToShortTimeString();
                            }
                            string strDrawFontName = "Microsoft Sans Serif";
                            GdPicture12.FontStyle drawFontStyle = GdPicture12.FontStyle.FontStyleBold;
                            float fDrawFontSize = 6;

                            //add signature and footer to each page
                            for (int nPageNumber = 0; nPageNumber < nNumberOfPages; nPageNumber++)
                            {
                                // SelectPage is 1-based while the loop counter starts at 0, hence
                                // nPageNumber + 1. Each page is stamped with the same size and
                                // placement rules as the page-image branch.
                                gdPictureImaging.SelectPage(nClinicalDocumentImageId, nPageNumber + 1);
                                int xPosition = (int)(gdPictureImaging.GetHorizontalResolution(nClinicalDocumentImageId) * 2.0);
                                int yPosition = (int)(gdPictureImaging.GetVerticalResolution(nClinicalDocumentImageId) * .50);

                                // get width and height of footnote
                                float fFootnoteHeight = gdPictureImaging.GetTextHeight(nClinicalDocumentImageId, strFooter, strDrawFontName, fDrawFontSize, drawFontStyle);
                                float fFootnoteWidth = gdPictureImaging.GetTextWidth(nClinicalDocumentImageId, strFooter, strDrawFontName, fDrawFontSize, drawFontStyle);

                                gdPictureImaging.DrawGdPictureImage(imageIdForsignature, nClinicalDocumentImageId,
                                     gdPictureImaging.GetWidth(nClinicalDocumentImageId) - xPosition - 10, gdPictureImaging.GetHeight(nClinicalDocumentImageId) - yPosition - 10, xPosition, yPosition, InterpolationMode.High);
                                gdPictureImaging.DrawText(nClinicalDocumentImageId, strFooter,
                                     gdPictureImaging.GetWidth(nClinicalDocumentImageId) - (int)fFootnoteWidth - 10, gdPictureImaging.GetHeight(nClinicalDocumentImageId) - (int)fFootnoteHeight - 10,
                                     fDrawFontSize, drawFontStyle, Color.Black, strDrawFontName, true);
                            }

                            int byteArrayLength = 0;
                            byte[] imageAsByteArray = null;

                            // A multi-page image is saved back as TIFF, but a single page is saved
                            // as PNG bytes under the same storage id.
                            if (nNumberOfPages > 1)
                            {
                                gdPictureImaging.SaveAsByteArray(nClinicalDocumentImageId, ref imageAsByteArray, ref byteArrayLength, DocumentFormat.DocumentFormatTIFF);
                            }
                            else
                            {
                                gdPictureImaging.SaveAsByteArray(nClinicalDocumentImageId, ref imageAsByteArray, ref byteArrayLength, DocumentFormat.DocumentFormatPNG);
                            }

                            gdPictureImaging.ReleaseGdPictureImage(imageIdForsignature);
                            gdPictureImaging.ReleaseGdPictureImage(nClinicalDocumentImageId);

                            // The stamped bytes replace the stored file under its existing
                            // FileStorageId.
                            Client.Storage.Upload(nFileStorageId, imageAsByteArray);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends email only if it .eml file whose link to
        /// clinical document is stored in storages table
        /// </summary>
        /// <param name="nClinicalDocumentId"></param>
        public bool SendEmailById(int nClinicalDocumentId)
        {

            // The storage id is resolved the same way as for any other document. The stored
            // extension must then be eml, in any case and with or without a leading dot, or the
            // method throws with the actual extension in the message.
            int nFileStorageId = GetFileStorageIdById(nClinicalDocumentId);
            string strExt = Client.Storage.GetExtensionById(nFileStorageId);
            if (strExt.ToLower() != "eml" && strExt.ToLower() != ".eml")
            {
                throw new Exception("The email cannot be sent because it is not a .eml document, it is " + strExt);
            }

            byte[] drStorage = Client.Storage.Download(nFileStorageId);

            using (MemoryStream ms = new MemoryStream(drStorage))
            {
                MimeMessage msg = null;

                // MimeKit parses the downloaded bytes into a message, and the Email helper sends
                // it together with the document id; its result is returned.
                msg = MimeKit.MimeMessage.Load(ms);
                if (msg == null)
                {
                    throw new Exception("The file could not be loaded as an email");
                }

                Email email = new Email(Client);

                return email.SendEmail(nClinicalDocumentId, msg);
            }
        }

        /// <summary>
        /// Get the clinical document (as XML)
        /// and transform it into HTML using the
        /// HL7 stylesheet provided
        /// </summary>
        /// <param name="nClinicalDocumentId"></param>
        /// <returns>The HTML as string</returns>
        public string GetClinicalSummaryAsHtmlById(int nClinicalDocumentId)
        {
            // Check the document
            DataRow dr = this.GetById(nClinicalDocumentId);
            // Each check throws with its own message, so a caller gets the first failed condition.
            // The order is missing row, no type, unknown type, wrong type name, no storage id,
            // non-xml extension, then missing stylesheet.
            if (dr == null)
                throw new Exception(String.Format("The document with id {0} does not exist", nClinicalDocumentId));

            int nDocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"]);
            if (nDocumentTypeId <= 0)
                throw new Exception("The document does not have a document type set");

            DataRow drType = Client.DocumentTypes.GetById(nDocumentTypeId);
            if (drType == null)
                throw new Exception(String.Format("The document type with id {0} does not exist", nDocumentTypeId));

            // The type name must be exactly 'Clinical Summary'; the comparison is case-sensitive.
            if (Convert.ToString(drType["DocumentTypeName"]) != "Clinical Summary")
                throw new Exception("The document is not clinical summary");

            int nStorageId = Convert.ToInt32(dr["FileStorageId"]);

            if (nStorageId <= 0)
                throw new Exception("The document does not have a file storage id");

            // The extension is compared after lowercasing and without a leading dot.
            if (this.Client.Storage.GetExtensionById(nStorageId).ToLower() != "xml")
                throw new Exception("The document is not in the proper format");

            // Check the file 
            string strStyleSheetFilePath = System.IO.Path.Combine(this.Client.Storage.GetBaseDirectory(), "CDA.xsl");

            // The stylesheet is expected as CDA.xsl directly in the storage base directory.
            if (!System.IO.File.Exists(strStyleSheetFilePath))
                throw new Exception("The style sheet does not exist (" + strStyleSheetFilePath + ")");

            var fileContent = this.Client.Storage.Download(nStorageId);

            // The bytes are decoded as UTF-8, then the stylesheet reference is rewritten and
            // control characters are removed before the XML is parsed.
            string strXml = this.FixClinicalSummary(Encoding.UTF8.GetString(fileContent), strStyleSheetFilePath);

            return this.GetHtmlFromXml(strXml, strStyleSheetFilePath);
        }

        private string FixClinicalSummary(string strFileContent, string strStyleSheet)
        {
            FileInfo objStyleSheetInfo = new System.IO.FileInfo(strStyleSheet);

            // The deeper relative path is checked first because '../stylesheet/CDA.xsl' is a
            // substring of '../../../stylesheet/CDA.xsl'. Replacing the short form first would
            // leave '../../' in front of the absolute path. Backslashes in the absolute path
            // become forward slashes.
            if (strFileContent.Contains("../../../stylesheet/CDA.xsl"))
            {
                strFileContent = strFileContent.Replace("../../../stylesheet/CDA.xsl", objStyleSheetInfo.FullName.Replace('\\', '/'));
            }
            else
            {
                strFileContent = strFileContent.Replace("../stylesheet/CDA.xsl", objStyleSheetInfo.FullName.Replace('\\', '/'));
            }

            // Every control character is dropped, including tab, carriage return and line feed, so
            // 'a\r\nb' inside a text node becomes 'ab'.
            strFileContent = new String(strFileContent.Where(ch => !char.IsControl(ch)).ToArray());

            return strFileContent;
        }

        private string GetHtmlFromXml(string strXml, string strStyleSheetFilePath)
        {
            // The stylesheet is loaded from the given file on each call and applied directly, so
            // the stylesheet reference inside the XML does not choose the transform. The output is
            // collected into a string through a StringWriter over the StringBuilder.
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(strXml)))
            {
                StringBuilder sb = new StringBuilder();
                TextWriter textWriter = new StringWriter(sb);

                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(strStyleSheetFilePath);
                xslt.Transform(xmlReader, null, textWriter);

                return sb.ToString();
            }
        }
    }
}

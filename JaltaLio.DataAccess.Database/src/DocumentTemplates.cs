/*
 * Gives access to document templates held in the DocumentTemplates table, and to email templates
 * from the email sending service, through the shared Client object for SQL, storage, caches and
 * sibling services. Reads run parameterised SQL through Client.GetValue, GetDataRow and
 * GetDataSet. Insert, Update and the three flag updates run Client.Execute and then refresh the
 * DocumentTemplates dataset cache and clear the optional remote cache. Template bodies live in
 * storage, found through GetStorageIdBy for each column. GetTemplateRtf fills an RTF template with
 * patient, treatment plan and appointment data points. AddToPatientDocuments turns that result
 * into HTML, an .eml message, a clinical document and, if asked, a patient communication entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database {
    /// <summary>
    /// DataAccessLayer Object
    /// for the DocumentTemplates Database Table
    /// </summary>
    public class DocumentTemplates : DataAccessObject, IDocumentTemplates {
        #region DataAccessCacheLayer Members

        /// <summary>
        /// Get all DocumentTemplates
        /// </summary>
        public DataSet Get() {
            // Starts from the named dataset for the table. Rows for email templates are appended
            // to its first table below, so callers get both kinds in one list.
            DataSet ds = Client.GetDataSetByName("DocumentTemplates");
            // Email templates come only from the logged-in user's default account. An id of zero
            // or below skips them, and the dataset is returned as loaded.
            int nAccountId = Client.EmailSendingInterface.GetDefaultAccountId(Client.LoggedPracticeMembershipUserName);
            if (nAccountId > 0) {
                Template [] arTemplate = Client.EmailSendingInterface.GetTemplates(nAccountId).ToArray();
                DataTable dt = ds.Tables[0];
                foreach (Template tplt in arTemplate) {
                    DataRow dr = dt.NewRow();
                    // The email template id is negated so these rows can be told apart from table
                    // rows by sign, and getName keys off a negative id to append " (HTML)". For
                    // example, email template 12 appears as -12.
                    dr["documenttemplateid"] = -tplt.DocumentTemplateId;
                    dr["templatetype"] = tplt.TemplateType;
                    dr["templatename"] = tplt.TemplateName;
                    dr["displayname"] = tplt.DisplayName;
                    dr["disabled"] = tplt.Disabled;
                    dr["tabvalue"] = tplt.TabValue;
                    // Every email row gets the fixed document type "Email File" rather than a
                    // value from the template.
                    dr["documenttype"] = "Email File";
                    dt.Rows.Add(dr);
                }
            }

            return ds;
        }

        /// <summary>
        /// Get a DocumentTemplate field "DocumentType" by ID(from DatabaseTable DocumentTemplates)
        /// </summary>
        public String GetDocumentTypeById(Int32 nId) {
            // GetDocumentTypeById, GetTabValueById and GetTemplateNameById share this pattern: one
            // column of one row, read as a string through Client.GetValue. What comes back when no
            // row matches is up to GetValue.
            string strSQL = @"SELECT DocumentType 
                            FROM DocumentTemplates
                            WHERE DocumentTemplateId =?Id";
            var ht = new Dictionary<string, object> {
                                                        {"?Id", nId}
                                                    };
            string strValue = Client.GetValue<string>(strSQL, ht);
            return strValue;
        }

        /// <summary>
        /// Get a DocumentTemplate field "TabValue" by ID(from DatabaseTable DocumentTemplates)
        /// </summary>
        public String GetTabValueById(Int32 nId) {
            string strSQL = @"SELECT TabValue 
                            FROM DocumentTemplates
                            WHERE DocumentTemplateId =?Id";
            var ht = new Dictionary<string, object> {
                                                        {"?Id", nId}
                                                    };
            string strValue = Client.GetValue<string>(strSQL, ht);
            return strValue;
        }

        /// <summary>
        /// Get a DocumentTemplate field "TemplateName" by ID(from DatabaseTable DocumentTemplates)
        /// </summary>
        public String GetTemplateNameById(Int32 nId) {
            string strSQL = @"SELECT TemplateName 
                            FROM DocumentTemplates
                            WHERE DocumentTemplateId =?Id";
            var ht = new Dictionary<string, object> {
                                                        {"?Id", nId}
                                                    };
            string strValue = Client.GetValue<string>(strSQL, ht);
            return strValue;
        }

        /// <summary>
        /// Get the TemplateRtf of a DocumentTemplate filled with the patient and appointment data
        /// </summary>
        public String GetTemplateRtfEmailNotification(Int32 nDocumentTemplateId,
                                                      Int32 nPatientId,
                                                      Int32 nApptId) {
            // Fills the stored RTF with patient and appointment data by way of GetTemplateRtf. The
            // result is RTF text, not a built email message.
            string strValue = GetTemplateRtf(nDocumentTemplateId, nPatientId, nApptId);
            return strValue;
        }

        /// <summary>
        /// Builds the email subject and body through the email sending service. It passes the
        /// template, patient and appointment ids, with -1, 0, 0.0, null or empty strings for every
        /// other argument. The two out values are then packed into a DataRow through ToDataRow.
        /// </summary>
        public DataRow GetTemplateHtmlEmailNotification(Int32 nDocumentTemplateId,
                                                        Int32 nPatientId,
                                                        Int32 nApptId)
        {
            Client.EmailSendingInterface.GetEmailBody(nDocumentTemplateId, null, nPatientId, -1, nApptId, -1, -1, out var subject, out var body, 0, 0, null, 0.0, "", "", "", "", "", "", "");
            return new { subject, body }.ToDataRow();
        }

        /// <summary>
        /// Same filling as GetTemplateRtfEmailNotification, but -1 is passed as the appointment id
        /// to the data point lookup.
        /// </summary>
        public String GetTemplateRtfLabs(Int32 nDocumentTemplateId, Int32 nPatientId) {
            string strValue = GetTemplateRtf(nDocumentTemplateId, nPatientId, -1);
            return strValue;
        }

        /// <summary>
        /// Reads the stored subject and body of an email template as they are, with no patient data
        /// filled in, and returns them as a DataRow.
        /// </summary>
        public DataRow GetEmailBodyHTML(Int32 nDocumentTemplateId)
        {
            Client.EmailSendingInterface.GetTemplate(nDocumentTemplateId, out var subject, out var body);
            return new { subject, body }.ToDataRow();
        }

        /// <summary>
        /// Each Get…StorageIdById method asks Client.Storage for the storage id kept in one column
        /// of the template's row. They differ only in the storage column, the folder-like key and
        /// the file extension (rtf here). GetTemplateRtf and InsertFromList depend on this one.
        /// </summary>
        public int GetTemplateRtfStorageIdById(Int32 nDocumentTemplateId) {
            return Client.Storage.GetStorageIdBy("DocumentTemplates", "DocumentTemplateId", nDocumentTemplateId, "TemplateRtfStorageId", "DocumentTemplates/TemplateRtf", false, "rtf");
        }

        public int GetFileStorageIdById(Int32 nDocumentTemplateId) {
            // With storageFormatType set to 0, the test below is false and the extension is "tif".
            // Only a value of 2 would pick "pdf".
            int storageFormatType = 0;
            string extension = storageFormatType == 2 ? "pdf" : "tif";

            return Client.Storage.GetStorageIdBy("DocumentTemplates", "DocumentTemplateId", nDocumentTemplateId, "FileStorageId", "DocumentTemplates/File", false, extension);
        }

        public int GetAnnotationStorageIdById(Int32 nDocumentTemplateId) {
            return Client.Storage.GetStorageIdBy("DocumentTemplates", "DocumentTemplateId", nDocumentTemplateId, "AnnotationStorageId", "DocumentTemplates/Annotation", false, "xmp");
        }

        public int GetHTMLStorageIdById(Int32 nDocumentTemplateId) {
            return Client.Storage.GetStorageIdBy("DocumentTemplates", "DocumentTemplateId", nDocumentTemplateId, "TemplateHtmlStorageId", "DocumentTemplates/TemplateHTML", false, "html");
        }

        public int GetTemplatePdfStorageIdById(Int32 nDocumentTemplateId) {
            return Client.Storage.GetStorageIdBy("DocumentTemplates", "DocumentTemplateId", nDocumentTemplateId, "TemplatePdfStorageId", "DocumentTemplates/TemplatePdf", false, "pdf");
        }

        /// <summary>
        /// Reports whether any of the given template ids is still referenced elsewhere. True means
        /// at least one referencing row was found.
        /// </summary>
        public Boolean GetUsage(int[] nDocumentTemplateIds) {
            bool bReturn = false;

            // Each query counts references from one table and column. BirthdayEmails is checked
            // twice, once for the male and once for the female template column.
            string[] sqls = new []{
                "SELECT COUNT(*) FROM ClinicalDocuments WHERE DocumentTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM BatchMessages WHERE DocumentTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM EventTypeReminders WHERE EmailDocumentTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM PackageDocumentTemplates WHERE DocumentTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM MembershipPlanNotifications WHERE EmailDocumentTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM BirthdayEmails WHERE MaleTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM BirthdayEmails WHERE FemaleTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM TreatmentSteps WHERE ObjectId IN (??Id)",
                "SELECT COUNT(*) FROM GlobalSettings WHERE ReminderActionReferToFriendTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM ReasonApptCancel WHERE TemplateId IN (??Id)",
                "SELECT COUNT(*) FROM HL7MessageServers WHERE TemplateIdClinSumNotification IN (??Id)",
                "SELECT COUNT(*) FROM ConfigRamp WHERE EmailTemplateId IN (??Id)",
                "SELECT COUNT(*) FROM ConfigMyAppointmentNOW WHERE TemplateId IN (??Id)"};

            // The one array parameter "??Id" is handed to every query for its IN (??Id) list.
            var ht = new Dictionary<string, object> { { "??Id", nDocumentTemplateIds } };
            foreach (string strSQL in sqls) {
                int nResult = Client.GetValue<int>(strSQL, ht);
                // The loop stops at the first table with a reference, so later tables are not
                // queried. All thirteen counts run only when the answer is false.
                if (nResult > 0) {
                    bReturn = true;
                    break;
                }
            }

            // False means every query counted zero rows.
            return bReturn;
        }

        /// <summary>
        /// Update the DocumentTemplates table by inserting a new record
        /// </summary>
        public int Insert(Int32 nTemplateType, 
                           String strTemplateName,
                           String strDisplayName,
                           string strDocumentType,
                           String strTabValue,
                           Boolean bDisabled,
                           Int32 nLightningMethod, 
                           Int32 nObjectType, 
                           Boolean bUseDocumentHeader, 
                           string strScanDocumentType,
                           Int32 nDocumentHeaderId,
                           string strPrinterName,
                           string strPrinterTry,
                           string strPaperName,
                           Int32 iPageWidth,
                           Int32 iPageHeight,
                           Boolean bPageLandSacape) {
            // The template type is set only here. Update leaves it alone, and UpdateTemplateType
            // changes it separately. LastModified is stamped by the database with NOW().
            string strSQL = @"INSERT INTO DocumentTemplates (TemplateType, TemplateName, DisplayName, DocumentType, TabValue, Disabled, LightningMethod, ObjectType, 
                                UseDocumentHeader, ScanDocumentType, DocumentHeaderId, PrinterName, PrinterTry, PaperName, Width, Height, LandScape, LastModified) VALUES 
                                (?templatetype,?templatename,?displayname,?documentype,?tabvalue,?disabled,?lightningmethod,?objecttype,?usedocumentheader,?scandocumentype, 
                                ?DocumentHeaderId, ?PrinterName, ?PrinterTry, ?PaperName, ?Width, ?Height, ?LandScape, NOW())";

            var ht = new Dictionary<string, object> {
                                                        {"?templatetype",nTemplateType},
                                                        {"?templatename",strTemplateName},
                                                        {"?displayname",strDisplayName},
                                                        {"?documentype",strDocumentType},
                                                        {"?tabvalue",strTabValue},
                                                        {"?disabled",bDisabled},
                                                        {"?lightningmethod",nLightningMethod},
                                                        {"?objecttype",nObjectType},
                                                        {"?usedocumentheader", bUseDocumentHeader},
                                                        {"?scandocumentype", strScanDocumentType},
                                                        {"?DocumentHeaderId", nDocumentHeaderId },
                                                        {"?PrinterName", strPrinterName },
                                                        {"?PrinterTry", strPrinterTry },
                                                        {"?PaperName", strPaperName },
                                                        {"?Width", iPageWidth },
                                                        {"?Height", iPageHeight },
                                                        {"?LandScape", bPageLandSacape }
                                                    };

            // The value Client.Execute returns is passed straight back. InsertFromList treats it
            // as the new DocumentTemplateId when it looks up storage.
            int nReturn = Client.Execute(strSQL, ht);
            // Refreshes the cached DocumentTemplates dataset after the write, then clears the
            // remote cache when one is set; CacheClient may be null, and then that clear is
            // skipped. The same pair follows Insert and each Update method.
            Client.DataSetCaching.Update("DocumentTemplates");
            Client.CacheClient?.ClearCache("DocumentTemplates");
            return nReturn;
        }

        /// <summary>
        /// Update the DocumentTemplates table by updating a record
        /// </summary>
        public void Update(int nDocumentTemplateID,                        
                           String strTemplateName,
                           String strDisplayName,
                           string strDocumentType,
                           String strTabValue,
                           Boolean bDisabled,
                           Int32 nLightningMethod, 
                           Int32 nObjectType,
                           Boolean bUseDocumentHeader, 
                           string strScanDocumentType,
                           Int32 nDocumentHeaderId,
                           string strPrinterName,
                           string strPrinterTry,
                           string strPaperName,
                           Int32 iPageWidth,
                           Int32 iPageHeight,
                           Boolean bPageLandSacape)  {

            // Besides the edited fields, LastModified is stamped and UploadedToMyJaltaLio is reset
            // to false, so any edit marks the template as not uploaded. UpdateUploadedToMyJaltaLio
            // sets the flag back.
            string strSQL = @"UPDATE DocumentTemplates SET TemplateName=?templatename, DisplayName=?displayname, DocumentType=?documentype, 
                            TabValue=?tabvalue, Disabled=?disabled, LightningMethod=?lightningmethod, 
                            ObjectType=?objecttype, UseDocumentHeader=?usedocumentheader, ScanDocumentType=?scandocumentype, 
                            DocumentHeaderId=?DocumentHeaderId, PrinterName=?PrinterName, PrinterTry=?PrinterTry, PaperName=?PaperName, Width=?Width, 
                            Height = ?Height, LandScape = ?LandScape, LastModified = NOW(), UploadedToMyJaltaLio = false WHERE DocumentTemplateId = ?documenttemplateid";

            var ht = new Dictionary<string, object> {
                                                        {"?templatename",strTemplateName},
                                                        {"?displayname",strDisplayName},
                                                        {"?documentype",strDocumentType},
                                                        {"?tabvalue",strTabValue},
                                                        {"?disabled",bDisabled},
                                                        {"?lightningmethod",nLightningMethod},
                                                        {"?objecttype",nObjectType},
                                                        {"?usedocumentheader", bUseDocumentHeader},
                                                        {"?scandocumentype", strScanDocumentType},
                                                        {"?DocumentHeaderId", nDocumentHeaderId },
                                                        {"?documenttemplateid",nDocumentTemplateID},
                                                        {"?PrinterName", strPrinterName },
                                                        {"?PrinterTry", strPrinterTry },
                                                        {"?PaperName", strPaperName },
                                                        {"?Width", iPageWidth },
                                                        {"?Height", iPageHeight },
                                                        {"?LandScape", bPageLandSacape }
                                                    };

            // The return value of Execute is not used, so an id that matches no row passes without
            // notice.
            Client.Execute(strSQL, ht);
            // Same cache refresh as in Insert.
            Client.DataSetCaching.Update("DocumentTemplates");
            Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Update the DocumentTemplates table TemplateType
        /// </summary>
        public void UpdateTemplateType(int nDocumentTemplateID, int nTemplateType) {
            // Only TemplateType changes. Unlike Update, this leaves LastModified and the upload
            // flag as they were.
            string strSQL = @"UPDATE DocumentTemplates SET TemplateType=?templatetype WHERE DocumentTemplateId=?documenttemplateid";
            var ht = new Dictionary<string, object> { { "?templatetype",nTemplateType},{"?documenttemplateid", nDocumentTemplateID} };
            Client.Execute(strSQL, ht);
            Client.DataSetCaching.Update("DocumentTemplates");
            Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Update the DocumentTemplates table column UploadedToMyJaltaLio
        /// </summary>
        public void UpdateUploadedToMyJaltaLio(int nDocumentTemplateId) {
            // Marks the template as uploaded and stamps LastUploadToMyJaltaLio. Update and
            // UpdateSyncToMyJaltaLio are the paths that clear the flag again.
            string strSQL = @"UPDATE DocumentTemplates SET UploadedToMyJaltaLio = ?UploadedToMyJaltaLio, LastUploadToMyJaltaLio = NOW() WHERE DocumentTemplateId = ?DocumentTemplateId";
            var ht = new Dictionary<string, object> { { "?UploadedToMyJaltaLio", true }, { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
            Client.DataSetCaching.Update("DocumentTemplates");
            Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Update the DocumentTemplates table column SyncToMyPN and SyncToMyPNRequired
        /// </summary>
        public void UpdateSyncToMyJaltaLio(int nDocumentTemplateId, bool bSyncToMyPN, bool bSyncToMyPNRequired) {
            // UploadedToMyJaltaLio stays true only if it was already true and both sync flags keep
            // their stored values. Any change to either flag clears it, so the template counts as
            // not uploaded. For example, stored (true, SyncToMyPN=1, Required=0) updated with (1,
            // 1) gives false, while an update with (1, 0) keeps true. MySQL evaluates the SET list
            // left to right, so this line has to come before the two flags are overwritten.
            string strSQL = @"UPDATE DocumentTemplates 
                            SET UploadedToMyJaltaLio = (UploadedToMyJaltaLio AND SyncToMyPNRequired = ?SyncToMyPNRequired AND SyncToMyPN = ?SyncToMyPN),
                                SyncToMyPN = ?SyncToMyPN, 
                                SyncToMyPNRequired = ?SyncToMyPNRequired,
                                LastModified = NOW()
                            WHERE DocumentTemplateId = ?DocumentTemplateId";

            // Each flag parameter appears twice in the SQL, in the comparison and in the
            // assignment. Both uses take the same value from this dictionary.
            var ht = new Dictionary<string, object> { { "?SyncToMyPN", bSyncToMyPN }, { "?SyncToMyPNRequired", bSyncToMyPNRequired }, { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
            Client.DataSetCaching.Update("DocumentTemplates");
            Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Fills the template for the patient and appointment, converts it to HTML, wraps it in an
        /// .eml message, stores that as a clinical document and, if asked, records a patient
        /// communication. The order matters: the .eml must be on disk before it is read for upload,
        /// and the communication needs the clinical document id from the insert.
        /// </summary>
        public void AddToPatientDocuments(Int32 nDocumentTemplateId,
                                        Int32 nPatientId,
                                        Int32 nApptId,
                                        string strPatientEmail,
                                        String strEmailDisplayName,
                                        String strEmailFrom,
                                        String strEmailSubject,
                                        Boolean bAddToPatientCommunications,
                                        String strPatComCommunications, 
                                        String strPatComSubject,
                                        string strGmailEmailId) {
            //-- convert rtf to html

            var strTemplateRtf = GetTemplateRtf(nDocumentTemplateId, nPatientId, nApptId);

            // convertRTFtoHTML2 sets this list of image file paths through its ref argument. The
            // loop below reads its Count, so it has to come back non-null.
            ArrayList arraylist = null;
            string strBodyHtml = "";
            // FullTextControl is disposed right after the conversion; only the HTML string and the
            // image list are kept.
            using (var fullTextControl = new FullTextControl(Client)) {
                fullTextControl.convertRTFtoHTML2(nPatientId, nDocumentTemplateId, strTemplateRtf, ref strBodyHtml, ref arraylist);
            }

            //-- convert to patientdocument

            int nClinicalDocumentId = 0;

            var message = new MimeKit.MimeMessage();
            // MailboxAddress.Parse throws on an address it cannot parse, so a bad patient email
            // stops the method before anything is stored.
            message.To.Add(MimeKit.MailboxAddress.Parse(strPatientEmail));
            // The display name is encoded as UTF-8 in the From header.
            message.From.Add(new MimeKit.MailboxAddress(Encoding.UTF8, strEmailDisplayName, strEmailFrom));
            message.Subject = strEmailSubject;

            MimeKit.BodyBuilder bodyBuilder = new MimeKit.BodyBuilder();
            // The converter's HTML becomes the message body, and the images are added as linked
            // resources below.
            bodyBuilder.HtmlBody = strBodyHtml;

            //-- add any image as inline images

            for (int i = 0; i < arraylist.Count; i++) {
                // Each list entry becomes a path through ToString, and that file has to exist when
                // it is added.
                FileInfo fileInfo = new FileInfo(arraylist[i].ToString());

                var attachment = bodyBuilder.LinkedResources.Add(fileInfo.FullName);
                // The content id is set to the bare file name, so the HTML can point to each image
                // by that name as a cid reference.
                attachment.ContentId = fileInfo.Name;
            }

            // ToMessageBody combines the HTML and the linked images into the final MIME body.
            message.Body = bodyBuilder.ToMessageBody();
            string tempPath =  System.IO.Path.Combine(Path.GetTempPath(), "JaltaLio");
            System.IO.Directory.CreateDirectory(tempPath);
            // A random name under a "JaltaLio" subfolder of the temp directory keeps concurrent
            // sends from overwriting each other's .eml file.
            string sTempFileName = System.IO.Path.Combine(tempPath, System.IO.Path.GetRandomFileName()) + ".eml";
            try {
                // Writes the whole message to the temp file. Those bytes are what gets uploaded as
                // the clinical document below.
                message.WriteTo(sTempFileName);
            } catch (Exception) {
                // If writing fails, the communication is still recorded with clinical document id
                // 0, so its text is kept. The exception is then rethrown to the caller.
                AddToPatientCommunications(bAddToPatientCommunications, nPatientId, nClinicalDocumentId, strPatComCommunications, strPatComSubject);
                throw;
            }

            //InsertIntoPatientDocuments 
            DataRow dr = Client.DocumentTemplates.GetById(nDocumentTemplateId);
            // When the template row is missing, no clinical document is made, nClinicalDocumentId
            // stays 0 and only the communication step runs.
            if (dr != null) {
                // The email subject serves as the file name of the stored document.
                string strFileName = message.Subject;
                int fileStorageId = 0;
                // One server time is used for both date arguments, so the two timestamps match.
                var dtCurrentTime = Client.JaltaLioClock.GetServerDateTime();
                // Inserts the clinical document row with the template's DocumentType and TabValue.
                // It hands back the storage id for the file through fileStorageId.
                nClinicalDocumentId = HL7Data.insertDocument(Client,
                                                    nPatientId,
                                                    Convert.ToString(dr["DocumentType"]),
                                                    Convert.ToString(dr["TabValue"]),
                                                    strFileName,
                                                    dtCurrentTime,
                                                    dtCurrentTime,
                                                    Client.LoggedUserId,
                                                    0,
                                                    out fileStorageId,
                                                    strGmailEmailId: strGmailEmailId);

                // A value of -1 means no document was made; only otherwise are the .eml bytes
                // uploaded under the returned storage id.
                if (nClinicalDocumentId != -1) {
                    byte[] emailBytes = File.ReadAllBytes(sTempFileName);
                    Client.Storage.Upload(fileStorageId, emailBytes);
                }
            }

            // Runs after the insert so the communication carries the new clinical document id, or
            // 0 or -1 if none was made.
            AddToPatientCommunications(bAddToPatientCommunications, nPatientId, nClinicalDocumentId, strPatComCommunications, strPatComSubject);

            // Removes the temp .eml once it has been uploaded and logged.
            File.Delete(sTempFileName);

        }

        ///<summary>
        /// Get all the rows from the DataBaseTable DocumentTemplates
        /// Where TemplateRtf is not empty
        /// </summary>
        public DataSet GetAllIdsWithTemplateRtf() {
            // The RTF and PDF columns are cleared to NULL (see DeleteTemplateRtfById and
            // DeleteTemplatePdfById), so these two lists test for NULL. FileName and Annotation
            // are cleared to '' and are tested against that.
            const string strSQL = "SELECT DocumentTemplateId FROM DocumentTemplates WHERE !ISNULL(TemplateRtf)";
            return Client.GetDataSet(strSQL);
        }

        ///<summary>
        /// Get all the rows from the DataBaseTable DocumentTemplates
        /// Where FileName is not empty
        /// </summary>
        public DataSet GetAllIdsWithFileName() {
            // A NULL FileName also fails this test in SQL, so only rows with a non-empty name are
            // listed.
            const string strSQL = "SELECT DocumentTemplateId FROM DocumentTemplates WHERE FileName != ''";
            return Client.GetDataSet(strSQL);
        }

        ///<summary>
        /// Get all the rows from the DataBaseTable DocumentTemplates
        /// Where Annotation is not empty
        /// </summary>
        public DataSet GetAllIdsWithAnnotation() {
            // Same rule as for FileName: both NULL and '' leave a row out.
            const string strSQL = "SELECT DocumentTemplateId FROM DocumentTemplates WHERE Annotation != ''";
            return Client.GetDataSet(strSQL);
        }

        ///<summary>
        /// Get all the rows from the DataBaseTable DocumentTemplates
        /// Where TemplatePdf is not empty
        /// </summary>
        public DataSet GetAllIdsWithTemplatePdf() {
            const string strSQL = "SELECT DocumentTemplateId FROM DocumentTemplates WHERE !ISNULL(TemplatePdf)";
            return Client.GetDataSet(strSQL);
        }

        ///<summary>
        /// Get the TemplateRtf of a DocumentTemplate (from DatabaseTable DocumentTemplates)
        ///</summary>
        public byte[] GetTemplateRtfById(int nDocumentTemplateId) {
            string strSQL = "SELECT TemplateRtf FROM DocumentTemplates WHERE DocumentTemplateId = ?DocumentTemplateId";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            // Reads the RTF straight from the column. GetTemplateRtf instead downloads it through
            // the storage id.
            return Client.GetValue<byte[]>(strSQL, ht);
        }

        /// <summary> 
        /// Get the File from the File location
        /// </summary>
        public byte[] GetFileById(int nDocumentTemplateId) {
            // The path is null when the file is missing or too old. File.Exists returns false for
            // null, so that case ends in a null result.
            string fileFullName = getFullFileNameById(nDocumentTemplateId);
            if (File.Exists(fileFullName)) {
                return File.ReadAllBytes(fileFullName);
            }

            return null;
        }

        /// <summary> 
        /// Get the Annotation from the File location
        /// </summary>
        public byte[] GetAnnotationById(int nDocumentTemplateId) {
            // Same as GetFileById, but for the annotation path.
            string fileFullName = getFullAnnotatioById(nDocumentTemplateId);
            if (File.Exists(fileFullName)) {
                return File.ReadAllBytes(fileFullName);
            }

            return null;
        }

        ///<summary>
        /// Get the TemplatePdf of a DocumentTemplate (from DatabaseTable DocumentTemplates)
        ///</summary>
        public byte[] GetTemplatePdfById(int nDocumentTemplateId) {
            string strSQL = "SELECT TemplatePdf FROM DocumentTemplates WHERE DocumentTemplateId = ?DocumentTemplateId";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            return Client.GetValue<byte[]>(strSQL, ht);
        }

        /// <summary>
        /// Delete the TemplateRtf from table DocumentTemplates
        /// </summary>
        public void DeleteTemplateRtfById(int nDocumentTemplateId) {
            // Sets the column to NULL, matching the !ISNULL test in GetAllIdsWithTemplateRtf.
            string strSQL = "UPDATE DocumentTemplates SET TemplateRtf = NULL WHERE DocumentTemplateId = ?DocumentTemplateId;";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
        }

        /// <summary>
        /// Delete the FileName from table DocumentTemplates
        /// </summary>
        public void DeleteFileNameById(int nDocumentTemplateId) {
            // Sets '' rather than NULL, which the != '' test in GetAllIdsWithFileName expects.
            string strSQL = "UPDATE DocumentTemplates SET FileName = '' WHERE DocumentTemplateId = ?DocumentTemplateId;";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
        }

        /// <summary>
        /// Delete the Annotation from table DocumentTemplates
        /// </summary>
        public void DeleteAnnotationById(int nDocumentTemplateId) {
            // Sets '' so GetAllIdsWithAnnotation no longer lists the row.
            string strSQL = "UPDATE DocumentTemplates SET Annotation = '' WHERE DocumentTemplateId = ?DocumentTemplateId;";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
        }

        /// <summary>
        /// Delete the TemplatePdf from table DocumentTemplates
        /// </summary>
        public void DeleteTemplatePdfById(int nDocumentTemplateId) {
            // NULL here matches the !ISNULL test in GetAllIdsWithTemplatePdf.
            string strSQL = "UPDATE DocumentTemplates SET TemplatePdf = NULL WHERE DocumentTemplateId = ?DocumentTemplateId;";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            Client.Execute(strSQL, ht);
        }

        /// <summary>
        /// Get a full file name for given document template
        /// </summary>
        private string getFullFileNameById(int nDocumentTemplateId) {
            // The file is looked up under the server directory of the default document storage
            // location.
            int defaultDocumentStorageLocationId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strFileLocation = Client.StorageLocations.GetServerDirectoryById(defaultDocumentStorageLocationId);

            string relativeFileName = getFileNameById(nDocumentTemplateId);
            // The two parts are joined by plain string concatenation, so the stored FileName must
            // carry any separator the directory lacks.
            string fileFullName = strFileLocation + relativeFileName;
            if (File.Exists(fileFullName)) {
                if (Client.StorageClient.LastModifiedTimeEnabled) {

                    // With the age limit on, the path is returned only if the file was last
                    // written after midnight today minus LastModifiedTimeDays. For example, with
                    // 30 days, a file written 10 days ago is returned and one written 40 days ago
                    // gives null.
                    return File.GetLastWriteTime(fileFullName) > DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays) ? fileFullName : null;

                }

                return fileFullName;

            }

            // Null is also returned when no file exists at the joined path.
            return null;
        }

        /// <summary>
        /// Get a full Annotation for given document template
        /// </summary>
        private string getFullAnnotatioById(int nDocumentTemplateId) {
            // Mirrors getFullFileNameById, but reads the relative path from the Annotation column.
            int defaultDocumentStorageLocationId = Client.StorageLocations.GetDefaultDocumentStorageLocationId();
            string strFileLocation = Client.StorageLocations.GetServerDirectoryById(defaultDocumentStorageLocationId);

            string relativeAnnotation = getAnnotationById(nDocumentTemplateId);
            string FileFullName = strFileLocation + relativeAnnotation;
            if (File.Exists(FileFullName)) {
                if (Client.StorageClient.LastModifiedTimeEnabled) {

                    // Same age check as for the template file.
                    return File.GetLastWriteTime(FileFullName) > DateTime.Today.AddDays(-Client.StorageClient.LastModifiedTimeDays) ? FileFullName : null;

                }

                return FileFullName;

            }

            return null;
        }

        /// <summary>gets a file name for given document template </summary>
        private string getFileNameById(int nDocumentTemplateId) {
            // This is the relative path under the storage directory, which getFullFileNameById
            // joins on.
            string strSQL = "SELECT FileName FROM DocumentTemplates WHERE DocumentTemplateId = ?DocumentTemplateId";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            return Client.GetValue<string>(strSQL, ht);
        }

        /// <summary>
        /// Get a annotation  for given document template
        /// </summary>
        private string getAnnotationById(int nDocumentTemplateId) {
            // Relative path for the annotation, joined on by getFullAnnotatioById.
            string strSQL = "SELECT Annotation FROM DocumentTemplates WHERE DocumentTemplateId = ?DocumentTemplateId";
            var ht = new Dictionary<string, object> { { "?DocumentTemplateId", nDocumentTemplateId } };
            return Client.GetValue<string>(strSQL, ht);
        }

        ///<summary>
        /// Get all the DocumentTemplates Information for a DocumentTemplates (from DatabaseTable DocumentTemplates)
        ///</summary>
        public DataRow GetById(Int32 nId) {
            // Returns the whole row. GetDisabledById, GetDocumentHeaderIdById, GetEmailSubjectById
            // and GetNameById build on it.
            string strSQL = @"SELECT *  
                            FROM DocumentTemplates
                            WHERE DocumentTemplateId =?Id";
            var ht = new Dictionary<string, object> {
                                                        {"?Id", nId}
                                                    };
            DataRow dr = Client.GetDataRow(strSQL, ht);
            return dr;
        }

        ///<summary>
        /// Get all the DocumentTemplates Information for a DocumentTemplates (from DatabaseTable DocumentTemplates)
        ///</summary>
        public DataRow GetByTemplateName(string strTemplateName) {
            // If several rows share the name, which one comes back is up to Client.GetDataRow.
            string strSQL = @"SELECT *  
                            FROM DocumentTemplates
                            WHERE templatename =?TemplateName";
            var ht = new Dictionary<string, object> {
                                                        {"?TemplateName", strTemplateName}
                                                    };
            DataRow dr = Client.GetDataRow(strSQL, ht);
            return dr;
        }

        ///<summary>
        /// Get the DocumentTemplates of a given type that belong to a package (from DatabaseTable DocumentTemplates)
        ///</summary>
        public DataSet GetByTtemplateAndPackageId(int nTemplateType, int nPackageId) {
            // Filters by type and by package membership through a subquery. Disabled templates are
            // not left out here, unlike in GetIdsFromPackage and GetFromPackage.
            string strSQL = @"SELECT 
                                DocumentTemplateId, 
                                TemplateType, 
                                TemplateName, 
                                DisplayName,
                                ObjectType,
                                TemplateRtfStorageId,
                                TemplatePdfStorageId,
                                FileStorageId
                            FROM DocumentTemplates
                            WHERE TemplateType = ?nTemplateType
                            AND DocumentTemplateId in (SELECT DocumentTemplateId FROM PackageDocumentTemplates WHERE PackageId = ?nPackageId)
                            ORDER BY TemplateName;";

            var ht = new Dictionary<string, object> { { "?nTemplateType", nTemplateType }, { "?nPackageId", nPackageId } };
            DataSet ds = Client.GetDataSet(strSQL, ht);
            return ds;
        }

        ///<summary>
        /// see if template is disabled
        ///</summary>
        public bool GetDisabledById(Int32 nId) {
            var dr = GetById(nId);
            // A missing row counts as disabled, so an unknown id never looks usable.
            return (dr == null) || Convert.ToBoolean(dr["Disabled"]);
        }

        ///<summary>
        /// Get DocumentHeaderId
        ///</summary>
        public int GetDocumentHeaderIdById(Int32 nId) {
            var dr = GetById(nId);
            if (dr != null) {
                return Convert.ToInt32(dr["DocumentHeaderId"]);
            }

            // -1 signals that no template row was found.
            return -1;
        }

        /// <summary>
        /// Loads the template RTF from storage and fills in data points for the patient and, if
        /// given, the appointment.
        /// </summary>
        private string GetTemplateRtf(Int32 nDocumentTemplateId, Int32 nPatientId, Int32 nApptId) {
            string strFinalRtf = "";

             // Finds the RTF storage id through Client.DocumentTemplates, then downloads the text.
             int nTemplateRtfStorageId = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nDocumentTemplateId);
            string strTemplateRtf = Client.Storage.DownloadString(nTemplateRtfStorageId);

            using (var fullTextControl = new FullTextControl(Client)) {
                // Data points are loaded once for the patient and appointment and reused by all
                // three substitution passes below.
                var dataPointControl = new DataPointControls(Client);
                DataSet dsPointers = Client.DataPoints.GetByPatientIdAndOthers(nPatientId, -1, -1, -1, -1, -1, true, -1, nApptId, -1);

                // The control is cleared and loaded with the stored RTF, and the RTF it gives back
                // is what the substitutions work on.
                fullTextControl.Clear();
                fullTextControl.setRtf(strTemplateRtf);
                strTemplateRtf = fullTextControl.getRtf();
                // Each pass takes the output of the one before, so patient fields are filled
                // first, then treatment plan fields, then appointment fields.
                strTemplateRtf = dataPointControl.GetPatient(strTemplateRtf, dsPointers);
                strTemplateRtf = dataPointControl.GetPatientTreatmentPlan(strTemplateRtf, dsPointers);
                strTemplateRtf = dataPointControl.GetPatientAppointment(strTemplateRtf, dsPointers);
                // The filled RTF is loaded into the control once more and read back as the final
                // result.
                fullTextControl.setRtf(strTemplateRtf);
                strFinalRtf = fullTextControl.getRtf();
            }

            return strFinalRtf;
        }

        /// <summary>
        /// Records an "E-mail" patient communication when the flag is set; otherwise it does
        /// nothing.
        /// </summary>
        private void AddToPatientCommunications(Boolean bAddToPatientCommunications,
            Int32 nPatientId,
            int nClinicalDocumentId,
            String strPatComCommunications,
            String strPatComSubject) {
            if (bAddToPatientCommunications) {
                const string strCommunicationsType = "E-mail";
                // The communication method id is looked up by its description, "E-mail".
                int nListCommunicationMethodId = Client.ListCommunicationMethods.GetIdByDescription(strCommunicationsType);
                // When a clinical document was created, the communications text is dropped and the
                // entry carries the document id instead. With 0 or -1 the caller's text is kept.
                if (nClinicalDocumentId > 0) {
                    strPatComCommunications = "";
                }

                // The type id comes from the system list. The insert also passes the current
                // server time and the fixed method description.
                int nCommunicationTypeId = Client.SystemList.GetCommunicationTypeIdInformation();
                Client.PatientCommunications.Insert(nPatientId,
                    Client.JaltaLioClock.GetServerDateTime(),
                    strPatComCommunications,
                    nListCommunicationMethodId,
                    strCommunicationsType,
                    nCommunicationTypeId,
                    strPatComSubject,
                    0,
                    nClinicalDocumentId);


            }
        }

        /// <summary>
        /// Get all DocumentsTemplates from a Packages with a given type
        /// </summary>
        public List<int> GetIdsFromPackage(int nPackageId, int nTemplateType) {
            // The LEFT JOIN works as an inner join here, because the WHERE on PackageId drops rows
            // with no package link. Only enabled templates of the given type are returned, sorted
            // by name.
            const string strSQL = @"SELECT 
	                        DocumentTemplates.DocumentTemplateId
                        FROM DocumentTemplates
                        LEFT JOIN PackageDocumentTemplates on DocumentTemplates.DocumentTemplateId = PackageDocumentTemplates.DocumentTemplateId
                        WHERE !Disabled 
                            AND PackageId = ?nPackageId
                            AND templatetype = ?nTemplateType
                        ORDER BY TemplateName";

            var ht = new Dictionary<string, object> { { "?nTemplateType", nTemplateType }, { "?nPackageId", nPackageId } };

            return Client.GetList<int>(strSQL, ht);
        }

        /// <summary>
        /// Get the Subject for the Document template
        /// From the DisplayName or the template name
        /// </summary>
        public String GetEmailSubjectById(int nId) {
            // The subject uses DisplayName and falls back to TemplateName when it is empty. For
            // example, DisplayName "" and TemplateName "Recall" give "Recall".
            DataRow dr = GetById(nId);

            if (dr != null) {
                //-- set the subject
                if (Convert.ToString(dr["DisplayName"]).Length > 0) {
                    return Convert.ToString(dr["DisplayName"]);
                }

                return Convert.ToString(dr["TemplateName"]);
            }

            // Returns an empty string when no template row exists.
            return string.Empty;
        }

        public DataSet GetByObjectId(int nObjectId) {
            // Looks up by DocumentTemplateId despite the parameter name, and returns the same
            // columns as the package queries.
            const string strSQL = @"SELECT 
	                            DocumentTemplateId,
	                            TemplateType,
	                            TemplateName,
	                            DisplayName,
	                            ObjectType,
	                            TemplateRtfStorageId,
	                            TemplatePdfStorageId,
	                            FileStorageId
                            FROM DocumentTemplates
                            WHERE DocumentTemplateId = ?nObjectId
                            ORDER BY TemplateName";

            var ht = new Dictionary<string, object> { { "?nObjectId", nObjectId } };
            DataSet ds = Client.GetDataSet(strSQL, ht);
            return ds;
        }

        public DataSet GetFromPackage(int nPackageId)
        {
            // Returns all enabled templates in the package, of any type. As in GetIdsFromPackage,
            // the PackageId filter turns the LEFT JOIN into an inner one.
            const string strSQL = @"SELECT 
	                        DocumentTemplates.DocumentTemplateId,
	                        TemplateType,
	                        TemplateName,
	                        DisplayName,
	                        ObjectType,
	                        TemplateRtfStorageId,
	                        TemplatePdfStorageId,
	                        FileStorageId
                        FROM DocumentTemplates
                        LEFT JOIN PackageDocumentTemplates on DocumentTemplates.DocumentTemplateId = PackageDocumentTemplates.DocumentTemplateId
                        WHERE !Disabled
	                        AND PackageId = ?nPackageId
                        ORDER BY TemplateName";

            var ht = new Dictionary<string, object> { { "?nPackageId", nPackageId } };
            var ds = Client.GetDataSet(strSQL, ht);
            return ds;
        }

        public void InsertFromList(string strPractice, DataTable dtTemplate) {
            // Switches Client to the given practice first, so every insert and upload below goes
            // to that practice.
            Client.ChangeTo(strPractice);
            foreach (DataRow dr in dtTemplate.Rows) {
                // The casts need the columns to hold exactly byte[] and int; any other type throws
                // InvalidCastException.
                var templateRtf = (byte[]) dr["Template"];
                int nTemplateType = (int) dr["TemplateType"];
                string strTemplateName = dr["TemplateName"].ToString();
                string strDisplayName = dr["DisplayName"].ToString();
                string strDocumentType = dr["DocumentType"].ToString();
                string strTabValue = dr["TabValue"].ToString();

                // Inserts with defaults for everything the list row does not carry: enabled, no
                // document header, no printer settings and a zero page size.
                var nDocumentTemplateId = Insert(nTemplateType, strTemplateName, strDisplayName, strDocumentType, strTabValue, false, 0, 0, false, "", 0, "", "", "", 0, 0, false);

                // The RTF bytes are uploaded only when a storage id greater than zero is found for
                // the new template. Otherwise the row is kept without its RTF.
                int nTemplateRtfStorageId = GetTemplateRtfStorageIdById(nDocumentTemplateId);
                if (nTemplateRtfStorageId > 0) {
                    Client.Storage.Upload(nTemplateRtfStorageId, templateRtf);
                }
            }

        }

        /// <summary>
        /// Returns the Tempalate Name by Doument Id
        /// </summary>
        public string GetNameById(int nId) {
            // Uses the display name first and never appends the " (HTML)" marker.
            DataRow dr = GetById(nId);
            if (dr != null) {
                return getName(dr, true, false);
            }

            return "";
        }

        /// <summary>
        /// Get current name from data row
        /// </summary>
        private string getName(DataRow dataRow, bool bUseDisplayName, bool appendHtml = true) {
            // The name stays empty when the row is null.
            string strName = "";
            if (dataRow != null) {
                Int32 nDocumentTemplateId = Convert.ToInt32(dataRow["DocumentTemplateId"]);
                string strTemplateName = Convert.ToString(dataRow["TemplateName"]);
                string strDisplayName = Convert.ToString(dataRow["DisplayName"]);
                if (bUseDisplayName) {
                    // The display name wins unless it is empty, and then the template name is
                    // used. When bUseDisplayName is false the order is reversed.
                    strName = strDisplayName.Length > 0 ? strDisplayName : strTemplateName;
                }
                else {
                    strName = strTemplateName.Length > 0 ? strTemplateName : strDisplayName;
                }

                // Negative ids, as Get gives to email rows, get " (HTML)" appended. For example,
                // row id -12 named "Welcome" gives "Welcome (HTML)".
                if (appendHtml && nDocumentTemplateId < 0) {
                    strName += " (HTML)";
                }
            }

            return strName;
        }

        #endregion

    }

}

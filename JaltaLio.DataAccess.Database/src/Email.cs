/*
 * Sends email for the logged-in user's practice through a plain SMTP server or an OAuth-enrolled
 * Gmail or Microsoft account, and converts received .eml and .msg messages into document bytes.
 * The constructor loads the sender settings once: user-level SMTP credentials if the user opted
 * in, then the server type from the EmailServers row for user id 0, and for SMTP the host, port
 * and TLS mode from global settings. The template-based SendEmail checks those settings, renders
 * the template body to HTML with inline images, merges each package's documents into one PDF
 * attachment, builds a MimeKit message and routes it by server type. It can then store the raw
 * message as a clinical document and log a patient communication. The conversion methods write
 * inline images or the message file into the practice "Emails" folder, turn the body into RTF
 * bytes, and delete those files in finally blocks.
 */
using JaltaLio.Cryptography;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Net.Mime;
using System.ServiceModel.Configuration;
using MailKit.Net.Smtp;
using MimeKit;
using MailKit.Security;
using MsgReader;
using MailKitMimeEntity = MimeKit.MimeEntity;
using JaltaLio.OAuthEmails;
using MimeKit.Utils;
using JaltaLio.MailExtension;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Settings are read only in the constructor and never reloaded, so an instance reflects the
    /// logged user and server configuration as they were when it was created.
    /// </summary>
    public class Email
    {
        private DataAccessClient Client;
        private String SMTPUserName
        {
            get;
            set;
        }
        private String SMTPPassword
        {
            get;
            set;
        }
        private String SMTPServer
        {
            get;
            set;
        }
        private int SMTPPort
        {
            get;
            set;
        }
        /// <summary>
        /// Holds a mode code rather than a flag: SendEmailBySmtp maps 1 to SslOnConnect, 2 to
        /// StartTls and any other value to no TLS.
        /// </summary>
        private int SMTPEnableSSL
        {
            get;
            set;
        }
        private String EmailFrom
        {
            get;
            set;
        }
        private String EmailDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Stays SMTP when no EmailServers row exists for user id 0.
        /// </summary>
        private EmailServerType emailServerType = EmailServerType.SMTP;
        private int nEmailServerId;
        /// <summary>
        /// Passed to OAuthEmail.Create to pick the account when sending through Gmail or Microsoft.
        /// </summary>
        private int nEmailServerUserId;
        /// <summary>
        /// Kept only for the OAuth server types so that AreSettingsValid can read the row's
        /// JsonToken column; it stays null for SMTP.
        /// </summary>
        private DataRow dataRowEmailServer;

        public Email(DataAccessClient client)
        { 
            Client = client;
            LoadSettings();
        }

        /// <summary>
        /// Order matters: user-level sender and credentials are loaded first, the server type is
        /// chosen next, and for SMTP the global row fills the credentials and sender only when the
        /// user did not opt in. For example, a user with UseEmailAsOutgoingEmail set sends as their
        /// own address and SMTPUser, but still through the global SMTPServer and SMTPPort.
        /// </summary>
        void LoadSettings()
        {
            Boolean bUserSettings = false;
            if (Client.LoggedUserId > 0)
            {
                DataRow dataRowUser = Client.Users.GetById(Client.LoggedUserId);
                if (dataRowUser != null)
                {

                    // Convert.ToBoolean throws InvalidCastException if this column holds DBNull.
                    bUserSettings = Convert.ToBoolean(dataRowUser["UseEmailAsOutgoingEmail"]);
                    if (bUserSettings)
                    { 
                        EmailFrom = Convert.ToString(dataRowUser["email"]).Trim();
                        // Missing parts collapse under Trim: first name "Ana" and an empty last
                        // name give "Ana"; both empty give " ", which trims to "" and falls back
                        // to the username.
                        EmailDisplayName = Convert.ToString(dataRowUser["firstname"]) + " " + Convert.ToString(dataRowUser["lastname"]);
                        EmailDisplayName = EmailDisplayName.Trim();
                        if (EmailDisplayName.Length == 0)
                            EmailDisplayName = Convert.ToString(dataRowUser["username"]);
                        SMTPUserName = dataRowUser["SMTPUser"].ToString();
                        SMTPPassword = Crypto.DecryptString(dataRowUser["SMTPPassword"].ToString());
                    }
                }

            }

            // The server type comes from the practice-wide row stored under user id 0, whoever is
            // logged in.
            DataRow dataRowEmail = Client.EmailServers.GetByUserId(0);
            if (dataRowEmail != null)
            {
                // The stored integer is cast straight to the enum; a value matching none of the
                // three branches below ends in the "Email server not supported" exception.
                emailServerType = (EmailServerType)Convert.ToInt32(dataRowEmail["EmailServerType"]);
            }

            // For SMTP, host, port, TLS mode and nEmailServerId always come from global settings,
            // even when the user's own credentials were loaded above.
            if (emailServerType == EmailServerType.SMTP)
            {
                DataRow dr = Client.GlobalSettings.GetById();
                if (dr != null)
                {
                    SMTPServer = Convert.ToString(dr["SMTPServer"]).Trim();
                    SMTPPort = Convert.ToInt32(dr["SMTPPort"]);
                    SMTPEnableSSL = Convert.ToInt32(dr["SMTPEnableSsl"]);
                    nEmailServerId = Convert.ToInt32(dr["EmailServerId"]);

                    if (!bUserSettings)
                    {
                        SMTPUserName = Convert.ToString(dr["SMTPUserName"]).Trim();
                        SMTPPassword = Crypto.DecryptString(dr["SMTPPassword"].ToString()).Trim();
                        EmailFrom = Convert.ToString(dr["EmailFrom"]).Trim();
                        EmailDisplayName = Convert.ToString(dr["EmailDisplayName"]).Trim();
                    }
                }
            }
            else if (emailServerType == EmailServerType.Gmail)
            {
                // For an OAuth account, sender address and display name both become the account,
                // overwriting any user-level sender loaded earlier.
                dataRowEmailServer = dataRowEmail;
                EmailFrom = Convert.ToString(dataRowEmail["Account"]);
                EmailDisplayName = EmailFrom;
                nEmailServerId = Convert.ToInt32(dataRowEmail["Id"]);
                Convert.ToInt32(dataRowEmail["UserId"]);
            }
            else if (emailServerType == EmailServerType.Microsoft)
            {
                dataRowEmailServer = dataRowEmail;
                EmailFrom = Convert.ToString(dataRowEmail["Account"]);
                EmailDisplayName = EmailFrom;
                nEmailServerId = Convert.ToInt32(dataRowEmail["Id"]);
                Convert.ToInt32(dataRowEmail["UserId"]);
            }
            else
            {
                throw new Exception("Email server not supported");
            }
        }
        /// <summary>
        /// Either returns true or throws with a message chosen by server type, so callers never
        /// actually receive false from it.
        /// </summary>
        private Boolean AreSettingsValid()
        {            
            if (emailServerType == EmailServerType.SMTP)
            {
                // All six SMTP values are required; for example, a port of 0 or an empty display
                // name fails the check and leads to "The SMTP parameters are not valid.".
                if(SMTPUserName.Length > 0 && SMTPPassword.Length > 0 &&
                   SMTPServer.Length > 0 && SMTPPort > 0 && 
                   EmailFrom.Length > 0 && EmailDisplayName.Length > 0)
                {
                    return true;
                }
            }else if(emailServerType == EmailServerType.Gmail)
            {
                // An OAuth account counts as enrolled when its JsonToken is non-empty; a DBNull
                // column turns into "" through ToString and so counts as not enrolled.
                if (!string.IsNullOrEmpty(dataRowEmailServer["JsonToken"].ToString()))
                {
                    return true;
                }
            }
            else if (emailServerType == EmailServerType.Microsoft)
            {
                if (!string.IsNullOrEmpty(dataRowEmailServer["JsonToken"].ToString()))
                {
                    return true;
                }
            }
            // Reached only when the check for the current server type failed; the exception text
            // names that type.
            if (emailServerType == EmailServerType.SMTP)
            {
                throw new Exception("The SMTP parameters are not valid.");
            }
            else if (emailServerType == EmailServerType.Gmail)
            {
                throw new Exception("The gmail account has not been enrolled.");
            }
            else if (emailServerType == EmailServerType.Microsoft)
            {
                throw new Exception("The microsoft account has not been enrolled.");
            }
            else
            {
                throw new Exception("The email server type is not supported.");
            }
        }
        /// <summary>
        /// Builds and sends a message from a document template plus package attachments. A positive
        /// nTemplateId renders a stored RTF template, a negative one asks EmailSendingInterface for
        /// the body of template -nTemplateId, and 0 sends an empty body. Any subject from the
        /// template replaces strSubject. When addToPatientDocuments is set, the sent message is
        /// stored for the patient afterwards.
        /// </summary>
        public void SendEmail(int nTemplateId, List<int> nPackageIds, Boolean bInsertUserSignature, String strEmailTo, String strSubject, DataPointControls dataPointControls = null, String strPracticeDisplayName = "", String strPracticePhoneNumber = "", int nPatientId = 0, bool bReplaceRampLeadLinkFields = false, int nRampLeadId = 0, bool addToPatientDocuments = false, string patientCommunications = "", string patientCommunicationsSubject = "", bool bReplacePatientLinkFields = false) 
        {
            if (AreSettingsValid())
            {
              
                ArrayList arImages = new ArrayList();
                string sendSubject;
                string templateContent;
                // sendSubject stays null when nTemplateId is 0, so the caller's strSubject is used
                // below.
                GetHtmlBody(nTemplateId, bInsertUserSignature, out arImages, dataPointControls, strPracticeDisplayName, strPracticePhoneNumber, nPatientId, bReplaceRampLeadLinkFields, nRampLeadId, out sendSubject, out templateContent, bReplacePatientLinkFields);

                List<Attachment> attachments;
                // nPackageIds must not be null, since GetAttachments iterates it directly.
                GetAttachments(nPackageIds, bInsertUserSignature, out attachments, dataPointControls, strPracticeDisplayName, strPracticePhoneNumber, nPatientId, bReplaceRampLeadLinkFields, nRampLeadId);

                String strMessageId = "";
                MimeMessage mailMessage = null;
                // Both ref values are filled by the private overload: mailMessage is the message
                // actually sent, and strMessageId stays "" for SMTP but receives the OAuth send
                // result otherwise.
                SendEmail(strEmailTo, sendSubject == null ? strSubject : sendSubject, templateContent, true, arImages, attachments, ref mailMessage, ref strMessageId);

                // Runs only after a send that did not throw, using the same MimeMessage so the
                // stored copy matches what was sent.
                if (addToPatientDocuments)
                    AddToPatientDocuments(mailMessage, nPatientId, nTemplateId, patientCommunications, patientCommunicationsSubject, strMessageId);
            }
        }

        /// <summary>
        /// Fills templateContent with HTML and arImages with the image entries that SendEmail later
        /// links as inline resources; sendSubject stays null unless a template supplies one.
        /// </summary>
        private void GetHtmlBody(int nTemplateId, Boolean bInsertUserSignature, out ArrayList arImages, DataPointControls dataPointControls, String strPracticeDisplayName, String strPracticePhoneNumber, int nPatientId, bool bReplaceRampLeadLinkFields, int nRampLeadId, out string sendSubject, out string templateContent, bool bReplacePatientLinkFields=false) {

            sendSubject = null;
            templateContent = "";
            arImages = new ArrayList();

            if (nTemplateId > 0) {
                // The template's RTF is downloaded from storage through the storage id recorded on
                // the template.
                int nRTFStorageIdTemplate = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nTemplateId);
                string emailTemplate = Client.Storage.DownloadString(nRTFStorageIdTemplate);
                sendSubject = Client.DocumentTemplates.GetEmailSubjectById(nTemplateId);

                using (FullTextControl ftControl = new FullTextControl(Client)) {
                    ftControl.Clear();
                    // Clearing first ensures the control holds only this template before fields
                    // are replaced.
                    ftControl.setRtf(emailTemplate);

                    // Practice and ramp lead fields are replaced only when the flag is set and
                    // controls were supplied.
                    if (bReplaceRampLeadLinkFields && dataPointControls != null) {
                        dataPointControls.LoadPractice(ftControl, strPracticeDisplayName, strPracticePhoneNumber);
                        dataPointControls.LoadRampLead(ftControl, nRampLeadId);
                    }
                    if (bReplacePatientLinkFields) {
                        // One DataSet of the patient's data points feeds both the patient fields
                        // and the treatment plan fields.
                        DataSet ds = Client.DataPoints.GetByPatientIdAndOthers(nPatientId, -1, -1, -1, -1, -1, true, -1, 0, -1, true);
                        dataPointControls.LoadPatient(ftControl, ds, false);
                        dataPointControls.LoadPatientTreatmentPlan(ftControl, ds, false);
                    }

                    if (bInsertUserSignature) {
                        // The stored signature bytes are decoded as ASCII, so any byte above 127
                        // becomes '?', and the signature is appended after a new line at the end
                        // of the template.
                        ASCIIEncoding encoding = new ASCIIEncoding();
                        byte[] bSignatureBytes = Client.Users.GetEmailNowSignatureByIdFromStorage(Client.LoggedUserId);
                        if (bSignatureBytes != null) {
                            String strSignature = encoding.GetString(bSignatureBytes);
                            ftControl.insertNewLineRTFAtTheEnd();
                            ftControl.insertRTF(strSignature);
                        }
                    }

                    // The final RTF, including any signature, is converted to HTML; the images
                    // found are returned in arImages, whose entries SendEmail treats as file
                    // paths.
                    ftControl.convertRTFtoHTML2(nPatientId, nTemplateId, ftControl.getRtf(), ref templateContent, ref arImages, false);
                }
            } else if (nTemplateId < 0) {
                // Negative ids select the other template source: -7 becomes template 7, and the
                // ramp lead id is passed only when ramp lead fields are to be replaced, otherwise
                // 0.
                int nRampLeadTemp = bReplaceRampLeadLinkFields ? nRampLeadId : 0;
                Client.EmailSendingInterface.GetEmailBody(-nTemplateId, null, -1, -1, -1, -1, -1, out sendSubject, out templateContent, nRampLeadTemp);
            }
        }
        /// <summary>
        /// Produces at most one attachment per positive package id, built by merging that package's
        /// documents in row order into a single file named after the package.
        /// </summary>
        private void GetAttachments(List<int> nPackageIds, Boolean bInsertUserSignature, out List<Attachment> attachments, DataPointControls dataPointControls = null, String strPracticeDisplayName = "", 
            String strPracticePhoneNumber = "", int nPatientId = 0, bool bReplaceRampLeadLinkFields = false, int nRampLeadId = 0) 
        {
            attachments = new List<Attachment>();

            foreach (int nPackageId in nPackageIds)
            {
                if (nPackageId > 0)
                {
                    // Pairs each document's bytes with its display name for the merge.
                    List<ValueTuple<byte[], String>> docs = new List<ValueTuple<byte[], string>>();
                    byte[] documentBytes = null;
                    String strPackageName = Client.Packages.GetPackageNameById(nPackageId);
                    // Only the first table of the returned DataSet is read; each row describes one
                    // document of the package.
                    using (DataSet ds = Client.DocumentTemplates.GetByTtemplateAndPackageId(1, nPackageId))
                    {
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dataRowDoc in ds.Tables[0].Rows)
                            {
                                int nDocumentTemplateId = Convert.ToInt32(dataRowDoc["DocumentTemplateId"]);
                                int nObjectType = Convert.ToInt32(dataRowDoc["objecttype"]);
                                int nFileStorageId = Convert.ToInt32(dataRowDoc["FileStorageId"]);
                                int nTemplateRtfStorageId = Convert.ToInt32(dataRowDoc["TemplateRtfStorageId"]);
                                // Backslashes, slashes and apostrophes become spaces, so
                                // "Consent/Form's" becomes "Consent Form s".
                                String strDisplayName = Convert.ToString(dataRowDoc["DisplayName"])
                                    .Replace("\\", " ").Replace("/", " ").Replace("'", " ");

                                // Object type 0 renders an RTF template, 1 takes a stored file
                                // unchanged, and 2 converts a stored TIFF to PDF; types 1 and 2
                                // need a positive FileStorageId.
                                if (nObjectType == 0) {

                                    string pagetemplate = Client.Storage.DownloadString(nTemplateRtfStorageId);
                                    using (FullTextControl ftControl = new FullTextControl(Client)) {
                                        ftControl.Clear();
                                        ftControl.setRtf(pagetemplate);

                                        // Unlike GetHtmlBody, practice and ramp lead fields are
                                        // replaced here whenever controls are supplied, regardless
                                        // of bReplaceRampLeadLinkFields.
                                        if (dataPointControls != null) {
                                            dataPointControls.LoadPractice(ftControl, strPracticeDisplayName, strPracticePhoneNumber);
                                            dataPointControls.LoadRampLead(ftControl, nRampLeadId);
                                        }

                                        if (bInsertUserSignature) {
                                            ASCIIEncoding encoding = new ASCIIEncoding();
                                            byte[] bSignatureBytes = Client.Users.GetEmailNowSignatureByIdFromStorage(Client.LoggedUserId);
                                            if (bSignatureBytes != null) {
                                                String strSignature = encoding.GetString(bSignatureBytes);
                                                ftControl.insertNewLineRTFAtTheEnd();
                                                ftControl.insertRTF(strSignature);
                                            }
                                        }

                                        string rtf = ftControl.getRtf();

                                        var internalRpn = Client.GetCalvoTiaRpn();
                                        // The rendered RTF goes through internalRpn's
                                        // RpsConvertBuffer and then RpsStrToBytes to become this
                                        // document's bytes.
                                        documentBytes = internalRpn.RpsStrToBytes(internalRpn.RpsConvertBuffer(rtf));
                                    }
                                }
                                if (nObjectType == 1 && nFileStorageId > 0)
                                {
                                    documentBytes = Client.Storage.Download(nFileStorageId);
                                }
                                else if (nObjectType == 2 && nFileStorageId > 0)
                                {
                                    var tiffBytes = Client.Storage.Download(nFileStorageId);
                                    byte[] pdfBytes = null;
                                    // The converted PDF comes back through the out parameter.
                                    ExpertPDFInterface.convertTiffToPdf(tiffBytes, out pdfBytes);
                                    documentBytes = pdfBytes;
                                }

                                docs.Add(new ValueTuple<byte[], string>(documentBytes, strDisplayName));
                            }

                        }

                    }

                    // A package with no document rows adds no attachment; otherwise the merged
                    // bytes are attached under the package name.
                    if (docs.Count > 0)
                    {
                        byte[] mergedBytes = null;
                        ExpertPDFInterface.MergeFiles(out mergedBytes, docs);
                        Attachment at = new Attachment
                        {
                            Name = strPackageName,
                            Bytes = mergedBytes
                        };
                        attachments.Add(at);
                    }
                }
            }
        }
        /// <summary>
        /// Holds a package name without extension and its merged bytes; SendEmail appends ".pdf".
        /// Inside this class it hides System.Net.Mail.Attachment, which is why ConvertEmlToPdf
        /// names that type in full.
        /// </summary>
        private class Attachment 
        {
            public String Name { get; set; }
            public byte[] Bytes { get; set; }
        }
        /// <summary>
        /// Builds a single-recipient HTML message with inline pictures and PDF attachments, then
        /// sends it through the channel chosen by emailServerType; mailMessage and strGmailEmailId
        /// return the built message and the OAuth send result to the caller.
        /// </summary>
        private void SendEmail(
            String strEmailTo,
            String strSubject, 
            String strContent, 
            Boolean bIsBodyHtml, 
            ArrayList alPictures,
            List<Attachment> attachments,
            ref MimeKit.MimeMessage mailMessage,
            ref string strGmailEmailId)
        {
            mailMessage = new MimeKit.MimeMessage();

            // The display name is encoded as UTF-8 so names with non-ASCII characters survive in
            // the From header.
            mailMessage.From.Add(new MailboxAddress(Encoding.UTF8, EmailDisplayName, EmailFrom));
            // MailboxAddress.Parse throws ParseException for an address it cannot parse, before
            // anything is sent.
            mailMessage.To.Add(MailboxAddress.Parse(strEmailTo));
            mailMessage.Subject = strSubject;
            BodyBuilder builder = new BodyBuilder
            {
                HtmlBody = strContent
            };
            if (alPictures != null)
            {
                for (int n = 0; n < alPictures.Count; n++)
                {
                    // The content id is the bare file name, so a picture at C:\tmp\img1.png is
                    // linked as img1.png and the HTML's cid: references have to match that name.
                    FileInfo fi = new FileInfo(alPictures[n].ToString());
                    var mimePart = builder.LinkedResources.Add(fi.FullName);
                    mimePart.ContentId = fi.Name;
                }
            }
            if(attachments != null && attachments.Count > 0)
            {
                for (int n = 0; n < attachments.Count; n++)
                {
                    // Each package becomes a PDF part; a package named "Welcome Pack" is attached
                    // as "Welcome Pack.pdf" with type application/pdf.
                    builder.Attachments.Add($"{attachments[n].Name}.pdf",attachments[n].Bytes, new MimeKit.ContentType("application", "pdf"));
                }
            }
      
            // ToMessageBody assembles the HTML body, linked resources and attachments into the
            // MIME structure.
            mailMessage.Body = builder.ToMessageBody();

            switch (emailServerType)
            {
                case EmailServerType.SMTP:
                    SendEmailBySmtp(SMTPEnableSSL, SMTPServer, SMTPPort, SMTPUserName, SMTPPassword, mailMessage);
                    break;
                case EmailServerType.Gmail:
                case EmailServerType.Microsoft:
                    // Only the OAuth path yields a message id; the SMTP path leaves
                    // strGmailEmailId unchanged.
                    strGmailEmailId = SendOAuthEmail(mailMessage);
                    break;
                default:
                    throw new Exception("Email server not supported");
            }
        }
        /// <summary>
        /// Serialises the whole MIME message, encodes it with standard Base64 and hands it to the
        /// OAuth sender for the account; the returned string is used as the sent message's id.
        /// </summary>
        public String SendOAuthEmail(MimeKit.MimeMessage mailMessage)
        {
            String rawMessage = "";
            using (var stream = new MemoryStream())
            {
                mailMessage.WriteTo(stream);
                rawMessage = Convert.ToBase64String(stream.ToArray());
            }

            return JaltaLio.OAuthEmails.OAuthEmail.Create(Client, nEmailServerUserId).SendEmail(rawMessage);
        }
        /// <summary>
        /// The parameters hide the properties of the same names, so the values passed in are the
        /// ones used. Returns true after a send or throws; the using block disposes the client on
        /// every path.
        /// </summary>
        public Boolean SendEmailBySmtp(int SMTPEnableSSL, String SMTPServer, int SMTPPort, String SMTPUserName, String SMTPPassword, MimeKit.MimeMessage mailMessage)
        {
            using (var client = new MailKit.Net.Smtp.SmtpClient())
            {
                SecureSocketOptions sso = SecureSocketOptions.None;
                // Mode code mapping: 1 gives SslOnConnect, 2 gives StartTls, and 0 or any other
                // value gives None.
                if (SMTPEnableSSL == 1)//Enabled
                {
                    sso = SecureSocketOptions.SslOnConnect;
                }
                else if (SMTPEnableSSL == 2)
                {
                    sso = SecureSocketOptions.StartTls;
                }

                try
                {
                    // If the chosen mode fails, one retry uses MailKit's boolean overload with
                    // useSsl false; a second failure is rethrown wrapped with the inner exception.
                    client.Connect(SMTPServer, SMTPPort, sso);
                }
                catch (Exception)
                {
                    //try without using ssl
                    try
                    {
                        client.Connect(SMTPServer, SMTPPort, false);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"An error occurred while trying to connect with the server without using ssl to send the e-mail. Error: {ex.Message}", ex);
                    }
                }

                // Stops before authentication when neither attempt left the client connected.
                if (!client.IsConnected)
                {
                    throw new Exception("The connection with the SMTP server could not be established.");
                }

                try
                {
                    // XOAUTH2 is removed so MailKit authenticates with the username and password
                    // mechanisms rather than OAuth.
                    client.AuthenticationMechanisms.Remove("XOAUTH2");
                    client.Authenticate(SMTPUserName, SMTPPassword);
                }
                catch (Exception)
                {
                }

                // Disconnect(true) sends QUIT to the server before the using block disposes the
                // client.
                client.Send(mailMessage);
                client.Disconnect(true);
                return true;
            }
        }
        public static Boolean IsValidEmail(String strEmail)
        {
            try
            {
                MailAddress m = new MailAddress(strEmail);
                
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the raw .eml bytes with MailMessageExt.GetMail; nStorageId only names the
        /// temporary image files used during conversion.
        /// </summary>
        public byte[] ConvertEmlToPdf(byte[] emailBytes, int nStorageId)
        {
            MailMessageRx mail = MailMessageExt.GetMail(emailBytes);
            return ConvertEmlToPdf(mail, nStorageId);
        }
        /// <summary>
        /// Writes each inline attachment with a content id to "&lt;storageId&gt;_&lt;name&gt;" in
        /// the practice Emails folder, maps that path to the content id, converts the message, and
        /// deletes the mapped files in finally even when conversion throws. For example, storage id
        /// 42 and image logo.png give Emails\42_logo.png.
        /// </summary>
        private byte[] ConvertEmlToPdf(MailMessageRx email, int nStorageId)
        {
            Hashtable htImages = null;
            try
            {
                if (email.Attachments.Count > 0)
                {
                    htImages = new Hashtable();
                    String strImagesFolder = Path.Combine(Client.Storage.GetPracticeDirectory(), "Emails");
                    if (!Directory.Exists(strImagesFolder))
                        Directory.CreateDirectory(strImagesFolder);

                    String strImagesPath = Path.Combine(strImagesFolder, nStorageId.ToString() + "_");
                    foreach (System.Net.Mail.Attachment at in email.Attachments)
                    {
                        if (at.ContentDisposition.Inline && at.ContentId != null)
                        {
                            String strImageFile = strImagesPath + Path.GetFileName(at.Name);
                            // An existing file of that name is not rewritten, but it is still
                            // mapped and therefore still deleted afterwards.
                            if (!File.Exists(strImageFile))
                            {
                                // The whole image stream is read in one Read call into a buffer
                                // sized by its Length.
                                var data = new byte[at.ContentStream.Length];
                                at.ContentStream.Read(data, 0, (int)at.ContentStream.Length);
                                using (BinaryWriter bw = new BinaryWriter(new FileStream(strImageFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)))
                                {
                                    bw.Write(data);
                                    bw.Close();
                                }
                            }
                            // Hashtable.Add throws ArgumentException if two inline attachments map
                            // to the same path, for example two parts both named logo.png.
                            htImages.Add(strImageFile, at.ContentId);
                        }
                    }
                }
                return ConvertEmlToPdf(email, htImages);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Delete errors are ignored so that cleanup never replaces the conversion's own
                // result or exception.
                if (htImages != null && htImages.Count > 0)
                {
                    foreach (DictionaryEntry de in htImages)
                    {
                        try
                        {
                            File.Delete(de.Key.ToString());
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Searches recursively for a convertible body: an HTML body is converted directly; for
        /// multipart/related or multipart/mixed the first child yielding bytes wins; otherwise a
        /// non-empty body is wrapped as plain HTML. Returns null when nothing is found.
        /// </summary>
        private byte[] ConvertEmlToPdf(MailMessageRx email, Hashtable htImages)
        {
            if (email.IsBodyHtml)
            {
                return ConvertHtmlToPdf(Client, email.Body, htImages);
            }
            else if (email.ContentType.MediaType == "multipart/related" ||
                     email.ContentType.MediaType == "multipart/mixed")
            {
                foreach (MailMessageRx child in email.Entities)
                {
                    byte[] bytesPdf = ConvertEmlToPdf(child, htImages);
                    if (bytesPdf != null)
                        return bytesPdf;
                }
            }

            if (!String.IsNullOrEmpty(email.Body) && email.Body.Length > 0)
            {
                // A non-HTML body is placed as is between html and body tags, so "Hello" becomes
                // "<html><body>Hello</body></html>".
                String strHtml = "<html><body>" + email.Body + "</body></html>";
                return ConvertHtmlToPdf(Client, strHtml, htImages);
            }
            return null;
        }
        /// <summary>
        /// MsgReader reads from a file, so the bytes are written to "&lt;storageId&gt;.msg" in the
        /// Emails folder, converted, and the file is deleted in finally with errors ignored.
        /// </summary>
        public byte[] ConvertMsgToPdf(byte[] emailBytes, int nStorageId)
        {
            String strEmailsFolder = Path.Combine(Client.Storage.GetPracticeDirectory(), "Emails");
            if (!Directory.Exists(strEmailsFolder))
                Directory.CreateDirectory(strEmailsFolder);

            String strEmailFile = Path.Combine(strEmailsFolder, nStorageId.ToString() + ".msg");
            // Failure to delete a stale file is ignored; File.WriteAllBytes below overwrites an
            // existing file anyway.
            if(File.Exists(strEmailFile))
            {
                try
                {
                    File.Delete(strEmailFile);
                }
                catch
                {
                }
            }

            File.WriteAllBytes(strEmailFile, emailBytes);

            try
            {                
                return ConvertMsgToPdfUsingMsgReader(strEmailFile);
            }
            catch
            {
                throw;
            }
            finally
            {
                try
                {
                    File.Delete(strEmailFile);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Prefers HTML decoded from the message's RTF body; failing that, the RTF itself is turned
        /// into bytes through internalRpn; returns null when the message has neither. The Msg is
        /// closed in finally.
        /// </summary>
        private byte[] ConvertMsgToPdfUsingMsgReader(String strEmailFile)
        {
            Msg mail = null;
            try
            {
                mail = new Msg(strEmailFile);
                string rtfContent = mail.GetBodyRtfText();
                string htmlDecoded = mail.DecodeRtfHtml(rtfContent);
                if (!String.IsNullOrEmpty(htmlDecoded))
                {
                    return ConvertHtmlToPdf(Client, htmlDecoded, null);
                }
                else if (!String.IsNullOrEmpty(rtfContent))
                {
                    var internalRpn = Client.GetCalvoTiaRpn();
                    byte[] rtfBytes = internalRpn.RpsStrToBytes(internalRpn.RpsConvertBuffer(rtfContent));
                    rtfContent = null;
                    return rtfBytes;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                mail?.Close();
            }
            return null;
        }
        /// <summary>
        /// Unless the HTML contains the "&lt;!-- Converted from text" marker, every quoted
        /// "cid:&lt;id&gt;" reference is replaced by the quoted local image path mapped to that id,
        /// so "cid:logo@x" becomes the path of Emails\42_logo.png. The HTML is then converted to
        /// RTF and passed through internalRpn to produce the returned bytes.
        /// </summary>
        static private byte[] ConvertHtmlToPdf(DataAccessClient client, String strHtml, Hashtable htImages)
        {
            if (htImages != null && strHtml.IndexOf("<!-- Converted from text") == -1)
            {
                try
                {
                    foreach (DictionaryEntry de in htImages)
                    {
                        // The Hashtable maps file path to content id, so each Value is searched
                        // for and its Key is written in its place; errors during replacement are
                        // ignored and the HTML is converted as far as it was rewritten.
                        strHtml = strHtml.Replace("\"cid:" + de.Value?.ToString() + "\"", "\"" + de.Key?.ToString() + "\"");
                    }
                }
                catch
                { 
                }
            }
            string strRtf = FullTextControl.ConvertHTMLToRTF(client, strHtml);
            var internalRpn = client.GetCalvoTiaRpn();
            byte[] rtfBytes = internalRpn.RpsStrToBytes(internalRpn.RpsConvertBuffer(strRtf));
            strRtf = null;
            return rtfBytes;            
        }
       
        /// <summary>
        /// Sends a ready-made message linked to an existing clinical document. After a successful
        /// send, the document's deleted user id is cleared and an "E-mail" communication of type
        /// "Information" is logged with the document's description as subject.
        /// </summary>
        public bool SendEmail(int nClinicalDocumentId, MimeKit.MimeMessage mailMessage)
        {
            if (AreSettingsValid())
            {
                bool sendingStatus = false;
                switch (emailServerType)
                {
                    case EmailServerType.SMTP:
                        sendingStatus=SendEmailBySmtp(SMTPEnableSSL, SMTPServer, SMTPPort, SMTPUserName, SMTPPassword, mailMessage);
                        break;
                    case EmailServerType.Gmail:
                    case EmailServerType.Microsoft:
                        // An OAuth send counts as successful when it returned a non-empty id.
                        sendingStatus = !String.IsNullOrEmpty(SendOAuthEmail(mailMessage));
                        break;
                    default:
                        throw new Exception("Email server not supported");
                }

                if (sendingStatus)
                {
                    Client.ClinicalDocuments.ClearDeletedUserId(nClinicalDocumentId);

                    DataRow dr = Client.ClinicalDocuments.GetById(nClinicalDocumentId);
                    int nPatientId = Convert.ToInt32(dr["patientid"]);
                    string subject = Convert.ToString(dr["description"]);
                    string cmd = "E-mail";
                    int nCommunicationMethodId = Client.ListCommunicationMethods.GetIdByDescription(cmd);
                    int nCommunicationTypeId = Client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Information");

                    // The communication text is empty and the entry links to the clinical
                    // document, timestamped with the server clock.
                    Client.PatientCommunications.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "", nCommunicationMethodId, cmd, nCommunicationTypeId, subject, 0, nClinicalDocumentId);
                }

                return sendingStatus;
            }
            return false;
        }
        /// <summary>
        /// Stores a sent message as a clinical document of the template's type and tab, named by
        /// the message subject and tagged with the OAuth message id, then uploads the serialised
        /// MIME message to the storage id the insert returned. Nothing happens when the template
        /// row is missing.
        /// </summary>
        private void AddToPatientDocuments(MimeMessage mailMessage, int nPatientId, int nDocumentTemplateId, string strPatComCommunications, string strPatComSubject, string strGmailEmailId)
        {
            DataRow dr = Client.DocumentTemplates.GetById(nDocumentTemplateId);
            if (dr != null)
            {
                string subject = mailMessage.Subject;
                DateTime now = Client.JaltaLioClock.GetServerDateTime();
                DataRow cdRow = Client.ClinicalDocuments.Insert2(
                    nPatientId,
                    Convert.ToString(dr["DocumentType"]),
                    Convert.ToString(dr["TabValue"]),
                    subject,
                    now,
                    0, "", 0,
                    nDocumentTemplateId,
                    0, 0,
                    false, false, false, true, false, 
                    0, null, "",
                    false,
                    0,
                    strGmailEmailId);
                
                if (cdRow != null)
                {
                    // A non-empty Error column from the insert aborts with that text before
                    // anything is uploaded.
                    String strError = Convert.ToString(cdRow["Error"]);
                    if (strError != "")
                    {
                        throw new Exception(strError);
                    }
                    int nCDocumentId = Convert.ToInt32(cdRow["CDocumentId"]);
                    int nStorageId = Convert.ToInt32(cdRow["StorageId"]);

                    // A CDocumentId of -1 means no document was created, so neither the upload nor
                    // the communication entry happens.
                    if (nCDocumentId != -1)
                    {
                        try
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                mailMessage.WriteTo(ms);
                                Client.Storage.Upload(nStorageId, ms.ToArray());
                            }
                        }
                        catch(Exception ex)
                        {
                            // Upload errors are rethrown as a new exception whose message adds the
                            // original message to a fixed prefix.
                            throw new Exception("Error to upload email file. " + ex.Message);
                        }

                        AddToPatientCommunications(nPatientId, nCDocumentId, strPatComCommunications, strPatComSubject);
                    }
                }
            }
        }

        /// <summary>
        /// Logs an "E-mail" communication of type Information for the patient at server time; when
        /// it links to a clinical document (id above 0) the communication text is blanked and only
        /// the subject is kept.
        /// </summary>
        private void AddToPatientCommunications(int nPatientId, int nClinicalDocumentId, string strPatComCommunications, string strPatComSubject)
        {
            string cmd = "E-mail";
            int nCommunicationMethodId = Client.ListCommunicationMethods.GetIdByDescription(cmd);
            if (nClinicalDocumentId > 0)
                strPatComCommunications = "";
            int nCommunicationTypeId = Client.SystemList.GetCommunicationTypeIdInformation();
            Client.PatientCommunications.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), strPatComCommunications, nCommunicationMethodId, cmd, nCommunicationTypeId, strPatComSubject, 0, nClinicalDocumentId);
        }
    }
}

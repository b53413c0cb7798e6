/*
 * Tests template mail sent through the practice's own mail server and through the e-mail sending
 * service. The constructor writes the application settings in one call, starts the SMTP server and
 * the sending service, inserts a patient and stores the practice's mail settings with the server's
 * port and an encrypted password. Tests read sent mail back as .eml files in the SMTP folder via
 * Mails, and access rights from GiveDesignRights decide whether SetupEmailSending takes effect.
 * Dispose stops both servers before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using MimeKit;
using Xunit;

namespace JaltaLio.Tests.Documents
{
    /// <summary>
    /// Template mail (db-template-mail): the practice's mail server is the SMTP stand-in, the e-mail sending service its
    /// stand-in at the address of App.config (read once per process).
    /// </summary>
    [Collection("document jobs")]
    public class TemplateMailJobTests : PracticeJobTest
    {
        readonly SmtpServer.SmtpMailServer smtp;
        readonly PartnerServices.EmailSendingService sending;
        readonly Int32 patientId;

        public TemplateMailJobTests() : base("t027d")
        {
            // One call: a later one would drop these once System.Web has taken over the configuration.
            var cryptoKey = Environment.GetEnvironmentVariable("JALTALIO_CRYPTO_KEY") == null ? ConfigurationManager.AppSettings["JaltaLio.CryptoKey"] ?? "t027d" : null;
            // Both servers keep their files under this run's folder, so runs do not see each
            // other's mail.
            SetAppSettings(new[] { "SmtpServerFolder=" + Path.Combine(folder, "smtp"), "EmailSendingServiceFolder=" + Path.Combine(folder, "sending") }
                .Concat(cryptoKey == null ? new String[0] : new[] { "JaltaLio.CryptoKey=" + cryptoKey }).ToArray());
            // Built with port 0; its Port is what the practice's mail settings receive below.
            smtp = new SmtpServer.SmtpMailServer(0);
            sending = new PartnerServices.EmailSendingService(ConfigurationManager.AppSettings["JaltaLioEmailSendingApiUrl"]);
            patientId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            // The settings, key included, are in place before the password is encrypted.
            client.GlobalSettings.UpdateApptReminderSettings("office@demo.test", "Demo Practice", "office", smtp.Port.ToString(), "127.0.0.1", 0, JaltaLio.Cryptography.Crypto.EncryptString("secret"), 0, false);
        }

        /// <summary>
        /// The two access rights without which SetupEmailSending leaves the user without e-mail
        /// sending.
        /// </summary>
        void GiveDesignRights()
        {
            client.AccessRights.Insert(0, client.LoggedUserId, "Back Office - Design Studio", 1);
            client.AccessRights.Insert(0, client.LoggedUserId, "Back Office - Design Studio - Email Template Builder - Add", 1);
        }

        /// <summary>
        /// Order assertions depend on the file names sorting in the order the mails were written.
        /// </summary>
        List<MimeMessage> Mails() => Directory.GetFiles(smtp.Folder, "*.eml").OrderBy(f => f).Select(f => MimeMessage.Load(f)).ToList();

        [Fact]
        public void TemplatesAreFilledAndMailedThroughThePracticeMailServer()
        {
            GiveDesignRights();
            client.Users.SetupEmailSending();
            var html = File.ReadAllText(TemplateDocumentJobTests.Sample("visit.html"));
            var serviceTemplateId = sending.SaveTemplate("demo", "visit", "A note for [:personal_info_first_name:]", html, "Mail");
            // The service template is listed among the practice's templates under its id negated
            // and with type "Email File".
            Assert.Contains(client.DocumentTemplates.Get().Tables[0].Rows.Cast<System.Data.DataRow>(), r => Convert.ToInt32(r["documenttemplateid"]) == -serviceTemplateId && r["documenttype"].ToString() == "Email File");
            // Read by its positive id, the template keeps its placeholder unfilled.
            Assert.Equal("A note for [:personal_info_first_name:]", client.DocumentTemplates.GetEmailBodyHTML(serviceTemplateId)["subject"]);
            // Read for a patient by the negated id, the placeholder becomes the patient's first
            // name and the body lands in strFooter.
            var filled = client.PatientEncounterNotes.GetEmailBodyHTML(patientId, -serviceTemplateId, 0);
            Assert.Equal("A note for Jane", filled["strBody"]);
            Assert.Contains("Dear Jane Doe,", filled["strFooter"].ToString());

            var letterId = client.DocumentTemplates.Insert(1, "letter", "Your letter", "Email", "Letters", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(letterId), File.ReadAllText(TemplateDocumentJobTests.Sample("letter.rtf")));
            var email = new Email(client);
            email.SendEmail(letterId, new List<Int32>(), false, "jane@example.test", "", new DataPointControls(client), nPatientId: patientId, addToPatientDocuments: true, bReplacePatientLinkFields: true);
            // Sent without a patient, so the placeholder is filled with nothing and the subject is
            // "A note for".
            email.SendEmail(-serviceTemplateId, new List<Int32>(), false, "jane@example.test", "");

            var mails = Mails();
            Assert.Equal(new[] { "Your letter", "A note for" }, mails.Select(m => m.Subject));
            Assert.Contains("Dear Jane Doe,", mails[0].HtmlBody);
            Assert.Equal("office@demo.test", mails[0].From.Mailboxes.Single().Address);
            Assert.Contains("Sincerely,<br>Admin", mails[1].HtmlBody);
            // addToPatientDocuments files the mailed letter among the patient's documents.
            Assert.NotNull(client.ClinicalDocuments.GetByPatientIdAndDescription(patientId, "Your letter"));
        }

        [Fact]
        public void AScannedImageOfAPackageIsMailedAsAPdfOfItsPage()
        {
            var scanId = client.DocumentTemplates.Insert(1, "scan", "Scan", "Image", "Letters", false, 0, 2, false, "", 0, "", "", "", 0, 0, false);
            using (var bitmap = new System.Drawing.Bitmap(80, 40))
            using (var tiff = new MemoryStream())
            {
                bitmap.Save(tiff, System.Drawing.Imaging.ImageFormat.Tiff);
                // A blank 80 by 40 TIFF becomes the scanned image's file.
                client.Storage.Upload(client.DocumentTemplates.GetFileStorageIdById(scanId), tiff.ToArray());
            }
            var packageId = client.Packages.Insert(0, "Welcome");
            client.PackageDocumentTemplates.Insert(packageId, scanId);
            var letterId = client.DocumentTemplates.Insert(1, "letter", "Your letter", "Email", "Letters", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(letterId), File.ReadAllText(TemplateDocumentJobTests.Sample("letter.rtf")));
            // The package id in the list attaches the package's documents to the letter.
            new Email(client).SendEmail(letterId, new List<Int32> { packageId }, false, "jane@example.test", "");

            var attachment = Mails().Single().Attachments.OfType<MimePart>().Single();
            // The attachment is named after the package, and its PDF has one page for the one
            // image.
            Assert.Equal("Welcome.pdf", attachment.FileName);
            using (var content = new MemoryStream())
            {
                attachment.Content.DecodeTo(content);
                content.Position = 0;
                Assert.Equal(1, PdfSharp.Pdf.IO.PdfReader.Open(content, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);
            }
        }

        [Fact]
        public void PathwayRecoveryFacilityIsFilled()
        {
            GiveDesignRights();
            client.Users.SetupEmailSending();
            var facility = client.ServiceFacilities.Insert("Recovery Suites", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            // The treatment plan row linking the patient to the facility is written straight into
            // the practice database.
            Database.Run("INSERT INTO PatientTreatmentPlans (PatientId, RecoveryFacilityId) VALUES (" + patientId + ", " + facility + ")", "t027d_demo");
            var serviceTemplateId = sending.SaveTemplate("demo", "pathway", "Recovery at [:treatment_pathway_recovery_facility_name:]", "<p>Recovery</p>", "Mail");
            // The pathway placeholder is filled with the linked facility's name.
            Assert.Equal("Recovery at Recovery Suites", client.PatientEncounterNotes.GetEmailBodyHTML(patientId, -serviceTemplateId, 0)["strBody"]);
        }

        [Fact]
        public void EmailSendingIsSetUpOnlyForAUserWhoMayDesignTemplates()
        {
            client.Users.SetupEmailSending();
            // Without the design rights the call leaves HasEmailSending false.
            Assert.False(Convert.ToBoolean(client.Users.GetById(client.LoggedUserId)["HasEmailSending"]));

            GiveDesignRights();
            client.Users.SetupEmailSending();
            Assert.True(Convert.ToBoolean(client.Users.GetById(client.LoggedUserId)["HasEmailSending"]));
            // The practice "demo" then has a default account with a positive id.
            Assert.True(client.EmailSendingInterface.GetDefaultAccountId("demo") > 0);
        }

        [Fact]
        public void MailIsNotSentWithoutAMailServerPassword()
        {
            // The same settings with an empty password.
            client.GlobalSettings.UpdateApptReminderSettings("office@demo.test", "Demo Practice", "office", smtp.Port.ToString(), "127.0.0.1", 0, "", 0, false);
            var letterId = client.DocumentTemplates.Insert(1, "letter", "Your letter", "Email", "Letters", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            Assert.Equal("The SMTP parameters are not valid.", Assert.Throws<Exception>(() => new Email(client).SendEmail(letterId, new List<Int32>(), false, "jane@example.test", "")).Message);
            // The refusal comes before anything reaches the mail server.
            Assert.Empty(Mails());
        }

        /// <summary>
        /// Both servers are stopped before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            sending.Dispose();
            smtp.Dispose();
            base.Dispose();
        }
    }
}

/*
 * Tests documents built from the practice's RTF templates for a patient inserted per test: a
 * letter mailed as a stored MIME file and reused in an encounter note and a handout, consent forms
 * filled, stored, listed and signed, responsible-party fields, an infant's age text and consent
 * change flags. Template inserts a document template and uploads its RTF from a sample file, so
 * the tests that use it share one setup path. Signing is checked by counting image objects in the
 * stored PDF before and after ApplySignatureById. Sample resolves files in the folder of the
 * calling source file and is used by the other document test classes too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JaltaLio.Tests.DatabaseMoreJobs;
using MimeKit;
using Xunit;

namespace JaltaLio.Tests.Documents
{
    /// <summary>Letters, encounter notes, handouts and consent forms from the practice's templates (db-letter, db-consent).</summary>
    [Collection("document jobs")]
    public class TemplateDocumentJobTests : PracticeJobTest
    {
        readonly Int32 patientId;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with its own patient.
        /// </summary>
        public TemplateDocumentJobTests() : base("t027a")
        {
            patientId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
        }

        /// <summary>A sample file of this folder.</summary>
        internal static String Sample(String name, [CallerFilePath] String here = "") => Path.Combine(Path.GetDirectoryName(here), name);

        /// <summary>
        /// The RTF is uploaded to the storage id the new template already owns, so a template is
        /// usable only after both steps.
        /// </summary>
        Int32 Template(String name, String documentType, String rtfFile)
        {
            var templateId = client.DocumentTemplates.Insert(1, name, name, documentType, "Letters", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId), File.ReadAllText(Sample(rtfFile)));
            return templateId;
        }

        [Fact]
        public void LetterIsFiledWithItsFieldsFilledAndMadeIntoANoteAndAHandout()
        {
            // The files on the local S3 server: the note's pictures go under its practice folder (the local storage has none).
            using (var s3 = new Amazon.S3.AmazonS3Client())
                if (!Amazon.S3.Util.AmazonS3Util.DoesS3BucketExistV2(s3, "t027a")) s3.PutBucket("t027a");
            // Notes need their pictures in a practice folder, so the client switches to S3 storage
            // under this run's folder with a practice placeholder in the key prefix.
            client.StorageClient = new JaltaLio.Storage.AmazonStorageClient { BucketName = "t027a", PrefixKeyBase = folder + "/{practice}/" };
            // Set for the practice "demo" before any upload in this test.
            client.StorageClient.ChangeTo("demo");
            var templateId = Template("letter", "Email", "letter.rtf");
            // The description "Your letter" passed here is what the lookup below searches on.
            client.DocumentTemplates.AddToPatientDocuments(templateId, patientId, -1, "jane@example.test", "Demo Practice", "office@demo.test", "Your letter", true, "Letter", "letter", "");

            var letter = client.ClinicalDocuments.GetByPatientIdAndDescription(patientId, "Your letter");
            MimeMessage mail;
            // The stored letter is a whole e-mail, parsed with MimeKit to read its body and
            // recipients.
            using (var stream = new MemoryStream(client.Storage.Download(Convert.ToInt32(letter["FileStorageId"]))))
                mail = MimeMessage.Load(stream);
            Assert.Contains("Dear Jane Doe,", mail.HtmlBody);
            // No escaped "<personalinfo." left in the HTML means every personal-info placeholder
            // was replaced.
            Assert.DoesNotContain("&lt;personalinfo.", mail.HtmlBody);
            Assert.Equal("jane@example.test", mail.To.Mailboxes.Single().Address);

            var noteId = client.PatientEncounterNotes.InsertForEncounterNote(patientId, new List<Int32> { templateId }, client.LoggedUserId, client.LoggedUserId, DateTime.Now, DateTime.Today, 0, 0, 0, 0, 0, 0, false);
            Assert.Contains("Dear Jane Doe,", client.PatientEncounterNotes.GetNoteRtfAsHtmlById(noteId));

            // The handout is listed by the template's name "letter", not by the description passed
            // here, and Tag1 holds the CDocumentId of the returned row.
            var handout = client.PatientHandouts.Insert(patientId, DateTime.Now, templateId, "PDF Document", "Handouts", "letter (handout)", DateTime.Now, DateTime.Now, true);
            var listed = client.PatientHandouts.GetByPatientForListView(patientId).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("letter", listed["DisplayName"]);
            Assert.Equal(Convert.ToInt32(handout["CDocumentId"]), Convert.ToInt32(listed["Tag1"]));
        }

        [Fact]
        public void HandoutOfAnUnknownDocumentTypeIsRefused()
        {
            var templateId = Template("letter", "Email", "letter.rtf");
            // Assert.Throws matches the exact Exception type only, not a subclass, and the message
            // must match word for word.
            Assert.Equal("Invalid document type Leaflet!", Assert.Throws<Exception>(() => client.PatientHandouts.Insert(patientId, DateTime.Now, templateId, "Leaflet", "Handouts", "x", DateTime.Now, DateTime.Now, true)).Message);
        }

        [Fact]
        public void ConsentFormIsListedAndSignedOnItsPdf()
        {
            var templateId = Template("consent", "PDF Document", "consent.rtf");
            // Sharing the form with the portal is what makes the consent document appear in the
            // consent listing below.
            client.DocumentTemplates.UpdateSyncToMyJaltaLio(templateId, true, true);
            // Exactly one row comes back for the one template, its RTF already filled with the
            // patient's details.
            var rtf = client.PatientEncounterNotes.CreateSignatureDocuments(patientId, new List<Int32> { templateId }, 0, 0, 0, 1).Tables[0].Rows.Cast<DataRow>().Single()["RTF"].ToString();
            Assert.Contains("I, Jane Doe, born", rtf);
            var rpn = client.GetCalvoTiaRpn();
            var document = client.ClinicalDocuments.Insert(patientId, "PDF Document", "Consents", "consent", DateTime.Now, 0, "", 0, templateId);
            // The filled RTF goes through RpsConvertBuffer and RpsStrToBytes on the object from
            // GetCalvoTiaRpn, and the resulting bytes become the document's content.
            client.Storage.Upload(Convert.ToInt32(document["StorageId"]), rpn.RpsStrToBytes(rpn.RpsConvertBuffer(rtf)));

            var listed = client.ClinicalDocuments.GetConsentDocumentsByPatientId(patientId).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(templateId, Convert.ToInt32(listed["FormId"]));

            // ApplySignatureById needs the logged user's signature image in storage first.
            client.Storage.Upload(client.Users.GetSignatureStorageIdById(client.LoggedUserId), File.ReadAllBytes(Sample("signature.png")));
            var storageId = Convert.ToInt32(document["StorageId"]);
            var before = client.Storage.Download(storageId);
            client.ClinicalDocuments.ApplySignatureById(Convert.ToInt32(document["CDocumentId"]), false);
            var after = client.Storage.Download(storageId);
            // Counts "/Subtype /Image" markers in the file read as ASCII text; one more after
            // signing shows exactly one image was added.
            Func<byte[], Int32> images = pdf => System.Text.RegularExpressions.Regex.Matches(Encoding.ASCII.GetString(pdf), "/Subtype\\s*/Image").Count;
            Assert.Equal(images(before) + 1, images(after));
        }

        [Fact]
        public void ResponsiblePartyOfTheSelfRelationshipIsThePatient()
        {
            client.PatientRespParty.GetByPatientId(patientId);
            var templateId = client.DocumentTemplates.Insert(1, "party", "party", "PDF Document", "Letters", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId),
                "{\\rtf1\\ansi\\deff0 {\\fonttbl{\\f0 Arial;}}\\f0 Responsible party: <responsibleparty.fullname>, born <responsibleparty.dob>.\\par}");
            var rtf = client.PatientEncounterNotes.CreateSignatureDocuments(patientId, new List<Int32> { templateId }, 0, 0, 0, 1).Tables[0].Rows.Cast<DataRow>().Single()["RTF"].ToString();
            // With the self relationship the responsible party is the patient, named last name
            // first.
            Assert.Contains("Responsible party: Doe, Jane", rtf);
            // The birth date is formatted with the current culture's short date, so the test holds
            // in any locale.
            Assert.Contains("born " + new DateTime(1980, 2, 15).ToShortDateString() + ".", rtf);
        }

        [Fact]
        public void AnInfantsAgeCountsTheMonthsAndDaysSinceBirth()
        {
            // The first span is five whole months and ten days yet prints only "5 months", while
            // the one-month span keeps its ten days; "months" stays plural even for one.
            Assert.Equal("5 months", JaltaLio.DataAccess.Database.DataPointControls.Age(new DateTime(2025, 10, 10), new DateTime(2026, 3, 20)));
            Assert.Equal("1 months and 10 days", JaltaLio.DataAccess.Database.DataPointControls.Age(new DateTime(2026, 2, 10), new DateTime(2026, 3, 20)));
            Assert.Equal("11 days", JaltaLio.DataAccess.Database.DataPointControls.Age(new DateTime(2026, 3, 3), new DateTime(2026, 3, 14)));
        }

        [Fact]
        public void SignatureGoesOnTheLastPageOfAPdf()
        {
            var document = client.ClinicalDocuments.Insert(patientId, "PDF Document", "Consents", "consent", DateTime.Now, 0);
            var storageId = Convert.ToInt32(document["StorageId"]);
            // Two blank pages, so the signature's page can be told apart.
            var pdf = new PdfSharp.Pdf.PdfDocument();
            pdf.AddPage();
            pdf.AddPage();
            using (var stream = new MemoryStream())
            {
                // Saving with false leaves the stream open, so ToArray can still read it.
                pdf.Save(stream, false);
                client.Storage.Upload(storageId, stream.ToArray());
            }
            client.Storage.Upload(client.Users.GetSignatureStorageIdById(client.LoggedUserId), File.ReadAllBytes(Sample("signature.png")));

            client.ClinicalDocuments.ApplySignatureById(Convert.ToInt32(document["CDocumentId"]), false);

            var signed = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(client.Storage.Download(storageId)), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            // Images on a page are the entries of its /XObject resources, 0 when the page has
            // none.
            Func<PdfSharp.Pdf.PdfPage, Int32> images = page => page.Resources.Elements.GetDictionary("/XObject")?.Elements.Count ?? 0;
            // The first page stays without images and the last gets the signature.
            Assert.Equal(new[] { 0, 1 }, signed.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(images));
        }

        [Fact]
        public void ConsentDocumentsAreOnlyThoseOfFormsSharedWithThePortal()
        {
            var templateId = Template("consent", "PDF Document", "consent.rtf");
            client.ClinicalDocuments.Insert(patientId, "PDF Document", "Consents", "consent", DateTime.Now, 0, "", 0, templateId);
            // The document exists, but the form is not yet shared with the portal, so it is not
            // listed.
            Assert.Empty(client.ClinicalDocuments.GetConsentDocumentsByPatientId(patientId).Tables[0].Rows);

            client.DocumentTemplates.UpdateSyncToMyJaltaLio(templateId, true, false);
            // The first flag alone is enough for the document to be listed.
            Assert.Single(client.ClinicalDocuments.GetConsentDocumentsByPatientId(patientId).Tables[0].Rows);
        }

        [Fact]
        public void OnlyTheConsentsMarkedChangedAreWritten()
        {
            // Builds the 29 change flags with only the given indexes set; an index of 29 or more
            // throws.
            Boolean[] Changed(params Int32[] flags)
            {
                var changed = new Boolean[29];
                foreach (var flag in flags) changed[flag] = true;
                return changed;
            }
            // Flags 3 (Email) and 19 (EmailMarketing) given; EmailOtherInfo (8) is passed true but not marked changed.
            client.PatientConsent.Update(patientId, 0, false, true, false, false, false, false, true, false, false, false, false, false, false, 0, 0, 0, 0, true, false, false, false,
                false, false, false, DateTime.Today, "", false, Changed(3, 19));
            // Marketing consent follows from flags 3 and 19 being marked; the medical schedule
            // consent stays off although other values were passed.
            Assert.True(client.PatientConsent.HasEmailConsentForMarketing(patientId));
            Assert.False(client.PatientConsent.HasEmailMedicalScheduleConsent(patientId));

            // Withdrawing e-mail alone ends the marketing consent too.
            client.PatientConsent.Update(patientId, 0, false, false, false, false, false, false, false, false, false, false, false, false, false, 0, 0, 0, 0, true, false, false, false,
                false, false, false, DateTime.Today, "", false, Changed(3));
            // The marketing check fails once e-mail is withdrawn, while the stored EmailMarketing
            // column stays true because flag 19 was not marked this time.
            Assert.False(client.PatientConsent.HasEmailConsentForMarketing(patientId));
            Assert.True(Convert.ToBoolean(client.PatientConsent.GetById(patientId)["EmailMarketing"]));
        }
    }
}

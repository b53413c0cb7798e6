/*
 * Files incoming HL7 messages for practice t016j10, which also has the membership and hl7
 * databases. A second client, partner, signs in by claims and queues messages. Received.Run on the
 * practice client files them, records them as processed or in error, and writes acknowledgments
 * that the partner reads back. Lab results and the direct ADT parse skip the queue and take the
 * sample lines straight away. The constructor turns the interface on in the practice's HL7 config
 * first.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using JaltaLio.DataAccess.Database;
using JaltaLio.HL7;
using Xunit;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    [Collection("service databases")]
    public class Hl7ReceiveJobTests : PracticeJobTest
    {
        /// <summary>
        /// The sending side; it must be disposed along with the practice client.
        /// </summary>
        readonly DataAccessClient partner;

        public Hl7ReceiveJobTests() : base("t016j10", "membership", "hl7")
        {
            // The Compass partner, signed in by its claims as the HL7 web service signs partners in.
            partner = new DataAccessClient { ConnectionString = client.GetConnectionStringForPractices(), ConnectionStringReadOnly = client.GetConnectionStringReadOnlyForPractices(), ConnectionStringMain = client.ConnectionStringMain, ConnectionStringReadOnlyMain = client.ConnectionStringReadOnlyMain, StorageClient = client.StorageClient };
            // Each claim is written as "Name=Value" and split at its '='.
            partner.Login(new ClaimsPrincipal(new ClaimsIdentity(new[] { "LoginId=0", "UserName=compass", "PracticeId=0", "PracticeName=compass", "PracticeMembershipUserName=compass",
                "PracticeVersion=1.0.0.0", "PracticeTimeZone=+00:00", "UserId=0", "UserTimeZone=+00:00" }.Select(c => new Claim(c.Split('=')[0], c.Split('=')[1])))), "");
            // The config is read, changed and written back, so settings not touched here keep
            // their values.
            var config = client.HL7.GetConfig();
            config.CompassEnabled = true;
            config.CompassFacilityId = "PRACTICE";
            config.CompassThirdPartyFacilityId = "FAC";
            client.HL7.UpdateConfig(config);
        }

        // The segments of a sample message of this folder, whatever its line ends.
        static String[] Lines(String file, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), file)).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Segments are joined with the library's delimiter and end with one more, whatever line
        /// ends the sample file has.
        /// </summary>
        static String Adt() => String.Join(HL7Message.DefaultSegmentDelimiter, Lines("compass-adt.hl7")) + HL7Message.DefaultSegmentDelimiter;

        [Fact]
        public void CompassPatientIsFiledAndAnswered()
        {
            var messageId = partner.HL7.CreateMessage(Adt());
            // Files what the partner queued.
            client.Received.Run();

            // Processed messages are looked up for today only.
            var filed = client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0];
            Assert.Equal(messageId, Convert.ToInt32(filed.Rows.Cast<DataRow>().Single()["messageid"]));
            var patientId = client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JOHN", new DateTime(1975, 7, 4));
            Assert.True(patientId > 0);
            var answer = partner.HL7.GetResponses(0).Tables[0].Rows.Cast<DataRow>().Single();
            // The acknowledgment accepts the message (AA) and echoes the sample's control id.
            Assert.Contains("MSA|AA|MSG42", answer["ResponseText"].ToString());

            // Run again: nothing new, nothing filed twice.
            client.Received.Run();
            // The second Run finds nothing new, so the processed count stays one.
            Assert.Single(client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0].Rows);
        }

        [Fact]
        public void CompassSelfGuarantorInsuranceIsFiledAndUpdated()
        {
            // The patient is the guarantor, without a relationship, and the insured; IN2 carries no SSN, employer or phone.
            var message = String.Join(HL7Message.DefaultSegmentDelimiter, Lines("compass-adt.hl7").Concat(new[] { "GT1|1||DOE^JOHN||12 Main St^^Springfield^IL^62701",
                "IN1|1|ACME01||Acme Health|1 Ins Way^^Chicago^IL^60601|||G100||||||||DOE^JOHN", "IN2|1" })) + HL7Message.DefaultSegmentDelimiter;
            partner.HL7.CreateMessage(message);
            client.Received.Run();
            // The same data again under a new control id, so both messages are filed and both are
            // answered.
            partner.HL7.CreateMessage(message.Replace("|MSG42|", "|MSG43|"));
            client.Received.Run();

            // Answers are read back in the order the messages were sent.
            var answers = partner.HL7.GetResponses(0).Tables[0].Rows.Cast<DataRow>().Select(r => r["ResponseText"].ToString()).ToArray();
            Assert.Contains("MSA|AA|MSG42", answers[0]);
            Assert.Contains("MSA|AA|MSG43", answers[1]);
            var patientId = client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JOHN", new DateTime(1975, 7, 4));
            // The second message updates the insurance rather than adding a row, so exactly one
            // remains.
            Assert.Equal("Acme Health", client.PatientInsurance.GetByPatientId(patientId).Tables[0].Rows.Cast<DataRow>().Single()["Company"]);
        }

        [Fact]
        public void PatientWithAnotherSystemsIdIsFoundByName()
        {
            var patientId = client.Patients.Insert("DOE", "JOHN", new DateTime(1975, 7, 4), true, false);

            // Parsed directly, with no queue. The patient id in PID is replaced by one unknown
            // here, so the match has to come from name and date of birth.
            var message = new HL7ADTData(Adt().Replace("PID|1|555|", "PID|1|EXT-555|"), new HL7MessageServerConfig { servicetype = 1 }, client);

            Assert.Equal(patientId, Convert.ToInt32(message.Patient.PatientId.Value));
        }

        [Fact]
        public void MessageOfATypeTheInterfaceDoesNotTakeIsLoggedAsNotFiled()
        {
            // Only the message type changes; the rest of the ADT stays valid.
            partner.HL7.CreateMessage(Adt().Replace("ADT^A08", "ORU^R01"));
            client.Received.Run();

            Assert.Single(client.Received.GetMessagesErrors(DateTime.Today, DateTime.Today).Tables[0].Rows);
            Assert.Empty(client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0].Rows);
            // Nothing was filed for the unsupported type; 0 means no such patient.
            Assert.Equal(0, client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JOHN", new DateTime(1975, 7, 4)));
        }

        [Fact]
        public void LabResultIsFiledForItsPatient()
        {
            // The sample segments are passed straight in and filed for a patient found or created
            // by name and birth date.
            var lab = client.HL7OrderLabResults.ProcessCPLHl7Messages(Lines("cpl-oru.hl7"), false, false);

            var patientId = Convert.ToInt32(lab["PatientId"]);
            Assert.Equal(patientId, client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JANE", new DateTime(1980, 2, 15)));
            Assert.True(Convert.ToInt32(lab["TestResultId"]) > 0);
        }

        [Fact]
        public void LabCorpResultFillsTheReportOfRecordTemplate()
        {
            var templateId = client.DocumentTemplates.Insert(1, "LabCorpReportOfRecord", "LabCorp report of record", "PDF Document", "Labs", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            // The template text is stored under the storage id that the template insert assigned.
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId), String.Join("\n", Lines("labcorp-report.rtf")));
            DataRow lab;
            // The control renders the report; using disposes it once the lab is filed.
            using (var control = new FullTextControl(client))
            {
                lab = client.HL7OrderLabResults.ProcessLabCorpHl7Messages(control, Lines("labcorp-oru.hl7"), false, false);
                // No field placeholder is left unfilled in the rendered text.
                Assert.DoesNotContain("<PID-7>", control.tern1.GetTerBuffer());
            }

            // The % in the description is a wildcard on the title that follows.
            var report = client.ClinicalDocuments.GetByPatientIdAndDescription(Convert.ToInt32(lab["PatientId"]), "LabCorp Lab Report: %");
            // The stored report's first four bytes must read %PDF.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(client.Storage.Download(Convert.ToInt32(report["FileStorageId"])), 0, 4));
        }

        [Fact]
        public void LabCorpTextValueWithoutSpacesIsFiled()
        {
            // A text result of the MG block, wider than its column and without a space to break at.
            var lines = Lines("labcorp-oru.hl7").SelectMany(l => l.StartsWith("OBX|1|") ? new[] { l, "OBX|2|ST|HBSAG^Hepatitis B surface antigen^L||Non-Reactive/Negative||||||F|||202601150800|CPL|||||||||||||MG" } : new[] { l }).ToArray();
            DataRow lab;
            using (var control = new FullTextControl(client))
                lab = client.HL7OrderLabResults.ProcessLabCorpHl7Messages(control, lines, false, false);

            Assert.True(Convert.ToInt32(lab["TestResultId"]) > 0);
        }

        /// <summary>
        /// The partner is disposed before the base releases the databases and the folder.
        /// </summary>
        public override void Dispose()
        {
            partner.Dispose();
            base.Dispose();
        }
    }
}

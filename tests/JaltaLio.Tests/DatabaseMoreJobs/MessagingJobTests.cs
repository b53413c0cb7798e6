using System;
using System.IO;
using System.Linq;
using Amazon.SimpleNotificationService;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    [Collection("service databases")]
    public class MessagingJobTests : PracticeJobTest
    {
        const String PracticePhone = "+15555550100", Cell = "+15555550199";

        public MessagingJobTests() : base("t016j9", "membership", "sms")
        {
            SetAppSettings("TwillioAccountSid=ACt016j", "TwillioAuthToken=token", "TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx",
                "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
            Environment.SetEnvironmentVariable("TwilioFolder", Path.Combine(folder, "twilio"));
            Environment.SetEnvironmentVariable("TelnyxFolder", Path.Combine(folder, "telnyx"));
            // New texts are announced on an SNS topic of the local AWS server.
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SNS") == null)
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SNS", Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"));
            using (var sns = new AmazonSimpleNotificationServiceClient())
                client.AmazonSNSTopic = sns.CreateTopic("t016j-inbox").TopicArn;

            // Texts are dated in the practice's time zone, which the database server must know by name as well.
            PracticeTimeZoneUtc("t016j9");

            // The patient and the practice's Google mailbox as a sign-in left it.
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName) VALUES (7, 'Doe', 'Jane');" +
                "INSERT INTO EmailServers (UserId, EmailServerType, Account, JsonToken) VALUES (0, 2, 'office@demo.test', '" + OAuthSignIn.SignIn.GoogleToken().Replace("'", "''") + "');", "t016j9_demo");
        }

        [Fact]
        public void MailIsAnsweredFromThePracticeMailboxAndLogged()
        {
            var answer = new MimeMessage { Subject = "RE: Appointment", Body = new TextPart("plain") { Text = "See you on Monday." } };
            answer.From.Add(MailboxAddress.Parse("office@demo.test"));
            answer.To.Add(MailboxAddress.Parse("patient@example.test"));
            var document = client.ClinicalDocuments.Insert(7, "Email", "DOCUMENTS", answer.Subject, DateTime.Now, 0);
            using (var stream = new MemoryStream())
            {
                answer.WriteTo(stream);
                client.Storage.Upload(Convert.ToInt32(document["StorageId"]), stream.ToArray());
            }

            Assert.True(client.ClinicalDocuments.SendEmailById(Convert.ToInt32(document["CDocumentId"])));
            var communication = client.PatientCommunications.GetByPatientForMessageListBox(7).Tables[0].Rows.Cast<System.Data.DataRow>().Single();
            Assert.Contains("RE: Appointment", String.Join("|", communication.ItemArray));

            var pdf = client.ClinicalDocuments.Insert(7, "PDF Document", "DOCUMENTS", "scan", DateTime.Now, 0);
            Assert.Throws<Exception>(() => client.ClinicalDocuments.SendEmailById(Convert.ToInt32(pdf["CDocumentId"])));
        }

        // mail.msg: the MsgReader tests' sample.msg with its inline logo a real (1x1) PNG picture, which the HTML to RTF
        // conversion of the mail loads.
        static String Sample([System.Runtime.CompilerServices.CallerFilePath] String here = "") => Path.Combine(Path.GetDirectoryName(here), "mail.msg");

        [Fact]
        public void MsgMailIsReadForItsDocument()
        {
            var msg = File.ReadAllBytes(Sample());
            // The mail is read from a file in the practice folder, which the S3 client names (here under this test's folder).
            using (var s3 = new Amazon.S3.AmazonS3Client()) s3.PutBucket("t016j");
            client.StorageClient = new JaltaLio.Storage.AmazonStorageClient { BucketName = "t016j", PrefixKeyBase = folder + "/{practice}/" };
            client.StorageClient.ChangeTo("demo");
            Assert.NotEmpty(new Email(client).ConvertMsgToPdf(msg, 1));
        }

        [Fact]
        public void TextGoesOutAndTheReplyComesBackThroughTwilio()
        {
            client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, "Demo Practice", "demo", PracticePhone, false, (int)SmsMessagesInterfaceType.Twilio, "", "", 2000, "admin");
            // The cell phone a reply comes from, on the patient's present address as the example puts it.
            client.PatientPresentAddress.InsertIfNotExits(7);
            client.PatientPresentAddress.UpdateCell(7, "5555550199");
            client.SmsMessages.SendCorrespondenceMessage(7, Cell, "Your appointment is on Monday.");

            var folder = Path.Combine(this.folder, "twilio", "2010-04-01", "Accounts", "ACt016j", "Messages");
            var reply = new Twilio.Message { Sid = "SMreply", From = Cell, To = PracticePhone, Body = "Thank you", Direction = "inbound", DateCreated = DateTime.UtcNow, DateSent = DateTime.UtcNow };
            File.WriteAllText(Path.Combine(folder, "SMreply.json"), JsonConvert.SerializeObject(reply));
            client.Sms.DownloadTwilioMessages();
            client.Sms.DownloadMessagesForPractice(false);

            var messages = client.SmsMessages.GetMessages(7, Cell, PracticePhone, 0, Int32.MaxValue, 1, 10);
            Assert.Equal(new[] { "Your appointment is on Monday.", "Thank you" }, messages.Select(m => m.messageText));
            Assert.Equal(new[] { "sent", "received" }, messages.Select(m => m.messageEvent));
            Assert.Empty(client.Sms.GetIncomingMessages().Rows);
            Assert.Equal(7, Convert.ToInt32(client.SmsReceived.GetForListView(true, true, 4, DateTime.Today, DateTime.Today).Tables[0].Rows.Cast<System.Data.DataRow>().Single()["PatientId"]));
        }

        [Fact]
        public void AThreadReadCountsOnlyItsPatientsUnreadTexts()
        {
            // Jane and John text from the same cell phone; Jane reads her text, John's stays unread in his own thread.
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName) VALUES (8, 'Doe', 'John');" +
                "INSERT INTO SmsMessages (Id, PatientId, Text, PatientPhoneNumber, PracticePhoneNumber) VALUES (1, 7, 'Hi', '5555550199', '5555550100'), (2, 8, 'Hello', '5555550199', '5555550100');" +
                "INSERT INTO SmsMessageThreads (PatientId, PatientPhoneNumber, PracticePhoneNumber, NonRead, NonReadCount) VALUES (7, '5555550199', '5555550100', 1, 1);", "t016j9_demo");
            client.SmsMessages.SetRead(7, "5555550199", "5555550100", 1, false);
            Assert.Equal(0, client.GetValue<Int32>("SELECT NonReadCount FROM SmsMessageThreads WHERE PatientId = 7"));
        }
    }
}

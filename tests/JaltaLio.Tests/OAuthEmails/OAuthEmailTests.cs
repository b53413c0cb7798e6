/*
 * Tests sending mail through a user's OAuth mailbox. A helper enrols the user's EmailServers row
 * with an account and a token. OAuthEmail.Create then picks the Gmail or Microsoft Graph mailbox
 * for that user, and SendEmail takes a base64 MIME message and returns an id. Environment
 * variables point both services at folders under the test folder, where each test reads the sent
 * message back by that id. A user with no row or with an SMTP row gets no mailbox, and an
 * unhandled type throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JaltaLio.DataAccess;
using JaltaLio.OAuthEmails;
using JaltaLio.Tests.DatabaseMoreJobs;
using MimeKit;
using Newtonsoft.Json.Linq;
using OAuthSignIn;
using Xunit;

namespace JaltaLio.Tests.OAuthEmails
{
    /// <summary>
    /// OAuth mail on MariaDB: the user's mailbox is the EmailServers row of the practice database, as a sign-in leaves it
    /// (the first enrolment, which also registers the mailbox with the email sending service, is made directly).
    /// </summary>
    public class OAuthEmailTests : PracticeJobTest
    {
        public OAuthEmailTests() : base("t012")
        {
            Environment.SetEnvironmentVariable("GmailFolder", Path.Combine(folder, "gmail"));
            Environment.SetEnvironmentVariable("GraphMailFolder", Path.Combine(folder, "graph"));
            // The Microsoft client id is taken from SignIn, the same class that makes the tokens
            // enrolled in the tests.
            SetAppSettings("JaltaLio.EmailServer.Gmail.ApplicationName=JaltaLio", "JaltaLio.EmailServer.Gmail.ClientId=jaltalio.apps.googleusercontent.com",
                "JaltaLio.EmailServer.Gmail.ClientSecret=local", "JaltaLio.EmailServer.Microsoft.ApplicationName=JaltaLio",
                "JaltaLio.EmailServer.Microsoft.ClientId=" + SignIn.MicrosoftClientId, "JaltaLio.EmailServer.Microsoft.Instance=https://login.microsoftonline.com/",
                "JaltaLio.EmailServer.Microsoft.Tenant=common");
        }

        void Enroll(EmailServerType type, int userId, string token = "")
        {
            // The row is inserted directly with an empty account and token. InsertOrUpdate then
            // writes the account and the given token for that user, as a sign-in would. An empty
            // token is allowed, as the SMTP case uses.
            client.Execute("INSERT INTO EmailServers (UserId, EmailServerType, CreatedDate, Account, JsonToken) VALUES (?UserId, ?Type, NOW(), '', '')",
                new Dictionary<string, object> { { "?UserId", userId }, { "?Type", (int)type } });
            client.EmailServers.InsertOrUpdate(type, DateTime.Now, "kim@example.test", token, userId);
        }

        static string Raw(MimeMessage message)
        {
            using (var stream = new MemoryStream())
            {
                // The whole message, headers included, is serialized and then base64 encoded, the
                // form SendEmail takes.
                message.WriteTo(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        static MimeMessage Mail(params (string name, byte[] bytes)[] attachments)
        {
            var body = new BodyBuilder { TextBody = "Your appointment is on Monday." };
            // Attachments are added by name and bytes in the order given. The Graph test relies on
            // that order when it reads them back by index.
            foreach (var attachment in attachments) body.Attachments.Add(attachment.name, attachment.bytes);
            var message = new MimeMessage { Subject = "Appointment", Body = body.ToMessageBody() };
            message.From.Add(MailboxAddress.Parse("kim@example.test"));
            message.To.Add(MailboxAddress.Parse("patient@example.test"));
            return message;
        }

        [Fact]
        public void GoogleMailIsSentThroughGmail()
        {
            Enroll(EmailServerType.Gmail, 7, SignIn.GoogleToken());

            var email = OAuthEmail.Create(client, 7);
            Assert.Equal("Google", email.ToString());
            Assert.Equal("kim@example.test", email.GetEmail());
            // The returned id names the .eml file kept under me/sent in the Gmail folder.
            var id = email.SendEmail(Raw(Mail()));

            var sent = MimeMessage.Load(Path.Combine(folder, "gmail", "me", "sent", id + ".eml"));
            Assert.Equal("Appointment", sent.Subject);
            Assert.Equal("Your appointment is on Monday.", sent.TextBody.Trim());
        }

        [Fact]
        public void MicrosoftMailIsSentThroughGraphWithSmallAndLargeAttachments()
        {
            Enroll(EmailServerType.Microsoft, 8, SignIn.MicrosoftTokenCache("kim@example.test"));
            // 3 MiB plus one byte, so it lands just past a 3 MiB boundary. The seeded Random makes
            // the bytes the same on every run.
            var large = new byte[3 * 1024 * 1024 + 1];
            new Random(2).NextBytes(large);

            var email = OAuthEmail.Create(client, 8);
            Assert.Equal("Microsoft", email.ToString());
            // Graph receives both attachments with their names in order and their content byte for
            // byte, the large one included.
            var id = email.SendEmail(Raw(Mail(("note.txt", Encoding.UTF8.GetBytes("bring your card")), ("scan.bin", large))));

            var sent = JObject.Parse(File.ReadAllText(Path.Combine(folder, "graph", "kim@example.test", "sent", id + ".json")));
            Assert.Equal("Appointment", (string)sent["Subject"]);
            Assert.Equal("patient@example.test", (string)sent["ToRecipients"][0]["EmailAddress"]["Address"]);
            Assert.Equal("Your appointment is on Monday.", ((string)sent["Body"]["Content"]).Trim());
            Assert.Equal(new[] { "note.txt", "scan.bin" }, sent["Attachments"].Select(a => (string)a["Name"]));
            Assert.Equal("bring your card", Encoding.UTF8.GetString((byte[])sent["Attachments"][0]["ContentBytes"]));
            Assert.Equal(large, (byte[])sent["Attachments"][1]["ContentBytes"]);
        }

        [Fact]
        public void MicrosoftMailKeepsItsCcAndBccRecipients()
        {
            Enroll(EmailServerType.Microsoft, 9, SignIn.MicrosoftTokenCache("kim@example.test"));
            var mail = Mail();
            mail.Cc.Add(MailboxAddress.Parse("nurse@example.test"));
            mail.Bcc.Add(MailboxAddress.Parse("office@example.test"));

            // The MIME message's Cc and Bcc are carried into the Graph message's own recipient
            // lists.
            var id = OAuthEmail.Create(client, 9).SendEmail(Raw(mail));

            var sent = JObject.Parse(File.ReadAllText(Path.Combine(folder, "graph", "kim@example.test", "sent", id + ".json")));
            Assert.Equal("nurse@example.test", (string)sent["CcRecipients"][0]["EmailAddress"]["Address"]);
            Assert.Equal("office@example.test", (string)sent["BccRecipients"][0]["EmailAddress"]["Address"]);
        }

        [Fact]
        public void SmtpOrNoAccountGivesNoMailboxAndAnUnknownTypeThrows()
        {
            // User 1 has no row yet, so Create returns null. An SMTP row also gives null. Type
            // value 9 makes Create throw a plain Exception that names the type.
            Assert.Null(OAuthEmail.Create(client, 1));
            Enroll(EmailServerType.SMTP, 1);
            Assert.Null(OAuthEmail.Create(client, 1));
            Enroll((EmailServerType)9, 2);
            Assert.Equal("Not supported OAuthEmail of type 9", Assert.Throws<Exception>(() => OAuthEmail.Create(client, 2)).Message);
        }
    }
}

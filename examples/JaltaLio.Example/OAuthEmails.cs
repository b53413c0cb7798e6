using System;
using System.IO;
using JaltaLio.DataAccess;
using JaltaLio.OAuthEmails;
using MimeKit;
using OAuthSignIn;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // Job 20, 012: send a mail through the user's OAuth mailbox. The sign-in stand-in stores a signed-in account in
        // the user's EmailServers row (in memory until the MySQL back end is in the build); the Gmail and Graph stand-ins
        // keep the mail under the settings GmailFolder and GraphMailFolder (else <temp>/jaltalio-stubs/gmail and graph).
        static void RegisterOAuthEmails()
        {
            Job("oauth-email", "google|microsoft FROM TO SUBJECT TEXT [ATTACHMENT]   (012: build a mail and send it through Gmail or Microsoft Graph stand-ins)", args =>
            {
                if (args.Length < 5) return 1;
                var rows = new EmailServerRows();
                if (args[0] == "google") rows.InsertOrUpdate(EmailServerType.Gmail, DateTime.Now, args[1], SignIn.GoogleToken(), 1);
                else rows.InsertOrUpdate(EmailServerType.Microsoft, DateTime.Now, args[1], SignIn.MicrosoftTokenCache(args[1]), 1);

                var body = new BodyBuilder { TextBody = args[4] };
                if (args.Length > 5) body.Attachments.Add(args[5]);
                var message = new MimeMessage { Subject = args[3], Body = body.ToMessageBody() };
                message.From.Add(MailboxAddress.Parse(args[1]));
                message.To.Add(MailboxAddress.Parse(args[2]));
                string raw;
                using (var stream = new MemoryStream())
                {
                    message.WriteTo(stream);
                    raw = Convert.ToBase64String(stream.ToArray());
                }

                var email = OAuthEmail.Create(rows.Client, 1);
                var id = email.SendEmail(raw);
                var setting = args[0] == "google" ? "GmailFolder" : "GraphMailFolder";
                var folder = Environment.GetEnvironmentVariable(setting) ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", args[0] == "google" ? "gmail" : "graph");
                Console.WriteLine(email + " mailbox of " + email.GetEmail() + ": sent message " + id);
                Console.WriteLine("kept in " + Path.Combine(folder, args[0] == "google" ? "me" : args[1], "sent", id + (args[0] == "google" ? ".eml" : ".json")));
                return 0;
            });
        }
    }
}

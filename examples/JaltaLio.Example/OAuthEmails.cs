using System;
using System.Collections.Generic;
using System.IO;
using JaltaLio.DataAccess;
using JaltaLio.OAuthEmails;
using MimeKit;
using OAuthSignIn;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // JaltaLio.OAuthEmails: send a mail through the OAuth mailbox of the signed-in user (the Database back end, OpenDatabase).
        // The sign-in stand-in leaves a signed-in account in the user's EmailServers row of the practice database; the
        // Gmail and Graph stand-ins keep the mail under the settings GmailFolder and GraphMailFolder (else
        // <temp>/jaltalio-stubs/gmail and graph).
        static void RegisterOAuthEmails()
        {
            Job("oauth-email", "google|microsoft FROM TO SUBJECT TEXT [ATTACHMENT]   (build a mail and send it through Gmail or Microsoft Graph stand-ins)", args =>
            {
                if (args.Length < 5 || (args[0] != "google" && args[0] != "microsoft")) return Usage("oauth-email");
                DefaultAppSettings("JaltaLio.EmailServer.Gmail.ApplicationName=JaltaLio", "JaltaLio.EmailServer.Gmail.ClientId=jaltalio.apps.googleusercontent.com",
                    "JaltaLio.EmailServer.Gmail.ClientSecret=local", "JaltaLio.EmailServer.Microsoft.ApplicationName=JaltaLio", "JaltaLio.EmailServer.Microsoft.ClientId=" + SignIn.MicrosoftClientId,
                    "JaltaLio.EmailServer.Microsoft.Instance=https://login.microsoftonline.com/", "JaltaLio.EmailServer.Microsoft.Tenant=common");
                using (var client = OpenDatabase())
                {
                    // The user signs in to the provider anew. Enrolling a mailbox also registers it with the email sending
                    // service, which can't be had here: the row a first sign-in leaves is made directly, the token then saved.
                    var type = args[0] == "google" ? EmailServerType.Gmail : EmailServerType.Microsoft;
                    client.EmailServers.ClearByUserId(client.LoggedUserId);
                    client.Execute("INSERT INTO EmailServers (UserId, EmailServerType, CreatedDate, Account, JsonToken) VALUES (?UserId, ?Type, NOW(), '', '')",
                        new Dictionary<String, Object> { { "?UserId", client.LoggedUserId }, { "?Type", (int)type } });
                    client.EmailServers.InsertOrUpdate(type, DateTime.Now, args[1], args[0] == "google" ? SignIn.GoogleToken() : SignIn.MicrosoftTokenCache(args[1]), client.LoggedUserId);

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

                    var email = OAuthEmail.Create(client, client.LoggedUserId);
                    var id = email.SendEmail(raw);
                    var setting = args[0] == "google" ? "GmailFolder" : "GraphMailFolder";
                    var folder = Environment.GetEnvironmentVariable(setting) ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", args[0] == "google" ? "gmail" : "graph");
                    Console.WriteLine(email + " mailbox of " + email.GetEmail() + ": sent message " + id);
                    Console.WriteLine("kept in " + Path.Combine(folder, args[0] == "google" ? "me" : args[1], "sent", id + (args[0] == "google" ? ".eml" : ".json")));
                }
                return 0;
            });
        }
    }
}

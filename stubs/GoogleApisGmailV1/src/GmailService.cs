// Stands for Google.Apis.Gmail.v1's GmailService (not served), on the served Google.Apis client: users.messages.send.
// The service's credential gives the access token for each call, as the real HTTP client would (refreshing it when
// stale); the mail goes to a local mailbox instead of Google: the setting "GmailFolder" (app setting or environment
// variable), else <temp>/jaltalio-stubs/gmail, holding <userId>/sent/<id>.eml, the decoded raw message.
using System;
using System.Configuration;
using System.IO;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1
{
    /// <summary>
    /// Unlike the library's class, this stub does not derive from BaseClientService and has no
    /// Dispose.
    /// </summary>
    public class GmailService
    {
        public GmailService(BaseClientService.Initializer initializer)
        {
            Initializer = initializer;
            Users = new UsersResource(this);
        }

        internal BaseClientService.Initializer Initializer { get; }

        internal static string Folder => ConfigurationManager.AppSettings["GmailFolder"] ?? Environment.GetEnvironmentVariable("GmailFolder")
            ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "gmail");

        public virtual UsersResource Users { get; }

        public static class Scope
        {
            public static string GmailSend = "https://www.googleapis.com/auth/gmail.send";
        }
    }

    public class UsersResource
    {
        internal UsersResource(GmailService service) { Messages = new MessagesResource(service); }

        public virtual MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly GmailService service;

            internal MessagesResource(GmailService service) { this.service = service; }

            public virtual SendRequest Send(Message body, string userId) => new SendRequest(service, body, userId);

            public class SendRequest
            {
                private readonly GmailService service;
                private readonly Message body;
                private readonly string userId;

                internal SendRequest(GmailService service, Message body, string userId)
                {
                    this.service = service;
                    this.body = body;
                    this.userId = userId;
                }

                /// <summary>Sends the raw (base64 or base64url) RFC 2822 message; returns it with its new id.</summary>
                public Message Execute()
                {
                    var token = (service.Initializer.HttpClientInitializer as ITokenAccess)?.GetAccessTokenForRequestAsync().GetAwaiter().GetResult();
                    if (string.IsNullOrEmpty(token)) throw new Google.GoogleApiException("gmail", "Request had invalid authentication credentials.") { HttpStatusCode = System.Net.HttpStatusCode.Unauthorized };
                    // Only an empty Raw is rejected; unlike Gmail, the stub never checks that the
                    // message names a recipient.
                    if (string.IsNullOrEmpty(body.Raw)) throw new Google.GoogleApiException("gmail", "Recipient address required") { HttpStatusCode = System.Net.HttpStatusCode.BadRequest };
                    var raw = body.Raw.Replace('-', '+').Replace('_', '/');
                    var bytes = Convert.FromBase64String(raw.PadRight(raw.Length + (4 - raw.Length % 4) % 4, '='));
                    var id = Guid.NewGuid().ToString("N").Substring(0, 16);
                    var sent = Path.Combine(GmailService.Folder, userId, "sent");
                    Directory.CreateDirectory(sent);
                    File.WriteAllBytes(Path.Combine(sent, id + ".eml"), bytes);
                    // The body's ThreadId is ignored, so each send is its own thread; Gmail can
                    // add the message to the thread it names.
                    return new Message { Id = id, ThreadId = id, LabelIds = new[] { "SENT" } };
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class Message
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("threadId")] public virtual string ThreadId { get; set; }
        [JsonProperty("labelIds")] public virtual IList<string> LabelIds { get; set; }
        [JsonProperty("raw")] public virtual string Raw { get; set; }
    }
}

// Stands for Microsoft.Graph 4.x's GraphServiceClient (see Model.cs): the /me requests the Microsoft mailbox makes.
// Each request is authenticated by the client's provider, as the real one is, and the signed-in user is read from
// the bearer token (a JWT naming "upn" or "preferred_username"); the mailbox is local instead of Microsoft's:
// the setting "GraphMailFolder" (app setting or environment variable), else <temp>/jaltalio-stubs/graph, holding
// <user>/drafts/<id>.json and, once sent, <user>/sent/<id>.json (a raw MIME send is kept as <user>/sent/<id>.eml).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> authenticate;

        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticateRequestAsyncDelegate) { authenticate = authenticateRequestAsyncDelegate; }

        public Task AuthenticateRequestAsync(HttpRequestMessage request) => authenticate(request);
    }

    public class GraphServiceClient
    {
        public const string BaseUrl = "https://graph.microsoft.com/v1.0";

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
        {
            AuthenticationProvider = authenticationProvider;
            HttpProvider = new HttpProvider(this);
            Me = new UserRequestBuilder(this);
        }

        public IAuthenticationProvider AuthenticationProvider { get; }
        public HttpProvider HttpProvider { get; }
        public UserRequestBuilder Me { get; }

        internal static string Folder => ConfigurationManager.AppSettings["GraphMailFolder"] ?? Environment.GetEnvironmentVariable("GraphMailFolder")
            ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "graph");

        /// <summary>The signed-in user's mailbox folder, from the token the provider puts on the request.</summary>
        internal async Task<string> MailboxAsync(HttpRequestMessage request)
        {
            await AuthenticationProvider.AuthenticateRequestAsync(request);
            var parts = request.Headers.Authorization?.Scheme == "Bearer" ? (request.Headers.Authorization.Parameter ?? "").Split('.') : new string[0];
            if (parts.Length != 3) throw new ServiceException("InvalidAuthenticationToken: Access token is empty or not a JWT.", HttpStatusCode.Unauthorized);
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
            var user = (string)claims["upn"] ?? (string)claims["preferred_username"];
            if (string.IsNullOrEmpty(user)) throw new ServiceException("InvalidAuthenticationToken: The token names no user.", HttpStatusCode.Unauthorized);
            return Path.Combine(Folder, user);
        }

        internal async Task<string> MailboxAsync(string path) => await MailboxAsync(new HttpRequestMessage(HttpMethod.Get, BaseUrl + path));

        internal static string Write(string mailbox, string box, JObject message)
        {
            Directory.CreateDirectory(Path.Combine(mailbox, box));
            File.WriteAllText(Path.Combine(mailbox, box, (string)message["Id"] + ".json"), message.ToString());
            return (string)message["Id"];
        }

        internal static string DraftFile(string mailbox, string id)
        {
            var file = Path.Combine(mailbox, "drafts", id + ".json");
            if (!File.Exists(file)) throw new ServiceException("ErrorItemNotFound: The specified object was not found in the store.", HttpStatusCode.NotFound);
            return file;
        }
    }

    public class HttpProvider
    {
        private readonly GraphServiceClient client;

        internal HttpProvider(GraphServiceClient client) { this.client = client; }

        /// <summary>Answers POST /me/sendMail: a JSON message, or a base64 MIME message sent as text/plain.</summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            var mailbox = await client.MailboxAsync(request);
            // Only POST /me/sendMail is answered in this stub: any other request still has its
            // token checked, then gets an empty 404 response, whereas the real provider sends
            // every request on to the service.
            if (request.Method != HttpMethod.Post || !request.RequestUri.AbsolutePath.EndsWith("/me/sendMail"))
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            var id = Guid.NewGuid().ToString("N");
            var body = await request.Content.ReadAsStringAsync();
            if (request.Content.Headers.ContentType?.MediaType == "text/plain")
            {
                Directory.CreateDirectory(Path.Combine(mailbox, "sent"));
                File.WriteAllBytes(Path.Combine(mailbox, "sent", id + ".eml"), Convert.FromBase64String(body));
            }
            else
            {
                var message = (JObject)JObject.Parse(body)["Message"];
                message["Id"] = id;
                GraphServiceClient.Write(mailbox, "sent", message);
            }
            var response = new HttpResponseMessage(HttpStatusCode.Accepted);
            response.Headers.Add("request-id", id);
            return response;
        }
    }

    public class UserRequestBuilder
    {
        private readonly GraphServiceClient client;

        internal UserRequestBuilder(GraphServiceClient client)
        {
            this.client = client;
            MailFolders = new MailFoldersRequestBuilder(client);
            Messages = new MessagesRequestBuilder(client);
        }

        public MailFoldersRequestBuilder MailFolders { get; }
        public MessagesRequestBuilder Messages { get; }

        public UserRequest Request() => new UserRequest(client);

        /// <summary>
        /// The saveToSentItems argument is ignored here, so the message is always kept under sent;
        /// in Microsoft Graph, false keeps the sent message out of Sent Items.
        /// </summary>
        public SendMailRequestBuilder SendMail(Message message, bool? saveToSentItems = null) => new SendMailRequestBuilder(client, message);
    }

    public class UserRequest
    {
        private readonly GraphServiceClient client;

        internal UserRequest(GraphServiceClient client) { this.client = client; }

        public async Task<User> GetAsync()
        {
            // The user's Id here is the name read from the token, and Mail repeats it, whereas
            // Microsoft Graph returns the directory object id and the mailbox address as stored
            // for the user.
            var user = Path.GetFileName(await client.MailboxAsync("/me"));
            return new User { Id = user, UserPrincipalName = user, Mail = user };
        }
    }

    public class SendMailRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly Message message;

        internal SendMailRequestBuilder(GraphServiceClient client, Message message) { this.client = client; this.message = message; }

        public SendMailRequest Request() => new SendMailRequest(client, message);
    }

    public class SendMailRequest
    {
        private readonly GraphServiceClient client;
        private readonly Message message;

        internal SendMailRequest(GraphServiceClient client, Message message) { this.client = client; this.message = message; }

        public HttpRequestMessage GetHttpRequestMessage() => new HttpRequestMessage(HttpMethod.Post, GraphServiceClient.BaseUrl + "/me/sendMail")
        {
            Content = new StringContent(JsonConvert.SerializeObject(new { Message = message }), Encoding.UTF8, "application/json")
        };

        public Task PostAsync() => client.HttpProvider.SendAsync(GetHttpRequestMessage());
    }

    public class MailFoldersRequestBuilder
    {
        internal MailFoldersRequestBuilder(GraphServiceClient client) { Drafts = new DraftsRequestBuilder(client); }

        public DraftsRequestBuilder Drafts { get; }
    }

    public class DraftsRequestBuilder
    {
        internal DraftsRequestBuilder(GraphServiceClient client) { Messages = new DraftMessagesRequestBuilder(client); }

        public DraftMessagesRequestBuilder Messages { get; }
    }

    public class DraftMessagesRequestBuilder
    {
        private readonly GraphServiceClient client;

        internal DraftMessagesRequestBuilder(GraphServiceClient client) { this.client = client; }

        public DraftMessagesRequest Request() => new DraftMessagesRequest(client);
    }

    public class DraftMessagesRequest
    {
        private readonly GraphServiceClient client;

        internal DraftMessagesRequest(GraphServiceClient client) { this.client = client; }

        /// <summary>Saves the message as a draft and returns it with its new id.</summary>
        public async Task<Message> AddAsync(Message message)
        {
            var mailbox = await client.MailboxAsync("/me/mailFolders/drafts/messages");
            var draft = JObject.FromObject(message);
            draft["Id"] = Guid.NewGuid().ToString("N");
            if (draft["Attachments"] == null || draft["Attachments"].Type == JTokenType.Null) draft["Attachments"] = new JArray();
            GraphServiceClient.Write(mailbox, "drafts", draft);
            return draft.ToObject<Message>();
        }
    }

    public class MessagesRequestBuilder
    {
        private readonly GraphServiceClient client;

        internal MessagesRequestBuilder(GraphServiceClient client) { this.client = client; }

        public MessageRequestBuilder this[string id] => new MessageRequestBuilder(client, id);
    }

    public class MessageRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string id;

        internal MessageRequestBuilder(GraphServiceClient client, string id)
        {
            this.client = client;
            this.id = id;
            Attachments = new AttachmentsRequestBuilder(client, id);
        }

        public AttachmentsRequestBuilder Attachments { get; }

        public SendRequestBuilder Send() => new SendRequestBuilder(client, id);
    }

    public class AttachmentsRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string id;

        internal AttachmentsRequestBuilder(GraphServiceClient client, string id) { this.client = client; this.id = id; }

        public CreateUploadSessionRequest CreateUploadSession(AttachmentItem attachmentItem) => new CreateUploadSessionRequest(client, id, attachmentItem);
    }

    public class CreateUploadSessionRequest
    {
        private readonly GraphServiceClient client;
        private readonly string id;
        private readonly AttachmentItem item;

        internal CreateUploadSessionRequest(GraphServiceClient client, string id, AttachmentItem item) { this.client = client; this.id = id; this.item = item; }

        public CreateUploadSessionRequest Request() => this;

        /// <summary>Opens an upload for one attachment of a draft; the upload URL carries the session, as the service's does.</summary>
        public async Task<UploadSession> PostAsync()
        {
            var mailbox = await client.MailboxAsync("/me/messages/" + id + "/attachments/createUploadSession");
            GraphServiceClient.DraftFile(mailbox, id);
            var session = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(mailbox, "uploads"));
            File.WriteAllText(Path.Combine(mailbox, "uploads", session + ".json"), JsonConvert.SerializeObject(new { MessageId = id, Item = item }));
            // The one-hour expiry is only reported in this stub, and no later call checks it,
            // while the service refuses uploads to a session that has expired.
            return new UploadSession { UploadUrl = GraphServiceClient.BaseUrl + "/uploads/" + Uri.EscapeDataString(Path.GetFileName(mailbox)) + "/" + session, ExpirationDateTime = DateTimeOffset.UtcNow.AddHours(1) };
        }
    }

    public class LargeFileUploadTask<T> where T : Attachment
    {
        private readonly UploadSession session;
        private readonly Stream stream;
        private readonly int maxSliceSize;

        public LargeFileUploadTask(UploadSession uploadSession, Stream uploadStream, int maxSliceSize = 5 * 1024 * 1024)
        {
            session = uploadSession;
            stream = uploadStream;
            this.maxSliceSize = maxSliceSize;
        }

        /// <summary>Sends the stream in slices of at most the slice size; the last one adds the attachment to the draft.</summary>
        public Task<UploadResult<T>> UploadAsync(IProgress<long> progress = null, int maxTries = 3)
        {
            var parts = new Uri(session.UploadUrl).AbsolutePath.Split('/');
            var mailbox = Path.Combine(GraphServiceClient.Folder, Uri.UnescapeDataString(parts[parts.Length - 2]));
            var upload = Path.Combine(mailbox, "uploads", parts[parts.Length - 1] + ".json");
            if (!File.Exists(upload)) throw new ServiceException("The upload session was not found.", HttpStatusCode.NotFound);
            var content = new MemoryStream();
            var slice = new byte[maxSliceSize];
            int read;
            while ((read = stream.Read(slice, 0, slice.Length)) > 0)
            {
                content.Write(slice, 0, read);
                progress?.Report(content.Length);
            }
            var pending = JObject.Parse(File.ReadAllText(upload));
            var item = pending["Item"].ToObject<AttachmentItem>();
            if (item.Size != null && item.Size != content.Length) throw new ServiceException("The uploaded size does not match the session's.", HttpStatusCode.BadRequest);
            var attachment = new FileAttachment { Id = Guid.NewGuid().ToString("N"), ODataType = "#microsoft.graph.fileAttachment", Name = item.Name, ContentType = item.ContentType, ContentId = item.ContentId, IsInline = item.IsInline, ContentBytes = content.ToArray() };
            var draftFile = GraphServiceClient.DraftFile(mailbox, (string)pending["MessageId"]);
            var draft = JObject.Parse(File.ReadAllText(draftFile));
            ((JArray)draft["Attachments"]).Add(JObject.FromObject(attachment));
            File.WriteAllText(draftFile, draft.ToString());
            File.Delete(upload);
            return Task.FromResult(new UploadResult<T> { ItemResponse = attachment as T });
        }
    }

    public class SendRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string id;

        internal SendRequestBuilder(GraphServiceClient client, string id) { this.client = client; this.id = id; }

        public SendRequest Request() => new SendRequest(client, id);
    }

    public class SendRequest
    {
        private readonly GraphServiceClient client;
        private readonly string id;

        internal SendRequest(GraphServiceClient client, string id) { this.client = client; this.id = id; }

        /// <summary>
        /// The retry count is ignored in this stub, unlike the real request, which retries a
        /// throttled or failed call up to that many times.
        /// </summary>
        public SendRequest WithMaxRetry(int maxRetry) => this;

        /// <summary>Sends the draft: it moves to the sent items.</summary>
        public async Task PostAsync()
        {
            var mailbox = await client.MailboxAsync("/me/messages/" + id + "/send");
            var draftFile = GraphServiceClient.DraftFile(mailbox, id);
            Directory.CreateDirectory(Path.Combine(mailbox, "sent"));
            File.Move(draftFile, Path.Combine(mailbox, "sent", id + ".json"));
        }
    }
}

/*
 * Sends mail through Microsoft Graph for one user, keeping the MSAL token cache as base64 text in
 * that user's email server record. The constructor reads the app registration and builds a public
 * client whose cache callbacks load the record before each cache access and save it afterwards.
 * Authenticate runs an interactive system-browser sign-in, builds the Graph client and stores the
 * user's principal name. SendEmail parses a base64 MIME message with MimeKit and maps it to a
 * Graph message with small and large attachments. It then saves the message as a draft, uploads
 * the large attachments in slices and sends the draft. Forget cancels a running sign-in and clears
 * the record.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using Microsoft.Graph;
using System.IO;
using Microsoft.Identity.Client;

namespace JaltaLio.OAuthEmails
{
    public class MicrosotfOAuthEmail : OAuthEmail
    {
        private readonly IDataAccessClient _dataAccessClient;

        private readonly string _applicationName;
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _instance;
        private readonly string _tenant;
        private readonly int _userId;

        // from page
        // https://learn.microsoft.com/en-us/graph/auth-v2-user?tabs=csharp&view=graph-rest-1.0
        private static string[] _scopes = new string[] { "user.read", "Mail.Send", "Mail.ReadWrite" };
        
        /// <summary>
        /// Built once in the constructor; its token cache is the only link between MSAL and the
        /// stored record.
        /// </summary>
        private IPublicClientApplication? _clientApp = null;

        /// <summary>
        /// Built on first use and reused; Forget resets it.
        /// </summary>
        private GraphServiceClient? _graphClient = null;

        /// <summary>
        /// Non-null only while Authenticate runs, so IsAuthenticating is true only during an
        /// interactive sign-in.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource = null;

        public MicrosotfOAuthEmail(IDataAccessClient dataAccessClient)
        : this(dataAccessClient, 0)
        {

        }

        /// <summary>
        /// Cached account address, refreshed by the constructor, getStoredToken and Authenticate.
        /// </summary>
        private string _email = "";

        public MicrosotfOAuthEmail(IDataAccessClient dataAccessClient, int userId)
        {
            _dataAccessClient = dataAccessClient;
            _userId = userId;

            var account = _dataAccessClient.EmailServers.GetMicrosoftAccountData();
            _applicationName = Convert.ToString(account["ApplicationName"]);
            _clientId = Convert.ToString(account["ClientId"]);
            _clientSecret = Convert.ToString(account["ClientSecret"]);
            _instance = Convert.ToString(account["Instance"]);
            _tenant = Convert.ToString(account["Tenant"]);

            var serverData = _dataAccessClient.EmailServers.GetByUserId(_userId);
            if (serverData != null)
            {
                _email = Convert.ToString(serverData["Account"]);
            }

            // The authority is the plain concatenation of instance and tenant, so the stored
            // instance must end with its own separator. The localhost redirect lets MSAL receive
            // the system browser's reply on a loopback listener.
            var clientAppBuilder = PublicClientApplicationBuilder
                    .Create(_clientId)
                    .WithAuthority(_instance + _tenant)
                    .WithRedirectUri("http://localhost");

            _clientApp = clientAppBuilder.Build();


            // MSAL calls the before-access callback ahead of each cache read or write and the
            // after-access callback once it is done. Each token operation therefore reloads the
            // cache from the record, and the cache is written back after every access whether or
            // not it changed.
            _clientApp.UserTokenCache.SetBeforeAccess(getStoredToken);
            _clientApp.UserTokenCache.SetAfterAccess(setStoredToken);


        }

        /// <summary>
        /// Serializes the whole MSAL cache and stores it as base64 so it fits a text column; a null
        /// serialization writes an empty string.
        /// </summary>
        private void setStoredToken(TokenCacheNotificationArgs args)
        {
            byte[]? dataBytes = args.TokenCache.SerializeMsalV3();

            if(dataBytes == null)
            {
                _dataAccessClient.EmailServers.UpdateJsonTokenByUserId(_userId, EmailServerType.Microsoft, "");
            }
            else
            {
                string data = Convert.ToBase64String(dataBytes);
                _dataAccessClient.EmailServers.UpdateJsonTokenByUserId(_userId, EmailServerType.Microsoft, data);            }            
        }

        /// <summary>
        /// Loads the stored cache into MSAL and, as a side effect, resets _email from the record.
        /// With no record or an empty token, null is passed in place of stored bytes.
        /// </summary>
        private void getStoredToken(TokenCacheNotificationArgs args)
        {
            string? data = null;
            _email = "";
            var serverData = _dataAccessClient.EmailServers.GetByUserId(_userId);
            if (serverData != null)
            {
                _email = Convert.ToString(serverData["Account"]);
                data = Convert.ToString(serverData["JsonToken"]);
            }

            if (!string.IsNullOrEmpty(data))
            {
                // Reverses the base64 encoding done by setStoredToken.
                byte[] dataBytes = Convert.FromBase64String(data);
                args.TokenCache.DeserializeMsalV3(dataBytes);
            }
            else
            {
                args.TokenCache.DeserializeMsalV3(null);
            }
        }

        /// <summary>
        /// Send path: takes the first account in the cache loaded from the record and starts a
        /// silent token request, which never prompts. With no cached account, the silent request
        /// fails, and the failure surfaces when the first Graph request reads the task's result.
        /// </summary>
        private void createGraphClientIfNeeded()
        {            
            if (_graphClient != null)
            {
                return;
            }

            // Blocks synchronously; reading the accounts triggers the before-access callback,
            // which loads the stored cache.
            var accounts = _clientApp.GetAccountsAsync().Result;

            var firstAccount = accounts.FirstOrDefault();
            Task<AuthenticationResult> authResultTask = _clientApp.AcquireTokenSilent(_scopes, firstAccount).ExecuteAsync();
            createGraphClientIfNeeded(authResultTask);
        }

        /// <summary>
        /// Waits for the given token task and then builds a Graph client. Its authentication
        /// provider silently requests a token for the account that task signed in, before every
        /// request. MSAL answers from the cache and refreshes an expired token, so the client keeps
        /// working past the first token's lifetime.
        /// </summary>
        private void createGraphClientIfNeeded(Task<AuthenticationResult> authResultTask)
        {
            if (_graphClient != null)
            {
                return;
            }

            // Blocks while pumping the Windows Forms message queue every 500 ms, so the UI stays
            // responsive and a Forget call can cancel the sign-in.
            while (!authResultTask.IsCompleted)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(500);
            }

            // Build the Microsoft Graph client. As the authentication provider, set an async lambda
            // which uses the MSAL client to obtain an unexpired access token.
            var authenticationProvider = new DelegateAuthenticationProvider(async (requestMessage) =>
            {
                // Reading authResultTask.Result here rethrows a failed sign-in as
                // AggregateException on every request.
                var authResult = await _clientApp!.AcquireTokenSilent(_scopes, authResultTask.Result.Account).ExecuteAsync();
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);
            });
            _graphClient = new GraphServiceClient(authenticationProvider);
        }


        public override bool Authenticate()
        {
            try
            {                                
                // With no account given and the SelectAccount prompt, the browser always asks the
                // user which account to sign in with.
                IAccount account = null;
                _cancellationTokenSource = new CancellationTokenSource();

                SystemWebViewOptions options = new SystemWebViewOptions();
                options.HtmlMessageError = "<p> An error occured: {0}. Details {1}</p>";

                // WithUseEmbeddedWebView(false) sends the sign-in to the system browser, and on a
                // failure MSAL shows the HtmlMessageError template there with its placeholders
                // filled in.
                var interactiveRequest = _clientApp
                                    .AcquireTokenInteractive(_scopes)
                                    .WithUseEmbeddedWebView(false)
                                    .WithSystemWebViewOptions(options)
                                    .WithAccount(account)
                                    .WithPrompt(Prompt.SelectAccount);

                // The token from the source created above is what Forget cancels through
                // IsAuthenticating.
                Task <AuthenticationResult> authResultTask = interactiveRequest.ExecuteAsync(_cancellationTokenSource.Token);

               createGraphClientIfNeeded(authResultTask);

                // Get the user's profile.
                var me = _graphClient.Me.Request().GetAsync().GetAwaiter().GetResult();

                // The user principal name is stored as the account address and returned by
                // GetEmail.
                _email = me.UserPrincipalName;
                _dataAccessClient.EmailServers.UpdateAccountByUserId(_userId, EmailServerType.Microsoft, _email);                

                _cancellationTokenSource = null;

                return true;
            }
            catch (Exception ex)
            {
                _cancellationTokenSource = null;

                // Cancellation through Forget returns false. Every other failure is rethrown as a
                // plain Exception carrying only the inner or outer message, unlike the Google
                // sender, which returns false when there is no inner exception.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is TaskCanceledException)
                    {
                        return false;
                    }
                    throw new Exception(ex.InnerException.Message);
                }
                throw new Exception(ex.Message);
            }
        }

        public override bool IsAuthenticating()
        {
            return _cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested;
        }

        public override void Forget()
        {
            if (IsAuthenticating())
            {
                _cancellationTokenSource!.Cancel();
            }

            _dataAccessClient.EmailServers.ClearByUserId(_userId);
            _email = "";
            _graphClient = null;
        }

        public override string GetEmail()
        {
            return _email;
        }


        /// <summary>
        /// Builds the sendMail request from an empty Message only to obtain its URL and headers,
        /// then replaces the body with rawMessage as text/plain. Graph accepts a base64-encoded
        /// MIME message in that form. It returns the response's request-id header rather than a
        /// message id.
        /// </summary>
        public string SendEmailOld(string rawMessage)
        {
            try
            {
                createGraphClientIfNeeded();

                // Send mail on behalf of the signed-in user.
                var message = new Message();

                var request = _graphClient.Me.SendMail(message).Request();
                var httpRequestMessage = request.GetHttpRequestMessage();

                httpRequestMessage.Content = new StringContent(rawMessage, Encoding.UTF8, "text/plain");
                httpRequestMessage.Method = HttpMethod.Post;

                var resultTask = _graphClient.HttpProvider.SendAsync(httpRequestMessage);
                var result = resultTask.Result;

                return result.Headers.GetValues("request-id").FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Small attachments travel inside the draft-creation request, and large ones are uploaded
        /// separately. The limit is 3145728 bytes (3 MiB) for the running total of small
        /// attachments, not for each file. For example, with 2 MiB already listed, a 1.5 MiB file
        /// brings the total to 3.5 MiB and goes to largeAttachments. Large ones are keyed by their
        /// metadata object, with the bytes as the value.
        /// </summary>
        private void addAttachment(string attachmentName, byte[] contentBytes, MimeEntity mimeEntity, List<FileAttachment> attachments, Dictionary<AttachmentItem, byte[]> largeAttachments)
        {            
            // attachment size must be < 3MB. If larger than this then needs to be sent as a large attachment
            //https://learn.microsoft.com/en-us/graph/outlook-large-attachments?tabs=csharp
            if (attachments.Sum(a => a.ContentBytes.Length) + contentBytes.Length < 3145728)
            {               
                attachments.Add(new Microsoft.Graph.FileAttachment
                {
                    ODataType = "#microsoft.graph.fileAttachment",                    
                    ContentBytes = contentBytes,
                    ContentType = mimeEntity.ContentType.MimeType,
                    ContentId = mimeEntity.ContentId,
                    Name = attachmentName,
                    IsInline = mimeEntity.ContentDisposition?.Disposition == "inline"
                });
            }else
            {
                largeAttachments.Add(new Microsoft.Graph.AttachmentItem
                {
                    AttachmentType = Microsoft.Graph.AttachmentType.File,
                    Size = contentBytes.Length,
                    ContentType = mimeEntity.ContentType.MimeType,
                    ContentId = mimeEntity.ContentId,
                    Name = attachmentName,
                    IsInline = mimeEntity.ContentDisposition?.Disposition == "inline"
                }, contentBytes);
            }            
        }

        /// <summary>
        /// Walks the MIME tree depth-first; the first text/html or text/plain leaf becomes the
        /// body, and every later leaf, except an HTML alternative to a plain text body, becomes an attachment.
        /// </summary>
        private void convertToMessage(MimeMessage mimeMessage, MimeKit.MimeEntity? mimeEntity, Message message,                
            List<FileAttachment> attachments, 
            Dictionary<AttachmentItem, byte[]> largeAttachments)
        {
            // Multiparts are recursed into in order, so the body is chosen from the earliest text
            // leaf in document order.
            var mp = mimeEntity as MimeKit.Multipart;
            if (mp != null)
            {
                foreach (var entity in mp)
                {
                    convertToMessage(mimeMessage, entity, message,  attachments, largeAttachments);
                }
                return;
            }            

            // An attached email is written out whole as MIME bytes and attached as one file; its
            // name comes from the Content-Disposition filename and may be null.
            var attachamentMEssage = mimeEntity as MimeKit.MessagePart;
            if(attachamentMEssage != null)
            {
                string? attachmentName = attachamentMEssage.ContentDisposition?.FileName;
                using (var stream = new MemoryStream())
                {
                    attachamentMEssage.Message.WriteTo(stream);
                    
                    byte[] contentBytessResult = stream.ToArray();                                        
                    addAttachment(attachmentName!, contentBytessResult, mimeEntity, attachments, largeAttachments);                    
                }
                return;
            }

            var ap = mimeEntity as MimeKit.MimePart;
            if (ap != null)
            {                
                // The first text/html or text/plain leaf becomes the body. Content comes from
                // MimeKit's HtmlBody or TextBody, which MimeKit picks across the whole message
                // rather than from this part alone.
                if (message.Body == null)
                { 
                    if (ap.ContentType.MimeType == "text/html")
                    {
                        message.Body = new ItemBody()
                        {
                            Content = mimeMessage.HtmlBody,                        
                            ContentType = BodyType.Html,                            
                        };                                       
                    }
                    if (ap.ContentType.MimeType == "text/plain")
                    {
                        message.Body = new ItemBody()
                        {
                            Content = mimeMessage.TextBody,
                            ContentType = BodyType.Text,
                        };
                    }
                }
                else if (ap is MimeKit.TextPart textPart && textPart.IsHtml && !ap.IsAttachment && message.Body.ContentType == BodyType.Text)
                {
                    message.Body = new ItemBody()
                    {
                        Content = mimeMessage.HtmlBody ?? textPart.Text,
                        ContentType = BodyType.Html,
                    };
                }
                else
                {
                    string? attachmentName = ap.FileName;
                    using (var stream = new MemoryStream())
                    {
                        // DecodeTo removes the transfer encoding, such as base64 or
                        // quoted-printable, so Graph receives the raw file bytes.
                        ap.Content.DecodeTo(stream);
                        byte[] contentBytessResult = stream.ToArray();

                        addAttachment(attachmentName!, contentBytessResult, mimeEntity, attachments, largeAttachments);
                    }                  
                }
              
                return;
            }            

            // Any entity that is not a multipart, message part or leaf part stops the whole send.
            var unknwonEntityTypeName = mimeEntity.GetType().Name;
            throw new Exception($"Unexpected mime entity type {unknwonEntityTypeName}");
        }



        /// <summary>
        /// rawMessage must be standard base64 of a MIME message, because Convert.FromBase64String
        /// rejects the URL-safe alphabet. Any AggregateException from the blocking waits below is
        /// unwrapped so callers see the underlying Graph or MSAL exception.
        /// </summary>
        public override string SendEmail(string rawMessage)
        {
            try
            {
                createGraphClientIfNeeded();

                byte[] rawMeessageBytes = Convert.FromBase64String(rawMessage);
                Stream stream = new MemoryStream(rawMeessageBytes);

                var loadedMessage = MimeKit.MimeMessage.Load(stream);

                // Only addresses are copied, so display names are dropped. First() throws when the
                // message has no From mailbox.
                var message = new Message
                {
                    From = new Recipient()
                    {
                        EmailAddress = new EmailAddress()
                        {
                            Address = loadedMessage.From.Mailboxes.First().Address
                        }                       
                    },

                    ToRecipients = loadedMessage.To.Mailboxes.Select(m => new Recipient()
                    {
                        EmailAddress = new EmailAddress()
                        {
                            Address = m.Address
                        }
                    }),

                    CcRecipients = loadedMessage.Cc.Mailboxes.Select(m => new Recipient()
                    {
                        EmailAddress = new EmailAddress()
                        {
                            Address = m.Address
                        }
                    }),

                    BccRecipients = loadedMessage.Bcc.Mailboxes.Select(m => new Recipient()
                    {
                        EmailAddress = new EmailAddress()
                        {
                            Address = m.Address
                        }
                    }),

                    Subject = loadedMessage.Subject,
                };
                                
                List<FileAttachment> attachments = new List<FileAttachment>();
                Dictionary<AttachmentItem, byte[]> largeAttachments = new Dictionary<AttachmentItem, byte[]>();
                // Starts from the root body entity; the helper fills message.Body and splits
                // attachments by size.
                convertToMessage(loadedMessage, loadedMessage.Body, message, attachments, largeAttachments);                

                if (attachments.Any())
                {
                    // Set only when small attachments exist, so a message without them is created
                    // without an attachments collection.
                    message.Attachments = new MessageAttachmentsCollectionPage();
                    attachments.ForEach(a =>
                    {
                        message.Attachments.Add(a);
                    });                   
                }
                
                // The message is first saved as a draft, because large attachments need an
                // existing message id for their upload sessions. A failure after this point leaves
                // the draft in the Drafts folder, since nothing here deletes it.
                var request = _graphClient.Me.MailFolders.Drafts.Messages.Request();
                var resultTask = request.AddAsync(message);
                var result = resultTask.Result;

                foreach (var item in largeAttachments)
                {
                    var attachmentItem = item.Key;
                    var contentBytes = item.Value;
                    // Each large attachment gets its own upload session on the draft, created from
                    // its metadata.
                    var uploadSession = _graphClient.Me.Messages[result.Id].Attachments
                        .CreateUploadSession(attachmentItem)
                        .Request()
                        .PostAsync().Result;

                    // Uploads in 1 MiB slices, so a 5 MiB attachment goes up in five slices.
                    int maxSliceSize = 1048576; 
                    using (MemoryStream largeFileStream = new MemoryStream(contentBytes))
                    {
                        LargeFileUploadTask<FileAttachment> uploadTask = new LargeFileUploadTask<FileAttachment>(uploadSession,
                            largeFileStream, maxSliceSize);
                        IProgress<long> progress = new Progress<long>(prog =>
                        {
                        });

                        try
                        {
                            // 3 is the maximum number of tries the upload task makes before giving
                            // up.
                            var uploadAttachment = uploadTask.UploadAsync(progress, 3);
                            if(!uploadAttachment.Result.UploadSucceeded)
                            {
                                throw new Exception("Could not upload large attachment");
                            }
                        }
                        catch (ServiceException)
                        {
                            throw;
                        }
                    }
                }

                // Sends the saved draft, retrying the request up to five times; the returned id is
                // the draft's id.
                _graphClient!.Me.Messages[result.Id].Send().Request().WithMaxRetry(5).PostAsync().Wait();

                return result.Id;
            }
            catch (AggregateException e)
            {
                // Rethrows the first inner exception, so callers see the Graph or MSAL error
                // instead of the aggregate wrapper.
                throw e.InnerException!;
            }
            catch (Exception ex)
            {
                throw;
            }            
        }

        public override string ToString()
        {
            return "Microsoft";
        }
    }
}

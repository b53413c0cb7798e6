/*
 * Sends mail through the Gmail API for one user whose OAuth token and account address live in that
 * user's email server record. The constructor loads the app's name, client ID and secret, plus any
 * saved address. Authenticate runs the browser consent flow with a GoogleDataStore bound to the
 * record, then reads the account's address from the userinfo endpoint and saves it. SendEmail
 * builds a GmailService from the stored token on first use. Forget cancels a running flow and
 * clears the record, and _cancellationTokenSource is non-null only while a flow is running.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Json;
using Google.Apis.Oauth2.v2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using JaltaLio.DataAccess;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaltaLio.OAuthEmails
{
    public class GoogleOAuthEmail : OAuthEmail
    {
        private readonly IDataAccessClient _dataAccessClient;

        private readonly string _applicationName;
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly int _userId;

        // from page
        // https://developers.google.com/identity/protocols/oauth2/scopes
        private static string[] _scopes = new string[] { GmailService.Scope.GmailSend, Oauth2Service.Scope.UserinfoEmail };

        /// <summary>
        /// Built by the first SendEmail and then reused; Forget resets it so the next send reads
        /// the stored token again.
        /// </summary>
        private GmailService? _gmailService = null;

        /// <summary>
        /// Exists from the start of getCredentials until a flow finishes or fails; IsAuthenticating
        /// and Forget read it.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource = null;

        public GoogleOAuthEmail(IDataAccessClient dataAccessClient)
        : this(dataAccessClient, 0)
        {
          
        }

        /// <summary>
        /// Cached account address, refreshed by the constructor, getStoredCredentials and
        /// Authenticate, and returned by GetEmail.
        /// </summary>
        private string _email = "";

        public GoogleOAuthEmail(IDataAccessClient dataAccessClient, int userId)
        {
            _dataAccessClient = dataAccessClient;
            _userId = userId;

            // uses the App’s registered project to obtain data from the GCP project,
            // an OAuth client ID, and an OAuth client secret.
            var account = _dataAccessClient.EmailServers.GetGmailAccountData();
            // Convert.ToString turns a null or DBNull column value into an empty string instead of
            // null.
            _applicationName = Convert.ToString(account["ApplicationName"]);
            _clientId = Convert.ToString(account["ClientId"]);
            _clientSecret = Convert.ToString(account["ClientSecret"]);

            var serverData = _dataAccessClient.EmailServers.GetByUserId(_userId);
            if(serverData != null)
            {
                _email = Convert.ToString(serverData["Account"]);
            }
        }

        /// <summary>
        /// Setter delegate for GoogleDataStore, which writes the token JSON for this user tagged as
        /// Gmail; delete and clear pass an empty string.
        /// </summary>
        private void setStoredCredentials(string data)
        {
            _dataAccessClient.EmailServers.UpdateJsonTokenByUserId(_userId, EmailServerType.Gmail, data);
        }

        /// <summary>
        /// Getter delegate that also resets _email from the record as a side effect; with no
        /// record, both the address and the returned token are empty.
        /// </summary>
        private string? getStoredCredentials()
        {
            string? data = null;
            _email = "";
            var serverData = _dataAccessClient.EmailServers.GetByUserId(_userId);
            if (serverData != null)
            {
                _email = Convert.ToString(serverData["Account"]);
                data = Convert.ToString(serverData["JsonToken"]);            
            }

            return data;
        }

        /// <summary>
        /// Getter used for sending: with no stored token it throws instead of returning empty,
        /// which would otherwise make the authorization broker start a new consent flow in the
        /// browser.
        /// </summary>
        private string ensureStoredCredentials()
        {
            string? data = getStoredCredentials();
            if (string.IsNullOrEmpty(data))
            {                
                throw new Exception("The gmail account is not enrolled");                              
            }
            return data;
        }

        private UserCredential getCredentials(IDataStore dataStore)
        {
            // dentity https://developers.google.com/identity/protocols/oauth2/native-app#step-2:-send-a-request-to-googles-oauth-2.0-server
            var secrets = new ClientSecrets();
            secrets.ClientId = _clientId;
            secrets.ClientSecret = _clientSecret;

            // A fresh source for each flow lets Forget cancel this specific flow, and it makes
            // IsAuthenticating true from here on.
            _cancellationTokenSource = new CancellationTokenSource();

            // "user" is the key the broker passes to the data store, where GoogleDataStore ignores
            // it. A stored token is reused and refreshed, while an empty store makes the broker
            // open the consent page.
            Task<UserCredential> tokenTask = GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, _scopes, "user",
                _cancellationTokenSource.Token, dataStore);

            // Blocks the caller until the flow ends, pumping the Windows Forms message queue every
            // 500 ms so the UI stays live and can call Forget to cancel.
            while (!tokenTask.IsCompleted)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(500);
            }

            // Result rethrows a faulted or cancelled task wrapped in AggregateException, which is
            // why Authenticate inspects InnerException.
            UserCredential credentials = tokenTask.Result;

            // Reached only on success; when Result throws, the catch block in Authenticate clears
            // the field instead.
            _cancellationTokenSource = null;

            return credentials;
        }

        private void createGmailServiceIfNeeded()
        {
            if(_gmailService != null)
            {
                return;
            }

            // ensureStoredCredentials makes a send fail with "not enrolled" rather than prompt the
            // user.
            GoogleDataStore dataStore = new GoogleDataStore(setStoredCredentials, ensureStoredCredentials);
            UserCredential credentials = getCredentials(dataStore);

            // The UserCredential, used as HTTP initializer, adds the access token to every request
            // and refreshes it when it expires.
            _gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credentials,
                ApplicationName = _applicationName,
            });            
        }
       
        public override bool Authenticate()
        {
            try
            {
                // getStoredCredentials may return empty, so an unenrolled user gets the
                // interactive consent page, while an existing token is reused without prompting.
                GoogleDataStore dataStore = new GoogleDataStore(setStoredCredentials, getStoredCredentials);
                UserCredential credentials = getCredentials(dataStore);

                var service = new Oauth2Service(new BaseClientService.Initializer
                {
                    HttpClientInitializer = credentials,
                    ApplicationName = _applicationName
                });
                var request = service.Userinfo.Get();
                var info = request.Execute();

                _email = info.Email;
                _dataAccessClient.EmailServers.UpdateAccountByUserId(_userId, EmailServerType.Gmail, _email);
                
                _cancellationTokenSource = null;

                return true;
            }
            catch (Exception ex)
            {
                _cancellationTokenSource = null;

                // The real cause sits inside the AggregateException. Cancellation from Forget
                // returns false, and denied consent is matched by exception type name and message
                // text. Any other inner cause is rethrown with only its message, and an exception
                // without an inner one returns false.
                if (ex.InnerException != null)
                {
                    if(ex.InnerException is TaskCanceledException)
                    {
                        return false;                                            
                    }
                    if (ex.InnerException.GetType().Name == "TokenResponseException" && ex.InnerException.Message.Contains("access_denied"))
                    {
                        throw new Exception("The gmail enroll could not be completed because the permission was not granted.");        
                    }

                    throw new Exception(ex.InnerException.Message);
                }
                return false;
            }
           
        }

        public override bool IsAuthenticating()
        {
            return _cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested;
        }

        public override void Forget()
        {
            // Cancelling ends the polling loop with a cancelled task, so a pending Authenticate
            // returns false.
            if (IsAuthenticating())
            {
                _cancellationTokenSource!.Cancel();
            }

            // Clears this user's stored record through the data layer, so later sends fail with
            // "not enrolled" until the user authenticates again.
            _dataAccessClient.EmailServers.ClearByUserId(_userId);
            _email = "";
            _gmailService = null;
        }

        public override string GetEmail()
        {            
            return _email;
        }

        public override string SendEmail(string rawMessage)
        {
            // Can block while the broker refreshes the token, and throws when no token is stored.
            createGmailServiceIfNeeded();

            var message = new Message
            {
                Raw = rawMessage
            };
            // "me" addresses the authenticated account, and rawMessage fills the Raw field, which
            // the Gmail API expects as base64url-encoded RFC 2822 text.
            var request = _gmailService!.Users.Messages.Send(message, "me");
            var newMessage = request.Execute();
            // Returns the id that Gmail assigned to the sent message.
            return newMessage.Id;
        }

        public override string ToString()
        {
            return "Google";
        }

    }
}

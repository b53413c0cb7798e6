// Stands for the Google and Microsoft sign-in services, which can't be had here: what a completed sign-in leaves in
// the user's EmailServers row (a Google token response; an MSAL token cache with the signed-in account and a fresh
// access token, a JWT naming the user, for the mail scopes). Until the MySQL back end (005) is in the build, it also
// gives a data client whose only area is that table, kept in memory.
using System;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Json;
using JaltaLio.DataAccess;
using Newtonsoft.Json.Linq;

namespace OAuthSignIn
{
    public static class SignIn
    {
        public const string MicrosoftClientId = "6731de76-14a6-49ae-97bc-6eba6914391e";

        /// <summary>The token JSON a Google sign-in stores: valid for an hour, with a refresh token.</summary>
        public static string GoogleToken() => NewtonsoftJsonSerializer.Instance.Serialize(
            new TokenResponse { AccessToken = "ya29." + Guid.NewGuid().ToString("N"), RefreshToken = "1//" + Guid.NewGuid().ToString("N"), ExpiresInSeconds = 3600, IssuedUtc = DateTime.UtcNow });

        static string Base64Url(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>The base64 MSAL cache a Microsoft sign-in of the user stores.</summary>
        public static string MicrosoftTokenCache(string user)
        {
            string uid = Guid.NewGuid().ToString(), utid = "72f988bf-86f1-41af-91ab-2d7cd011db47", env = "login.microsoftonline.com";
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var accessToken = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(new JObject { ["upn"] = user, ["exp"] = now + 3600 }.ToString()) + ".";
            var cache = new JObject
            {
                ["Account"] = new JObject { ["a"] = new JObject { ["home_account_id"] = uid + "." + utid, ["environment"] = env, ["realm"] = utid, ["local_account_id"] = uid, ["username"] = user, ["authority_type"] = "MSSTS" } },
                ["AccessToken"] = new JObject { ["t"] = new JObject { ["home_account_id"] = uid + "." + utid, ["environment"] = env, ["client_id"] = MicrosoftClientId, ["secret"] = accessToken, ["credential_type"] = "AccessToken", ["realm"] = utid, ["target"] = "user.read Mail.Send Mail.ReadWrite", ["cached_at"] = now.ToString(), ["expires_on"] = (now + 3600).ToString(), ["extended_expires_on"] = (now + 3600).ToString() } },
                ["RefreshToken"] = new JObject { ["r"] = new JObject { ["home_account_id"] = uid + "." + utid, ["environment"] = env, ["client_id"] = MicrosoftClientId, ["secret"] = Guid.NewGuid().ToString("N"), ["credential_type"] = "RefreshToken" } },
                ["IdToken"] = new JObject(),
                ["AppMetadata"] = new JObject()
            };
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(cache.ToString()));
        }
    }

    /// <summary>The EmailServers table (Id, UserId, EmailServerType, Account, JsonToken) in memory.</summary>
    public class EmailServerRows : IEmailServers
    {
        readonly DataTable table = new DataTable("EmailServers");

        public EmailServerRows()
        {
            foreach (var column in new[] { "Id", "UserId", "EmailServerType" }) table.Columns.Add(column, typeof(int));
            foreach (var column in new[] { "Account", "JsonToken" }) table.Columns.Add(column, typeof(string));
        }

        static DataRow Row(params (string, string)[] values)
        {
            var settings = new DataTable();
            foreach (var value in values) settings.Columns.Add(value.Item1);
            return settings.Rows.Add(values.Select(v => (object)v.Item2).ToArray());
        }

        /// <summary>A data client whose only area is this table.</summary>
        public IDataAccessClient Client => (IDataAccessClient)new ClientProxy(this).GetTransparentProxy();
        public DataSet Get() { var set = new DataSet(); set.Tables.Add(table.Copy()); return set; }
        public DataRow GetGmailAccountData() => Row(("ApplicationName", "JaltaLio"), ("ClientId", "jaltalio.apps.googleusercontent.com"), ("ClientSecret", "local"));
        public DataRow GetMicrosoftAccountData() => Row(("ApplicationName", "JaltaLio"), ("ClientId", SignIn.MicrosoftClientId), ("ClientSecret", ""), ("Instance", "https://login.microsoftonline.com/"), ("Tenant", "common"));
        public DataRow GetByUserId(int nUserId) => table.Select("UserId = " + nUserId).FirstOrDefault();

        public int InsertOrUpdate(EmailServerType emailServerType, DateTime createdDateTime, string account, string jsonToken, int nUserId)
        {
            var row = GetByUserId(nUserId) ?? table.Rows.Add(table.Rows.Count + 1, nUserId, (int)emailServerType);
            row["Account"] = account;
            row["JsonToken"] = jsonToken;
            return (int)row["Id"];
        }

        public string GetJsonTokenById(int id) => (string)table.Select("Id = " + id)[0]["JsonToken"];
        public void UpdateJsonTokenById(int id, string jsonToken) => table.Select("Id = " + id)[0]["JsonToken"] = jsonToken;
        public void UpdateAccountById(int id, string account) => table.Select("Id = " + id)[0]["Account"] = account;
        public int UpdateAccountByUserId(int nUserId, EmailServerType emailServerType, string account) { GetByUserId(nUserId)["Account"] = account; return 1; }
        public int UpdateJsonTokenByUserId(int nUserId, EmailServerType emailServerType, string jsonToken) { GetByUserId(nUserId)["JsonToken"] = jsonToken; return 1; }
        public void ClearByUserId(int nUserId) => GetByUserId(nUserId)?.Delete();

        class ClientProxy : RealProxy
        {
            readonly IEmailServers emailServers;

            public ClientProxy(IEmailServers emailServers) : base(typeof(IDataAccessClient)) { this.emailServers = emailServers; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == "get_EmailServers" ? new ReturnMessage(emailServers, null, 0, call.LogicalCallContext, call) : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }
    }
}

// Stands for the Google and Microsoft sign-in services, which can't be had here: what a completed sign-in leaves in
// the user's EmailServers row (a Google token response; an MSAL token cache with the signed-in account and a fresh
// access token, a JWT naming the user, for the mail scopes).
using System;
using System.Text;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Json;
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
}

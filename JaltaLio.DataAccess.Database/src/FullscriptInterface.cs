/*
 * Wraps an OAuth-protected HTTP API whose addresses and client credentials come from app settings:
 * it builds the authorization URL, exchanges an authorization code or refresh token for tokens,
 * revokes tokens, and reads or writes clinic, practitioner, patient, treatment-plan link and
 * catalog variant data. Every public call first goes through a GetConfig overload, which runs
 * Initialize to load the settings and create one HttpClient shared by all instances. Each request
 * is sent synchronously by blocking on SendAsync, and the body is parsed into an ExpandoObject.
 * ThrowErrorIfNeeded then turns an "error" field into an exception before any other field is read.
 * The bearer-token calls expect an access token obtained earlier from CreateToken or RefreshToken.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    class FullscriptInterface : DataAccessObject
    {
        /// <summary>
        /// Static, so the settings load once per process rather than once per instance; it is set
        /// only after every setting is read and the client exists.
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// Filled by Initialize and handed out only through the GetConfig overloads.
        /// </summary>
        private static string usApiUrl;
        private static string usClientId;
        private static string usClientSecret;
        private static string usRedirectUrl;

        /// <summary>
        /// One client reused for every request instead of one per call; it is never disposed here.
        /// </summary>
        private static HttpClient httpClient;

        /// <summary>
        /// AppSettings returns null for a missing key, so ToString throws NullReferenceException;
        /// initialized then stays false and the next call tries the whole load again.
        /// </summary>
        private void Initialize()
        {
            if (initialized) return;

            usApiUrl = ConfigurationManager.AppSettings["Fullscript.us.ApiUrl"].ToString();
            usClientId = ConfigurationManager.AppSettings["Fullscript.us.ClientId"].ToString();
            usClientSecret = ConfigurationManager.AppSettings["Fullscript.us.ClientSecret"].ToString();
            usRedirectUrl = ConfigurationManager.AppSettings["Fullscript.us.RedirectUrl"].ToString();

            httpClient = new HttpClient();

            initialized = true;
        }

        /// <summary>
        /// Overload for bearer-token calls, which need only the base URL.
        /// </summary>
        private void GetConfig(out string apiUrl)
        {
            Initialize();
            apiUrl = usApiUrl;
        }

        /// <summary>
        /// Overload for OAuth calls, which also send the client credentials and redirect URL.
        /// </summary>
        private void GetConfig(out string apiUrl, out string clientId, out string clientSecret, out string redirectUrl)
        {
            Initialize();
            apiUrl = usApiUrl;
            clientId = usClientId;
            clientSecret = usClientSecret;
            redirectUrl = usRedirectUrl;
        }

        public void GetAuthorizationUrls(out string requestAuthorizationUrl, out string redirectUrl)
        {
            // The redirect URL goes straight to the caller's out parameter, so the caller sees the
            // same value that is put into the authorization URL.
            GetConfig(out string apiUrl, out string clientId, out string clientSecret, out redirectUrl);

            // Values are inserted without URL encoding, so they must already be valid in a query
            // string; base A with client id C gives
            // A/oauth/authorize?client_id=C&redirect_uri=...&response_type=code.
            requestAuthorizationUrl = $"{apiUrl}/oauth/authorize?client_id={clientId}&redirect_uri={redirectUrl}&response_type=code";
        }

        public void CreateToken(string accessCode, out string accessToken, out DateTime accessTokenExpiration, out string refreshToken)
        {
            accessToken = "";
            refreshToken = "";

            GetConfig(out string apiUrl, out string clientId, out string clientSecret, out string redirectUrl);

            // The token request is sent as a JSON body; the content type is replaced below because
            // StringContent defaults to text/plain.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}/api/oauth/token"))
            using (StringContent content = new StringContent(JsonConvert.SerializeObject(new
            {
                grant_type = "authorization_code",
                client_id = clientId,
                client_secret = clientSecret,
                code = accessCode,
                redirect_uri = redirectUrl,
            })))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                request.Content = content;

                // The status code is not checked here, so only an "error" field in the body raises
                // an exception; a body lacking the oauth member fails when it is read below.
                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    // ExpandoObject exposes nested JSON objects as dynamic members; reading a
                    // member that is absent throws at runtime.
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);

                    accessToken = data.oauth.access_token;
                    // expires_in is seconds from now, turned into an absolute UTC time; 3600
                    // received at 10:00 UTC gives 11:00 UTC.
                    accessTokenExpiration = DateTime.UtcNow.AddSeconds(data.oauth.expires_in);
                    // Returned so the caller can keep it for the next RefreshToken call.
                    refreshToken = data.oauth.refresh_token;
                }
            }
        }

        /// <summary>
        /// Same exchange and response handling as CreateToken, but with grant_type refresh_token
        /// and the stored refresh token in place of the code.
        /// </summary>
        public void RefreshToken(string token, out string accessToken, out DateTime accessTokenExpiration, out string refreshToken)
        {
            accessToken = "";
            refreshToken = "";

            GetConfig(out string apiUrl, out string clientId, out string clientSecret, out string redirectUrl);

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}/api/oauth/token"))
            using (StringContent content = new StringContent(JsonConvert.SerializeObject(new
            {
                grant_type = "refresh_token",
                client_id = clientId,
                client_secret = clientSecret,
                refresh_token = token,
                redirect_uri = redirectUrl
            })))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                request.Content = content;

                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);

                    accessToken = data.oauth.access_token;
                    accessTokenExpiration = DateTime.UtcNow.AddSeconds(data.oauth.expires_in);
                    refreshToken = data.oauth.refresh_token;
                }
            }
        }

        public void RevokeToken(string token)
        {
            GetConfig(out string apiUrl, out string clientId, out string clientSecret, out string redirectUrl);

            // The anonymous member token takes its JSON name from the parameter name; success is
            // simply the absence of an error field, and nothing is returned.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}/api/oauth/revoke"))
            using (StringContent content = new StringContent(JsonConvert.SerializeObject(new
            {
                client_id = clientId,
                client_secret = clientSecret,
                token,
            })))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                request.Content = content;

                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);
                }
            }
        }

        /// <summary>
        /// Reads the clinic that the bearer token belongs to.
        /// </summary>
        public void GetClinic(string token, out string id, out string name)
        {
            id = "";
            name = "";

            GetConfig(out string apiUrl);

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, $"{apiUrl}/api/clinic"))
            {
                // The header is set per request rather than on the shared client, because each
                // caller may hold a different token.
                request.Headers.Add("Authorization", $"Bearer {token}");

                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);

                    id = data.clinic.id;
                    name = data.clinic.name;
                }
            }
        }

        /// <summary>
        /// <see cref="Dictionary{TKey, TValue}"/> where the key is the fullscript id, and the value is the practitioner's name
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetPractitioners(string token)
        {
            GetConfig(out string apiUrl);

            // Keyed by the remote id; Add throws ArgumentException if the response repeats an id.
            var practitioners = new Dictionary<string, string>();

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, $"{apiUrl}/api/clinic/practitioners"))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);

                    // An empty list is treated as an error rather than returned as an empty
                    // dictionary.
                    if (data.practitioners.Count <= 0)
                        throw new Exception("Unexpected response: the practitioner was not retrieved");

                    for (int i = 0; i < data.practitioners.Count; i++)
                    {
                        string fullscriptId = data.practitioners[i].id;
                        string firstName = data.practitioners[i].first_name;
                        string lastName = data.practitioners[i].last_name;

                        // Trim drops the joining space when a part is empty or null; first name ""
                        // and last name "Lee" give "Lee".
                        string name = $"{firstName} {lastName}".Trim();
                        practitioners.Add(fullscriptId, name);
                    }
                }
            }

            return practitioners;
        }

        /// <summary>
        /// Sends a partial update for one patient; any gender other than "M" is sent as "female",
        /// while home_number and consents_to_sms are fixed values.
        /// </summary>
        public void UpdatePatient(string token, string id, string firstName, string lastName, string email, DateTime dateOfBirth, string mobileNumber, string gender)
        {
            GetConfig(out string apiUrl);

            // The patient id is placed in the path unescaped.
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PATCH"), $"{apiUrl}/api/clinic/patients/{id}"))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                using (StringContent content = new StringContent(JsonConvert.SerializeObject(new
                {
                    first_name = firstName,
                    last_name = lastName,
                    email = email,
                    date_of_birth = dateOfBirth.ToString("yyyy-MM-dd"),
                    mobile_number = mobileNumber,
                    home_number = "0",
                    gender = gender == "M" ? "male" : "female",
                    consents_to_sms = "true"
                })))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    request.Content = content;

                    using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                        ThrowErrorIfNeeded(data);

                        // The error-field check runs first for a readable message;
                        // EnsureSuccessStatusCode then throws for any other non-2xx status,
                        // including an empty body, which parses to null and passes
                        // ThrowErrorIfNeeded.
                        response.EnsureSuccessStatusCode();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the patient and a draft treatment-plan link in one POST; the patient object has
        /// the same fields and gender mapping as UpdatePatient, plus the practitioner id.
        /// </summary>
        public void CreateDraftTreatmentPlanLink(string token, string firstName, string lastName, string email, DateTime dateOfBirth, string mobileNumber, string gender, bool sendWelcomeEmail, string practionerId, out string patientId, out string link)
        {
            link = "";

            GetConfig(out string apiUrl);

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}/api/clinic/dynamic_links/treatment_plans"))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                using (StringContent content = new StringContent(JsonConvert.SerializeObject(new
                {
                    patient = new
                    {
                        first_name = firstName,
                        last_name = lastName,
                        email = email,
                        date_of_birth = dateOfBirth.ToString("yyyy-MM-dd"),
                        mobile_number = mobileNumber,
                        home_number = "0",
                        gender = gender == "M" ? "male" : "female",
                        consents_to_sms = "true"
                    },
                    practitioner = new
                    {
                        id = practionerId
                    }
                })))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    request.Content = content;

                    using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                        ThrowErrorIfNeeded(data);

                        // patientId is the id assigned by the remote side and is the value
                        // UpdatePatient later takes as its id.
                        link = data.dynamic_links.redirect_url;
                        patientId = data.dynamic_links.patient.id;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the product name and brand name for one catalog variant id.
        /// </summary>
        public void GetVariant(string token, string id, out string name, out string brand)
        {
            GetConfig(out string apiUrl);

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, $"{apiUrl}/api/catalog/variants/{id}"))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    dynamic data = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    ThrowErrorIfNeeded(data);

                    name = data.variant.product.name;
                    brand = data.variant.product.brand.name;
                }
            }
        }

        private void ThrowErrorIfNeeded(dynamic data)
        {
            // A null body, as from an empty response, fails the cast and passes without an
            // exception.
            var result = data as IDictionary<string, Object>;

            //OAuth try
            if (result != null && result.ContainsKey("error"))
            {
                // The description is appended only when present and not empty; error
                // "invalid_grant" with description "expired" gives "invalid_grant: expired".
                string message = data.error;

                if (result.ContainsKey("error_description") && data.error_description != "")
                    message += ": " + data.error_description;
                
                throw new Exception(message);
            }
        }

    }
}

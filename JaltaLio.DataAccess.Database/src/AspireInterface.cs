/*
 * Wraps a remote participant API whose endpoints and client credentials come from app settings. It
 * obtains a bearer token with the OAuth2 client-credentials grant, registers a participant by
 * POSTing JSON, and looks up a participant's points total by email. Every request goes through one
 * static HttpClient and blocks on each async call, so the work runs on the caller's thread.
 * getToken caches the token per instance, so every Register or GetPoints call on one instance
 * after a successful fetch reuses the same token. A non-200 response becomes an exception, which
 * includes the response body where the body has been read.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    public class AspireInterface
    {
        /// <summary>
        /// Set once by the static constructor and shared by all instances.
        /// </summary>
        private static string aspireApiUrl;
        private static string aspireTokenUrl;
        private static string aspireClientId;
        private static string aspireClientSecret;
        /// <summary>
        /// One HttpClient is shared across instances so connections are reused instead of opened
        /// for each request.
        /// </summary>
        private static HttpClient httpClient;
        /// <summary>
        /// Per-instance token cache; it stays empty until getToken gets a 200 reply.
        /// </summary>
        private string aspireToken;

        /// <summary>
        /// Runs once before first use. If a setting is missing, the indexer returns null and
        /// ToString throws, so the type fails to initialize.
        /// </summary>
        static AspireInterface()
        {
            aspireApiUrl = System.Configuration.ConfigurationManager.AppSettings["AspireApiUrl"].ToString();
            aspireTokenUrl = System.Configuration.ConfigurationManager.AppSettings["AspireTokenUrl"].ToString();
            aspireClientId = System.Configuration.ConfigurationManager.AppSettings["AspireClientId"].ToString();
            aspireClientSecret = System.Configuration.ConfigurationManager.AppSettings["AspireClientSecret"].ToString();
            httpClient = new HttpClient();
        }

        public AspireInterface()
        {

        }

        /// <summary>
        /// Returns the cached token if there is one. Otherwise it posts
        /// grant_type=client_credentials with the client id and secret as a form body, then stores
        /// and returns the access_token member of the JSON reply. A non-200 status throws before
        /// anything is cached, so the next call tries again.
        /// </summary>
        private string getToken()
        {
            if (!String.IsNullOrEmpty(aspireToken)) return aspireToken;
            List<KeyValuePair<string, string>> lstParams = new List<KeyValuePair<string, string>>();
            lstParams.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
            lstParams.Add(new KeyValuePair<string, string>("client_id", aspireClientId));
            lstParams.Add(new KeyValuePair<string, string>("client_secret", aspireClientSecret));
            using (var content = new FormUrlEncodedContent(lstParams))
            {
                // Blocks on the task so the method can stay synchronous.
                var httpResponseMessage = httpClient.PostAsync(aspireTokenUrl, content).GetAwaiter().GetResult();
                using (httpResponseMessage)
                {
                    if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        throw new Exception("Could not get Aspire access_token");
                    }
                    // The reply is parsed into an ExpandoObject so access_token can be read
                    // dynamically. If that member is absent, the dynamic read throws.
                    dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    aspireToken = json.access_token;
                    return aspireToken;
                }
            }
        }

        /// <summary>
        /// Serializes the fields and POSTs them to AspireApiUrl + "/participant" with the bearer
        /// token. Any status other than 200 throws with the server's response text.
        /// </summary>
        public void Register(string firstName, string lastName, DateTime dob, string gender, string emailAddress, string address1, string zip, string phone)
        {
            try
            {
                // Only a 10-character phone is kept. For example, "5551234567" passes, while
                // "555-123-4567" (12 characters) is blanked and later removed from the JSON.
                if (phone.Length != 10)
                {
                    phone = "";
                }
                string strJson = JsonConvert.SerializeObject(
                    new
                    {
                        firstName,
                        lastName,
                        dateOfBirth = dob.ToString("yyyy-MM-dd"),
                        gender,
                        emailAddress,
                        address1,
                        zip,
                        phone
                    }
                );

                // Removes the empty phone pair from the serialized text so the property is left
                // out rather than sent as "". The match depends on phone being serialized last,
                // after a comma.
                if (phone == "")
                {
                    strJson = strJson.Replace(",\"phone\":\"\"", "");
                }

                using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, aspireApiUrl + "/participant"))
                {
                    httpRequestMessage.Headers.Add("Accept", "application/json");
                    // getToken may make its own HTTP call here, before this request is sent.
                    httpRequestMessage.Headers.Add("Authorization", "Bearer " + getToken());
                    // StringContent defaults to text/plain, so the JSON media type is set explicitly.
                    using (var content = new StringContent(strJson, System.Text.Encoding.UTF8, "application/json"))
                    {
                        httpRequestMessage.Content = content;
                        var httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
                        using (httpResponseMessage)
                        {
                            // The body is read before the status check so it can go into the
                            // exception message.
                            string strResponse = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                throw new Exception("Could not register patient in Aspire: " + strResponse);
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches participants by the URL-encoded email and returns pointsTotal as a double when
        /// the returned emailAddress matches the input. It returns null when the emails differ, and
        /// PatientAspire.Enroll treats that null as "not registered".
        /// </summary>
        public double? GetPoints(string emailAddress)
        {
            try
            {
                string strEmailAddress = HttpUtility.UrlEncode(emailAddress);
                using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, aspireApiUrl + "/participant/search?emailAddress=" + strEmailAddress))
                {
                    httpRequestMessage.Headers.Add("Accept", "application/json");
                    httpRequestMessage.Headers.Add("Authorization", "Bearer " + getToken());
                    var httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
                    using (httpResponseMessage)
                    {
                        string strResponse = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            throw new Exception("Could not get patient's points in Aspire: " + strResponse);
                        }
                        dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(strResponse);
                        string JSONemailAddress = Convert.ToString(json.emailAddress);
                        if (emailAddress.ToLower() == JSONemailAddress.ToLower())
                        {
                            // Converts whatever numeric type the JSON parser produced; an integer
                            // 150 becomes 150.0.
                            return Convert.ToDouble(json.pointsTotal);
                        }
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

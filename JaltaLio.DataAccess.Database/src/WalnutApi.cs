/*
 * Wraps two calls to an HTTP API whose base URL comes from the WalnutApiUrl app setting, sending
 * both through one shared HttpClient and blocking on each async call. Each call first inserts a
 * log row with Client.Walnut.InsertRequest. After the response comes back, it stores the response
 * text and an error flag with UpdateRequestResponse. A non-OK status becomes a WalnutException
 * built from the body's errorCode and errorMessage. GetToken posts client credentials and returns
 * a session token and expiry, while GetProviderByPublicKey sends a bearer token from
 * Client.Walnut.GetJaltaLioToken and maps the body to a typed response.
 */
using NLog;
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
    internal partial class WalnutApi : DataAccessObject
    {
        /// <summary>
        /// Static, so every instance shares one base URL and one HttpClient.
        /// </summary>
        private static string apiUrl;
        private static HttpClient httpClient;

        static WalnutApi()
        {
            try
            {
                // Any exception here is discarded, so both fields stay null and the first request
                // built or sent afterwards throws instead.
                apiUrl = ConfigurationManager.AppSettings["WalnutApiUrl"].ToString();
                httpClient = new HttpClient();
            }
            catch { }
        }

        internal WalnutApi() : base()
        { }

        internal void GetToken(int jaltaLioPracticeId, int providerId, string requestType, string clientId, string clientSecret, out string sessionToken, out int expiresIn)
        {
            try
            {
                string requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    clientId = clientId,
                    clientSecret = clientSecret
                });

                // Copy of the body with the secret masked, so the stored log row never holds the
                // real client secret.
                string logBody = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    clientId = clientId,
                    clientSecret = "***"
                });

                // Serialize and log request
                int walnutRequestId = Client.Walnut.InsertRequest(jaltaLioPracticeId, providerId, requestType, logBody);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/oauth/token"))
                {
                    using (StringContent content = new StringContent(requestBody, null, "application/json"))
                    {
                        request.Content = content;

                        // GetAwaiter().GetResult() blocks the calling thread and rethrows the
                        // original exception rather than an AggregateException.
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            string responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            // The body is parsed before the status check so error fields can be
                            // read; a non-JSON body throws here and leaves the log row without a
                            // response.
                            dynamic response2 = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responseText);

                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                // Reading a member the ExpandoObject lacks throws a
                                // RuntimeBinderException, not null.
                                string errorCode = response2.errorCode;
                                string errorText = response2.errorMessage;
                                // For errorCode "E1" and errorMessage "bad", this gives "E1: bad".
                                string errorMessage = errorCode + ": " + errorText;
                                Client.Walnut.UpdateRequestResponse(walnutRequestId, responseText, true, errorMessage);
                                throw new WalnutException(errorMessage);
                            }
                            else
                            {
                                Client.Walnut.UpdateRequestResponse(walnutRequestId, responseText, false, "");

                                // Convert.ToString returns an empty string for a null token, and
                                // Convert.ToInt32 throws if expiresIn exceeds the int range.
                                sessionToken = Convert.ToString(response2.sessionToken);
                                expiresIn = Convert.ToInt32(response2.expiresIn);
                            }
                        }
                    }
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace; the catch changes nothing.
                throw;     
            }
        }

        internal GetProviderByPublicKeyResponse GetProviderByPublicKey(string publicKey)
        {
            try
            {
                // Log request
                int walnutRequestId = Client.Walnut.InsertRequest(0, 0, "GetProviderByPublicKey", "");

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, apiUrl + "/platform/provider/public-key"))
                {
                    request.Headers.Add("accept", "application/json");
                    request.Headers.Add("publicKey", publicKey);
                    // The bearer token goes in a custom sessionToken header rather than
                    // Authorization.
                    request.Headers.Add("sessionToken", "Bearer " + Client.Walnut.GetJaltaLioToken());

                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        string responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        dynamic response2 = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responseText);

                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            string errorCode = response2.errorCode;
                            string errorText = response2.errorMessage;
                            string errorMessage = errorCode + ": " + errorText;
                            Client.Walnut.UpdateRequestResponse(walnutRequestId, responseText, true, errorMessage);
                            throw new WalnutException(errorMessage);
                        }
                        else
                        {
                            Client.Walnut.UpdateRequestResponse(walnutRequestId, responseText, false, "");

                            // On success, the same text is deserialized a second time into the
                            // typed response.
                            return Newtonsoft.Json.JsonConvert.DeserializeObject<GetProviderByPublicKeyResponse>(responseText);
                        }
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, keeping the stack trace.
                throw;
            }
        }
    }
}

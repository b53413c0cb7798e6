/*
 * Wraps the remote HTTP calls for token generation, prefill submission, login and transaction
 * lookup. Each method builds its own HttpClient with a base address made of the CareCreditUrl app
 * setting plus a path segment, waits synchronously on the async calls, and rethrows any failure
 * inside its try block as a new Exception with the original as inner exception. In finally it
 * writes one Client.CareCreditLog row holding the URL, endpoint, request, status, reason and
 * response captured up to that point. Token and login requests take their client credentials from
 * app settings. The two Convert helpers mask the secret and the access token before anything is
 * logged.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The class keeps no state between calls; every request opens and disposes its own HttpClient.
    /// </summary>
    public class CareCreditService : DataAccessObject
    {
        // Request new authorization token from carecredit
        public AuthResponse RequestNewAuthToken(int nPatientId)
        {
            // The log fields start empty, so a failure before a field is filled logs an empty
            // string for it.
            string strCareCreditRequest = "";
            string strUrl = "";
            string strEndPoint = "tokengen";

            string strStatusCode = "";
            string strReason = "";
            string strCareCreditResponse = "";

            // Generate message
            var authRequest = new AuthRequest {
                grant_type = "client_credentials",
                client_id = System.Configuration.ConfigurationManager.AppSettings["CareCreditUserName"].ToString(),
                client_secret = System.Configuration.ConfigurationManager.AppSettings["CareCreditPassword"].ToString(),
                scope = "default"
            };

            // Only the logged copy is masked; authRequest still holds the real secret for the post
            // below.
            strCareCreditRequest = ConvertAuthRequestToJson(authRequest);

            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // Relative URI resolution appends "tokengen" to the "v1.0/" base; this needs
                    // CareCreditUrl to end with "/", or its last path segment is replaced.
                    client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["CareCreditUrl"].ToString() + "v1.0/");
                    strUrl = client.BaseAddress.ToString();

                    HttpResponseMessage response = client.PostAsJsonAsync(strEndPoint, authRequest).Result;  // Blocking call!

                    strStatusCode = response.StatusCode.ToString();
                    strReason = response.ReasonPhrase;

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Response status code not success. Status code: {0}; Content: {1}.", response.StatusCode, response.Content));
                    }

                    var t = response.Content.ReadAsAsync<AuthResponse>();
                    t.Wait();

                    AuthResponse authResponse = t.Result;
                    // Serialized before the null check, so a null body is logged as well.
                    strCareCreditResponse = ConvertAuthResponseToJson(authResponse);

                    if (authResponse == null)
                    {
                        throw new Exception(string.Format("Empty response."));
                    }

                    return authResponse;
                }
            }
            catch (Exception ex)
            {
                // Errors thrown inside the try, including the non-success and empty-response ones,
                // reach the caller with this prefix added.
                throw new Exception(String.Format("An error occurred while trying to request a new authorization token. Error: {0}", ex.Message), ex);
            }
            finally
            {
                Client.CareCreditLog.Insert(nPatientId, "RequestNewAuthToken", strUrl, strEndPoint, strCareCreditRequest, strStatusCode, strReason, strCareCreditResponse);
            }
        }

        public string GetPrefillReferenceId(string strAuthToken, PrefillRequest prefillRequest, int nPatientId)
        {
            string strPrefillRequest = "";
            string strUrl = "";
            string strEndPoint = "prefill";

            string strStatusCode = "";
            string strReason = "";
            string strPrefillResponse = "";

            // This check sits outside the try, so an empty token throws without wrapping or a log
            // row; a null token passes it.
            if (strAuthToken == "")
            {
                throw new Exception("Authorization token not provided.");
            }

            try
            {
                // Step 6 -> POST /tmspb/prefill
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", strAuthToken);

                    client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["CareCreditUrl"].ToString() + "tmspb/");
                    strUrl = client.BaseAddress.ToString();

                    var jsonFormatter = new System.Net.Http.Formatting.JsonMediaTypeFormatter();
                    // Null fields, such as empty patient values turned to null by GetValueOfField,
                    // are left out of the JSON body.
                    jsonFormatter.SerializerSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                    // After serialization, a fee written exactly as 10.0 is rewritten to 10.00;
                    // the lookahead leaves values such as 10.05 or 10.00 unchanged, and other
                    // amounts are not touched.
                    HttpContent httpContent = new System.Net.Http.StringContent(Regex.Replace(new ObjectContent<PrefillRequest>(prefillRequest, jsonFormatter).ReadAsStringAsync().Result, "\"estimatedFeeAmount\":10\\.0(?![0-9])", "\"estimatedFeeAmount\":10.00"), System.Text.Encoding.UTF8, "application/json");

                    // The logged request is the exact body that is posted.
                    strPrefillRequest = httpContent.ReadAsStringAsync().Result;
                    HttpResponseMessage response = client.PostAsync(strEndPoint, httpContent).Result; // Blocking call!

                    strStatusCode = response.StatusCode.ToString();
                    strReason = response.ReasonPhrase;

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception (string.Format("Response status code not success. Status code: {0}; Content: {1}.", response.StatusCode, response.Content));
                    }

                    var t = response.Content.ReadAsStringAsync();
                    t.Wait();

                    strPrefillResponse = t.Result;

                    // Json to PrefillResponse object
                    PrefillResponse prefillResponse = new JavaScriptSerializer().Deserialize<PrefillResponse>(strPrefillResponse);

                    // HTTP success is not enough: the body's responseCode must also be the string
                    // "200".
                    if (prefillResponse.responseCode != "200")
                    {
                        throw new Exception(String.Format("Response not success. Response code: {0}; Response description: {1}; Parameter: {2}.", prefillResponse.responseCode, prefillResponse.responseDesc, prefillResponse.parameter ?? ""));
                    }

                    return prefillResponse.referenceID;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("An error occurred while trying to get the prefill reference id. Error: {0}", ex.Message), ex);
            }
            finally
            {
                Client.CareCreditLog.Insert(nPatientId, "GetPrefillReferenceId", strUrl, strEndPoint, strPrefillRequest, strStatusCode, strReason, strPrefillResponse);
            }
        }

        /// <summary>
        /// Posts the client credentials to the login endpoint and takes the FSSESSION value from
        /// the response. It combines that value with the prefill reference id into a home URL; no
        /// bearer token is used.
        /// </summary>
        public string GetCareCreditHomeUrl(string strPrefillReferenceId, int nPatientId)
        {
            string strLoginRequest = "";
            string strUrl = "";
            string strEndPoint = "login";

            string strStatusCode = "";
            string strReason = "";
            string strLoginResponse = "";

            string strStepSevenUrl = "";

            try
            {
                // Submit client_credentials and receive OAuth token.
                var authRequest = new AuthRequest
                {
                    grant_type = "client_credentials",
                    client_id = System.Configuration.ConfigurationManager.AppSettings["CareCreditUserName"].ToString(),
                    client_secret = System.Configuration.ConfigurationManager.AppSettings["CareCreditPassword"].ToString(),
                    scope = "default"
                };
                strLoginRequest = ConvertAuthRequestToJson(authRequest);

                // Step 7 -> /login
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["CareCreditUrl"].ToString() + "v1.0/");
                    strUrl = client.BaseAddress.ToString();

                    HttpResponseMessage response = client.PostAsJsonAsync(strEndPoint, authRequest).Result;  // Blocking call!
                    strStatusCode = response.StatusCode.ToString();
                    strReason = response.ReasonPhrase;

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Response status code not success. Status code: {0}; Content: {1}.", response.StatusCode, response.Content));
                    }

                    var t = response.Content.ReadAsByteArrayAsync();
                    t.Wait();

                    strLoginResponse = Encoding.UTF8.GetString(t.Result, 0, t.Result.Length);

                    // Parse the code for send to next api
                    // The response holds a "com.syf.cookie" value of the form
                    //   SERVERID=...;FSSESSION=<code>; path=/; HttpOnly; secure
                    // Required data --> <code>
                    int nIndexCodeStart = strLoginResponse.IndexOf("com.syf.cookie\":\"");
                    
                    // Keeps the text after the cookie key and drops the final two characters of
                    // the response.
                    string strIndexCodeStart = strLoginResponse.Substring(nIndexCodeStart + "com.syf.cookie\":\"".Length);
                    strIndexCodeStart = strIndexCodeStart.Substring(0, strIndexCodeStart.Length - 2);

                    // For a value "SERVERID=a;FSSESSION=xyz; path=/", the text after "FSSESSION="
                    // up to the next ";" is taken, giving "xyz".
                    int nIndexFSSESSION = strIndexCodeStart.IndexOf("FSSESSION=");
                    string strIndexFSSESSION= strIndexCodeStart.Substring(nIndexFSSESSION + "FSSESSION=".Length);
                    int nIndexEnd = strIndexFSSESSION.IndexOf(";");
                    string codeValue = strIndexFSSESSION.Substring(0, nIndexEnd);

                    // Step 7 call carecredit_home -> {CareCreditUrl}tms/home?code="<code>"&rfID=<prefill reference id>
                    strStepSevenUrl = System.Configuration.ConfigurationManager.AppSettings["CareCreditUrl"].ToString() + "tms/home?code=\"" + codeValue + "\"&rfID=" + strPrefillReferenceId;
                    // The code is wrapped in literal double quotes in the query string, and the
                    // reference id is appended unencoded.
                    return strStepSevenUrl;                    
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("An error occurred while trying to get the CareCredit home url. Error: {0}", ex.Message), ex);
            }
            finally
            {
                // This log call also records the built URL, which stays empty when the call fails.
                Client.CareCreditLog.Insert(nPatientId, "GetCareCreditHomeUrl", strUrl, strEndPoint, strLoginRequest, strStatusCode, strReason, strLoginResponse, strStepSevenUrl);
            }
        }

        //Step 9
        public PullbackResponse GetPullbackResponse(string strAuthToken, string strReferenceId, int nPatientId)
        {
            // Unlike the prefill call, the empty-input checks run inside the try, so they are
            // wrapped and logged.
            string strPullbackRequest = "";
            string strUrl = "";
            string strEndPoint = "getTran";

            string strStatusCode = "";
            string strReason = "";
            string strCareCreditResponse = "";

            try
            {
                if (strAuthToken == "")
                {
                    throw new Exception("Authorization token not provided.");
                }

                if (strReferenceId == "")
                {
                    throw new Exception("Reference id not provided.");
                }

                //Api Example :
                //  https://trustpaymentsbridgestaging.syf.com/tmspb/getTran
                using (var client = new HttpClient())
                {
                    var pullBackRequest = new PullbackRequest()
                    {
                        referenceID =  strReferenceId
                    };
                    // This JSON is for the log; the post below serializes pullBackRequest again
                    // through PostAsJsonAsync.
                    strPullbackRequest = ConvertClassToJson(pullBackRequest);

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", strAuthToken);

                    client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["CareCreditUrl"].ToString() + "tmspb/");
                    strUrl = client.BaseAddress.ToString();

                    HttpResponseMessage response = client.PostAsJsonAsync(strEndPoint, pullBackRequest).Result;

                    strStatusCode = response.StatusCode.ToString();
                    strReason = response.ReasonPhrase;

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Response status code not success. Status code: {0}; Content: {1}.", response.StatusCode, response.Content));
                    }

                    var t = response.Content.ReadAsAsync<PullbackResponse>();
                    t.Wait();

                    PullbackResponse r = t.Result;
                    // The response is logged in full without masking.
                    strCareCreditResponse = ConvertClassToJson(r);

                    return r;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("An error occurred while trying to get the response from CareCredit. Error: {0}", ex.Message), ex);
            }
            finally
            {
			    Client.CareCreditLog.Insert(nPatientId, "GetPullbackResponse", strUrl, strEndPoint, strPullbackRequest, strStatusCode, strReason, strCareCreditResponse);
            }
        }

        private string ConvertClassToJson(object obj)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            return js.Serialize(obj);
        }

        // Serialize for logging without the client secret
        private string ConvertAuthRequestToJson(AuthRequest authRequest)
        {
            // The secret is swapped for asterisks only while serializing and is restored
            // afterwards, so the caller's object keeps the real value for the request.
            string strSecret = authRequest.client_secret;
            authRequest.client_secret = "********";
            string strJson = ConvertClassToJson(authRequest);
            authRequest.client_secret = strSecret;
            return strJson;
        }

        // Serialize for logging without the access token
        private string ConvertAuthResponseToJson(AuthResponse authResponse)
        {
            // A null response serializes as "null", which the caller stores in the log before its
            // own null check.
            if (authResponse == null)
            {
                return ConvertClassToJson(authResponse);
            }

            string strToken = authResponse.access_token;
            authResponse.access_token = "********";
            string strJson = ConvertClassToJson(authResponse);
            authResponse.access_token = strToken;
            return strJson;
        }
    }
}

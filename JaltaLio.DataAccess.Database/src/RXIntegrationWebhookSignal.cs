/*
 * Notifies an external webhook that one patient was merged into another. SendRxMergeSignal builds
 * a JSON event and resolves the webhook URL through getWebhookUrl. That helper fetches the URL
 * from AWS Systems Manager once and keeps it in the ASP.NET cache. The event is posted with a
 * Cognito bearer token over a shared HttpClient, and the outcome is logged instead of throwing on
 * a bad status.
 */
using JaltaLio.DataAccess;
using System;
using System.Configuration;
using Amazon.SimpleSystemsManagement;
using Amazon.SimpleSystemsManagement.Model;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;
using System.Net;

namespace JaltaLio.DataAccess.Database
{
    public class RXIntegrationWebhookSignal : DataAccessObject
    {
        private string getWebhookUrl()
        {
            // Needs a current HTTP request, since HttpContext.Current is null outside one and
            // reading Cache would then throw. Once stored, later calls reuse the URL without
            // calling Systems Manager again.
            object url = System.Web.HttpContext.Current.Cache["RXIntegration.WebhookSignal.Url"];
            if (url == null)
            {
                // The app setting holds the name of the Systems Manager parameter, not the URL
                // itself. The value is decrypted when fetched.
                string parameterName = ConfigurationManager.AppSettings["RXIntegration.WebhookSignal.Url"].ToString();

                GetParameterRequest getParameterRequest = new GetParameterRequest()
                {
                    Name = parameterName,
                    WithDecryption = true
                };

                using (AmazonSimpleSystemsManagementClient systemsManagementClient = new AmazonSimpleSystemsManagementClient())
                {
                    url = systemsManagementClient.GetParameterAsync(getParameterRequest).GetAwaiter().GetResult().Parameter.Value;

                    System.Web.HttpContext.Current.Cache["RXIntegration.WebhookSignal.Url"] = url;
                }
            }
            return Convert.ToString(url);            
        }
        /// <summary>
        /// Static, so every instance shares one HttpClient and its connections.
        /// </summary>
        static HttpClient httpClient = new HttpClient();

        public void SendRxMergeSignal(int sourcePatientId, int targetPatientId)
        {
            CognitoInterface cognitoInterface = new CognitoInterface();
            string id = Guid.NewGuid().ToString();
            var time = DateTime.UtcNow;
            var eventType = "patients.merge";
            string practice = Client.LoggedPracticeName;
            // Each event gets a new GUID id, the patient ids are sent as strings, and created is
            // the UTC time of the call as serialized by Json.NET.
            string body = JsonConvert.SerializeObject(new
            {
                id = id,
                type = eventType,
                created = time,
                data = new
                {
                    practice = practice,
                    source_id = sourcePatientId.ToString(),
                    target_id = targetPatientId.ToString()
                }
            });
            string requestData = body;
            string strWebhookUrl = getWebhookUrl();
            
            HttpMethod httpMethod = HttpMethod.Post;

            using (HttpRequestMessage request = new HttpRequestMessage(httpMethod, $"{strWebhookUrl}"))
            {
                request.Headers.Add("Accept", "application/json");
                request.Headers.Add("Authorization", "Bearer " + cognitoInterface.GetToken());
                using (StringContent content = new StringContent(requestData, Encoding.UTF8, "application/json"))
                {
                    request.Content = content;
                    // The call blocks until the response arrives, and network errors propagate as
                    // exceptions.
                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        string strContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // Only 200 counts as success. Any other status, 204 included, is logged as
                        // an error together with the request body and response text, and the
                        // method still returns normally.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            logger.Error("Could not send RX merge signal: {0}, {1}, {2}", requestData, response.StatusCode, strContent);
                        }
                        else
                        {
                            logger.Info("Sent RX merge signal: {0}, {1}, {2}", requestData, response.StatusCode, strContent);
                        }
                    }
                }
            }
        }
    }
}

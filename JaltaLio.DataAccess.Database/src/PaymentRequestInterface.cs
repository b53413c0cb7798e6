/*
 * Posts a payment request for a patient bill to the JaltaLio API and returns the id from the
 * reply. The API base address and one HttpClient are static, set once by the static constructor
 * and shared by every instance.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Dynamic;
using System.Net.Http;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class PaymentRequestInterface : DataAccessObject
    {
        private static string apiUrl = "";
        private static HttpClient httpClient = null;

        /// <summary>
        /// Any failure reading the setting is swallowed, leaving apiUrl empty and httpClient null.
        /// The error then surfaces only when GetReceiptToken runs.
        /// </summary>
        static PaymentRequestInterface()
        {
            try
            {
                apiUrl = ConfigurationManager.AppSettings["JaltaLioApiUrl"].ToString();
                httpClient = new HttpClient();
            }
            catch (Exception)
            {
            }
        }

        public string GetReceiptToken(int nPracticeId, int nUserId, int nPatientBillId)
        {
            try
            {
                // multiple is always sent as true.
                string strParams = JsonConvert.SerializeObject(new
                {
                    practice_id = nPracticeId,
                    patient_bill_id = nPatientBillId,
                    user_id = nUserId,
                    multiple = true
                });

                using (var request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/api/Payments/Requests"))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("Authorization", $"Bearer {Client.CognitoInterface.GetToken()}");

                    using (var contentJson = new StringContent(strParams, Encoding.UTF8, "application/json"))
                    {
                        request.Content = contentJson;

                        // Blocks on the async send and read so the method stays synchronous.
                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            // The body is parsed before the status check so an error reply's
                            // message can go into the exception. result? guards against a null
                            // parse.
                            dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                throw new Exception(string.Format("Payment request token not found. ERROR: {0} {1}", response.StatusCode, result?.message));
                            }

                            // Any status other than 200 throws, including other 2xx codes.
                            return (string)result.id;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

    }
}

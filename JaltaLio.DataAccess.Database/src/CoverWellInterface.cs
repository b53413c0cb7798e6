using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Class that communicates with CoverWell
    /// </summary>
    public class CoverWellInterface
    {
        #region Member Variables

        /// <summary>
        /// Static fields are shared by every instance, so constructing a second interface replaces
        /// the URL, key and client used by all existing instances.
        /// </summary>
        private static string coverWellApiUrl;
        private static string coverWellApiKey;
        private static HttpClient httpClient;

        #endregion

        #region Variables

        /// <summary>
        /// The name of the CoverWell product
        /// </summary>
        public const string CoverWellProductName = "CoverWell by InjectSure Protection";

        #endregion


        /// <summary>
        /// Constructor for the CoverWell Interface
        /// </summary>
        /// <param name="CoverWellApiKey"> The Key used to access CoverWell's API.</param>
        public CoverWellInterface(string CoverWellApiKey)
        {
            // Retrieve the API base URL from Configuration manager
            coverWellApiUrl = ConfigurationManager.AppSettings["CoverWellApiUrl"].ToString();
            // The key is sent on every request as the x-api-key header; it is not checked here, so
            // an empty or null key reaches the request unchanged.
            coverWellApiKey = CoverWellApiKey;
            // Create an HTTP Client for the API base URL
            httpClient = ((new HttpClient()));
        }

        /// <summary>
        /// Sends data to the CoverWell API.
        /// </summary>
        /// <param name="firstName">First name of patient</param>
        /// <param name="lastName">Last name of patient</param>
        /// <param name="email">Email of patient</param>
        /// <param name="phone">Phone number of patient</param>
        /// <param name="dob">Date of birth</param>
        /// <param name="billingStreet">Billing Address</param>
        /// <param name="billingCity">Billing City</param>
        /// <param name="billingState">Billing State</param>
        /// <param name="billingZipCode">Billing Zip code</param>
        /// <param name="billingCountry">Billing Country</param>
        /// <param name="payment">Payment amount</param>
        /// <param name="businessId">Business ID</param>
        /// <param name="businessName">Practice name</param>
        /// <param name="billId">Bill ID</param>
        /// <param name="procedureNames">Procedures performed</param>
        /// <param name="paymentType">Initial pay or Balance pay</param>

        /// <returns>DataRow with the result of the send transaction, either success or failure.</returns>
        public DataRow SendData(string firstName, string lastName, string email, string phone, string dob, string billingStreet, string billingCity, string billingState, string billingZipCode, string billingCountry, double payment, string businessId, string businessName, int billId, List<string> procedureNames, string paymentType)
        {
            // These defaults are what the row holds if the send fails before the reply is read.
            string payloadJson = string.Empty;
            string responseString = string.Empty;
            Boolean success = false;
            string eventId = string.Empty;
            string errorMessage = string.Empty;

            try
            {
                var payload = new
                {
                    firstName = firstName,
                    lastName = lastName,
                    email = email,
                    phone = phone,
                    dob = dob,
                    billingStreet = billingStreet,
                    billingCity = billingCity,
                    billingState = billingState,
                    billingZipCode = billingZipCode,
                    billingCountry = billingCountry,
                    payment = payment,
                    businessId = businessId,
                    businessName = businessName,
                    billId = billId,
                    procedureNames = procedureNames,
                    paymentType = paymentType
                };

                payloadJson = JsonConvert.SerializeObject(payload);

                // Each call builds a fresh request because an HttpRequestMessage can be sent only
                // once.
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, coverWellApiUrl))
                {
                    // Create request header
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("x-api-key", coverWellApiKey);
                    // Add body to the request
                    using (StringContent httpBody = new StringContent(payloadJson))
                    {
                        // StringContent without a media type sends text/plain with UTF-8, so the
                        // JSON body is not labelled application/json.
                        request.Content = httpBody;
                        // Send the request and block until we get a response
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            // read response content
                            responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            // This branch sets the failure values, but they are recomputed by the
                            // Contains check below, which always runs.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                // API could not process this request.
                                success = false;
                                eventId = "";
                                errorMessage = responseString;
                            }

                            // Success is decided by searching the reply text, not by status code;
                            // a non-OK reply that contains "Success: True" is still reported as
                            // success, since this check overrides the one above.
                            if (responseString.Contains("Success: True"))
                            {
                                //Sucessful transaction
                                string contestId = responseString.Substring(responseString.IndexOf("EventID:") + 9, responseString.Length - (responseString.IndexOf("EventID:") + 9));
                                success = true;
                                eventId = contestId;
                                errorMessage = "";
                            }
                            else
                            {
                                // API could not process this request.
                                success = false;
                                eventId = "";
                                errorMessage = responseString;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so callers of this overload get no result
                // row on a network, serialization or parsing failure.
                throw;
            }

            // The row always has the same five columns whatever the outcome; on failure eventId is
            // empty and errorMessage holds the reply text.
            return DataAccessCacheExtensions.ToDataRow(new
            {
                payloadJson = payloadJson,
                responseString = responseString,
                success = success,
                eventId = eventId,
                errorMessage = errorMessage
            }, null);
        }
        /// <summary>
        /// Same request and reply handling as the overload above, but the payload object is
        /// serialized as given and exceptions are caught rather than rethrown.
        /// </summary>
        public DataRow SendData(CoverWellPayload payload)
        {
            string payloadJson = string.Empty;
            string responseString = string.Empty;
            Boolean success = false;
            string eventId = string.Empty;
            string errorMessage = string.Empty;

            try
            {
               
                payloadJson = JsonConvert.SerializeObject(payload);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, coverWellApiUrl))
                {
                    // Create request header
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("x-api-key", coverWellApiKey);
                    // Add body to the request
                    using (StringContent httpBody = new StringContent(payloadJson))
                    {
                        request.Content = httpBody;
                        // Send the request and block until we get a response
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            // read response content
                            responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                // API could not process this request.
                                success = false;
                                eventId = "";
                                errorMessage = responseString;
                            }

                            if (responseString.Contains("Success: True"))
                            {
                                //Sucessful transaction
                                string contestId = responseString.Substring(responseString.IndexOf("EventID:") + 9, responseString.Length - (responseString.IndexOf("EventID:") + 9));
                                success = true;
                                eventId = contestId;
                                errorMessage = "";
                            }
                            else
                            {
                                // API could not process this request.
                                success = false;
                                eventId = "";
                                errorMessage = responseString;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This overload never throws from the send; it returns a row with success false
                // and the stack trace as the error. Any values set before the failure, such as the
                // payload JSON or reply, are kept in the row.
                errorMessage = e.StackTrace;
            }

            return DataAccessCacheExtensions.ToDataRow(new
            {
                payloadJson = payloadJson,
                responseString = responseString,
                success = success,
                eventId = eventId,
                errorMessage = errorMessage
            }, null);
        }
    }
}

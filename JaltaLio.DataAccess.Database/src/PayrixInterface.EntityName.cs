/*
 * Fetches an entity's name from the Payrix API with a blocking GET to the entities endpoint, using
 * the class's shared httpClient, apiUrl and apiKey, and turns API errors into PayrixException.
 */
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface:DataAccessObject
    {
        /// <summary>
        /// Returns null when the response's data array is empty.
        /// </summary>
        private  string GetEntityNameById(string strId)
        {
            try
            {
                string entityName = null;
                using (var requestMessage =
                     new HttpRequestMessage(HttpMethod.Get, apiUrl + $"/entities/{strId}"))
                {
                    requestMessage.Headers.Add("Accept", "application/json");
                    requestMessage.Headers.Add("APIKEY", apiKey);
                    using (var response = httpClient.SendAsync(requestMessage).GetAwaiter().GetResult())
                    {
                        var responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // Members are bound at run time, so the body is parsed before the status
                        // check and must hold response.errors even on failure.
                        dynamic data = JsonConvert.DeserializeObject<ExpandoObject>(responseBody);
                        if (response.StatusCode != HttpStatusCode.OK || data.response.errors.Count > 0)
                        {
                            string message = responseBody;
                            if (data.response.errors.Count > 0)
                            {
                                // The first error's msg replaces the raw body; a non-OK status
                                // with no errors keeps the whole body as the message.
                                message = data.response.errors[0].msg;
                            }
                            throw new PayrixException(message);
                        }

                        if (data.response.data.Count > 0)
                        {
                            // Only the first record's name is used.
                            entityName = Convert.ToString(data.response.data[0].name);
                        }
                    }
                }
                return entityName;
            }
            catch (Exception ex)
            {

                // A bare throw keeps the original stack trace.
                throw;
            }
        }
}
}

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Dynamic;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Payrix interface implementation. This interface consumes the <i>Payrix REST API</i> via http protocol on the 'https://api.payrix.com'
    /// end-point. The payrix signup and customization procedure can be reviewed on <a href="https://payrix.transactiongateway.com/consumer/">Payrix</a>.
    /// Also review the Payrix REST API at <a href="https://api.payrix.com/docs/">Payrix API DOC</a>
    /// </summary>
    internal partial class PayrixInterface : DataAccessObject
    {
        /// <summary>
        /// Returns the entity of the first merchant record for strId, or null when the response
        /// holds no records; throws PayrixException when the call fails or reports errors.
        /// </summary>
        private string GetMerchantEntityById(string strId)
        {
            try
            {
                using (var request = new HttpRequestMessage(
                    method: HttpMethod.Get,
                    // 'merchants' represent Physicians in our system ...
                    requestUri: apiUrl + "/merchants/" + strId
                ))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("APIKEY", apiKey);
                    // Blocks on the async calls because this method is synchronous.
                    using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        var jsonString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // converts JSON string to Dynamic Object
                        dynamic apiReturnObj = JsonConvert.DeserializeObject<ExpandoObject>(jsonString);
                        // A 200 response can still carry errors, so both the status code and the
                        // errors list must be checked before reading data.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK || apiReturnObj.response.errors.Count > 0)
                        {
                            // The raw body is kept as the message so a failure that lists no
                            // errors still reports what the processor sent back.
                            string errorMessage = jsonString; // we return the RAW error in the event we don't find the error message ahead of time.
                            if (apiReturnObj.response.errors.Count > 0)
                            {
                                errorMessage = apiReturnObj.response.errors[0].msg;
                            }
                            throw new PayrixException(errorMessage);
                        };
                        // An empty data list means no merchant matched the id, which is a normal
                        // outcome here rather than an error.
                        if (apiReturnObj.response.data.Count > 0)
                        {
                            return Convert.ToString(apiReturnObj.response.data[0].entity);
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

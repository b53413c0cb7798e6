/*
 * Creates a stored payment token by posting card details to the tokens endpoint, returning the new
 * payment id and passing the token id back through an out parameter. Each call inserts a
 * transaction record first and then updates it with either the payment id or the error message.
 * The HTTP calls are blocked on synchronously.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
        internal string CreateToken(string customerId, string method, string number, string cvv, string expiration, out string numberMasked, out string tokenId)
        {
            // The masked form, not the raw number, is what goes into the transaction record below.
            numberMasked = GetNumberMasked(number);

            // The returned id ties the later Update calls to this same record.
            var transactionId = Client.PayrixTransactions.Insert("CreateToken", "", "", "", customerId, method, numberMasked, "", "", "", "", 0d);

            try
            {
                var requestJson = JsonConvert.SerializeObject(new
                {
                    customer = customerId,
                    payment = new
                    {
                        number = number,
                        cvv = cvv
                    },
                    expiration = expiration
                });

                using (var request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}/tokens"))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("APIKEY", apiKey);

                    using (var content = new StringContent(requestJson))
                    {
                        request.Content = content;

                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseJson = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                            dynamic responseParsed = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responseJson);
                            // Failure means a non-OK status or a non-empty errors array, so an OK
                            // response that still carries errors is treated as failed.
                            if (response.StatusCode != HttpStatusCode.OK || responseParsed.response.errors.Count > 0)
                            {
                                string errorMessage = responseJson;
                                // The first error's msg is preferred; otherwise, for example on a
                                // non-OK status with no errors, the whole response body becomes
                                // the message.
                                if (responseParsed.response.errors.Count > 0)
                                {
                                    errorMessage = responseParsed.response.errors[0].msg;
                                }

                                // The record is updated before throwing so failed attempts are
                                // still logged.
                                Client.PayrixTransactions.Update(transactionId, "", "", errorMessage);

                                throw new PayrixException(errorMessage);
                            }

                            // Only the first element of data is read.
                            string paymentId = Convert.ToString(responseParsed.response.data[0].id);
                            tokenId = Convert.ToString(responseParsed.response.data[0].token);

                            Client.PayrixTransactions.Update(transactionId, "", paymentId, "");

                            return paymentId;
                        }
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

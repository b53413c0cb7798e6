/*
 * Looks up a card-terminal payment through the Payrix REST API and copies its outcome onto an
 * earlier transaction record. A new transaction row logs the lookup itself. A GET by terminal
 * payment id returns JSON. An error reply stores its message on that log row and throws. A good
 * reply clears the log row's message and writes status, approved, signature and tip to the
 * original row.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
        internal int GetTerminalPayment(int originalPayrixTransactionId, string terminalPaymentId)
        {
            // The log row is inserted before the request, so a failed lookup still leaves a
            // record; the lookup has no amount, so zero is stored.
            int payrixTransactionId = Client.PayrixTransactions.Insert("GetTerminalPayment", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, terminalPaymentId, 0d);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, apiUrl + "/terminalTxns/" + terminalPaymentId))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("APIKEY", apiKey);
                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        var jsonString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        dynamic jsonResult = JsonConvert.DeserializeObject<ExpandoObject>(jsonString);
                        // A 200 reply whose body lists errors also counts as a failure.
                        if (response.StatusCode != HttpStatusCode.OK || jsonResult.response.errors.Count > 0)
                        {
                            string errorMessage = jsonString;
                            // The first API error message is stored if there is one; otherwise, as
                            // with a non-200 reply and an empty errors list, the raw body is
                            // stored.
                            if (jsonResult.response.errors.Count > 0)
                            {
                                errorMessage = (string)jsonResult.response.errors[0].msg;
                            }

                            Client.PayrixTransactions.Update(payrixTransactionId, string.Empty, string.Empty, errorMessage);
                            throw new PayrixException(errorMessage);
                        }

                        // Only the first data entry is read, and approved, signature and tip stay
                        // 0 unless status is 1.
                        int status = Convert.ToInt32(jsonResult.response.data[0].status);
                        var approved = 0;
                        var signature = 0;
                        var tip = 0;
                        if (status == 1)
                        {
                            approved = Convert.ToInt32(jsonResult.response.data[0].approved);
                            signature = Convert.ToInt32(jsonResult.response.data[0].signature);
                            tip = Convert.ToInt32(jsonResult.response.data[0].tip);
                        }

                        Client.PayrixTransactions.Update(payrixTransactionId, string.Empty, string.Empty, string.Empty);
                        // The outcome goes onto the original transaction's row, while the caller
                        // receives the lookup row's id.
                        Client.PayrixTransactions.UpdateTerminalPayment(originalPayrixTransactionId, status, approved, signature, tip);
                        return payrixTransactionId;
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

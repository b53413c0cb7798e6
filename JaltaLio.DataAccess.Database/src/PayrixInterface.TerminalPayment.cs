/*
 * Starts a payment on a card terminal through a remote payments REST API and mirrors its progress
 * in a local transaction log. CreateTerminalPayment first inserts a log row to get an internal id,
 * then posts the terminal transaction as JSON with the API key header. It then either records the
 * returned transaction id or the error message against that row, linking it to the patient bill
 * either way, before returning the internal id or throwing PayrixException.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
        internal int CreateTerminalPayment(string merchant, string terminal, int total, int patientBillId)
        {
            // The log row is created before any request, so every attempt has a record, and its id
            // is what the method returns on success.
            int internalId = Client.PayrixTransactions.Insert("CreateTerminalPayment", "", "", "", "", "", "", merchant, terminal, "", "", total);

            try
            {
                var newTxn = new
                {
                    merchant = merchant,
                    terminal = terminal,
                    capture = 1,
                    virtualTerminal = 1,
                    total = total,
                    entryType = 1,
                    software = "VCORE",
                    integration = "3"
                };

                var postData = JsonConvert.SerializeObject(newTxn);
                using (var httpRequest = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, apiUrl + "/terminalTxns"))
                {
                    httpRequest.Headers.Add("Accept", "application/json");
                    httpRequest.Headers.Add("APIKEY", apiKey);

                    using (var content = new StringContent(postData))
                    {
                        httpRequest.Content = content;

                        // Blocking on the async calls keeps the method synchronous, and the body
                        // is read whatever the status code.
                        using (HttpResponseMessage httpResponse = httpClient.SendAsync(httpRequest).GetAwaiter().GetResult())
                        {
                            var responseList = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic response = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responseList);

                            if (httpResponse.StatusCode != HttpStatusCode.OK || response.response.errors.Count > 0)
                            {
                                string errorMessage = responseList;
                                // The raw body is the fallback message, replaced by the first
                                // error's msg when the errors list has any entries.
                                if (response.response.errors.Count > 0)
                                {
                                    errorMessage = response.response.errors[0].msg;
                                }

                                Client.PayrixTransactions.Update(internalId, "", "", errorMessage);
                                // The bill is linked on the error path as well as on success.
                                Client.PayrixTransactions.UpdatePatientBill(internalId, patientBillId, 0);
                                throw new PayrixException(errorMessage);
                            }

                            // Only the first data entry's id is recorded.
                            string id = Convert.ToString(response.response.data[0].id);
                            Client.PayrixTransactions.Update(internalId, id, "", "");
                            Client.PayrixTransactions.UpdatePatientBill(internalId, patientBillId, 0);

                            return internalId;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the stack trace intact; failures before the log update leave the
                // row without an id or message.
                throw;
            }
        }
    }
}

/*
 * Looks up a terminal payment on the payment API by its id and returns, through txn, the
 * transaction it reports. A log row is inserted first and updated with the outcome. Once the
 * payment is batched, the txn is linked to the original transaction row and the log row's id is
 * returned.
 */
#region Namespace Inclusions

using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

#endregion

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
        internal int GetTerminalPaymentTxn(int originalPayrixTransactionId, string terminalPaymentId, out string txn)
        {
            // This id is the target of the later updates and is also the return value.
            var id = Client.PayrixTransactions.Insert("GetTerminalPaymentTxn", "", "", "", "", "", "", "", "", "", terminalPaymentId, 0.0);

            try
            {
                const string path = "/terminalTxns/";
                using var request = new HttpRequestMessage(HttpMethod.Get, apiUrl + path + terminalPaymentId);

                request.Headers.Add("Accept", "application/json");
                request.Headers.Add("APIKEY", apiKey);

                using var response = httpClient.SendAsync(request).GetAwaiter().GetResult();

                string json;
                dynamic data;
                
                json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                data = JsonConvert.DeserializeObject<ExpandoObject>(json);
                
                // A 200 response can still carry errors in its body, so both the status and the
                // errors list are checked.
                if (response.StatusCode != HttpStatusCode.OK || data.response.errors.Count > 0)
                {
                    string errors = json;

                    // The first API error message is preferred; otherwise the raw body is logged
                    // and thrown.
                    if (data.response.errors.Count > 0)
                    {
                        errors = data.response.errors[0].msg;                        
                    }

                    Client.PayrixTransactions.Update(id, "", "", errors);

                    throw new PayrixException(errors);
                }

                int status = Convert.ToInt32(data.response.data[0].status);
                
                // Any status other than 1 throws here, before the log row is updated.
                txn = status == 1 ? Convert.ToString(data.response.data[0].txn) : throw new PayrixException("Payment has not been batched yet");
                
                Client.PayrixTransactions.Update(id, "", "", "");
                Client.PayrixTransactions.UpdateTerminalPayment(originalPayrixTransactionId, txn);
            }
            catch (Exception)
            {
                throw;
            }

            return id;
        }
    }
}

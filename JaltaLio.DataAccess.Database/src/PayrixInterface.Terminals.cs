/*
 * Fetches a merchant's terminals from the Payrix API with a blocking GET, filtering by merchant
 * through a Search header rather than the URL. Each call is first recorded through
 * Client.PayrixTransactions.Insert, and the returned sequence number is later passed to Update to
 * store an error message on failure or an empty one on success. On success, each entry in
 * response.data becomes a Terminal holding its id and name.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using System;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages interfacing with the Payrix API.
    /// </summary>
    internal partial class PayrixInterface : DataAccessObject
    {
        internal List<Terminal> GetTerminals(string merchant)
        {
            // seq identifies this call's record so both the failure and success paths update the
            // same entry.
            int seq = Client.PayrixTransactions.Insert("GetTerminals", "", "", "", "", "", "", merchant, "", "", "", 0);
            try
            {
                using (HttpRequestMessage HttpRequest = new HttpRequestMessage(HttpMethod.Get, apiUrl+"/terminals/"))
                {
                    HttpRequest.Headers.Add("Accept", "application/json");
                    HttpRequest.Headers.Add("APIKEY", apiKey);
                    HttpRequest.Headers.Add("Search", "merchant[equals]=" + merchant);
                    // GetAwaiter().GetResult() blocks the caller until the response arrives.
                    using (HttpResponseMessage HttpResponse = httpClient.SendAsync(HttpRequest).GetAwaiter().GetResult())
                    {
                        string Response = HttpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        dynamic Json = JsonConvert.DeserializeObject<ExpandoObject>(Response);
                        // A non-200 status or any entry in response.errors counts as failure; the
                        // first error's msg replaces the raw body as the message when present.
                        if ((HttpResponse.StatusCode != HttpStatusCode.OK) || (Json.response.errors.Count > 0))
                        {
                            string Msg = Response;
                            if (Json.response.errors.Count > 0)
                                Msg = Json.response.errors[0].msg;
                            Client.PayrixTransactions.Update(seq, "", "", Msg);
                            throw new PayrixException(Msg);
                        }
                        // An empty message records the call as successful before the data is
                        // mapped.
                        Client.PayrixTransactions.Update(seq, "", "", "");

                        List<Terminal> Retval = new List<Terminal>();
                        foreach (dynamic Element in Json.response.data)
                        {
                            Terminal Data = new Terminal
                            {
                                Id = Element.id,
                                Name = Element.name,
                            };
                            Retval.Add(Data);
                        }
                        return Retval;
                    }
                }
            }
            catch (System.Exception)
            {
                // throw; rethrows the same exception with its stack trace intact.
                throw;
            }
        }
    }
}

/*
 * Pages through the Payrix-style /tokens/ endpoint and, for every token returned, writes an SQL
 * UPDATE statement that sets TokenId and ExpirationDate into the log, keyed by Token. Each page is
 * fetched synchronously with the API key header, parsed into a dynamic object and checked for
 * errors before its rows are read. The loop relies on the class's shared apiUrl, apiKey,
 * httpClient and logger. It ends when a page reports no more pages or returns no data.
 */
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace JaltaLio.DataAccess.Database
{
    internal partial class PayrixInterface : DataAccessObject
    {
        internal void generateCSVWithTokenId()
        {
            // The page index is sent as page[number]. It starts at 0 and advances by one only
            // after a non-empty page reports more.
            int number = 0;
            bool hasMore = true;
            while(hasMore)
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, apiUrl + "/tokens/?page[number]=" + number.ToString()))
                    {
                        request.Headers.Add("Accept", "application/json");
                        request.Headers.Add("APIKEY", apiKey);
                        // Blocking on the async calls keeps the method synchronous.
                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var result = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic objectWithErrors = JsonConvert.DeserializeObject<ExpandoObject>(result);
                            // A non-OK status or any entry in response.errors stops the whole run.
                            // The exception carries the first error's msg, or the raw body when
                            // the error list is empty.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK || objectWithErrors.response.errors.Count > 0)
                                throw new PayrixException(objectWithErrors.response.errors.Count > 0 ? (string)objectWithErrors.response.errors[0].msg : result);

                            if (objectWithErrors.response.data.Count > 0)
                            {
                                string Token = "";
                                string TokenId = "";
                                string ExpirationDate = "";
                                for (int i = 0; i < objectWithErrors.response.data.Count; i++)
                                {
                                    Token = Convert.ToString(objectWithErrors.response.data[i].token);
                                    TokenId = Convert.ToString(objectWithErrors.response.data[i].id);
                                    ExpirationDate = Convert.ToString(objectWithErrors.response.data[i].expiration);
                                    // The statement is only logged, never executed here. Each
                                    // value is escaped so that a quote in the token data cannot
                                    // end the literal.
                                    logger.Info("UPDATE jaltalio_practices.payrixcreditcards SET TokenId = '" + EscapeSqlLiteral(TokenId) + "', ExpirationDate = '" + EscapeSqlLiteral(ExpirationDate) + "' WHERE Token = '" + EscapeSqlLiteral(Token) + "';");
                                }
                                logger.Info("Processed Page: " + number.ToString());
                                // An empty data array also ends the loop, whatever this flag would
                                // say.
                                hasMore = objectWithErrors.response.details.page.hasMore;
                                if (hasMore)
                                    number++;
                            }
                            else
                                hasMore = false;
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Doubles each backslash and then each single quote, so a\b'c becomes a\\b''c. Null is
        /// returned as null, which appears as nothing when concatenated into the statement.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}

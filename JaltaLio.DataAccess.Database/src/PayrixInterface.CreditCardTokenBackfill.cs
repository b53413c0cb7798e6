/*
 * Pages through the Payrix token listing and copies each token's id and expiration onto the stored
 * credit card holding that token value. It stops once the requested number of local rows has been
 * updated or a page returns no data. Each HTTP call is made synchronously, and a non-200 status or
 * a reported error ends the run with a PayrixException.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Dynamic;
    using System.Net;
    using System.Net.Http;
    using Newtonsoft.Json;

    internal partial class PayrixInterface : DataAccessObject
    {
        internal void updateCreditCardsWithoutTokenId(int nCreditCardsToUpdate)
        {
            // Page numbering starts at 0 and advances only after a page is fully processed with
            // updates still outstanding.
            int page = 0;

            while (nCreditCardsToUpdate > 0)
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, $"{apiUrl}/tokens/?page[number]={page}"))
                    {
                        request.Headers.Add("Accept", "application/json");
                        request.Headers.Add("APIKEY", apiKey);
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var result = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic responseQuery = JsonConvert.DeserializeObject<ExpandoObject>(result);
                            if ((response.StatusCode != HttpStatusCode.OK) || (responseQuery.response.errors.Count > 0))
                            {
                                string exceptionMessage = result;

                                // The first API error message is preferred over the raw response
                                // body when one exists.
                                if (responseQuery.response.errors.Count > 0)
                                    exceptionMessage = (string)responseQuery.response.errors[0].msg;

                                throw new PayrixException(exceptionMessage);
                            }

                            // 200 - OK
                            if (responseQuery.response.data.Count > 0)
                            {
                                foreach (var token in responseQuery.response.data)
                                {
                                    string tokenValue = Convert.ToString(token.token);
                                    string tokenId = Convert.ToString(token.id);
                                    string expirationDate = Convert.ToString(token.expiration);

                                    // The count drops only when the update reports affected rows,
                                    // so tokens with no matching card do not use up the quota; for
                                    // example, with 2 requested and matches at the 1st and 4th
                                    // tokens of a page, processing stops after the 4th.
                                    if (Client.PayrixCreditCards.updateTokenIdAndExpirationDateByToken(tokenValue, tokenId, expirationDate) > 0)
                                        nCreditCardsToUpdate -= 1;
                                    // Leaving the foreach here also ends the while loop, because
                                    // the remaining count is no longer positive.
                                    if (nCreditCardsToUpdate <= 0)
                                        break;
                                }
                                logger.Info("Processed Page: " + page.ToString());
                                if (nCreditCardsToUpdate > 0)
                                    page += 1;
                            }
                            else
                                break;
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
}

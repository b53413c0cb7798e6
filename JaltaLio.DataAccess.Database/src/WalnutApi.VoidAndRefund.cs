/*
 * Voids and refunds bills on the payment service through one shared sender. Each call first logs a
 * request row, then posts a JSON body to the API URL plus a bill route, with the practice's token.
 * It then stores the reply text against that row, marked as an error when the status is not 200.
 * Last, it either throws or deserializes the reply into the caller's response type.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    internal partial class WalnutApi : DataAccessObject
    {
        /// <summary>
        /// Voids one bill on the payment service; the reply carries the bill status after the void.
        /// </summary>
        internal VoidResponse VoidBill(int jaltaLioPracticeId, int providerId, string billId)
        {
            // The void carries an empty JSON object as its body; billId is put into the route as
            // it is.
            return Send<VoidResponse>(jaltaLioPracticeId, providerId, "VoidBill", "/bill/" + billId + "/void", "{}");
        }

        /// <summary>
        /// Refunds an amount of one bill on the payment service, in the name of the given user email.
        /// </summary>
        internal RefundResponse RefundBill(int jaltaLioPracticeId, int providerId, string billId, double refundAmount, string reason, string email)
        {
            // The amount is sent as text with two decimals in the invariant culture, so 12.5
            // becomes "12.50" even where the local culture writes a comma.
            string strBody = JsonConvert.SerializeObject(new { refundAmount = refundAmount.ToString("0.00", CultureInfo.InvariantCulture), reason, email });
            return Send<RefundResponse>(jaltaLioPracticeId, providerId, "RefundBill", "/bill/" + billId + "/refund", strBody);
        }

        /// <summary>
        /// Posts a logged request as CreateBill does; a non-OK status is logged and raised as WalnutException.
        /// </summary>
        private T Send<T>(int jaltaLioPracticeId, int providerId, string requestType, string query, string strBody)
        {
            // The row is inserted before sending, so its id is at hand to store the reply on both
            // the success and error paths.
            int requestId = Client.Walnut.InsertRequest(jaltaLioPracticeId, providerId, requestType, strBody);

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, apiUrl + query))
            {
                request.Headers.Add("sessionToken", "Bearer " + Client.Walnut.GetPracticeTokenByPracticeId(jaltaLioPracticeId));
                using (StringContent content = new StringContent(strBody, null, "application/json"))
                {
                    request.Content = content;

                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        string strResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                        // Only 200 counts as success; any other status, 201 included, goes down
                        // the error path.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            string strErrMsg = "Unexpected error";
                            dynamic dynObj = JsonConvert.DeserializeObject<ExpandoObject>(strResponse);
                            var dynamicDictionary = dynObj as IDictionary<string, object>;

                            // The message is built from the error and message keys. Error
                            // "Declined" with message "Card expired" gives "Declined: Card
                            // expired", and message alone gives "Unexpected error: Card expired".
                            if (dynamicDictionary != null && dynamicDictionary.ContainsKey("error") && !String.IsNullOrEmpty(dynObj.error))
                                strErrMsg = dynObj.error;

                            if (dynamicDictionary != null && dynamicDictionary.ContainsKey("message") && !String.IsNullOrEmpty(dynObj.message))
                                strErrMsg += ": " + dynObj.message;

                            Client.Walnut.UpdateRequestResponse(requestId, strResponse, true, strErrMsg);
                            throw new WalnutException(strErrMsg);
                        }

                        Client.Walnut.UpdateRequestResponse(requestId, strResponse, false, "");
                        return JsonConvert.DeserializeObject<T>(strResponse);
                    }
                }
            }
        }
    }
}

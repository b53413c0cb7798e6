/*
 * Sends a bill to the Walnut API and returns the bill id from the response. CreateBill serializes
 * the bill fields to JSON and hands that payload to Client.Walnut.InsertRequest, then posts the
 * same payload with the practice's session token. The returned requestId links that record to the
 * later UpdateRequestResponse call, which stores the raw response and an error flag before the
 * method returns or throws.
 */
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
    internal partial class WalnutApi : DataAccessObject
    {
        internal string CreateBill(int jaltaLioPracticeId, int providerId, string firstName, string lastName, DateTime dob, string phoneNumber, string email, double amountDue, string treatmentName, int providerAddressInfoExtId, int internalBillId, DateTime treatmentDate)
        {
            try
            {
                // Dates are sent as yyyy-MM-dd, and the amount is always sent with two decimals
                // under invariant culture, so 12.5 becomes "12.50" and never "12,50".
                var bill = new { firstName, lastName, dob = dob.ToString("yyyy-MM-dd"), phoneNumber, email, amountDue = amountDue.ToString("0.00", CultureInfo.InvariantCulture), treatmentName, providerAddressInfoExtId, internalBillId, treatmentDate = treatmentDate.ToString("yyyy-MM-dd") };
                string strBill = Newtonsoft.Json.JsonConvert.SerializeObject(bill);
                int requestId = Client.Walnut.InsertRequest(jaltaLioPracticeId, providerId, "CreateBill", strBill);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/bill/create"))
                {
                    request.Headers.Add("sessionToken", "Bearer " + Client.Walnut.GetPracticeTokenByPracticeId(jaltaLioPracticeId));
                    using (StringContent content = new StringContent(strBill, null, "application/json"))
                    {
                        request.Content = content;

                        // Blocks on the async send and read, so the calling thread waits for the
                        // HTTP round trip.
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            string strResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic dynObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ExpandoObject>(strResponse);

                            // An empty dictionary stands in when deserialization yields null, so
                            // the key checks below don't fail.
                            var dynamicDictionary = dynObj as IDictionary<string, object> ?? new Dictionary<string, object>();

                            // Any status other than 200, including other 2xx codes, is treated as
                            // a failure.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                string strErrMsg = "Unexpected error";

                                // The order matters: errorCode plus ": errorMessage" gives "E1:
                                // Bad", but an error field then replaces all of it, so error "Y"
                                // with message "X" gives "Y: X".
                                if (dynamicDictionary.ContainsKey("errorCode") && !String.IsNullOrEmpty(dynObj.errorCode))
                                    strErrMsg = dynObj.errorCode;

                                if (dynamicDictionary.ContainsKey("errorMessage") && !String.IsNullOrEmpty(dynObj.errorMessage))
                                    strErrMsg += ": " + dynObj.errorMessage;

                                if (dynamicDictionary.ContainsKey("error") && !String.IsNullOrEmpty(dynObj.error))
                                    strErrMsg = dynObj.error;

                                if (dynamicDictionary.ContainsKey("message") && !String.IsNullOrEmpty(dynObj.message))
                                    strErrMsg += ": " + dynObj.message;

                                // The failed response is stored with the error flag set before the
                                // exception is thrown.
                                Client.Walnut.UpdateRequestResponse(requestId, strResponse, true, strErrMsg);
                                throw new WalnutException(strErrMsg);
                            }
                            else
                                Client.Walnut.UpdateRequestResponse(requestId, strResponse, false, "");

                            return Convert.ToString(dynObj.billId);
                        }
                    }
                }
            }
            catch { throw; }
        }

    }
}

/*
 * Fetches one bill from the Walnut HTTP API and maps it to a BillResponse. The request is
 * registered through Client.Walnut before sending, and the call blocks synchronously. The raw body
 * and an error flag are then recorded against that registration. A non-OK status or an empty body
 * raises WalnutException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using JaltaLio;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
  internal partial class WalnutApi : DataAccessObject
  {
    internal BillResponse FetchBill(int jaltaLioPracticeId, int providerId, string billId)
    {
      try
      {
        var query = "/bill/" + billId;
        // The returned id links the later UpdateRequestResponse calls to this request.
        var walnutRequestId = Client.Walnut.InsertRequest(jaltaLioPracticeId, providerId, "FetchBill", query);
        using (var request = new HttpRequestMessage(HttpMethod.Get, apiUrl + query))
        {
          request.Headers.Add("sessionToken", "Bearer " + Client.Walnut.GetPracticeTokenByPracticeId(jaltaLioPracticeId));

          using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
          {
            var responsecontent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            dynamic result = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responsecontent);
            // The dictionary view lets absent fields be tested with ContainsKey before dynamic
            // member access.
            var obj = result as IDictionary<string, object>;
            if (response.StatusCode != HttpStatusCode.OK)
            {
              var errorMessage = "Unexpected error";
              // errorCode, then ": errorMessage", build the text; a non-empty error replaces it,
              // and ": message" is appended after that. Example: a body with only message "x"
              // gives "Unexpected error: x".
              if (obj != null && obj.ContainsKey("errorCode") && !String.IsNullOrEmpty(result.errorCode))
              {
                errorMessage = result.errorCode;
              }
              if (obj != null && obj.ContainsKey("errorMessage") && !String.IsNullOrEmpty(result.errorMessage))
              {
                errorMessage += ": " + result.errorMessage;
              }
              if (obj != null && obj.ContainsKey("error") && !String.IsNullOrEmpty(result.error))
              {
                errorMessage = result.error;
              }
              if (obj != null && obj.ContainsKey("message") && !String.IsNullOrEmpty(result.message))
              {
                errorMessage += ": " + result.message;
              }

              Client.Walnut.UpdateRequestResponse(walnutRequestId, responsecontent, true, errorMessage);
              throw new WalnutException(errorMessage);
            }
            else
            {
              // Success is recorded before the empty-body check, so an empty OK response is stored
              // without an error flag yet still throws.
              Client.Walnut.UpdateRequestResponse(walnutRequestId, responsecontent, false, "");
              if (String.IsNullOrEmpty(responsecontent))
              {
                throw new WalnutException("Bill not found");
              }
              DateTime? completedDate = null;
              DateTime? completedDateInPracticeTimeZone = null;
              // Both dates stay null when completedDate is absent or empty.
              if (obj.ContainsKey("completedDate") && !String.IsNullOrEmpty(Convert.ToString((object)result.completedDate)))
              {
                ParseDateTimeField(Convert.ToString(result.completedDate), out completedDate, out completedDateInPracticeTimeZone);
              }

              // Math.Round defaults to banker's rounding, so 12.5 gives 12 and 13.5 gives 14.
              return new BillResponse
              {
                billAmount = Math.Round(Convert.ToDouble(result.billAmount), 0),
                billStatus = result.billStatus,
                completedDate = completedDate,
                completedDateInPracticeTimeZone = completedDateInPracticeTimeZone
              };
            }
          }
        }
      }
      catch
      {
        // Rethrows the exception unchanged, keeping its original stack trace.
        throw;
      }
    }
  }
}

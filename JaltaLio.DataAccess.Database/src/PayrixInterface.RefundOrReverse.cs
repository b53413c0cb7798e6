/*
 * Asks the Payrix API to refund or reverse an earlier transaction and keeps a local log row of the
 * attempt. The row is inserted first, then a JSON body is posted to /txns and the reply is read
 * synchronously. Either outcome updates the row and ties it to the patient bill and payment. After
 * that, a failure throws PayrixException and a success returns the row's id.
 */
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
	internal partial class PayrixInterface : DataAccessObject
	{
		/// <summary>
		/// Refunds (type 5) or reverses (type 4) a card transaction, the counterpart of
		/// CreateTerminalRefundOrReverse for transactions not taken on a terminal. Returns the
		/// local transaction log id.
		/// </summary>
		internal int CreateRefundOrReverse(string paymentId, int total, int patientBillId, int patientBillPaymentId, string actionName, int actionType)
		{
			// Inserted before the call, so a failed or thrown request still leaves a row holding
			// the action, payment id and total.
			int payrixTransactionId = Client.PayrixTransactions.Insert(actionName, "", "", "", "", "", "", "", "", "", paymentId, total);
			string content = JsonConvert.SerializeObject(new
			{
				fortxn = paymentId,
				type = actionType,
				total
			});
			using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/txns"))
			{
				httpRequestMessage.Headers.Add("Accept", "application/json");
				httpRequestMessage.Headers.Add("APIKEY", apiKey);
				using (StringContent body = new StringContent(content))
				{
					httpRequestMessage.Content = body;
					using (HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult())
					{
						string responseText = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
						dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(responseText);
						// A non-OK status or any entry in response.errors counts as failure; the
						// first error's msg then replaces the raw reply as the message.
						if (httpResponseMessage.StatusCode != HttpStatusCode.OK || json.response.errors.Count > 0)
						{
							string errorMessage = responseText;
							if (json.response.errors.Count > 0)
							{
								errorMessage = json.response.errors[0].msg;
							}
							Client.PayrixTransactions.Update(payrixTransactionId, "", "", errorMessage);
							Client.PayrixTransactions.UpdatePatientBill(payrixTransactionId, patientBillId, patientBillPaymentId);
							throw new PayrixException(errorMessage);
						}
						string txnId = Convert.ToString(json.response.data[0].id);
						Client.PayrixTransactions.Update(payrixTransactionId, txnId, "", "");
						Client.PayrixTransactions.UpdatePatientBill(payrixTransactionId, patientBillId, patientBillPaymentId);
						return payrixTransactionId;
					}
				}
			}
		}
	}
}

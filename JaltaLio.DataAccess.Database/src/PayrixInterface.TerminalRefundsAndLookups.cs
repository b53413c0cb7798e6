/*
 * Sends terminal reversal requests to the Payrix terminal transaction endpoint and resolves card
 * method ids, masked card numbers, status text and merchant entity names. Each request is first
 * logged as a local transaction row. After the response arrives, that row is updated with either
 * the returned Payrix id or the error text, and then linked to the patient bill.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
	internal partial class PayrixInterface : DataAccessObject
	{
		internal int CreateTerminalReverse(string merchant, string terminal, string paymentId, int total, int patientBillId, int patientBillPaymentId)
		{
			// Delegates to the shared routine, fixing the logged action name and the numeric type
			// sent in the request body.
			return CreateTerminalRefundOrReverse(merchant, terminal, paymentId, total, patientBillId, patientBillPaymentId, "CreateTerminalReverse", 4);
		}

		internal int CreateTerminalRefundOrReverse(string merchant, string terminal, string paymentId, int total, int patientBillId, int patientBillPaymentId, string actionName, int actionType)
		{
			// The row is inserted before the HTTP call, so a failed request still leaves a record.
			// Its local id, not the Payrix id, is what a successful call returns.
			int payrixTransactionId = Client.PayrixTransactions.Insert(actionName, "", "", "", "", "", "", "", "", "", paymentId, total);
			try
			{
				string content = JsonConvert.SerializeObject(new
				{
					merchant,
					terminal,
					paymentId,
					type = actionType,
					total
				});
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/terminalTxns"))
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
							// A failure is either a non-200 status or a non-empty errors array.
							// The message defaults to the raw body and is replaced by the first
							// error's msg when one exists.
							if (httpResponseMessage.StatusCode != HttpStatusCode.OK || json.response.errors.Count > 0)
							{
								string errorMessage = responseText;
								if (json.response.errors.Count > 0)
								{
									errorMessage = json.response.errors[0].msg;
								}
								Client.PayrixTransactions.Update(payrixTransactionId, "", "", errorMessage);
								// The bill link is written on the failure path too, before the
								// exception is thrown.
								Client.PayrixTransactions.UpdatePatientBill(payrixTransactionId, patientBillId, patientBillPaymentId);
								throw new PayrixException(errorMessage);
							}
							// Only the first returned data item's id is stored.
							string txnId = Convert.ToString(json.response.data[0].id);
							Client.PayrixTransactions.Update(payrixTransactionId, txnId, "", "");
							Client.PayrixTransactions.UpdatePatientBill(payrixTransactionId, patientBillId, patientBillPaymentId);
							return payrixTransactionId;
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		internal int GetMethod(string methodName)
		{
			if (methodName == "JCB")
			{
				// JCB is looked up under the Discover entry.
				methodName = "Discover";
			}
			int methodId = methods.Where((KeyValuePair<int, string> m) => m.Value == methodName).Select((KeyValuePair<int, string> m) => m.Key).FirstOrDefault();
			// FirstOrDefault yields 0 when no entry matches, so a key of 0 counts as not found.
			if (methodId == 0)
			{
				throw new PayrixException("Card type: " + methodName + " is not valid");
			}
			return methodId;
		}

		internal string GetNumberMasked(string number)
		{
			int length = number.Length;
			int shownDigits = 4;
			// For example, a 16-digit number becomes 12 X characters followed by its last 4
			// digits. Numbers shorter than 4 characters make this negative, and the string
			// constructor then throws.
			int maskedLength = length - shownDigits;
			string mask = new string('X', maskedLength);
			string lastDigits = number.Substring(maskedLength, shownDigits);
			return mask + lastDigits;
		}

		internal string GetStatusDescription(int status)
		{
			return statuses[status];
		}

		internal string GetEntityName(string strId)
		{
			string merchantEntityById = GetMerchantEntityById(strId);
			// Null or empty entity ids produce null instead of a name lookup.
			if (!string.IsNullOrEmpty(merchantEntityById))
			{
				return GetEntityNameById(merchantEntityById);
			}
			return null;
		}
	}
}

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
			// Action type 4 is sent to the processor for a reverse.
			return CreateTerminalRefundOrReverse(merchant, terminal, paymentId, total, patientBillId, patientBillPaymentId, "CreateTerminalReverse", 4);
		}

		internal int CreateTerminalRefundOrReverse(string merchant, string terminal, string paymentId, int total, int patientBillId, int patientBillPaymentId, string actionName, int actionType)
		{
			// The log row is written before the call so every attempt is recorded, even one that
			// later fails; its id is what this method returns.
			int num = Client.PayrixTransactions.Insert(actionName, "", "", "", "", "", "", "", "", "", paymentId, total);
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
					using (StringContent content2 = new StringContent(content))
					{
						httpRequestMessage.Content = content2;
						using (HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult())
						{
							string result = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
							dynamic val = JsonConvert.DeserializeObject<ExpandoObject>(result);
							// A non-200 status or a non-empty errors list both count as failure;
							// the first error message is preferred over the raw body.
							if (httpResponseMessage.StatusCode != HttpStatusCode.OK || val.response.errors.Count > 0)
							{
								string text = result;
								if (val.response.errors.Count > 0)
								{
									text = val.response.errors[0].msg;
								}
								// The failed row is updated and linked to the bill before
								// throwing, so the failure stays on record.
								Client.PayrixTransactions.Update(num, "", "", text);
								Client.PayrixTransactions.UpdatePatientBill(num, patientBillId, patientBillPaymentId);
								throw new PayrixException(text);
							}
							// Only the first data entry's id is stored as the processor reference.
							string text2 = Convert.ToString(val.response.data[0].id);
							Client.PayrixTransactions.Update(num, text2, "", "");
							Client.PayrixTransactions.UpdatePatientBill(num, patientBillId, patientBillPaymentId);
							return num;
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
			// JCB cards are looked up under the Discover code.
			if (methodName == "JCB")
			{
				methodName = "Discover";
			}
			int num = methods.Where((KeyValuePair<int, string> m) => m.Value == methodName).Select((KeyValuePair<int, string> m) => m.Key).FirstOrDefault();
			// FirstOrDefault yields 0 when no name matches, so 0 is treated as an unknown card
			// type.
			if (num == 0)
			{
				throw new PayrixException("Card type: " + methodName + " is not valid");
			}
			return num;
		}

		internal string GetNumberMasked(string number)
		{
			int length = number.Length;
			int num = 4;
			// Keeps the last four characters; for example "4111111111111111" becomes twelve X's
			// then "1111". A number shorter than four characters makes the count negative and
			// throws.
			int num2 = length - num;
			string text = new string('X', num2);
			string arg = number.Substring(num2, num);
			return text + arg;
		}

		internal string GetStatusDescription(int status)
		{
			// An unknown status code throws rather than returning null.
			return statuses[status];
		}

		internal string GetEntityName(string strId)
		{
			string merchantEntityById = GetMerchantEntityById(strId);
			// Returns null when the merchant has no entity id.
			if (!string.IsNullOrEmpty(merchantEntityById))
			{
				return GetEntityNameById(merchantEntityById);
			}
			return null;
		}
	}
}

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
			int num = Client.PayrixTransactions.Insert(actionName, "", "", "", "", "", "", "", "", "", paymentId, total);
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
				using (StringContent content2 = new StringContent(content))
				{
					httpRequestMessage.Content = content2;
					using (HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult())
					{
						string result = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
						dynamic val = JsonConvert.DeserializeObject<ExpandoObject>(result);
						if (httpResponseMessage.StatusCode != HttpStatusCode.OK || val.response.errors.Count > 0)
						{
							string text = result;
							if (val.response.errors.Count > 0)
							{
								text = val.response.errors[0].msg;
							}
							Client.PayrixTransactions.Update(num, "", "", text);
							Client.PayrixTransactions.UpdatePatientBill(num, patientBillId, patientBillPaymentId);
							throw new PayrixException(text);
						}
						string text2 = Convert.ToString(val.response.data[0].id);
						Client.PayrixTransactions.Update(num, text2, "", "");
						Client.PayrixTransactions.UpdatePatientBill(num, patientBillId, patientBillPaymentId);
						return num;
					}
				}
			}
		}
	}
}

/*
 * Submits card payments to a remote transactions API and records each attempt in a local
 * transaction log. CreatePayment writes the log row first, posts the payment as JSON with the API
 * key header, then stores either the returned transaction id or the error text and links the row
 * to the patient bill. Refunds and reversals go through one shared helper.
 */
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
	internal partial class PayrixInterface : DataAccessObject
	{
		#region Internal Methods

		internal int CreatePayment(string merchant, string token, int total, int patientBillId)
		{
			// The row is created before any request, so an attempt that fails or throws still
			// leaves a record; its id is what the method returns.
			var id = Client.PayrixTransactions.Insert("CreatePayment", "", "", "", "", "", "", merchant, "", token, "", total);

			try
			{
				var payment = new
				{
					merchant,
					type = 1,
					origin = 2,
					token,
					total
				};

				var json = JsonConvert.SerializeObject(payment);

				using (var request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/txns"))
				{
					request.Headers.Add("Accept", "application/json");
					request.Headers.Add("APIKEY", apiKey);

					using (var content = new StringContent(json))
					{
						request.Content = content;

						using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
						{
							var result = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

							dynamic jobj = JsonConvert.DeserializeObject<ExpandoObject>(result);

							// A 200 status alone is not success; the body's errors list must also
							// be empty. On failure the first error message is stored and thrown,
							// or the raw body when that list is empty.
							if (response.StatusCode != HttpStatusCode.OK ||
								jobj.response.errors.Count > 0)
							{
								string msg = result;

								if (jobj.response.errors.Count > 0)
									msg = jobj.response.errors[0].msg;

								Client.PayrixTransactions.Update(id, "", "", msg);

								Client.PayrixTransactions.UpdatePatientBill(id, patientBillId, 0);

								throw new PayrixException(msg);
							}

							// Only the first entry of the data array is read.
							string txnId = Convert.ToString(jobj.response.data[0].id);

							Client.PayrixTransactions.Update(id, txnId, "", "");

							Client.PayrixTransactions.UpdatePatientBill(id, patientBillId, 0);

							return id;
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		internal int CreateReverse(string paymentId, int total, int patientBillId, int patientBillPaymentId)
		{
			// Reversal and refund differ only in the log label and the type code passed to the
			// helper.
			return CreateRefundOrReverse(paymentId, total, patientBillId, patientBillPaymentId, "CreateReverse", 4);
		}

		internal int CreateRefund(string paymentId, int total, int patientBillId, int patientBillPaymentId)
		{
			return CreateRefundOrReverse(paymentId, total, patientBillId, patientBillPaymentId, "CreateRefund", 5);
		}

		#endregion
	}
}

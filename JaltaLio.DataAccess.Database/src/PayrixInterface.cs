/*
 * Registers a customer with the Payrix API and returns the id it assigns. A static constructor
 * reads the endpoint and key from app settings and builds one HttpClient shared by every instance.
 * CreateCustomer first logs the attempt through Client.PayrixTransactions, then posts the customer
 * as JSON and finally updates that log row with either the new id or the error text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Net.Http;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
	partial class PayrixInterface : DataAccessObject
    {
		static String apiKey;
		static String apiUrl;
		static HttpClient httpClient;

		/// <summary>
		/// If either setting is absent, ToString on null throws and the empty catch leaves the
		/// remaining static fields null.
		/// </summary>
		static PayrixInterface()
        {
			try
            {
				apiUrl = ConfigurationManager.AppSettings["PayrixApiUrl"].ToString();
				apiKey = ConfigurationManager.AppSettings["PayrixApiKey"].ToString();
				httpClient = new HttpClient();
			}
			catch
            {
			}
		}
		/// <summary>
		/// Maps numeric codes to card brand names; statuses below does the same for transaction
		/// state names.
		/// </summary>
		Dictionary<Int32, String> methods = new Dictionary<int, string>
		{
			{ 1, "American Express" },
			{ 2, "Visa" },
			{ 3, "MasterCard" },
			{ 4, "Diners Club" },
			{ 5, "Discover" },
			{ 6, "JCB" }
		};
		Dictionary<Int32, String> statuses = new Dictionary<int, string>
		{
			{ 0, "Pending" },
			{ 1, "Approved" },
			{ 2, "Failed" },
			{ 3, "Captured" },
			{ 4, "Settled" },
			{ 5, "Returned" }
		};
		internal PayrixInterface()
        {
        }
        internal String CreateCustomer(String firstName, String lastName, String email, String zipCode)
		{
			// Start logging
			Int32 ptId = Client.PayrixTransactions.Insert("CreateCustomer", firstName, lastName, email, "", "", "", "", "", "", "", 0d);
			try
			{
				// Request
				var content = JsonConvert.SerializeObject(new
				{
					firstName = firstName,
					lastName = lastName,
					email = email,
					zip = zipCode
				});
				using(var request = new HttpRequestMessage(HttpMethod.Post, apiUrl+"/customers"))
                {
					// Headers
					request.Headers.Add("Accept", "application/json");
					request.Headers.Add("APIKEY", apiKey);

					// Content
					using (var body = new StringContent(content))
                    {
						request.Content = body;

						// Request
						using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
						{
							// Get response
							var responseTxt = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
							dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(responseTxt);

							// Check response status
							if (response.StatusCode != System.Net.HttpStatusCode.OK || json.response.errors.Count > 0)
							{
								String result = responseTxt;
								if (json.response.errors.Count > 0)
								{
									result = json.response.errors[0].msg;
								}
								Client.PayrixTransactions.Update(ptId, "", "", result);
								throw new PayrixException(result);
							}
							// The id of the first data entry is both logged and returned.
							String customerId = Convert.ToString(json.response.data[0].id);
							Client.PayrixTransactions.Update(ptId, customerId, "", "");
							return customerId;
						}
                    }
                }
			}
			catch (Exception)
			{
				// A bare throw rethrows without resetting the stack trace.
				throw;
			}
        }
    }
}

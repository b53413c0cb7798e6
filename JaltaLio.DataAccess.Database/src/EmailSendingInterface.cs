/*
 * Wraps a remote email-sending HTTP API: creating accounts, assigning users and rights, storing
 * SMTP or token settings, listing templates and their merge tags, and producing an email's subject
 * and content. Every request method follows the same pattern: serialize an anonymous object to
 * JSON, send it with a fresh bearer token from Client.CognitoInterface.GetToken(), block until the
 * response arrives, and parse the body into an ExpandoObject. A status other than 200 becomes an
 * Exception carrying the status and the body's "message" field. GetEmailBody chains the calls: it
 * resolves the default account, collects merge tag names, builds their data through
 * Client.MergeTags, then posts to the Emails endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Dynamic;
using Newtonsoft.Json;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Linq;
namespace JaltaLio.DataAccess.Database
{
	public class EmailSendingInterface : DataAccessObject
	{
		/// <summary>
		/// Base address read once per process from the JaltaLioEmailSendingApiUrl app setting; each
		/// endpoint path is appended to it by string concatenation.
		/// </summary>
		private static string apiUrl;

		/// <summary>
		/// One HttpClient shared by every instance and every call. It is created only when the URL
		/// setting exists, so the request methods, which all call SendAsync on it, depend on that
		/// setting being present.
		/// </summary>
		private static HttpClient httpClient;

		/// <summary>
		/// Runs once before first use of the type. If the setting is absent or reading
		/// configuration throws, the exception is swallowed and the fields keep their empty and
		/// null defaults.
		/// </summary>
		static EmailSendingInterface()
		{
			apiUrl = "";
			httpClient = null;
			try
			{
				object apiUrlSetting = ConfigurationManager.AppSettings["JaltaLioEmailSendingApiUrl"];
				if (apiUrlSetting != null)
				{
					apiUrl = apiUrlSetting.ToString();
					httpClient = new HttpClient();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates an account for the practice and returns the numeric id from the response body.
		/// modify is always sent as false.
		/// </summary>
		public int PostAccount(string practice)
		{
			try
			{
				string value = JsonConvert.SerializeObject(new
				{
					practice = practice,
					modify = false
				});
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/api/Accounts"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					// A token is fetched for every request rather than cached here, so each call
					// makes one GetToken call before sending.
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						// GetAwaiter().GetResult() blocks the calling thread until the response
						// arrives and rethrows any failure directly instead of wrapping it in an
						// AggregateException.
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							// The body is parsed before the status is checked so that an error
							// response can still contribute its message. An empty body yields
							// null, and a body that is not JSON makes this line throw before the
							// status check runs.
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							// Only 200 counts as success; any other code, including other 2xx
							// codes, is turned into an exception.
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "The account could not be created. ERROR: {0} {1}";
								System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
								ExpandoObject expandoObject2 = expandoObject;
								// The null check covers an empty body. With a body that lacks a
								// message field, the dynamic access throws a binder exception
								// instead.
								object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, statusCode, message));
							}
							// The id field is converted to int through a dynamic cast. A response
							// without an id throws here, after the status check.
							return (int)((dynamic)expandoObject).id;
						}
						finally
						{
							// Disposes the response on every path, including the throw above and
							// the return of the id.
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Rethrows unchanged, keeping the original stack trace, so callers see exactly the
				// HTTP, JSON or status exception raised inside.
				throw;
			}
		}

		/// <summary>
		/// Convenience overload that wraps one user in a one-element list and delegates to the list
		/// version.
		/// </summary>
		public void PutAccountUser(int accountId, string practice, string user, bool removeOld)
		{
			List<string> users = new List<string>
			{
				user
			};
			PutAccountUser(accountId, practice, users, removeOld);
		}

		public void PutAccountUser(int accountId, string practice, List<string> users, bool removeOld)
		{
			try
			{
				// User names are translated by Client.CognitoInterface.GetUsernames for the given
				// practice before sending, so the API receives that method's output, not the raw
				// names. removeOld is passed through unchanged.
				string value = JsonConvert.SerializeObject(new
				{
					users = Client.CognitoInterface.GetUsernames(practice, users),
					removeOld = removeOld
				});
				// accountId is formatted into the path; the request is a PUT to the account's
				// Users collection.
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, apiUrl + $"/api/Accounts/{accountId}/Users"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "The account user could not be updated. ERROR: {0} {1}";
								System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
								ExpandoObject expandoObject2 = expandoObject;
								object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, statusCode, message));
							}
						}
						finally
						{
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Single-user form of the rights update; it only builds a list and delegates.
		/// </summary>
		public void PutAccountUserRight(int accountId, string right, string practice, string user, bool removeOld)
		{
			List<string> users = new List<string>
			{
				user
			};
			PutAccountUserRight(accountId, right, practice, users, removeOld);
		}

		public void PutAccountUserRight(int accountId, string right, string practice, List<string> users, bool removeOld)
		{
			try
			{
				string value = JsonConvert.SerializeObject(new
				{
					users = Client.CognitoInterface.GetUsernames(practice, users),
					removeOld = removeOld
				});
				// The right string is inserted into the URL path as given, without escaping, so a
				// value containing "/" or "?" changes the path that is requested.
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, apiUrl + $"/api/Accounts/{accountId}/Rights/{right}"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "The account user right could not be updated. ERROR: {0} {1}";
								System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
								ExpandoObject expandoObject2 = expandoObject;
								object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, statusCode, message));
							}
						}
						finally
						{
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Looks up the accounts for a practice and returns the id of the first one not flagged
		/// deleted, or 0 when none qualifies.
		/// </summary>
		public int GetDefaultAccountId(string practice)
		{
			try
			{
				// The practice name becomes the last path segment as given, without escaping.
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, apiUrl + "/api/Accounts/" + practice))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					try
					{
						ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
						if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
						{
							string format = "Could not get the account for practice {0}. ERROR: {1} {2}";
							System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
							ExpandoObject expandoObject2 = expandoObject;
							object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
							throw new Exception(string.Format(format, practice, statusCode, message));
						}
						// Accounts are scanned in the order the server returns them, so the
						// default is simply the first non-deleted entry. If the accounts field is
						// missing, the dynamic access throws.
						foreach (dynamic item in (System.Collections.IEnumerable)((dynamic)expandoObject).accounts)
						{
							// Example: accounts
							// [{id:5,deleted:true},{id:7,deleted:false},{id:9,deleted:false}] skip
							// 5 and return 7.
							if (!item.deleted)
							{
								return (int)item.id;
							}
						}
						// Reached when the list is empty or every account is deleted; callers
						// receive 0 rather than an exception.
						return 0;
					}
					finally
					{
						if (httpResponseMessage != null)
						{
							((IDisposable)httpResponseMessage).Dispose();
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Sends all SMTP fields and both tokens in one PUT. A null type is serialized as JSON
		/// null, and smtpEnableSsl travels as an int, not a bool.
		/// </summary>
		public void PutAccountEmailSettings(int accountId, string smtpServer, int smtpPort, int smtpEnableSsl, string smtpUserName, string smtpPassword, int? type, string googleToken, string microsoftToken)
		{
			try
			{
				string value = JsonConvert.SerializeObject(new
				{
					smtpServer = smtpServer,
					smtpPort = smtpPort,
					smtpEnableSsl = smtpEnableSsl,
					smtpUserName = smtpUserName,
					smtpPassword = smtpPassword,
					type = type,
					googleToken = googleToken,
					microsoftToken = microsoftToken
				});
				// The settings body goes to the account's EmailSettings resource, identified only
				// by accountId in the path.
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, apiUrl + $"/api/Accounts/{accountId}/EmailSettings"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "The account email settings could not be updated. ERROR: {0} {1}";
								System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
								ExpandoObject expandoObject2 = expandoObject;
								object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, statusCode, message));
							}
						}
						finally
						{
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Fetches the account's template list and maps each entry into a Template; deleted entries
		/// are kept and marked Disabled instead of being filtered out.
		/// </summary>
		public List<Template> GetTemplates(int accountId)
		{
			try
			{
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, apiUrl + $"/api/Accounts/{accountId}/Templates/List"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					try
					{
						ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
						if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
						{
							string format = "Could not get template list for account {0}. ERROR: {1} {2}";
							System.Net.HttpStatusCode statusCode = httpResponseMessage.StatusCode;
							ExpandoObject expandoObject2 = expandoObject;
							object message = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
							throw new Exception(string.Format(format, accountId, statusCode, message));
						}
						List<Template> list = new List<Template>();
						// A response without a templates field throws here. An empty array returns
						// an empty list.
						foreach (dynamic item in (System.Collections.IEnumerable)((dynamic)expandoObject).templates)
						{
							// name fills both TemplateName and DisplayName, TemplateType is always
							// 13, and a missing or null tab becomes an empty string so TabValue is
							// never null.
							list.Add(new Template
							{
								DocumentTemplateId = (int)item.id,
								TemplateName = (string)item.name,
								DisplayName = (string)item.name,
								Disabled = (bool)item.deleted,
								TemplateType = 13,
								TabValue = ((string)item.tab ?? "")
							});
						}
						return list;
					}
					finally
					{
						if (httpResponseMessage != null)
						{
							((IDisposable)httpResponseMessage).Dispose();
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Asks the server for the merge tags of a stored template. Unlike the string overload, the
		/// result is not de-duplicated here.
		/// </summary>
		public string[] GetTemplateMergeTags(int accountId, int templateId)
		{
			try
			{
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, apiUrl + $"/api/Accounts/{accountId}/Templates/{templateId}/MergeTags"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					try
					{
						ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
						if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
						{
							string format = "Could not get template {0} for account {1}. ERROR: {2} {3}";
							object[] formatArgs = new object[4]
							{
								templateId,
								accountId,
								httpResponseMessage.StatusCode,
								null
							};
							ExpandoObject expandoObject2 = expandoObject;
							formatArgs[3] = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
							throw new Exception(string.Format(format, formatArgs));
						}
						// The JSON array arrives as List<object>; OfType<string> keeps only the
						// string elements, so numbers or nulls in the array are dropped silently.
						return Enumerable.ToArray(Enumerable.OfType<string>((List<object>)((dynamic)expandoObject).mergeTags));
					}
					finally
					{
						if (httpResponseMessage != null)
						{
							((IDisposable)httpResponseMessage).Dispose();
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Extracts merge tag names locally from template text without any HTTP call. A null
		/// template makes Regex.Matches throw, which is why GetEmailBody checks for null first.
		/// </summary>
		public string[] GetTemplateMergeTags(string template)
		{
			// The pattern accepts only letters and underscores between "[:" and ":]", so a tag
			// with digits or spaces is not matched. Example: "Hi [:First_Name:], [:First_Name:]
			// [:Date:]" gives ["First_Name", "Date"]: the delimiters are stripped, and Distinct
			// removes the repeat while keeping first-seen order.
			return Enumerable.ToArray(Enumerable.Distinct(Enumerable.Select(Enumerable.Cast<Match>(Regex.Matches(template, "\\[\\:[A-Za-z_]*\\:\\]")), (Match m) => RemoveDelimiters(m.Value))));
		}

		/// <summary>
		/// Strips the "[:" and ":]" delimiters only when both are present; otherwise the input is
		/// returned unchanged.
		/// </summary>
		public static string RemoveDelimiters(string mergeTag)
		{
			if (!mergeTag.StartsWith("[:"))
			{
				return mergeTag;
			}
			if (!mergeTag.EndsWith(":]"))
			{
				return mergeTag;
			}
			// Drops two leading and two trailing characters. Example: "[:Abc:]" has length 7, so
			// Substring(2, 3) gives "Abc", and "[::]" gives an empty string.
			return mergeTag.Substring(2, mergeTag.Length - 4);
		}

		/// <summary>
		/// Builds a ready email for the logged-in practice. The default account is resolved first
		/// because it is needed both for the stored-template merge tag lookup and for the final
		/// GetEmail call. With a null template there are three HTTP requests: account, merge tags
		/// and email. With inline template text there are two.
		/// </summary>
		public void GetEmailBody(int templateId, string template, int patientId, int patientTreatmentPlanId, int appointmentId, int providerId, int userId, out string sendSubject, out string templateContent, int nRampLeadId = 0, int nPatientMembershipPlanId = 0, DateTime? dtPatientMembershipPlanChargeDate = null, double dPatientMembershipPlanChargeAmount = 0.0, string strPatientSecurePayNowCardNumber = "", string strReminderActionFriendName = "", string strReminderActionMyName = "", string strReminderActionContent = "", string strMyJaltaLioUrlInvite = "", string strMyAppointmentNowUrlInvite = "", string strTextNowPhoneNumber = "")
		{
			int defaultAccountId = GetDefaultAccountId(base.Client.LoggedPracticeMembershipUserName);
			// Inline template text takes priority: its tags are parsed locally and templateId is
			// used only later by GetEmail. Without text, the tag names come from the stored
			// template on the server.
			string[] mergeTagNames = ((template != null) ? GetTemplateMergeTags(template) : GetTemplateMergeTags(defaultAccountId, templateId));
			MergeTags mergeTags = base.Client.MergeTags;
			string[] tagNames = mergeTagNames;
			int patientId2 = patientId;
			int treatmentPlanId = patientTreatmentPlanId;
			int appointmentId2 = appointmentId;
			int providerId2 = providerId;
			int userId2 = userId;
			int nRampLeadId2 = nRampLeadId;
			int nPatientMembershipPlanId2 = nPatientMembershipPlanId;
			DateTime? dtPatientMembershipPlanChargeDate2 = dtPatientMembershipPlanChargeDate;
			// A missing membership plan charge date is replaced by DateTime.Now before the call,
			// so MergeTags.Get always receives a concrete date. The other optional values pass
			// through as given.
			MergeTagsData mergeTagsData = mergeTags.Get(tagNames, patientId2, treatmentPlanId, appointmentId2, providerId2, userId2, nRampLeadId2, nPatientMembershipPlanId2, dtPatientMembershipPlanChargeDate2.HasValue ? dtPatientMembershipPlanChargeDate2.GetValueOrDefault() : DateTime.Now, dPatientMembershipPlanChargeAmount, strPatientSecurePayNowCardNumber, strReminderActionFriendName, strReminderActionMyName, strReminderActionContent, strMyJaltaLioUrlInvite, strMyAppointmentNowUrlInvite, strTextNowPhoneNumber);
			// The subject and content come back through the out parameters. If any earlier request
			// fails, they are never assigned because the exception propagates.
			GetEmail(defaultAccountId, templateId, template, mergeTagsData, out sendSubject, out templateContent);
		}

		/// <summary>
		/// Posts the template id, optional template text and merge tag data, with asID and asHTML
		/// set to true, and returns the response's sendSubject and templateContent.
		/// </summary>
		public void GetEmail(int accountId, int templateId, string template, MergeTagsData mergeTagsData, out string sendSubject, out string templateContent)
		{
			try
			{
				string value = JsonConvert.SerializeObject(new
				{
					templateId = templateId,
					template = template,
					asID = true,
					mergeTagsData = mergeTagsData,
					asHTML = true
				});
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiUrl + $"/api/Accounts/{accountId}/Emails"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "Could not get template {0} for account {1}. ERROR: {2} {3}";
								object[] formatArgs = new object[4]
								{
									templateId,
									accountId,
									httpResponseMessage.StatusCode,
									null
								};
								ExpandoObject expandoObject2 = expandoObject;
								formatArgs[3] = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, formatArgs));
							}
							// Both out values are read only after a 200 response. A missing field
							// raises a binder exception, and a null field yields null.
							sendSubject = (string)((dynamic)expandoObject).sendSubject;
							templateContent = (string)((dynamic)expandoObject).templateContent;
						}
						finally
						{
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Resolves the default account of the logged-in practice first, then delegates. A practice
		/// with no undeleted account passes 0 as the account id.
		/// </summary>
		public void GetTemplate(int templateId, out string sendSubject, out string templateContent)
		{
			int defaultAccountId = GetDefaultAccountId(base.Client.LoggedPracticeMembershipUserName);
			GetTemplate(defaultAccountId, templateId, out sendSubject, out templateContent);
		}

		/// <summary>
		/// Uses the same Emails endpoint as GetEmail, but its request carries only templateId and
		/// asHTML.
		/// </summary>
		public void GetTemplate(int accountId, int templateId, out string sendSubject, out string templateContent)
		{
			try
			{
				// Template text, asID and mergeTagsData are left out of this body, unlike the body
				// GetEmail builds.
				string value = JsonConvert.SerializeObject(new
				{
					templateId = templateId,
					asHTML = true
				});
				using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, apiUrl + $"/api/Accounts/{accountId}/Emails"))
				{
					httpRequestMessage.Headers.Add("Accept", "application/json");
					httpRequestMessage.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());
					using (StringContent content = new StringContent(value, Encoding.UTF8, "application/json"))
					{
						httpRequestMessage.Content = content;
						HttpResponseMessage httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
						try
						{
							ExpandoObject expandoObject = JsonConvert.DeserializeObject<ExpandoObject>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
							if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
							{
								string format = "Could not get template {0} for account {1}. ERROR: {2} {3}";
								object[] formatArgs = new object[4]
								{
									templateId,
									accountId,
									httpResponseMessage.StatusCode,
									null
								};
								ExpandoObject expandoObject2 = expandoObject;
								formatArgs[3] = ((expandoObject2 != null) ? ((dynamic)expandoObject2).message : null);
								throw new Exception(string.Format(format, formatArgs));
							}
							sendSubject = (string)((dynamic)expandoObject).sendSubject;
							templateContent = (string)((dynamic)expandoObject).templateContent;
						}
						finally
						{
							if (httpResponseMessage != null)
							{
								((IDisposable)httpResponseMessage).Dispose();
							}
						}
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

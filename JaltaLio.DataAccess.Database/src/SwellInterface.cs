/*
 * Sends synchronous JSON requests to the remote API whose base URL comes from the SwellApiUrl app
 * setting, through one HttpClient shared by all instances. SendRequest builds each request and can
 * add the API token header, reading the stored token when none is passed. It blocks for the
 * response and deserializes the body into the requested type, and any status other than 200 or 204
 * becomes an exception. The public methods map to the user, SSO-token, team and webhook endpoints,
 * and SendPayload reshapes a SwellPayload into the webhook's snake_case body.
 */
using Newtonsoft.Json;
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class SwellInterface : DataAccessObject
    {
        private static string apiUrl = "";
        private static HttpClient httpClient = null;

        /// <summary>
        /// Runs once per process, before first use. The base URL it reads is prepended to every
        /// endpoint path.
        /// </summary>
        static SwellInterface()
        {
            try
            {
                apiUrl = ConfigurationManager.AppSettings["SwellApiUrl"].ToString();
                httpClient = new HttpClient();
            }
            catch (Exception)
            {

            }
        }

        private T SendRequest<T>(string requestString, HttpMethod httpMethod, string apiMethod, bool bTokenAsHeader = false, string apiToken = null)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(httpMethod, apiUrl + apiMethod))
                {
                    request.Headers.Add("Accept", "application/json");

                    // A token passed in wins. Only a null or empty one triggers reading the stored
                    // token, which costs a database round trip.
                    if (bTokenAsHeader && string.IsNullOrEmpty(apiToken))
                    {
                        apiToken = Client.SwellIntegration.GetApiToken();
                    }

                    if (bTokenAsHeader)
                    {
                        request.Headers.Add("X-SWELL-API-TOKEN", apiToken);
                    }

                    using (StringContent content = new StringContent(requestString, Encoding.UTF8, "application/json"))
                    {
                        // An empty requestString sends no body, and the GET calls rely on that.
                        if (!string.IsNullOrEmpty(requestString))
                        {
                            request.Content = content;
                        }

                        // Blocks the calling thread on the async send and on the body read.
                        using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            string responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
                            {
                                // For 401 and 403 the body is parsed to read its message field for
                                // the error text. Other failures carry the raw body.
                                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                                {
                                    dynamic responseObject = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(responseString);
                                    throw new Exception(string.Format("The Swell request was not processed. Unauthorized: {0}", responseObject.message));
                                }

                                throw new Exception("The Swell request was not processed. ERROR: " + responseString);
                            }

                            return (T)JsonConvert.DeserializeObject(responseString, typeof(T));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public SwellUsersResponse GetUsers(string ApiToken)
        {
            return SendRequest<SwellUsersResponse>("", HttpMethod.Get, "/api/v1/integrations/users", bTokenAsHeader: true, apiToken: ApiToken);
        }

        public SwellSSOTokenResponse GetSSOToken(int userId, string apiToken)
        {
            return SendRequest<SwellSSOTokenResponse>("", HttpMethod.Get, "/api/v1/integrations/users/sso-token?userId=" + userId.ToString(), bTokenAsHeader: true, apiToken: apiToken);
        }

        public SwellTeamResponse GetTeams(string SSOToken)
        {
            // Authenticates only through the SSO token in the query string, since no header token
            // is added.
            return SendRequest<SwellTeamResponse>("", HttpMethod.Get, "/api/v1/teams?token=" + SSOToken);
        }

        /// <summary>
        /// Each call reads the company id from the settings row. The time fields are passed as
        /// DateTime, so Json.NET's default date serialization formats them. Waitlist,
        /// is_new_patient, has_opt_in and reason are fixed values, and meta serializes as an empty
        /// JSON array.
        /// </summary>
        public string SendPayload(SwellPayload payload)
        {
            // method:  post
            // path: /api/v1/integrations/webhook
            // parameters:
            // {
            //  company_id: 1008,
            //  appt_id: '07fb7fc7-0f2b-494f-a28e-a15a052fab9a',
            //  appt_type: 'Video',
            //  status: 'New',
            //  status_updated_at: '2019-03-14 11:02:59',
            //  timezone: 'GMT-06:00',
            //  start_time: '2019-03-20 09:30:00',
            //  end_time: '2019-03-20 10:00:00',
            //  notes: 'Swell test video appointment',
            //  waitlist: {
            //    pref_start_time: '',
            //    pref_end_time: ''
            //  },
            //  provider: {
            //    id: '1',
            //    name: '',
            //    loc_id: '4236491',
            //    loc_name: ''
            //  },
            //  patient: {
            //    id: '817',
            //    name: '',
            //    mobile_phone: '',
            //    country_code: '+1 (United States)',
            //    email: '',
            //    is_new_patient: false,
            //    has_opt_in: false,
            //    reason: 1
            //  },
            //  location: {
            //    id: '4236491',
            //    name: ''
            //  },
            //  meta: {}
            // }

            var swellRequest = new
            {
                company_id = Client.SwellIntegration.GetCompanyId().ToString(),
                appt_id = payload.ApptId.ToString(),
                appt_type = payload.AppointmentType,
                status = payload.Status,
                status_updated_at = payload.StatusUpdatedAt,
                timezone = payload.Timezone,
                start_time = payload.StartTime,
                end_time = payload.EndTime,
                notes = payload.Notes,
                waitlist = new
                {
                    pref_start_time = "",
                    pref_end_time = 0
                },
                provider = new
                {
                    id = payload.ProviderId.ToString(),
                    name = payload.ProviderName,
                    loc_id = payload.LocationId.ToString(),
                    loc_name = payload.LocationName
                },
                patient = new
                {
                    id = payload.PatientId.ToString(),
                    name = payload.PatientName,
                    mobile_phone = payload.PatientMobilePhone,
                    country_code = payload.PatientCountryCode,
                    email = payload.PatientEmail,
                    is_new_patient = false,
                    has_opt_in = false,
                    reason = 1
                },
                location = new
                {
                    id = payload.LocationId.ToString(),
                    name = payload.LocationName
                },
                meta = new List<string>()
            };

            var webhookrequest = JsonConvert.SerializeObject(swellRequest);
            // Sent with the stored API token in the header, and the response body is deserialized
            // as a string.
            return SendRequest<string>(webhookrequest, HttpMethod.Post, "/api/v1/integrations/webhook", bTokenAsHeader: true);
        }
    }
}

/*
 * Sends practice, patient and appointment changes to an external integrations HTTP API, blocking
 * the caller until each response arrives. The constructor reads the API base address from app
 * settings and creates one HttpClient that every call on the instance reuses. Each public method
 * serializes an anonymous object to JSON, adds a bearer token fetched from CognitoInterface, sends
 * the request and parses the response body into an ExpandoObject. When the status is not an
 * accepted one, the message, status and parsed body go to ThrowError, which builds the text of the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Configuration;
using Newtonsoft.Json;
using System.Dynamic;

namespace JaltaLio.DataAccess.Database
{
    public class IntegrationsInterface : DataAccessObject
    {
        /// <summary>
        /// Values for the event field sent by PostPatient, so the receiving API can tell what
        /// happened to the patient.
        /// </summary>
        public class PatientEvent
        {
            public const string None = "None";
            public const string Created = "Created";
            public const string Updated = "Updated";
            public const string Deleted = "Deleted";
            public const string Restored = "Restored";
        }

        /// <summary>
        /// Values for the event field sent by PostAppointment.
        /// </summary>
        public class AppointmentEvent
        {
            public const string Created = "Created";
            public const string Updated = "Updated";
            public const string Deleted = "Deleted";
            public const string Restored = "Restored";
            public const string Confirmed = "Confirmed";
            public const string CheckedIn = "CheckedIn";
            public const string CheckedOut = "CheckedOut";
            public const string Cancelled = "Cancelled";
            public const string NoShowed = "NoShowed";
        }

        /// <summary>
        /// Created once in the constructor and shared by all requests from this instance.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Base address; each method appends its route, for example "/api/Practices/{userName}".
        /// </summary>
        private string apiUrl = "";

        public IntegrationsInterface()
        {
            try
            {
                apiUrl = ConfigurationManager.AppSettings["JaltaLioIntegrationsApiUrl"].ToString();
                httpClient = new HttpClient();

            }
            catch { }
        }

        public void UpdatePractice(string practiceMembershipUserName, bool disabled)
        {
            try
            {
                // The anonymous type's property names become the JSON keys, giving
                // {"practiceMembershipUserName":"...","disabled":true}.
                var data = new { practiceMembershipUserName, disabled };

                var dataJson = JsonConvert.SerializeObject(data);

                using (var request = new HttpRequestMessage(HttpMethod.Put, apiUrl + "/api/Practices/" + practiceMembershipUserName))
                {
                    request.Headers.Add("Accept", "application/json");
                    // A token is requested for every call rather than cached here.
                    request.Headers.Add("Authorization", "Bearer " + new CognitoInterface().GetToken());

                    using (var content = new StringContent(dataJson, Encoding.UTF8, "application/json"))
                    {
                        request.Content = content;

                        // The async send is waited on synchronously, so the calling thread blocks
                        // until the API answers.
                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            // The body is parsed before the status check so that ThrowError can
                            // read error fields from it.
                            dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(responseText);

                            // Only 200 counts as success for a practice update.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                                ThrowError("The practice could not be updated", response.StatusCode, result);

                        }
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, so practice errors carry no "Integrations: " prefix, unlike
                // the two post methods.
                throw;
            }
        }

        public void PostPatient(int patientId, string @event)
        {
            // When integrations are off, nothing is sent and the method returns without an error.
            if (!Client.PNServices.HasIntegrations()) return;

            var practiceMembershipUserName = Client.LoggedPracticeMembershipUserName;

            try
            {
                // Nests the user name under "memberships"; @event serializes as the key "event",
                // giving
                // {"memberships":{"practiceMembershipUserName":"..."},"patientId":5,"event":"Created"}.
                var data = new { memberships = new { practiceMembershipUserName }, patientId, @event };

                var dataJson = JsonConvert.SerializeObject(data);

                using (var request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/api/Integrations/" + practiceMembershipUserName + "/SyncOuts/Patients"))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("Authorization", "Bearer " + new CognitoInterface().GetToken());

                    using (var content = new StringContent(dataJson, Encoding.UTF8, "application/json"))
                    {
                        request.Content = content;

                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(responseText);

                            // Both 200 and 201 are accepted as success.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created)
                                ThrowError("The patient could not be posted", response.StatusCode, result);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The new exception carries only the message text of the original, with
                // "Integrations: " in front.
                throw new Exception("Integrations: " + ex.Message);
            }
        }

        public void PostAppointment(int patientId, int appointmentId, string @event)
        {
            if (!Client.PNServices.HasIntegrations()) return;

            var practiceMembershipUserName = Client.LoggedPracticeMembershipUserName;

            try
            {
                // Same shape as the patient payload, with appointmentId added.
                var data = new { memberships = new { practiceMembershipUserName }, patientId, appointmentId, @event };

                var dataJson = JsonConvert.SerializeObject(data);

                using (var request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/api/Integrations/" + practiceMembershipUserName + "/SyncOuts/Appointments"))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("Authorization", "Bearer " + new CognitoInterface().GetToken());

                    using (var content = new StringContent(dataJson, Encoding.UTF8, "application/json"))
                    {
                        request.Content = content;

                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(responseText);

                            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created)
                                ThrowError("The appointment could not be posted", response.StatusCode, result);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Integrations: " + ex.Message);
            }
        }

        /// <summary>
        /// Always throws; it builds a message from the API's error body where that body has title,
        /// detail or errors keys.
        /// </summary>
        private void ThrowError(string message, System.Net.HttpStatusCode httpStatusCode, dynamic data)
        {
            // The status is written as its number, for example "The patient could not be posted.
            // 400".
            var error = $"{message}. {(int)httpStatusCode}";

            if (data != null)
            {
                // Newtonsoft turns nested JSON objects into ExpandoObject and arrays into
                // List<object>, so key lookups and list casts work on the parsed body.
                var expando = data as IDictionary<string, object>;

                if (expando.ContainsKey("title"))
                    error += string.Format(": {0}", data.title);

                if (expando.ContainsKey("detail"))
                    error += string.Format(" {0}", data.detail);

                if (expando.ContainsKey("errors"))
                {
                    // errors maps each field name to a list of messages; only the first message
                    // per field is appended. For {"errors":{"Name":["Name is required"]}} this
                    // adds " Name is required".
                    foreach (var error1 in data.errors as IDictionary<string, object>)
                    {
                        var errors = error1.Value as List<object>;

                        error += string.Format(" {0}", errors[0]);
                    }
                }

            }

            throw new Exception(error);
        }
    }
}

/*
 * Registers and removes push-notification devices for the logged-in user and publishes
 * notifications to that user or practice. Device registration and removal go as JSON requests to a
 * configured notifications API, authorised with the client's bearer token. Notifications go to an
 * Amazon SNS topic as one JSON-serialized map of name/value entries. Both paths identify a user by
 * the string "practiceMembershipUserName:userId". The HTTP calls use the static URL and HttpClient
 * that the constructor sets, and every call blocks until the remote service answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Dynamic;
using System.Net.Http;
using System.Text;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;

namespace JaltaLio.DataAccess.Database
{
    public class Notifications : DataAccessObject, INotifications
    {
        /// <summary>
        /// Shared by all instances and set by the constructor; it holds the base address that the
        /// endpoint paths are appended to.
        /// </summary>
        private static string apiUrl = "";
        /// <summary>
        /// Static and shared by all instances; each construction replaces it with a new HttpClient.
        /// </summary>
        private static HttpClient httpClient = null;
        

        public Notifications()
        {
            try
            {
                // If the setting is missing, ToString throws on null and the empty catch keeps
                // apiUrl at its previous value, which is the empty string on first use.
                apiUrl = ConfigurationManager.AppSettings["NotificationsApiUrl"].ToString();
            }
            catch { }

            httpClient = new HttpClient();
        }

		/// <summary>
        /// Add device using admin for silent push to Firebase Messageing (specific topic Admin creator)
        /// </summary>
        ///
        /// <param name="deviceToken">Device Token</param>
        /// <param name="deviceType">Device Type</param>
        /// <param name="deviceId">unique device id</param>
        /// 
        /// <exception cref="BadRequestException"></exception>
        /// <exception cref="Exception"></exception>
        public void AddDeviceFromAdmin(string deviceToken, string deviceType, string deviceId)
        {
            string firebaseDeviceToken = deviceToken; 

            // An empty token is rejected here with BadRequestException, outside the try below, so
            // it reaches the caller unwrapped; a null token fails on Length before this check.
            if (firebaseDeviceToken.Length == 0)
            {
                throw new BadRequestException("Firebase Device Token", "Not a valid firebaseDeviceToken");
            }
			
			string practiceMembershipUserName = Client.LoggedPracticeMembershipUserName;
            int userId = Client.LoggedUserId;
            // The key the API files the device under, e.g. practice name "alpha" and user 42 give
            // "alpha:42".
            string userPracticeUserId = string.Format("{0}:{1}", practiceMembershipUserName, userId);

            try
            {
                var data = new
                {
                    firebaseDeviceToken = firebaseDeviceToken,
                    practiceMembershipUserName = practiceMembershipUserName,
                    userPracticeUserId = userPracticeUserId,
                    deviceType = deviceType,
                    deviceId = deviceId
                };
                // Property names of the anonymous object become the JSON field names the API
                // receives.
                string stringdata = JsonConvert.SerializeObject(data);

                using (HttpRequestMessage Request = new HttpRequestMessage(HttpMethod.Post, apiUrl + "/add-device-from-admin"))
                {
                    Request.Headers.Add("Accept", "application/json");
                    // A bearer token is fetched on every call rather than cached here.
                    Request.Headers.Add("Authorization", "Bearer " + Client.AuthenticationServiceInterface.GetBearerToken());
                    using (var httpContent = new StringContent(stringdata, Encoding.UTF8, "application/json"))
                    {
                        Request.Content = httpContent;
                        // SendAsync is awaited synchronously, so the calling thread waits for the
                        // full round trip.
                        using (var response = httpClient.SendAsync(Request).GetAwaiter().GetResult())
                        {
                            string stringResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic r = JsonConvert.DeserializeObject<ExpandoObject>(stringResponse);
                            // Only 200 and 201 count as success; any other status raises an
                            // exception with the raw response body as its message.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created)
                            {
                                throw new Exception("Notifications AddDeviceFromAdmin: " + stringResponse);
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Every failure, including the status error above, is rewrapped with only its
                // message kept, so callers get a plain Exception without the inner exception.
                throw new Exception("Notifications AddDeviceFromAdmin: " + ex.Message);
            }
        }


		/// <summary>
        /// Delete using admin to FCM
        /// </summary>
        /// 
        /// <exception cref="Exception"></exception>
        public void DeleteDeviceFromAdmin()
        {
			string practiceMembershipUserName = Client.LoggedPracticeMembershipUserName;
            int userId = Client.LoggedUserId;
            // Removal is keyed only by the logged-in user's combined id, so no device token is
            // sent.
            string userPracticeUserId = string.Format("{0}:{1}", practiceMembershipUserName, userId);

            try
            {
                var data = new
                {
                    practiceMembershipUserName = practiceMembershipUserName,
                    userPracticeUserId = userPracticeUserId
                };
                string stringdata = JsonConvert.SerializeObject(data);

                // A DELETE request that carries a JSON body naming the user to remove.
                using (HttpRequestMessage Request = new HttpRequestMessage(HttpMethod.Delete, apiUrl + "/del-device-from-admin"))
                {
                    Request.Headers.Add("Accept", "application/json");
                    Request.Headers.Add("Authorization", "Bearer " + Client.AuthenticationServiceInterface.GetBearerToken());
                    using (var httpContent = new StringContent(stringdata, Encoding.UTF8, "application/json"))
                    {
                        Request.Content = httpContent;
                        using (var response = httpClient.SendAsync(Request).GetAwaiter().GetResult())
                        {
                            string stringResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic r = JsonConvert.DeserializeObject<ExpandoObject>(stringResponse);
                            // For removal, 200 and 204 count as success instead of 201.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.NoContent)
                            {
                                throw new Exception("Notifications DeleteDeviceFromAdmin: " + stringResponse);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Notifications DeleteDeviceFromAdmin: " + ex.Message);
            }
        }



        public void AddNotification(int? userId, string title, string subTitle, string body, string targetDevices, Dictionary<string, object> data)
        {
            string practiceMembershipUserName = Client.LoggedPracticeMembershipUserName;
            try
            {
                // The data dictionary becomes a JSON string; a null dictionary serializes to the
                // text "null".
                string dataStr = JsonConvert.SerializeObject(data);
                // An empty subtitle is passed as null, so SendNotification leaves out the SubTitle
                // entry.
                SendNotification(practiceMembershipUserName, userId, title, string.IsNullOrEmpty(subTitle) ? null : subTitle, body, targetDevices, dataStr);                
            }
            catch (Exception ex)
            {
                throw new Exception("Notifications AddNotification: " + ex.Message);
            }
        }

        public void SendNotification(string practiceMembershipUserName, int? userId, string title, string subTitle, string body, string deviceTypeTarget, string data = "{}")
        {
            // Checked before any SNS client is created; without a topic nothing is published.
            if (string.IsNullOrEmpty(Client.AmazonSNSTopic))
            {
                throw new Exception("SNS notifications TopicUrl not defined");
            }

            // Built with the AWS SDK's default credential and region lookup, and disposed after a
            // single publish.
            using (var sns = new AmazonSimpleNotificationServiceClient())
            {
                // These four entries are always present; the three optional ones below are added
                // only when their values are non-null.
                var attributes = new Dictionary<string, MessageAttributeValue> {
                    {"PracticeMembershipUserName", new MessageAttributeValue{ DataType = "String", StringValue = practiceMembershipUserName }},
                    {"Title", new MessageAttributeValue{ DataType = "String", StringValue = title }},
                    {"Body", new MessageAttributeValue{ DataType = "String", StringValue = body }},
                    {"Data", new MessageAttributeValue{ DataType = "String", StringValue = data }},
                };

                if (subTitle != null)
                {
                    attributes.Add("SubTitle", new MessageAttributeValue { DataType = "String", StringValue = subTitle });
                }

                // With no userId the message carries no UserId entry and is addressed only by the
                // practice name.
                if (userId != null)
                {
                    // Same "practice:userId" format that the device endpoints register under, e.g.
                    // "alpha:42".
                    string userPracticeUserId = string.Format("{0}:{1}", practiceMembershipUserName, userId);
                    attributes.Add("UserId", new MessageAttributeValue { DataType = "String", StringValue = userPracticeUserId });
                }

                if (deviceTypeTarget != null)
                {
                    attributes.Add("DeviceTypeTarget", new MessageAttributeValue { DataType = "String", StringValue = deviceTypeTarget });
                }

                // The whole map, including each DataType and StringValue, is serialized into the
                // message body rather than sent as SNS message attributes.
                string stringData = JsonConvert.SerializeObject(attributes);

                // Published to the topic named by Client.AmazonSNSTopic; any SDK exception
                // propagates, and AddNotification rewraps it.
                sns.Publish(Client.AmazonSNSTopic, stringData);
            }
        }
    }
}

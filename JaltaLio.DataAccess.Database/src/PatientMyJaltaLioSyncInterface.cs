/*
 * Triggers a patient sync on a separate API after first getting a bearer token from that same API.
 * SendAutoSync posts the practice user name and patient ids to /api/patient/sync, calling
 * CreateToken first on every call. CreateToken reads a user, password and practice id through
 * GetParameterStoreValue, which uses AWS Systems Manager Parameter Store, and exchanges them for a
 * token. The base URL and shared HttpClient are static and set once. HTTP calls block until
 * complete, and an unexpected status becomes an exception carrying the server's message.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class PatientMyJaltaLioSyncInterface : DataAccessObject
    {
        private static string apiUrl = "";
        private static HttpClient httpClient = null;
        /// <summary>
        /// Name of the app setting whose value supplies the parameter path segment; the value
        /// "local" turns store lookups off.
        /// </summary>
        private const string EnvironmentPreffixAppSetting = "JaltaLio.EnvironmentPreffix";
        /// <summary>
        /// App setting holding the AWS region system name, e.g. "us-east-1", used to build the
        /// Systems Manager client.
        /// </summary>
        private const string RegionIDAppSetting = "JaltaLio.RegionID";

        /// <summary>
        /// A missing JaltaLioMyJaltaLioSyncApiUrl setting is checked for and does not throw here.
        /// apiUrl then stays "" and httpClient stays null.
        /// </summary>
        static PatientMyJaltaLioSyncInterface()
        {
            try
            {
                object objAppSettings = ConfigurationManager.AppSettings["JaltaLioMyJaltaLioSyncApiUrl"];

                if (objAppSettings != null)
                {
                    apiUrl = objAppSettings.ToString();
                    httpClient = new HttpClient();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each call makes two HTTP requests, first for the token and then for the sync, plus up to
        /// three Parameter Store reads.
        /// </summary>
        public void SendAutoSync(string strPracticeMembershipUserName, int nPatientId, int nPatientMyJaltaLioId)
        {
            try
            {
                var package = new
                {
                    practiceMembershipUserName = strPracticeMembershipUserName,
                    patientId = nPatientId,
                    patientMyJaltaLioId = nPatientMyJaltaLioId
                };

                string jsonString = JsonConvert.SerializeObject(package);

                using (var request = new HttpRequestMessage(
                    HttpMethod.Post,
                    apiUrl + "/api/patient/sync"))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("Authorization", "Bearer " + CreateToken());

                    using (var httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json"))
                    {
                        request.Content = httpContent;

                        HttpClient client = httpClient;
                        using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            // The body is parsed before the status check, so a non-JSON body fails
                            // in Json.NET even on success. An empty 204 body parses to null and
                            // goes unused.
                            dynamic res = JsonConvert.DeserializeObject<ExpandoObject>(responseString);

                            // Only 204 counts as success here; a 200 is reported as an error.
                            if (response.StatusCode != HttpStatusCode.NoContent)
                            {
                                throw new Exception(String.Format("Error while trying to patient auto sync. ERROR: {0} {1}", response.StatusCode, res?.message));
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

        public string CreateToken()
        {
            try
            {
                // Three separate store reads are made per token. In the local environment each
                // returns the default passed here without contacting the store.
                string strUser = GetParameterStoreValue("MyJaltaLioAutoSync/User", "");
                string strPassword = GetParameterStoreValue("MyJaltaLioAutoSync/Password", "");
                string strPracticeId = GetParameterStoreValue("MyJaltaLioAutoSync/PracticeId", "");

                var package = new
                {
                    user = strUser,
                    password = strPassword,
                    practiceId = strPracticeId
                };

                string jsonString = JsonConvert.SerializeObject(package);

                using (var request = new HttpRequestMessage(
                    HttpMethod.Post,
                    apiUrl + "/api/user/token"))
                {
                    // No Authorization header, because this is the call that produces the token.
                    request.Headers.Add("Accept", "application/json");

                    using (var httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json"))
                    {
                        request.Content = httpContent;

                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            dynamic res = JsonConvert.DeserializeObject<ExpandoObject>(responseString);

                            // Only 200 is success. The token is then the value member of the JSON
                            // object, e.g. {"value":"abc"} returns "abc".
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                throw new Exception(String.Format("The login token could not be created. ERROR: {0} {1}", response.StatusCode, res?.message));
                            }

                            return (string)res.value;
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
        /// In the "local" environment no store lookup happens, and the default is returned as is.
        /// Otherwise the name is "/pn-myjaltalio/&lt;prefix&gt;/&lt;key&gt;", e.g. prefix "prod" and
        /// key "MyJaltaLioAutoSync/User" give "/pn-myjaltalio/prod/MyJaltaLioAutoSync/User".
        /// </summary>
        private static string GetParameterStoreValue(string strParameterStore, string strDefaultValue)
        {
            string strEnvironmentPreffix = ConfigurationManager.AppSettings[EnvironmentPreffixAppSetting];
            // The region is read even when the local branch returns early; it is used only to
            // build the store client.
            string strRegionID = ConfigurationManager.AppSettings[RegionIDAppSetting];

            if (strEnvironmentPreffix == "local")
            {
                return strDefaultValue;
            }

            // A missing prefix setting is null and concatenates as empty, giving
            // "/pn-myjaltalio//" followed by the key, and it does not take the local branch.
            string strParameterName = "/pn-myjaltalio/" + strEnvironmentPreffix + "/" + strParameterStore;

            // WithDecryption makes Parameter Store return SecureString values in decrypted form.
            var request = new Amazon.SimpleSystemsManagement.Model.GetParameterRequest()
            {
                Name = strParameterName,
                WithDecryption = true
            };

            // A new client is created and disposed for each lookup, and nothing is held between
            // calls, so every call goes to the service.
            using (var client = new Amazon.SimpleSystemsManagement.AmazonSimpleSystemsManagementClient(Amazon.RegionEndpoint.GetBySystemName(strRegionID)))
            {
                Amazon.SimpleSystemsManagement.Model.GetParameterResponse response = client.GetParameter(request);

                return response.Parameter.Value;
            }
        }
    }
}

/*
 * Serves reporting clients with report definitions, report data and layouts. It also serves lookup
 * lists (payment methods, payment types, insurance plans and appointment types), each mapped from
 * DataRows into response objects. The filter backup and restore methods instead call a remote
 * reports API. Each one gets a bearer token through Login, reads the API base URL from
 * configuration, creates an HttpClient and stores these in instance fields. Only then does it call
 * SendRequest, which reads those fields. Failures in the remote calls come back as false rather
 * than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    public class Reporting : DataAccessObject, IReporting
    {
        /// <summary>
        /// These three fields are written by each filter method and read by SendRequest, so they
        /// hold whatever the last such call set.
        /// </summary>
        HttpClient httpClient;
        private string apiUrl = "";
        private string bearerToken = "";

        public List<ReportingReportsResponse> GetReports(string practiceMembershipUserName, string user)
        {
            // The column aliases match the property names read below. Convert.ToInt32 and
            // Convert.ToBoolean throw on a NULL column, so every listed column must hold a value.
            string strQuery = @"SELECT
	                        ReportId AS Id,
                            ReportName AS Name,
                            ReportType AS Type,
                            ReportSubtype AS Subtype,
                            Disabled AS Disabled
                        FROM Reports35";

            DataTable dtRecords = Client.GetDataTable(strQuery);
            List<ReportingReportsResponse> lstReporting = new List<ReportingReportsResponse>();

            foreach (DataRow drRecord in dtRecords.Rows)
            {
                ReportingReportsResponse report = new ReportingReportsResponse
                {
                    Id = Convert.ToInt32(drRecord["Id"]),
                    Name = Convert.ToString(drRecord["Name"]),
                    Type = Convert.ToInt32(drRecord["Type"]),
                    Subtype = Convert.ToInt32(drRecord["Subtype"]),
                    Disabled = Convert.ToBoolean(drRecord["Disabled"])
                };
                lstReporting.Add(report);
            }

            return lstReporting;
        }

        public DataSet GetReportData(string practiceMembershipUserName, string user, int reportId, DateTime startDate, DateTime endDate, DateTime currentDate, Dictionary<string, object> parameters)
        {
            // Passes the dates and parameters straight to Client.Reports.GetData.
            return Client.Reports.GetData(reportId, startDate, endDate, currentDate, parameters);
        }

        public byte[] GetReportLayout(string practiceMembershipUserName, string user, int reportId)
        {
            DataRow drReport = Client.Reports35.GetById(reportId);
            // An unknown reportId ends in KeyNotFoundException. A known one returns the stored
            // layout bytes found through the row's ReportStorageId.
            if (drReport != null)
            {
                int reportStorageId = Convert.ToInt32(drReport["ReportStorageId"]);
                return Client.Storage.Download(reportStorageId);
            }
            throw new KeyNotFoundException();
        }

        public List<ReportingPaymentMethodResponse> GetPaymentMethods(string practiceMembershipUserName, string user)
        {
            DataSet dsData = Client.PaymentMethods.Get();
            List<ReportingPaymentMethodResponse> lstData = new List<ReportingPaymentMethodResponse>();

            // Only the first table of the returned dataset is read. Label becomes Method and
            // OrderNum becomes DisplayOrder.
            foreach (DataRow dw in dsData.Tables[0].Rows)
            {
                ReportingPaymentMethodResponse report = new ReportingPaymentMethodResponse
                {
                    Id = Convert.ToInt32(dw["PaymentMethodId"]),
                    Method = Convert.ToString(dw["Label"]),
                    DisplayOrder = Convert.ToInt32(dw["OrderNum"]),
                    Disabled = Convert.ToBoolean(dw["Disabled"])
                };
                lstData.Add(report);
            }

            return lstData;
        }

        public List<ReportingPaymentTypeResponse> GetPaymentTypes(string practiceMembershipUserName, string user)
        {
            DataSet dsData = Client.PaymentTypes.Get();
            List<ReportingPaymentTypeResponse> lstData = new List<ReportingPaymentTypeResponse>();

            // Same mapping as for payment methods, except that Label becomes Type.
            foreach (DataRow dw in dsData.Tables[0].Rows)
            {
                ReportingPaymentTypeResponse report = new ReportingPaymentTypeResponse
                {
                    Id = Convert.ToInt32(dw["PaymentTypeId"]),
                    Type = Convert.ToString(dw["Label"]),
                    DisplayOrder = Convert.ToInt32(dw["OrderNum"]),
                    Disabled = Convert.ToBoolean(dw["Disabled"])
                };
                lstData.Add(report);
            }

            return lstData;
        }

        public List<ReportingInsurancePlanResponse> GetInsurancePlans(string practiceMembershipUserName, string user)
        {
            DataSet dsData = Client.InsurancePlans.Get();
            List<ReportingInsurancePlanResponse> lstData = new List<ReportingInsurancePlanResponse>();

            // Only Id, Company and Disabled are carried over from each insurance plan row.
            foreach (DataRow dw in dsData.Tables[0].Rows)
            {
                ReportingInsurancePlanResponse report = new ReportingInsurancePlanResponse
                {
                    Id = Convert.ToInt32(dw["InsurancePlanId"]),
                    Company = Convert.ToString(dw["Company"]),
                    Disabled = Convert.ToBoolean(dw["Disabled"])
                };
                lstData.Add(report);
            }

            return lstData;
        }

        public List<ReportingAppointmentTypesResponse> GetAppointmentTypes()
        {
            DataSet dsData = Client.EventType.Get();
            List<ReportingAppointmentTypesResponse> lstData = new List<ReportingAppointmentTypesResponse>();

            // Event types are exposed as appointment types, with Name becoming Type.
            foreach (DataRow dw in dsData.Tables[0].Rows)
            {
                ReportingAppointmentTypesResponse report = new ReportingAppointmentTypesResponse
                {
                    Id = Convert.ToInt32(dw["EventTypeId"]),
                    Type = Convert.ToString(dw["Name"]),
                    Disabled = Convert.ToBoolean(dw["Disabled"])
                };
                lstData.Add(report);
            }

            return lstData;
        }

        #region filters and scheduled backup

        public bool CreateSavedFiltersBackup(string practice, string backup)
        {
            // Every exception, whether from Login, configuration, the HTTP call or JSON parsing,
            // ends in the catch below and yields false.
            bool ret = false;
            try
            {
                string token = Login();
                // A missing JaltaLioReportsApiUrl setting throws on ToString, so it also yields
                // false.
                this.apiUrl = ConfigurationManager.AppSettings["JaltaLioReportsApiUrl"].ToString();
                this.httpClient = new HttpClient();
                this.bearerToken = token;

                // The call's outcome is judged only by whether an exception is thrown. An HTTP
                // error status code throws, so it counts as failure.
                this.SendRequest<string>(HttpMethod.Post, $"api/Practice/{practice}/Backup/{backup}");

                ret = true;
            }
            catch
            {

            }

            return ret;
        }

        public bool RestoreSavedFiltersFromBackup(string practice, string backup)
        {
            bool ret = false;
            try
            {
                string token = Login();
                this.apiUrl = ConfigurationManager.AppSettings["JaltaLioReportsApiUrl"].ToString();
                this.httpClient = new HttpClient();
                this.bearerToken = token;

                // Unlike the backup method, success returns true from inside the try. Failures
                // fall through to return false.
                this.SendRequest<string>(HttpMethod.Post, $"api/Practice/{practice}/RestoreFromBackup/{backup}");
                return true;
            }
            catch
            {

            }

            return ret;
        }

        public bool RestoreSavedFiltersFromPractice(string practice, string backup)
        {
            bool ret = false;
            try
            {
                string token = Login();
                this.apiUrl = ConfigurationManager.AppSettings["JaltaLioReportsApiUrl"].ToString();
                this.httpClient = new HttpClient();
                this.bearerToken = token;

                // Same flow as RestoreSavedFiltersFromBackup; only the endpoint path differs.
                this.SendRequest<string>(HttpMethod.Post, $"api/Practice/{practice}/RestoreBackupFromPractice/{backup}");
                return true;
            }
            catch
            {

            }

            return ret;
        }


        public bool RestoreSavedFiltersFromBaseDatabase(string practice, string backup)
        {
            bool ret = false;
            try
            {
                string token = Login();
                this.apiUrl = ConfigurationManager.AppSettings["JaltaLioReportsApiUrl"].ToString();
                this.httpClient = new HttpClient();
                this.bearerToken = token;

                // Same flow again, against the RestoreFromBaseDatabase endpoint.
                this.SendRequest<string>(HttpMethod.Post, $"api/Practice/{practice}/RestoreFromBaseDatabase/{backup}");
                return true;
            }
            catch
            {

            }

            return ret;
        }
        #endregion


        #region Authentication

        private string Login()
        {
            string token = "";
            // Setting SecurityProtocol affects the whole process, so every later connection in the
            // process uses TLS 1.2.
            try
            {
                // Adding the ability to allow support of higher TLS versions 
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Any failure here is swallowed and an empty token comes back. Callers then still
                // send the request with "Bearer " and no token, and the server's status decides
                // the outcome.
                token = Client.AuthenticationServiceInterface.GetBearerToken();
            }
            catch
            {

            }
            return token;
        }

        private TResponse SendRequest<TResponse>(HttpMethod httpMethod, string url)
        {
            // Passes an empty request string, so no body is sent. The response text is
            // deserialized as TResponse, and text that is not valid JSON for it throws.
            return JsonConvert.DeserializeObject<TResponse>(SendRequest("", httpMethod, url, true));
        }

        private TResponse SendRequest<TResponse>(object requestData, HttpMethod httpMethod, string url, bool token = true)
        {
            // A null requestData serializes to "null", which is not empty, so it is still sent as
            // a body.
            string requestString = JsonConvert.SerializeObject(requestData);
            return JsonConvert.DeserializeObject<TResponse>(SendRequest(requestString, httpMethod, url, token));
        }

        private string SendRequest(string requestString, HttpMethod httpMethod, string url, bool token)
        {
            try
            {
                // The path is joined to apiUrl by plain concatenation, so the configured base must
                // end with a slash for paths such as "api/Practice/...".
                using (var request = new HttpRequestMessage(httpMethod, apiUrl + url))
                {
                    request.Headers.Add("Accept", "application/json");
                    if (token)
                    {
                        request.Headers.Add("Authorization", "Bearer " + this.bearerToken);
                    }
                    // An empty or null request string means the request carries no content.
                    if (!string.IsNullOrEmpty(requestString))
                    {
                        StringContent content = new StringContent(requestString, Encoding.UTF8, "application/json");
                        request.Content = content;
                    }
                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        // Any non-2xx status throws HttpRequestException here, and the filter
                        // methods turn that into false.
                        response.EnsureSuccessStatusCode();
                        return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }

        }

        #endregion
    }
}

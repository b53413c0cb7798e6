/*
 * Fetches merchant data (locations, employees, treatments, appointments and customers) from a
 * remote booking HTTP API. Each public method builds an anonymous request object holding filter
 * and paging fields plus the caller's access token, and passes it with a relative path to run. run
 * posts the object as a JSON body and returns the parsed response as a dynamic object. The caller
 * then reads one array property from it: Results, Treatments or Customers, depending on the
 * endpoint. The paged methods fetch one page per call, so stepping through pages is up to the
 * caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;


namespace JaltaLio.DataAccess.Database
{
    public class BookerService : DataAccessObject
    {
        public JArray GetLocations(string strAccessToken)
        {
            // run appends an empty query string after this "?", so the URL ends in a bare question
            // mark and every filter travels in the JSON body instead.
            string relativeUrl = $"/v4.1/merchant/locations?";

            // Results is looked up at runtime on the parsed response, so a wrong property name is
            // only found when the call runs.
            var responseData = run(relativeUrl, new
            {
                This = false,
                AccessToken = strAccessToken
            }).Results;

            return responseData;
        }

        public JArray GetEmployees(int locationId, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/employees?";

            var responseData = run(relativeUrl, new
            {
                IncludeDeleted = false,
                IncludeServices = true,
                IncludeTimetable = true,
                LocationId = locationId,
                AccessToken = strAccessToken
            }).Results;

            return responseData;
        }

        public JArray GetTreatments(int locationId, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/treatments?";

            // Only descriptions are requested, and AllTreatments is set; this response carries its
            // list under Treatments rather than Results.
            var responseData = run(relativeUrl, new
            {
                IncludeInactive = false,
                IncludeDescriptions = true,
                IncludeProductIds = false,
                IncludeOptions = false,
                IncludeTypes = false,
                IncludeLocations = false,
                IncludePricingPlans = false,
                IncludeDepositRules = false,
                AllTreatments = true,
                LocationId = locationId,
                AccessToken = strAccessToken
            }).Treatments;

            return responseData;
        }

        public JArray GetAppointmentsDate(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/appointments?";
            // Rows are ordered by DateCreated and filtered on FromDate and ToDate; both dates are
            // sent in the date format that run sets.
            var responseData = run(relativeUrl, new
            {
                Paginate = true,
                Page = pageNumber,
                PageSize = pageSize,
                Orders = new[] { new { OrderBy = "DateCreated", OrderDirection = 0 } },
                LocationId = locationId,
                FromDate = fromDate,
                ToDate = toDate,
                AccessToken = strAccessToken
            }).Results;

            return responseData;

        }
        /// <summary>
        /// Uses the same endpoint and ordering as GetAppointmentsDate, but filters on
        /// FromModifiedDate and ToModifiedDate.
        /// </summary>
        public JArray GetAppointmentsModified(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/appointments?";
            var responseData = run(relativeUrl, new
            {
                Paginate = true,
                Page = pageNumber,
                PageSize = pageSize,
                Orders = new[] { new { OrderBy = "DateCreated", OrderDirection = 0 } },
                LocationId = locationId,
                FromModifiedDate = fromDate,
                ToModifiedDate = toDate,
                AccessToken = strAccessToken
            }).Results;

            return responseData;

        }

        /// <summary>
        /// Filters customers by creation date; the page is read from Customers, not Results.
        /// </summary>
        public JArray GetCustomersCreated(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/customers?";
            var responseData = run(relativeUrl, new
            {
                Paginate = true,
                Page = pageNumber,
                PageSize = pageSize,
                Orders = new[] { new { OrderBy = "DateCreated", OrderDirection = 0 } },
                LocationId = locationId,
                FromCreatedDate = fromDate,
                ToCreatedDate = toDate,
                AccessToken = strAccessToken
            }).Customers;

            return responseData;

        }
        /// <summary>
        /// Filters on modification dates but still orders by DateCreated, like the other paged
        /// queries.
        /// </summary>
        public JArray GetCustomersModified(int locationId, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize, string strAccessToken)
        {
            string relativeUrl = $"/v4.1/merchant/customers?";
            var responseData = run(relativeUrl, new
            {
                Paginate = true,
                Page = pageNumber,
                PageSize = pageSize,
                Orders = new[] { new { OrderBy = "DateCreated", OrderDirection = 0 } },
                LocationId = locationId,
                FromModifiedDate = fromDate,
                ToModifiedDate = toDate,
                AccessToken = strAccessToken
            }).Customers;

            return responseData;

        }

        /// <summary>
        /// Posts requestData as JSON to the configured base URL plus relativeUri, adds the
        /// subscription key header, and returns the parsed body only when IsSuccess is true.
        /// </summary>
        private dynamic run(string relativeUri, object requestData)
        {
            // If either setting is absent, the null value interpolates as an empty string, leaving
            // a relative URL or an empty key.
            string baseUrl = System.Configuration.ConfigurationManager.AppSettings["Booker.BaseUrl"];
            string subscriptionKey = System.Configuration.ConfigurationManager.AppSettings["Booker.SubscriptionKey"];
            string fullUrl = $"{baseUrl}{relativeUri}{HttpUtility.ParseQueryString(string.Empty)}";

            // DateTime values are written in the "\/Date(...)\/" form instead of ISO 8601.
            JsonSerializerSettings jsonSetting = new JsonSerializerSettings()
            {
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
            };
            string jsonRequestData = JsonConvert.SerializeObject(requestData, jsonSetting);
            byte[] byteRequestData = Encoding.UTF8.GetBytes(jsonRequestData);

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", subscriptionKey);

            using (ByteArrayContent content = new ByteArrayContent(byteRequestData))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                // Both the send and the body read block on .Result. The HTTP status code is not
                // checked, so success is judged only from the body's IsSuccess field.
                dynamic responseData = JsonConvert.DeserializeObject(httpClient.PostAsync(fullUrl, content).Result.Content.ReadAsStringAsync().Result);

                // When IsSuccess is false, an exception is thrown whose message holds the full
                // URL, ErrorCode and ErrorMessage, so no public method returns data from a failed
                // call.
                if (!Convert.ToBoolean(responseData.IsSuccess))
                {
                    throw new Exception(string.Format("{0} response isn't success, errorCode: {1}, errorMessage: {2}", fullUrl, responseData.ErrorCode, responseData.ErrorMessage));
                }

                return responseData;
            }
        }
    }
}

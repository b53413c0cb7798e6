/*
 * Pushes catalog records and related settings for a practice to a remote booking API as JSON over
 * HTTP. Each public method either builds an anonymous object or takes a list the caller built,
 * serializes it with Json.NET and passes it to one of two private SendRequest overloads. Those
 * overloads attach a bearer token and send the request synchronously. Any status other than 200 or
 * 204 becomes an exception carrying the server's message. The base URL and one HttpClient are
 * static and set once by the static constructor, so every instance shares them.
 * GetPracticeCodeRequest is the only method that reads data back; it uses the overload that
 * returns the response's code member.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class BookingServiceInterface : DataAccessObject
    {
        /// <summary>
        /// Base address read from the JaltaLioBookingApiUrl app setting. Each endpoint path is
        /// appended by plain string concatenation and starts with "/", so a setting that ends in a
        /// slash produces a double slash in the URL.
        /// </summary>
        private static string apiUrl = "";
        /// <summary>
        /// One client shared by all instances and calls, created together with apiUrl. No default
        /// headers are set on it; all headers go on each HttpRequestMessage.
        /// </summary>
        private static HttpClient httpClient = null;
        /// <summary>
        /// Sent as applicationId in every single-item and wrapper payload built here. The field is
        /// public and mutable, so a change affects all later requests from every instance. Batch
        /// lists and the practice-code lookup do not include it.
        /// </summary>
        public static int ApplicationId = 1;

        /// <summary>
        /// Runs once, before the class is first used. If the app setting is missing, the indexer
        /// returns null and ToString throws; the empty catch then leaves apiUrl as "" and
        /// httpClient as null.
        /// </summary>
        static BookingServiceInterface()
        {
            try
            {
                apiUrl = ConfigurationManager.AppSettings["JaltaLioBookingApiUrl"].ToString();
                httpClient = new HttpClient();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends a JSON body and ignores any successful response body. The token is fetched on each
        /// call rather than held here, so every request also costs one GetToken call.
        /// GetAwaiter().GetResult() blocks the calling thread until the response and its body are
        /// read, and rethrows the original exception rather than an AggregateException.
        /// </summary>
        private void SendRequest(string requestString, HttpMethod httpMethod, string apiMethod)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(
                    httpMethod,
                    apiUrl + apiMethod))
                {
                    request.Headers.Add("Accept", "application/json");
                    // The token goes on the request rather than on the shared client, so
                    // concurrent calls cannot overwrite each other's Authorization header.
                    request.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());

                    using (StringContent httpContent = new StringContent(requestString, Encoding.UTF8, "application/json"))
                    {
                        request.Content = httpContent;

                        using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            var responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            // 200 and 204 are the only success codes. A 201 or any other 2xx
                            // status is treated as a failure, the same as a 4xx or 5xx.
                            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
                            {
                                // The error body is parsed as a JSON object to read its message
                                // member. An empty body deserializes to null, so the text ends
                                // after "ERROR: ". A non-JSON body makes Json.NET throw its own
                                // reader exception in place of this one.
                                dynamic res = JsonConvert.DeserializeObject<ExpandoObject>(responseString);
                                throw new Exception(String.Format("The booking request was not processed. ERROR: {0}", res?.message));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Follows the same flow as the body-sending overload but sends no content, which suits
        /// GET. On success it returns the response's "code" member as a string; for example, a body
        /// {"code":"P17"} sets result to "P17".
        /// </summary>
        private void SendRequest(HttpMethod httpMethod, string apiMethod, out string result)
        {
            // An out parameter must be assigned before the method can return, so it is set to ""
            // up front.
            result = "";

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(
                    httpMethod,
                    apiUrl + apiMethod))
                {
                    request.Headers.Add("Accept", "application/json");
                    request.Headers.Add("Authorization", "Bearer " + Client.CognitoInterface.GetToken());

                    using (var response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        var responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
                        {
                            dynamic res = JsonConvert.DeserializeObject<ExpandoObject>(responseString);
                            throw new Exception(String.Format("The booking request was not processed. ERROR: {0}", res?.message));
                        }

                        // A 204 or an empty body deserializes to null, so aux?.code is null and
                        // result becomes "" through the ?? fallback. Convert.ToString turns a
                        // numeric code into its text form.
                        dynamic aux = JsonConvert.DeserializeObject<ExpandoObject>(responseString);
                        result = Convert.ToString(aux?.code ?? "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates one appointment type with POST. The anonymous type's member names become the
        /// JSON keys as written, e.g. {"applicationId":1,"practiceName":...,"eventTypeId":...}.
        /// </summary>
        public void InsertAppointmentTypeRequest(string PracticeName, int EventTypeId, string Code, string Name, int Duration, string Comment, bool IsTelehealth, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                eventTypeId = EventTypeId,
                code = Code,
                name = Name,
                duration = Duration,
                comment = Comment,
                isTelehealth = IsTelehealth,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/AppointmentTypes");
        }

        /// <summary>
        /// Sends the same body as the insert, with PUT to the same path. The record is therefore
        /// identified by the values inside the body, not by the URL.
        /// </summary>
        public void UpdateAppointmentTypeRequest(string PracticeName, int EventTypeId, string Code, string Name, int Duration, string Comment, bool IsTelehealth, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                eventTypeId = EventTypeId,
                code = Code,
                name = Name,
                duration = Duration,
                comment = Comment,
                isTelehealth = IsTelehealth,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/AppointmentTypes");
        }

        /// <summary>
        /// POST of one provider; photoKey and the other strings are passed through as given, with
        /// no checks here.
        /// </summary>
        public void InsertProviderRequest(string PracticeName, int ProviderId, string Name, string LastName, string FirstName, string Specialty, string Sex, string PhotoKey, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                providerId = ProviderId,
                name = Name,
                lastName = LastName,
                firstName = FirstName,
                specialty = Specialty,
                sex = Sex,
                photoKey = PhotoKey,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/Providers");
        }

        /// <summary>
        /// PUT twin of InsertProviderRequest, with an identical body.
        /// </summary>
        public void UpdateProviderRequest(string PracticeName, int ProviderId, string Name, string LastName, string FirstName, string Specialty, string Sex, string PhotoKey, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                providerId = ProviderId,
                name = Name,
                lastName = LastName,
                firstName = FirstName,
                specialty = Specialty,
                sex = Sex,
                photoKey = PhotoKey,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Providers");
        }

        /// <summary>
        /// POST of one location. Null strings such as address are written as JSON null under
        /// Json.NET's default settings.
        /// </summary>
        public void InsertLocationRequest(string PracticeName, int LocationId, string Name, string Address, string PhoneNumber, bool Disabled, string Code)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                locationId = LocationId,
                name = Name,
                address = Address,
                phoneNumber = PhoneNumber,
                disabled = Disabled,
                code = Code
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/Locations");
        }

        /// <summary>
        /// PUT twin of InsertLocationRequest; only the verb differs.
        /// </summary>
        public void UpdateLocationRequest(string PracticeName, int LocationId, string Name, string Address, string PhoneNumber, bool Disabled, string Code)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                locationId = LocationId,
                name = Name,
                address = Address,
                phoneNumber = PhoneNumber,
                disabled = Disabled,
                code = Code
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Locations");
        }

        /// <summary>
        /// POST of one procedure. The double price is written as a JSON number, e.g. 12.5, with no
        /// rounding done here.
        /// </summary>
        public void InsertProcedureRequest(string PracticeName, int ProcedureId, string Name, double Price, bool FeeRules, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                procedureId = ProcedureId,
                name = Name,
                price = Price,
                feeRules = FeeRules,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/Procedures");
        }

        /// <summary>
        /// PUT twin of InsertProcedureRequest, with an identical body.
        /// </summary>
        public void UpdateProcedureRequest(string PracticeName, int ProcedureId, string Name, double Price, bool FeeRules, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                procedureId = ProcedureId,
                name = Name,
                price = Price,
                feeRules = FeeRules,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Procedures");
        }

        /// <summary>
        /// POST of one product. The body has the same shape as a sales package apart from the id
        /// key.
        /// </summary>
        public void InsertProductRequest(string PracticeName, int ProductId, string Name, double Price, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                productId = ProductId,
                name = Name,
                price = Price,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/Products");
        }

        /// <summary>
        /// PUT twin of InsertProductRequest.
        /// </summary>
        public void UpdateProductRequest(string PracticeName, int ProductId, string Name, double Price, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                productId = ProductId,
                name = Name,
                price = Price,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Products");
        }

        /// <summary>
        /// POST of one sales package, including its disabled flag.
        /// </summary>
        public void InsertSalesPackageRequest(string PracticeName, int SalesPackageId, string Name, double Price, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                salesPackageId = SalesPackageId,
                name = Name,
                price = Price,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Post, "/api/SalesPackages");
        }

        /// <summary>
        /// The four UpdateSalesPackageRequest overloads differ by parameters and path. This one
        /// sends name and price to the base path and leaves disabled out of the body. The others
        /// send name and disabled to /Name, price alone to /Price, and disabled alone to /Disabled.
        /// </summary>
        public void UpdateSalesPackageRequest(string PracticeName, int SalesPackageId, string Name, double Price)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                salesPackageId = SalesPackageId,
                name = Name,
                price = Price
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/SalesPackages");
        }

        /// <summary>
        /// Arguments of types (string, int, string, bool) bind here. This overload sends both name
        /// and disabled to /SalesPackages/Name.
        /// </summary>
        public void UpdateSalesPackageRequest(string PracticeName, int SalesPackageId, string Name, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                salesPackageId = SalesPackageId,
                name = Name,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/SalesPackages/Name");
        }

        /// <summary>
        /// Arguments of types (string, int, double) bind here. An int price converts implicitly to
        /// double and lands here, while a bool never does.
        /// </summary>
        public void UpdateSalesPackageRequest(string PracticeName, int SalesPackageId, double Price)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                salesPackageId = SalesPackageId,
                price = Price
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/SalesPackages/Price");
        }

        /// <summary>
        /// Arguments of types (string, int, bool) bind here, and only the disabled flag is sent.
        /// </summary>
        public void UpdateSalesPackageRequest(string PracticeName, int SalesPackageId, bool Disabled)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                salesPackageId = SalesPackageId,
                disabled = Disabled
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/SalesPackages/Disabled");
        }

        /// <summary>
        /// DELETE carrying a JSON body, with the practice named in the body rather than in the URL.
        /// It uses the same path as CopyCatalogsRequest; the verb selects the action.
        /// </summary>
        public void ClearCatalogsRequest(string PracticeName)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Delete, "/api/Practices/Catalog");
        }

        /// <summary>
        /// PUT to the same catalog path. The body carries only the source and target practice names
        /// and has no practiceName key.
        /// </summary>
        public void CopyCatalogsRequest(string SourcePracticeName, string TargetPracticeName)
        {
            var package = new
            {
                applicationId = ApplicationId,
                sourcePracticeName = SourcePracticeName,
                targetPracticeName = TargetPracticeName
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Practices/Catalog");
        }

        /// <summary>
        /// Each batch method serializes the list as a bare JSON array and adds no applicationId or
        /// practiceName, so each element is sent exactly as the caller built it. An empty list is
        /// sent as [] and a null list as null.
        /// </summary>
        public void InsertAppointmentTypeBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/AppointmentTypes/Batch");
        }

        /// <summary>
        /// Batch POST of providers; the body follows the same rules as
        /// InsertAppointmentTypeBatchRequest.
        /// </summary>
        public void InsertProviderBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/Providers/Batch");
        }

        /// <summary>
        /// Batch POST of locations; the body rules are the same as the other batch methods.
        /// </summary>
        public void InsertLocationBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/Locations/Batch");
        }

        /// <summary>
        /// Batch POST of procedures; the caller's list is sent unchanged as a JSON array.
        /// </summary>
        public void InsertProcedureBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/Procedures/Batch");
        }

        /// <summary>
        /// Batch POST of products; the caller's list is sent unchanged as a JSON array.
        /// </summary>
        public void InsertProductBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/Products/Batch");
        }

        /// <summary>
        /// Batch POST of sales packages; the caller's list is sent unchanged as a JSON array.
        /// </summary>
        public void InsertSalesPackageBatchRequest(List<object> list)
        {
            string jsonString = JsonConvert.SerializeObject(list);

            SendRequest(jsonString, HttpMethod.Post, "/api/SalesPackages/Batch");
        }

        /// <summary>
        /// Sets the practice's merchant flag in one PUT, nesting the caller's location objects
        /// under locations.
        /// </summary>
        public void UpdateHasMerchantRequest(string PracticeName, bool PracticeHasMerchant, List<object> Locations)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                practiceHasMerchant = PracticeHasMerchant,
                locations = Locations
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/Practices/Merchant");
        }

        /// <summary>
        /// Sends the practice's whole list of appointment-type-to-location entries in one PUT. The
        /// shape of each element is up to the caller.
        /// </summary>
        public void AppointmentTypesLocationsRequest(string PracticeName, List<object> AppointmentTypesLocations)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                appointmentTypesLocations = AppointmentTypesLocations
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/AppointmentTypes/Locations");
        }

        /// <summary>
        /// Same pattern as AppointmentTypesLocationsRequest, for providers, in one PUT.
        /// </summary>
        public void AppointmentTypesProvidersRequest(string PracticeName, List<object> AppointmentTypesProviders)
        {
            var package = new
            {
                applicationId = ApplicationId,
                practiceName = PracticeName,
                appointmentTypesProviders = AppointmentTypesProviders
            };

            string jsonString = JsonConvert.SerializeObject(package);

            SendRequest(jsonString, HttpMethod.Put, "/api/AppointmentTypes/Providers");
        }

        /// <summary>
        /// Looks up a code by practice name with GET. The name is escaped for the query string,
        /// e.g. "Main Clinic" becomes "Main%20Clinic", and a null name becomes an empty value.
        /// Returns "" when the response has no body.
        /// </summary>
        public string GetPracticeCodeRequest(string PracticeName)
        {
            SendRequest(HttpMethod.Get, $"/api/Practice?practiceName={Uri.EscapeDataString(PracticeName ?? "")}", out string result);

            return result;
        }
    }
}

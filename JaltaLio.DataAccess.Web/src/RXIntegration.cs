/*
 * Relays RX integration requests to remote actions. Each method takes a ready-made request object,
 * wraps it under the single key "request", and posts it via the inherited Client with
 * WebUrl.Action named after the method. It then returns the typed response that Client.Execute
 * produces. Nothing is read, checked or altered on either object here, so the request and response
 * types alone decide what is sent and received.
 */
using JaltaLio.DataAccess.RXIntegration;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="RXIntegration"/>
    /// </summary>
    public class RXIntegration : DataAccessObject, IRXIntegration
    {
        /// <summary>
        /// Implementation of <see cref="IRXIntegration.SearchPatients(SearchPatientsRequest)"/> in web context
        /// </summary>
        public SearchPatientsResponse SearchPatients(SearchPatientsRequest request)
        {
            // The request object is not unpacked; it travels as one value, which is why every
            // method in this class uses the same one-entry dictionary.
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // The generic argument picks the response type, and the reply is returned without a
            // null check.
            var response = Client.Execute<SearchPatientsResponse>(WebUrl.Action("SearchPatients"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Implementation of <see cref="IRXIntegration.RetrievePatients(RetrievePatientsRequest)"/> in web context
        /// </summary>
        public RetrievePatientsResponse RetrievePatients(RetrievePatientsRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // This differs from SearchPatients only in the action name and in the request and
            // response types.
            var response = Client.Execute<RetrievePatientsResponse>(WebUrl.Action("RetrievePatients"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Implementation of <see cref="IRXIntegration.RetrieveMyProvider(RetrieveMyProviderRequest)"/> in web context
        /// </summary>
        public RetrieveMyProviderResponse RetrieveMyProvider(RetrieveMyProviderRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // RetrieveMyProvider, RetrieveProvider and RetrieveProviders share one body shape, so
            // a change to how requests are sent must be repeated in each.
            var response = Client.Execute<RetrieveMyProviderResponse>(WebUrl.Action("RetrieveMyProvider"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Implementation of <see cref="IRXIntegration.RetrieveProvider(RetrieveProviderRequest)"/> in web context
        /// </summary>
        public RetrieveProviderResponse RetrieveProvider(RetrieveProviderRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Execute<RetrieveProviderResponse> yields the single-provider reply, returned as is.
            var response = Client.Execute<RetrieveProviderResponse>(WebUrl.Action("RetrieveProvider"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Implementation of <see cref="IRXIntegration.RetrieveProviders(RetrieveProvidersRequest)"/> in web context
        /// </summary>
        public RetrieveProvidersResponse RetrieveProviders(RetrieveProvidersRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // The plural call uses its own request and response types rather than repeating
            // RetrieveProvider.
            var response = Client.Execute<RetrieveProvidersResponse>(WebUrl.Action("RetrieveProviders"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// This follows the same pattern as the methods above: the upload-url request is posted
        /// whole, and the GetDocumentUploadUrlResponse comes back untouched.
        /// </summary>
        public GetDocumentUploadUrlResponse GetDocumentUploadUrl(GetDocumentUploadUrlRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            var response = Client.Execute<GetDocumentUploadUrlResponse>(WebUrl.Action("GetDocumentUploadUrl"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// CreateDocument has the identical shape and does not call GetDocumentUploadUrl itself, so
        /// any order between the two is left to the caller.
        /// </summary>
        public CreateDocumentResponse CreateDocument(CreateDocumentRequest request)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "request", request }
            };
            // The CreateDocumentResponse produced by Execute is returned without inspection.
            var response = Client.Execute<CreateDocumentResponse>(WebUrl.Action("CreateDocument"),
                                                                                HttpMethods.POST, requestDictionary);
            return response;
        }
    }
}

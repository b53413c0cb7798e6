/*
 * Request and response shapes for RX integration calls: searching and retrieving patients,
 * retrieving one provider or all providers, getting a document upload URL with its key, and the id
 * of a created document. Several requests have no members.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.RXIntegration
{
    public class SearchPatientsRequest
    {
        public string SearchTerm { get; set; }
        /// <summary>
        /// Page and PageSize are nullable, so a search can omit either.
        /// </summary>
        public int?   Page { get; set; }
        public int?   PageSize { get; set; }
    }

    public class RetrievePatientsRequest
    {
        public int Id { get; set; }
    }

    public class RetrieveMyProviderRequest
    {
    }

    public class RetrieveMyProviderResponse
    {
        public Provider Provider { get; set; }
    }

    public class RetrieveProviderRequest
    {
        public int Id { get; set; }
    }

    public class RetrieveProviderResponse
    {
        public Provider Provider { get; set; }
    }

    public class RetrieveProvidersRequest
    {
    }

    public class RetrieveProvidersResponse
    {
        public List<Provider> Providers { get; set; }
        public int ProvidersCount { get; set; }
    }

    public class GetDocumentUploadUrlRequest
    {
    }

    public class GetDocumentUploadUrlResponse
    {
        public string Key { get; set; }
        public string UploadUrl { get; set; }
    }

    public class CreateDocumentResponse
    {
        public int Id { get; set; }
    }
}

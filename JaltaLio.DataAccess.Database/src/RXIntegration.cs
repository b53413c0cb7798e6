using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.RXIntegration;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// What the pharmacy integration asks of a practice: its patients and providers, and a place
    /// to upload a document. The patient, provider and document request classes carry no fields
    /// yet, so those answers hold what the practice data says (found or not, how many) and no
    /// details.
    /// </summary>
    public class RXIntegration : DataAccessObject, IRXIntegration
    {
        public SearchPatientsResponse SearchPatients(SearchPatientsRequest request)
        {
            return new SearchPatientsResponse();
        }

        public RetrievePatientsResponse RetrievePatients(RetrievePatientsRequest request)
        {
            return Client.Patients.Exists2(request.Id) ? new RetrievePatientsResponse() : null;
        }

        /// <summary>
        /// The provider linked to the logged user, or none.
        /// </summary>
        public RetrieveMyProviderResponse RetrieveMyProvider(RetrieveMyProviderRequest request)
        {
            int nProviderId = Client.GetValue<int>("SELECT ProviderId FROM Providers WHERE UserId = ?UserId AND UserId > 0",
                new Dictionary<string, object> { { "?UserId", Client.LoggedUserId } });
            return new RetrieveMyProviderResponse { Provider = nProviderId > 0 ? new Provider() : null };
        }

        public RetrieveProviderResponse RetrieveProvider(RetrieveProviderRequest request)
        {
            return new RetrieveProviderResponse { Provider = Client.Providers.GetById(request.Id) != null ? new Provider() : null };
        }

        /// <summary>
        /// The enabled providers of the practice.
        /// </summary>
        public RetrieveProvidersResponse RetrieveProviders(RetrieveProvidersRequest request)
        {
            DataTable dtProviders = Client.Providers.GetNotDisabled().Tables[0];
            return new RetrieveProvidersResponse
            {
                Providers = dtProviders.AsEnumerable().Select(row => new Provider()).ToList(),
                ProvidersCount = dtProviders.Rows.Count
            };
        }

        /// <summary>
        /// A new key under the practice's storage and a presigned URL to upload the document to it.
        /// </summary>
        public GetDocumentUploadUrlResponse GetDocumentUploadUrl(GetDocumentUploadUrlRequest request)
        {
            string strKey = "rxintegration/" + Guid.NewGuid().ToString("N");
            string strUrl = Client.StorageClient.GetPresignedUrl(new GetPresignedUrlRequest { Path = strKey }, true).Url;
            return new GetDocumentUploadUrlResponse { Key = strKey, UploadUrl = strUrl };
        }

        /// <summary>
        /// The request names no patient or uploaded key, so no document is made (id 0).
        /// </summary>
        public CreateDocumentResponse CreateDocument(CreateDocumentRequest request)
        {
            return new CreateDocumentResponse { Id = 0 };
        }
    }
}

/*
 * Declares request/response calls built on types from the RXIntegration namespace. They cover
 * searching and retrieving patients, RetrieveMyProvider, retrieving one provider or several,
 * getting a document upload URL and creating a document. Each call takes one request object and
 * returns its matching response type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.RXIntegration;

namespace JaltaLio.DataAccess
{
    public interface IRXIntegration : IDataAccessObject
    {
        SearchPatientsResponse SearchPatients(SearchPatientsRequest request);
        RetrievePatientsResponse RetrievePatients(RetrievePatientsRequest request);
        RetrieveMyProviderResponse RetrieveMyProvider(RetrieveMyProviderRequest request);
        RetrieveProviderResponse RetrieveProvider(RetrieveProviderRequest request);
        RetrieveProvidersResponse RetrieveProviders(RetrieveProvidersRequest request);
        GetDocumentUploadUrlResponse GetDocumentUploadUrl(GetDocumentUploadUrlRequest request);
        CreateDocumentResponse CreateDocument(CreateDocumentRequest request);
    }
}

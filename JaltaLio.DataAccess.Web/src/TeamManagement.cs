/*
 * Wraps administration calls for users, providers, commissions and resources. Every method places
 * its input DTO under the single key "request" and POSTs it to a "TeamManagement/..." route.
 * Methods with a result call the generic Client.Execute and return its value, while void ones call
 * the non-generic overload. Activations, inactivations and deletes also go by POST, with the
 * action named only in the route. Nothing is cached or shared between calls.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.TeamManagement;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Contains methods and properties for a TeamManagement.
    /// </summary>
    public class TeamManagement : DataAccessObject, ITeamManagement
    {
        /// <summary>
        /// Interface to method GetUsers(GetUsersInputDto request)
        /// </summary>
        public GetUsersDto GetUsers(GetUsersInputDto request)
        {
            // The request DTO is one value under "request". A duplicate key added to this
            // initializer would throw ArgumentException when the dictionary is built.
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // GetUsers returns the list type GetUsersDto, while GetUser returns GetUserDto for a
            // single user.
            return Client.Execute<GetUsersDto>(
                "TeamManagement/GetUsers",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetUser(GetUserInputDto request)
        /// </summary>
        public GetUserDto GetUser(GetUserInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The single-user fetch sends its own input type, so its fields are independent of the
            // list request.
            return Client.Execute<GetUserDto>(
                "TeamManagement/GetUser",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method EditUser(EditUserInputDto request)
        /// </summary>
        public EditUserDto EditUser(EditUserInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Edits return their own EditUserDto, not GetUserDto, so the edit result and the
            // fetched user are different types.
            return Client.Execute<EditUserDto>(
                "TeamManagement/EditUser",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method CreateUser(CreateUserInputDto request)
        /// </summary>
        public CreateUserDto CreateUser(CreateUserInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Creation likewise returns a dedicated CreateUserDto rather than the type that
            // GetUser returns.
            return Client.Execute<CreateUserDto>(
                "TeamManagement/CreateUser",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method ActivateUser(ActivateUserInputDto request)
        /// </summary>
        public void ActivateUser(ActivateUserInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // No result is read because the non-generic Execute is used. Success is known only
            // from the call returning without an exception.
            Client.Execute(
                "TeamManagement/ActivateUser",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method InactivateUser(InactivateUserInputDto request)
        /// </summary>
        public void InactivateUser(InactivateUserInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // This is the counterpart of ActivateUser; the two differ only in their route and
            // input type.
            Client.Execute(
                "TeamManagement/InactivateUser",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetProviders(GetProvidersInputDto request)
        /// </summary>
        public GetProvidersDto GetProviders(GetProvidersInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The provider list comes back as GetProvidersDto, separate from the single-provider
            // type below.
            return Client.Execute<GetProvidersDto>(
                "TeamManagement/GetProviders",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetProvider(GetProviderInputDto request)
        /// </summary>
        public GetProviderDto GetProvider(GetProviderInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // GetProvider, InsertProvider and EditProvider all return GetProviderDto. Only
            // GetProviderById returns GetProviderDetailsDto.
            return Client.Execute<GetProviderDto>(
                "TeamManagement/GetProvider",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetProviderById(GetProviderByIdInputDto request)
        /// </summary>
        public GetProviderDetailsDto GetProviderById(GetProviderByIdInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // A provider fetched by id comes back as GetProviderDetailsDto, a different shape from
            // GetProvider's result.
            return Client.Execute<GetProviderDetailsDto>(
                "TeamManagement/GetProviderById",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method InsertProvider(InsertProviderInputDto request)
        /// </summary>
        public GetProviderDto InsertProvider(InsertProviderInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Insert returns the provider as GetProviderDto, so callers can read back the stored
            // record without a second call.
            return Client.Execute<GetProviderDto>(
                "TeamManagement/InsertProvider",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method EditProvider(EditProviderInputDto request)
        /// </summary>
        public GetProviderDto EditProvider(EditProviderInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Edit returns GetProviderDto as well, matching GetProvider and InsertProvider.
            return Client.Execute<GetProviderDto>(
                "TeamManagement/EditProvider",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method DeleteProvider(DeleteProviderInputDto request)
        /// </summary>
        public void DeleteProvider(DeleteProviderInputDto request)
        {
           var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Deletion is sent as POST, not DELETE as in Notifications.DeleteDeviceFromAdmin; only
            // the route name carries the action.
            Client.Execute(
                    "TeamManagement/DeleteProvider",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method GetProviderCredentials(GetProviderCredentialsInputDto request)
        /// </summary>
        public GetProviderCredentialsDto GetProviderCredentials(GetProviderCredentialsInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Credentials have their own input and result types and share nothing with the
            // provider detail calls.
            return Client.Execute<GetProviderCredentialsDto>(
                "TeamManagement/GetProviderCredentials",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method InsertCommission(InsertCommissionInputDto request)
        /// </summary>
        public void InsertCommission(InsertCommissionInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Unlike InsertProvider and InsertResource, this returns nothing. Stored values must
            // be read back through GetCommission.
            Client.Execute(
                    "TeamManagement/InsertCommission",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method GetCommission(GetCommissionInputDto request)
        /// </summary>
        public GetCommissionDto GetCommission(GetCommissionInputDto request)
        {
           var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Returns one GetCommissionDto for whatever the request DTO selects.
            return Client.Execute<GetCommissionDto>(
                    "TeamManagement/GetCommission",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method CopyCommission(CopyCommissionInputDto request)
        /// </summary>
        public void CopyCommission(CopyCommissionInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Both the copy's source and its target come from the DTO. This method sends the DTO
            // unchanged and returns nothing.
            Client.Execute(
                    "TeamManagement/CopyCommission",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method GetCommissionHistory(GetCommissionHistoryInputDto request)
        /// </summary>
        public GetCommissionHistoryDto[] GetCommissionHistory(GetCommissionHistoryInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // This is the only method here whose result is typed as an array,
            // GetCommissionHistoryDto[], rather than as a wrapper DTO.
            return Client.Execute<GetCommissionHistoryDto[]>(
                "TeamManagement/GetCommissionHistory",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetResources(GetResourcesInputDto request)
        /// </summary>
        public GetResourcesDto GetResources(GetResourcesInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // The resource list comes back as GetResourcesDto, separate from the single-resource
            // type.
            return Client.Execute<GetResourcesDto>(
                "TeamManagement/GetResources",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method GetResource(GetResourceInputDto request)
        /// </summary>
        public GetResourceDto GetResource(GetResourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            // Returns GetResourceDto, the same type that InsertResource returns.
            return Client.Execute<GetResourceDto>(
                "TeamManagement/GetResource",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }

        /// <summary>
        /// Interface to method InsertResource(InsertResourceInputDto request)
        /// </summary>
        public GetResourceDto InsertResource(InsertResourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Insert gives back the resource as GetResourceDto, so the new record can be used
            // without fetching it again.
            return Client.Execute<GetResourceDto>(
                    "TeamManagement/InsertResource",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method DeleteResource(DeleteResourceInputDto request)
        /// </summary>
        public void DeleteResource(DeleteResourceInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Like DeleteProvider, this removal uses POST and returns nothing.
            Client.Execute(
                    "TeamManagement/DeleteResource",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }

        /// <summary>
        /// Interface to method GetResourceById(GetResourceByIdInputDto request)
        /// </summary>
        public GetResourcesRecordDto GetResourceById(GetResourceByIdInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };
            // Returns GetResourcesRecordDto, not GetResourceDto. A resource read by id therefore
            // comes back in a different shape from GetResource or InsertResource.
            return Client.Execute<GetResourcesRecordDto>(
                    "TeamManagement/GetResourceById",
                    "POST",
                   hashWebRequestParams, WebExecuteType.Default
               );
        }
    }
}

/*
 * Declares team management operations on users, commissions, providers and resources. Each member
 * takes one request object from the TeamManagement namespace, named after the operation with an
 * InputDto suffix, and returns a matching Dto or nothing.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;
    using JaltaLio.DataAccess.TeamManagement;

    public interface ITeamManagement : IDataAccessObject
    {
        GetUsersDto GetUsers(GetUsersInputDto request);
        GetUserDto GetUser(GetUserInputDto request);
        EditUserDto EditUser(EditUserInputDto request);
        CreateUserDto CreateUser(CreateUserInputDto request);
        void ActivateUser(ActivateUserInputDto request);
        void InactivateUser(InactivateUserInputDto request);
        void InsertCommission(InsertCommissionInputDto request);
        GetCommissionDto GetCommission(GetCommissionInputDto request);
        void CopyCommission(CopyCommissionInputDto request);
        /// <summary>
        /// Commission history comes back as an array rather than as a single Dto.
        /// </summary>
        GetCommissionHistoryDto[] GetCommissionHistory(GetCommissionHistoryInputDto request);
        GetProvidersDto GetProviders(GetProvidersInputDto request);
        GetProviderDto GetProvider(GetProviderInputDto request);
        /// <summary>
        /// InsertProvider and EditProvider both return GetProviderDto, the same type that
        /// GetProvider returns.
        /// </summary>
        GetProviderDto InsertProvider(InsertProviderInputDto request);
        GetProviderDto EditProvider(EditProviderInputDto request);
        void DeleteProvider(DeleteProviderInputDto request);
        GetProviderCredentialsDto GetProviderCredentials(GetProviderCredentialsInputDto request);
        GetResourcesDto GetResources(GetResourcesInputDto request);
        GetResourceDto GetResource(GetResourceInputDto request);
        /// <summary>
        /// InsertResource returns GetResourceDto, while GetResourceById returns a different type,
        /// GetResourcesRecordDto.
        /// </summary>
        GetResourceDto InsertResource(InsertResourceInputDto request);
        void DeleteResource(DeleteResourceInputDto request);
        GetResourcesRecordDto GetResourceById(GetResourceByIdInputDto request);
    }
}

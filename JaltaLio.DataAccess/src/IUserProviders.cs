/*
 * Declares adding and removing a provider for a user provider id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserProviders : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nUserProviderId, int nProviderId);
        void Delete(int nUserProviderId, int nProviderId);
    }
}

/*
 * Declares adding and removing a service facility for a user facilities id, and Insert returns
 * nothing.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nUserFacilitiesID, int nServiceFacilityID);
        void Delete(int nUserFacilitiesID, int nServiceFacilityID);
    }
}

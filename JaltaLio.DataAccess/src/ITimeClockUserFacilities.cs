/*
 * Declares linking and unlinking a time-clock user and a facility, with both operations addressed
 * by that id pair.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITimeClockUserFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nTimeClockUserId, int nFacilityId);
        void Delete(int nTimeClockUserId, int nFacilityId);
    }
}

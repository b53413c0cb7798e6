/*
 * Declares reading and updating a double pay rate for one time-clock user at one facility.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITimeClockPayRates : IDataAccessObject
    {
        double GetPayRateByUserIdAndFacilityId(int nTimeClockUserId, int nFacilityId);
        void UpdateUserPayPerHour(int nTimeClockUserId, double dPay, int nFacilityId);
    }
}

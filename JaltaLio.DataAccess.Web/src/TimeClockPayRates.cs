/*
 * Reads and sets a pay rate keyed by a time-clock user and a facility through two
 * TimeClockPayRates sub-paths. Each call builds a fresh parameter dictionary for the inherited
 * Client and keeps no state.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITimeClockPayRates" />
    public class TimeClockPayRates : DataAccessObject, ITimeClockPayRates
    {



        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="nFacilityId"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new double GetPayRateByUserIdAndFacilityId(int nTimeClockUserId, int nFacilityId)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "nFacilityId", nFacilityId }
            };
            // Execute<double> with GET returns the rate directly as a double; the user and
            // facility ids together are its only inputs.
            return Client.Execute<double>("TimeClockPayRates/GetPayRateByUserIdAndFacilityId", "GET", parameters);
        }



        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="dPay"></param>
        /// <param name="nFacilityId"></param>
        public new void UpdateUserPayPerHour(int nTimeClockUserId, double dPay, int nFacilityId)
        {
            // dPay sits between the two int ids in the signature. An int passed there converts to
            // double silently, so positional callers must keep the order.
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "dPay", dPay },
                { "nFacilityId", nFacilityId }
            };
            // PUT with the void Execute, so nothing is returned and no cache entry is cleared
            // after the write.
            Client.Execute("TimeClockPayRates/UpdateUserPayPerHour", "PUT", parameters);
        }
    }
}

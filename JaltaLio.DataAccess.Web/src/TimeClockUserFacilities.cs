/*
 * Reads and edits links between time-clock users and facilities. Get fetches the whole set by the
 * name "TimeClockUserFacilities". Insert and Delete each clear the CacheClient entry under that
 * same name after their write.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITimeClockUserFacilities" />
    public class TimeClockUserFacilities : DataAccessObject, ITimeClockUserFacilities
    {



        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet Get()
        {
            return Client.GetDataSetByName("TimeClockUserFacilities");
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="nFacilityId"></param>
        /// <returns></returns>
        public new int Insert(int nTimeClockUserId, int nFacilityId)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "nFacilityId", nFacilityId }
            };
            var retVal = Client.Execute<int>("TimeClockUserFacilities", "POST", parameters);
            // The ?. skips clearing when no CacheClient is set. If Execute throws, this line is
            // never reached and the entry stays as it was.
            Client.CacheClient?.ClearCache("TimeClockUserFacilities");
            return retVal;
        }





        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="nFacilityId"></param>
        public new void Delete(int nTimeClockUserId, int nFacilityId)
        {
            // A link is named by the user and facility pair with no separate id, so Delete sends
            // the same two keys as Insert.
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "nFacilityId", nFacilityId }
            };

            Client.Execute("TimeClockUserFacilities", "DELETE", parameters);

            Client.CacheClient?.ClearCache("TimeClockUserFacilities");
        }


    }
}

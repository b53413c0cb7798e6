/*
 * Keeps user-to-facility links in timeclockuserfacilities and serves them through a named cached
 * data set. Insert and Delete refresh that data set and clear the cache client entry, if there is
 * a cache client, so the next Get reflects the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TimeClockUserFacilities : DataAccessObject, ITimeClockUserFacilities
    {
        /// <summary>
        /// Reads the named cached data set rather than querying the table.
        /// </summary>
        public DataSet Get() => 
            Client.GetDataSetByName("TimeClockUserFacilities");

        public int Insert(int nTimeClockUserId, int nFacilityId)
        {
            string strSql = "INSERT INTO timeclockuserfacilities(UserId, FacilityId) VALUES (?nUserId, ?nFacilityId)";
            var lstParam = new Dictionary<string, object>()
            {
                { "?nUserId", nTimeClockUserId },
                { "?nFacilityId", nFacilityId }
            };

            var nId = Client.Execute(strSql, lstParam);
            Client.DataSetCaching.Update("TimeClockUserFacilities");
            Client.CacheClient?.ClearCache("TimeClockUserFacilities");
            return nId;
        }

        public void Delete(int nTimeClockUserId, int nFacilityId)
        {
            // Removes every link row for the pair, so duplicate links from repeated Insert calls
            // all go at once.
            string strSql = "DELETE FROM timeclockuserfacilities WHERE UserId = ?nUserId and FacilityId=?nFacilityId";
            var lstParam = new Dictionary<string, object>() { { "?nUserId", nTimeClockUserId }, { "?nFacilityId", nFacilityId } };

            Client.Execute(strSql, lstParam);
            Client.DataSetCaching.Update("TimeClockUserFacilities");
            Client.CacheClient?.ClearCache("TimeClockUserFacilities");
        }
    }
}

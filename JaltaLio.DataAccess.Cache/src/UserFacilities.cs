/*
 * Answers which service facilities a user is linked to by scanning the cached user-facility rows;
 * the existence check reuses the single-row lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserFacilities
    {
        /// <summary>
        /// Gives an empty list when the user has no rows. Duplicate rows in the cache produce
        /// duplicate ids, since nothing is made distinct.
        /// </summary>
        public static List<int> GetServiceFacilityIdsByUserId(this IUserFacilities obj, int nUserId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(
                    row =>
                        Convert.ToInt32(row["UserId"]) == nUserId
                    ).Select(row => Convert.ToInt32(row["ServiceFacilityId"])).ToList();
        }

        /// <summary>
        /// Returns the first cached row for the user and facility pair, or null when there is none.
        /// </summary>
        public static DataRow GetByUserIdAndServiceFacilityId(this IUserFacilities obj, int nUserId, int nFacilityId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(
                    row =>
                        Convert.ToInt32(row["UserId"]) == nUserId
                        && Convert.ToInt32(row["ServiceFacilityId"]) == nFacilityId)
                .FirstOrDefault();
        }

        public static bool ExistsByUserIdAndServiceFacilityId(this IUserFacilities obj, int nUserId, int nFacilityId)
        {
            return GetByUserIdAndServiceFacilityId(obj, nUserId, nFacilityId) != null;
        }
    }
}

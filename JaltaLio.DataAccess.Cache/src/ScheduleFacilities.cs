/*
 * Extension lookups over cached schedule-to-facility link rows, mapping one schedule to its
 * facility ids and a set of facilities back to schedule ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ScheduleFacilities
    {
        public static List<int> GetFacilityIdsByScheduleId(this IScheduleFacilities obj, int nScheduleId)
        {
            // Returns an empty list, not null, when the schedule has no links.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ScheduleId"]) == nScheduleId).Select(row => Convert.ToInt32(row["FacilityId"])).ToList();
        }

        public static List<int> GetScheduleIdsByFacilityIds(this IScheduleFacilities obj, List<int> nFacilityIds)
        {
            // Null or empty input gives null. Ids repeat when a schedule links to several of the
            // requested facilities.
            if (nFacilityIds == null || nFacilityIds.Count == 0) return null;

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => nFacilityIds.Contains(Convert.ToInt32(row["FacilityId"]))).Select(row => Convert.ToInt32(row["ScheduleId"])).ToList();
        }
    }
}

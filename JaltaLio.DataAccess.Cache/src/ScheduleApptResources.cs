/*
 * Extension methods over IScheduleApptResources scan the cached schedule-to-resource link rows,
 * mapping in either direction between schedule ids and appointment resource ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ScheduleApptResources
    {
        public static List<Int32> GetApptResourceIdsByScheduleId(this IScheduleApptResources obj, Int32 nScheduleId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ScheduleId"]) == nScheduleId).Select(row => Convert.ToInt32(row["ApptResourceId"])).ToList();
        }

        /// <summary>
        /// Null or empty input returns null rather than an empty list, so callers must check before
        /// using the result; a schedule linked to several requested resources appears once per
        /// link.
        /// </summary>
        public static List<Int32> GetScheduleIdsByApptResourceIds(this IScheduleApptResources obj, List<Int32> nApptResourceIds)
        {
            if (nApptResourceIds == null || nApptResourceIds.Count == 0)
            {
                return null;
            }
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => nApptResourceIds.Contains(Convert.ToInt32(row["ApptResourceId"]))).Select(row => Convert.ToInt32(row["ScheduleId"])).ToList();
        }
    }
}

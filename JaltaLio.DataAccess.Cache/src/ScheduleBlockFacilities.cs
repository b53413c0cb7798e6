/*
 * Extension queries over cached schedule-block-to-facility link rows. One returns a DataSet of
 * facility ids and names for a single block. The other returns the block ids linked to any of a
 * set of facilities. Names come from the ServiceFacilities cache reached through obj.Client, so a
 * link appears only when its facility is present there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ScheduleBlockFacilities
    {
        public static DataSet GetByScheduleBlockId(this IScheduleBlockFacilities obj, int nScheduleBlockId)
        {
            // The inner join drops link rows whose facility id has no service facility. The block
            // filter runs after the join, and the result is sorted by facility name and holds only
            // id and name.
            return DataAccessCacheExtensions.ToDataSet((from row in DataAccessCacheObject.GetCacheDataRows(obj)
                           join rowServiceFacilities in DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities) on Convert.ToInt32(row["facilityid"]) equals Convert.ToInt32(rowServiceFacilities["servicefacilityid"])
                           select new
                           {
                               row,
                               rowServiceFacilities
                           }).Where(a => Convert.ToInt32(a.row["scheduleblockid"]) == nScheduleBlockId).OrderBy(a => a.rowServiceFacilities["Name"]).Select(a => new
                           {
                               ServiceFacilityId = Convert.ToInt32(a.rowServiceFacilities["servicefacilityid"]),
                               Name = Convert.ToString(a.rowServiceFacilities["name"])
                           }));
        }

        public static List<int> GetScheduleBlockIdsByFacilityIds(this IScheduleBlockFacilities obj, List<int> nFacilityIds)
        {
            // Null or empty input gives null rather than an empty list. No Distinct is applied, so
            // a block linked to facilities 2 and 3 appears twice for input [2, 3].
            if (nFacilityIds == null || nFacilityIds.Count == 0) return null;

            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => nFacilityIds.Contains(Convert.ToInt32(row["FacilityId"]))).Select(row => Convert.ToInt32(row["ScheduleBlockId"])).ToList();
        }
    }
}

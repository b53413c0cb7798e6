/*
 * Combines cached service facilities, read through obj.Client.ServiceFacilities, with the cached
 * rows that assign facilities to users, matching ServiceFacilityId to FacilityId. The list view
 * shows every enabled facility with a flag telling whether the given user is assigned to it. The
 * combo box shows only the enabled facilities the user is assigned to, or all enabled facilities
 * when no positive user id is given. Disabled facilities never appear, and results are sorted by
 * facility Name.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TimeClockUserFacilities
    {
        /// <summary>
        /// Left outer join: assignment rows are narrowed to nUserId before joining, so other users'
        /// assignments cannot match. GroupJoin plus SelectMany over DefaultIfEmpty keeps a facility
        /// with no match paired with null. Example: with facilities 1 and 2 and the user assigned
        /// only to 2, the rows are (1, Selected false) and (2, Selected true). A facility assigned
        /// twice to the user appears twice.
        /// </summary>
        public static DataSet GetForListView(this ITimeClockUserFacilities obj, Int32 nUserId)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj.Client.ServiceFacilities)
                .GroupJoin(
                    DataAccessCacheObject
                        .GetCacheDataRows(obj)
                        .Where(row => (Convert.ToInt32(row["UserId"]) == nUserId)),
                    rowServiceFacilities => Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]),
                    row => Convert.ToInt32(row["FacilityId"]),
                    (rowServiceFacilities, ps) => new
                    {
                        rowServiceFacilities = rowServiceFacilities,
                        ps = ps
                    }
                )
                .SelectMany(
                    a => a.ps.DefaultIfEmpty(),
                    (a, p) => new
                    {
                        rowServiceFacilities = a.rowServiceFacilities,
                        p = p
                    }
                )
                .Where(a => (Convert.ToBoolean(a.rowServiceFacilities["Disabled"]) == false))
                .OrderBy(a => a.rowServiceFacilities["Name"])
                .Select(a => new
                {
                    Id = Convert.ToInt32(a.rowServiceFacilities["ServiceFacilityId"]),
                    Name = Convert.ToString(a.rowServiceFacilities["Name"]),
                    Selected = (a.p != null && a.p["FacilityId"] != null)
                })
                .ToDataSet();
        }

        /// <summary>
        /// For a positive nUserId, this is an inner join filtered by user after joining, so a
        /// facility appears only if that user is assigned to it. For example, if user 5 is assigned
        /// to facilities 2 and 7 and 7 is disabled, only 2 is listed. A user id of 0 or less skips
        /// the join and returns every enabled facility.
        /// </summary>
        public static DataSet GetForComboBox(this ITimeClockUserFacilities obj, Int32 nUserId)
        {
            if (nUserId > 0)
            {
                return DataAccessCacheObject
                      .GetCacheDataRows(obj.Client.ServiceFacilities)
                      .Join(
                        DataAccessCacheObject.GetCacheDataRows(obj),
                        rowServiceFacilities => Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]),
                        row => Convert.ToInt32(row["FacilityId"]),
                        (rowServiceFacilities, row) => new
                        {
                            rowServiceFacilities = rowServiceFacilities,
                            row = row
                        }
                        )
                      .Where(a => (Convert.ToBoolean(a.rowServiceFacilities["Disabled"]) == false) && Convert.ToInt32(a.row["UserId"]) == nUserId)
                      .OrderBy(a => a.rowServiceFacilities["Name"])
                      .Select(a => new
                      {
                          Id = Convert.ToInt32(a.rowServiceFacilities["ServiceFacilityId"]),
                          Label = Convert.ToString(a.rowServiceFacilities["Name"])
                      })
                      .ToDataSet();
            }
            else
            {
                return DataAccessCacheObject
                      .GetCacheDataRows(obj.Client.ServiceFacilities)
                      .Where(rowServiceFacilities => (Convert.ToBoolean(rowServiceFacilities["Disabled"]) == false))
                      .OrderBy(rowServiceFacilities => rowServiceFacilities["Name"])
                      .Select(rowServiceFacilities => new
                      {
                          Id = Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]),
                          Label = Convert.ToString(rowServiceFacilities["Name"])
                      })
                      .ToDataSet();
            }
        }
    }
}

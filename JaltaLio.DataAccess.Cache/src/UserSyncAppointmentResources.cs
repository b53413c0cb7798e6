/*
 * Filters cached user-to-appointment-resource rows by user id and returns a DataSet whose single
 * SyncAppointmentResourceId column is copied from each row's AppointmentResourceId.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserSyncAppointmentResources
    {
        public static DataSet GetByUserId(this IUserSyncAppointmentResources obj, Int32 nUserId)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToInt32(row["UserId"]) == nUserId)
                .Select(row => new
                {
                    SyncAppointmentResourceId = Convert.ToInt32(row["AppointmentResourceId"])
                })
                .ToDataSet();
        }
    }
}

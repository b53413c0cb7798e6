/*
 * Maintains the facility set of a schedule: Insert adds one ScheduleFacilities row per id, Delete
 * removes every row for a schedule id, and Get reads the table by name. Both writers end by
 * refreshing the cached data set and clearing the optional CacheClient. Calling Delete and then
 * Insert leaves a schedule with exactly the new list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NLog;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database {
    public class ScheduleFacilities : DataAccessObject, IScheduleFacilities {
        
        public DataSet Get() {
            return Client.GetDataSetByName("ScheduleFacilities");
        }

        public void Insert(int nScheduleId, List<int> lstFacilities) {
            if (lstFacilities != null && lstFacilities.Count > 0)
            {
                foreach (var item in lstFacilities)
                {
                    // The list is already a List<int>, so Convert.ToInt32 passes each value
                    // through unchanged.
                    insert(nScheduleId, Convert.ToInt32(item));
                }

                Client.DataSetCaching.Update("ScheduleFacilities");
                Client.CacheClient?.ClearCache("ScheduleFacilities");
            }
        }

        public void Delete(int nScheduleId) {
            string sQuery = "DELETE FROM ScheduleFacilities WHERE scheduleid = ?scheduleid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?scheduleid", nScheduleId },
            };
            Client.GetDataRow(sQuery, dicParams);

            // The cache calls run even when no row matched the schedule id.
            Client.DataSetCaching.Update("ScheduleFacilities");
            Client.CacheClient?.ClearCache("ScheduleFacilities");
        }

        private void insert(int nScheduleId, int nFacilityId) {
            string sQuery = "INSERT INTO ScheduleFacilities (scheduleid, facilityid) VALUES (?scheduleid, ?facilityid);";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?scheduleid", nScheduleId },
                {"?facilityid", nFacilityId}
            };

            Client.GetDataRow(sQuery, dicParams);
        }
    }
}

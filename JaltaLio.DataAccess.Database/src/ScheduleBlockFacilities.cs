/*
 * Links facilities to a schedule block. Each id in the list becomes a ScheduleBlockFacilities row
 * through the private insert, after which the cached data set is refreshed and the optional
 * CacheClient cleared once for the batch.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Data;
using NLog;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database {
    public class ScheduleBlockFacilities : DataAccessObject, IScheduleBlockFacilities {

        public DataSet Get() {
            return Client.GetDataSetByName("ScheduleBlockFacilities");
        }

        /// <summary>
        /// A null or empty list writes no rows and skips the cache. Each item passes through
        /// Convert.ToInt32, so an entry that can't convert throws before the cache step.
        /// </summary>
        public void Insert(int nScheduleBlockId, ArrayList lstFacilities) {
            if (lstFacilities != null && lstFacilities.Count > 0)
            {
                foreach (var item in lstFacilities)
                {
                    insert(nScheduleBlockId, Convert.ToInt32(item));
                }

                Client.DataSetCaching.Update("ScheduleBlockFacilities");
                Client.CacheClient?.ClearCache("ScheduleBlockFacilities");
            }
        }

        private void insert(int nScheduleBlockId, int nFacilityId) {
            string sQuery = "INSERT INTO ScheduleBlockFacilities (scheduleblockid, facilityid) VALUES (?scheduleblockid, ?facilityid)";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                {"?scheduleblockid", nScheduleBlockId},
                {"?facilityid", nFacilityId}
            };

            Client.GetDataRow(sQuery, dicParams);
        }
    }
}

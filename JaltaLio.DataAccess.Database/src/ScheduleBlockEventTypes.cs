/*
 * Attaches event types to a schedule block. Insert sends one ScheduleBlockEventTypes row per id
 * through the private insert, then refreshes the cached data set and, if a CacheClient exists,
 * clears its entry.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Data;
using NLog;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database {

    public class ScheduleBlockEventTypes : DataAccessObject, IScheduleBlockEventTypes {

        public DataSet Get() {
            return Client.GetDataSetByName("ScheduleBlockEventTypes");
        }

        /// <summary>
        /// Nothing happens for a null or empty list. The cache calls follow the loop, so a failing
        /// row or an unconvertible item leaves them undone.
        /// </summary>
        public void Insert(int nScheduleBlockId, ArrayList lstEventTypes) {
            if (lstEventTypes != null && lstEventTypes.Count > 0)
            {
                foreach (var item in lstEventTypes)
                {
                    insert(nScheduleBlockId, Convert.ToInt32(item));
                }

                Client.DataSetCaching.Update("ScheduleBlockEventTypes");
                Client.CacheClient?.ClearCache("ScheduleBlockEventTypes");
            }
        }

        private void insert(int nScheduleBlockId, int nEventTypeId) {
            string sQuery = "INSERT INTO ScheduleBlockEventTypes (scheduleblockid, eventtypeid) VALUES (?scheduleblockid, ?eventtypeid)";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                {"?scheduleblockid", nScheduleBlockId},
                {"?eventtypeid", nEventTypeId}
            };

            // The insert runs through GetDataRow, and the row it returns is not used.
            Client.GetDataRow(sQuery, dicParams);
        }
    }
}

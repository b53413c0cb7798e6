/*
 * Writes one ScheduleBlockApptResources row per resource id for a schedule block and reads the
 * table back by name through the shared Client. The cache is refreshed once after the whole batch,
 * not once per row.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Data;
using NLog;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database {
    public class ScheduleBlockApptResources : DataAccessObject, IScheduleBlockApptResources {

        public DataSet Get() {
            return Client.GetDataSetByName("ScheduleBlockApptResources");
        }

        /// <summary>
        /// A null or empty list writes nothing and skips the cache calls. An item that
        /// Convert.ToInt32 can't convert throws after earlier rows were sent and before the cache
        /// step.
        /// </summary>
        public void Insert(int nScheduleBlockId, ArrayList lstResources) {
            if (lstResources != null && lstResources.Count > 0)
            {
                foreach (var item in lstResources)
                {
                    insert(nScheduleBlockId, Convert.ToInt32(item));
                }

                Client.DataSetCaching.Update("ScheduleBlockApptResources");
                Client.CacheClient?.ClearCache("ScheduleBlockApptResources");
            }
        }

        private void insert(int nScheduleBlockId, int nApptResourceId) {
            string sQuery = "INSERT INTO ScheduleBlockApptResources (scheduleblockid, apptresourceid) VALUES (?scheduleblockid, ?apptresourceid);";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                {"?scheduleblockid", nScheduleBlockId},
                {"?apptresourceid", nApptResourceId}
            };

            Client.GetDataRow(sQuery, dicParams);
        }
    }
}

/*
 * Keeps the link rows between schedules and appointment resources. It inserts one row per given
 * resource id, deletes all rows of a schedule, and refreshes the "ScheduleApptResources" caches
 * after each delete and after each insert batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.Tracing;
using System.Data.Odbc;

namespace JaltaLio.DataAccess.Database
{
    public class ScheduleApptResources : DataAccessObject, IScheduleApptResources
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ScheduleApptResources");
        }

        public void Insert(int nScheduleId, List<int> lstResources)
        {
            // With a null or empty list, no SQL runs and the caches are left untouched. Duplicate
            // ids are inserted as given, one statement each.
            if (lstResources != null && lstResources.Count > 0)
            {
                foreach (int i in lstResources)
                {
                    insert(nScheduleId, Convert.ToInt32(i));
                }

                Client.DataSetCaching.Update("ScheduleApptResources");
                Client.CacheClient?.ClearCache("ScheduleApptResources");
            }
        }

        public void Delete(int nScheduleId)
        {
            var query = "DELETE FROM ScheduleApptResources WHERE scheduleid = ?scheduleid";
            var dict = new Dictionary<string, object>()
            {
                { "?scheduleid", nScheduleId }
            };
            // The delete runs through GetDataRow and its result is ignored. The cache refresh
            // below runs even when no rows matched.
            Client.GetDataRow(query, dict);

            Client.DataSetCaching.Update("ScheduleApptResources");
            Client.CacheClient?.ClearCache("ScheduleApptResources");
        }

        /// <summary>
        /// Inserts one link row. The public Insert refreshes the caches once after its loop, not
        /// per row.
        /// </summary>
        private void insert(int nScheduleId, int nApptResourceId)
        {
            var query = "INSERT INTO ScheduleApptResources (scheduleid, apptresourceid) VALUES (?scheduleid, ?apptresourceid);";
            var dict = new Dictionary<string, object>()
            {
                { "?scheduleid", nScheduleId },
                { "?apptresourceid", nApptResourceId }
            };
            Client.GetDataRow(query, dict);
        }
    }
}

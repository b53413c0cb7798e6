/*
 * Stores exception dates for a schedule block, one ScheduleBlockExceptions row per Insert call,
 * and reads the table back by name through Client.
 */
using System;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Data;
using NLog;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database {
    public class ScheduleBlockExceptions: DataAccessObject , IScheduleBlockExceptions {

        public DataSet Get() {
            return Client.GetDataSetByName("ScheduleBlockExceptions");
        }

        public int Insert(int nScheduleBlockId, DateTime dtException) {
            string sQuery = "INSERT INTO ScheduleBlockExceptions (scheduleblockid, ExceptionDate) VALUES (?scheduleblockid, ?ExceptionDate);";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                {"?scheduleblockid", nScheduleBlockId},
                {"?ExceptionDate", dtException},
            };
            // Unlike the list inserts, this runs through Execute and returns its integer result to
            // the caller. The cache refresh and clear still run on every call, after the write.
            var result = Client.Execute(sQuery, dicParams);

            Client.DataSetCaching.Update("ScheduleBlockExceptions");
            Client.CacheClient?.ClearCache("ScheduleBlockExceptions");
            return result;
        }
    }
}

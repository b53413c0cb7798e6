/*
 * Gives a server-aligned current time by keeping a server-minus-local offset on the shared cache
 * client and refreshing it only when needed. Also looks up the clock row with key 1.
 */
using JaltaLio.DataAccess;
using System;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class JaltaLioClock
    {
        public static DataRow GetById(this IJaltaLioClock obj)
        {
            DataTable table = obj.GetCacheDataTable();

            if ((table != null) && (table.Rows.Count > 0))
            {
                return table.Rows.Find(1);
            }

            return null;
        }

        public static DateTime GetDateTime(this IJaltaLioClock obj)
        {
            DateTime dtNow = DateTime.Now;

            ICacheClient cache = obj.Client.CacheClient;

            // Resyncs on first use, after 30 minutes, or when the local clock lags the stopwatch's
            // prediction by 2 or more minutes. For example, if the last sync was at 10:00, 5
            // minutes have elapsed and Now reads 10:02, then 10:05 minus 10:02 is 3 minutes, so it
            // resyncs.
            if (
                    (cache.ClockLastSync == null)
                        ||
                    (cache.ClockStopwatch.Elapsed.TotalMinutes > 30)
                        ||
                    ((cache.ClockLastSync.Value.Add(cache.ClockStopwatch.Elapsed) - dtNow).TotalMinutes >= 2)
               )
            {
                DateTime dtServer = obj.GetServerDateTime();

                // Local time is read again after the server call, so the stored sync time and
                // offset reflect when the server's answer arrived.
                dtNow = DateTime.Now;

                cache.ClockStopwatch.Restart();
                cache.ClockLastSync = dtNow;
                cache.ClockLastSyncServerTime = dtServer;
                cache.ClockLastSyncOffset = dtServer - dtNow;
            }                        

            return dtNow.Add(obj.Client.CacheClient.ClockLastSyncOffset.Value);
        }

        public static DateTime GetDate(this IJaltaLioClock obj)
        {
            return GetDateTime(obj).Date;
        }

        public static TimeSpan GetTime(this IJaltaLioClock obj)
        {
            return GetDateTime(obj).TimeOfDay;
        }
    }
}

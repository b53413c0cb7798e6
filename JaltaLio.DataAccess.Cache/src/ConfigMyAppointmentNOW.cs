/*
 * Writes the single appointment configuration record only when the requested values differ from
 * the cached row. Both update methods read the first cached row through GetFirst and compare it
 * field by field. When a value differs, they forward to the matching update call on the underlying
 * object. When the cache holds no row, nothing is written.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class ConfigMyAppointmentNOW
    {
        /// <summary>
        /// FirstOrDefault returns null when the cache has no rows, and both update methods then
        /// skip the write.
        /// </summary>
        public static DataRow GetFirst(this IConfigMyAppointmentNOW obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    select row).FirstOrDefault();
        }

        public static void UpdateIfNeeded(this IConfigMyAppointmentNOW obj, int nTemplateId, String strUrl, String strUrlLabel, String strTextNowMessge, bool bEnabledEmail, bool bEnabledTextPage, int nScheduleBufferInHours, bool bEnabledOnlineBooking)
        {
            DataRow row = obj.GetFirst();
            if (row != null)
            {
                // A single differing field triggers a full update with all eight values. The text
                // message argument is compared against the TextNow column.
                if (Convert.ToInt32(row["TemplateId"]) != nTemplateId ||
                    Convert.ToString(row["Url"]) != strUrl ||
                    Convert.ToString(row["UrlLabel"]) != strUrlLabel ||
                    Convert.ToString(row["TextNow"]) != strTextNowMessge ||
                    Convert.ToBoolean(row["EnabledEmail"]) != bEnabledEmail ||
                    Convert.ToBoolean(row["EnabledTextPage"]) != bEnabledTextPage ||
                    Convert.ToInt32(row["ScheduleBufferInHours"]) != nScheduleBufferInHours ||
                    Convert.ToBoolean(row["EnabledOnlineBooking"]) != bEnabledOnlineBooking)
                {
                    obj.Update(nTemplateId, strUrl, strUrlLabel, strTextNowMessge, bEnabledEmail, bEnabledTextPage, nScheduleBufferInHours, bEnabledOnlineBooking);
                }
            }
        }

        public static void UpdateDayTimeIfNeeded(this IConfigMyAppointmentNOW obj, int dayOfWeek, int timeOfDay)
        {
            DataRow row = obj.GetFirst();
            if (row != null)
            {
                if (Convert.ToInt32(row["DaysOfTheWeek"]) != dayOfWeek ||
                    Convert.ToInt32(row["TimesOfDay"]) != timeOfDay)
                {
                    // Only the day and time columns are compared on this path, so the other
                    // settings play no part in deciding whether to write.
                    obj.UpdateDayTime(dayOfWeek, timeOfDay);
                }
            }
        }
    }
}

/*
 * Reads and updates the appointment-messaging and online-booking settings, a table that the reads
 * treat as one row with Id 1. Get returns the copy Client keeps by name, so every write follows
 * the same sequence: run the SQL, refresh Client.DataSetCaching for the table, then clear the
 * entry in Client.CacheClient when that client exists. GetFirst and GetScheduleBufferInHours query
 * the database directly and bypass that cache. The two OnlineBookingLastSynched methods tolerate a
 * database whose table lacks that column.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class ConfigMyAppointmentNOW : DataAccessObject, IConfigMyAppointmentNOW, IDataAccessCacheObject
    {
        /// <summary>
        /// Reads row Id 1 directly and adds the linked document template's display name, or an
        /// empty string when no template matches.
        /// </summary>
        public DataRow GetFirst()
        {
            string strSelect = @"
                        SELECT ConfigMyAppointmentNOW.*, IFNULL(DocumentTemplates.DisplayName,'') As TemplateDisplayName
                        FROM ConfigMyAppointmentNOW
                        LEFT JOIN DocumentTemplates ON ConfigMyAppointmentNOW.TemplateId = DocumentTemplates.DocumentTemplateId
                        WHERE ConfigMyAppointmentNOW.Id = 1;";

            return Client.GetDataRow(strSelect, null);
        }
        /// <summary>
        /// Returns the named dataset from Client without querying, so it reflects writes only
        /// through the cache refresh that each write performs.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ConfigMyAppointmentNOW");
        }
        /// <summary>
        /// Not needed now but still a good example of how to get config by id type table.
        /// GetFirst() is the same thing
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        public DataRow GetById(int nId)
        {
            string strSelect = @"SELECT * FROM ConfigMyAppointmentNOW WHERE Id = ?Id";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?Id", nId);

            return Client.GetDataRow(strSelect, parameters);
        }
        /// <summary>
        /// Adds a row with the given day and time values and with LastSynched set to null. The
        /// other reads only look at row Id 1, and the updates touch every row.
        /// </summary>
        public int Insert(int nDaysOfTheWeek, int nTimesOfDay)
        {
            string queryText = "INSERT INTO ConfigMyAppointmentNOW (DaysOfTheWeek, TimesOfDay, LastSynched) VALUES (?DaysOfTheWeek, ?TimesOfDay, ?LastSynched)";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?DaysOfTheWeek", nDaysOfTheWeek);
            parameters.Add("?TimesOfDay", nTimesOfDay);
            parameters.Add("?LastSynched", null);

            int nNewId = Client.Execute(queryText, parameters);

            Client.DataSetCaching.Update("ConfigMyAppointmentNOW");
            Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
            return nNewId;

        }
        public void Update(int nTemplateId,
                            string strUrl,
                            string strUrlLabel,
                            string strTextNowMessge,
                            bool bEnabledEmail,
                            bool bEnabledTextPage,
                            int nScheduleBufferInHours,
                            bool bEnabledOnlineBooking)
        {
            // Has no WHERE clause, so every row in the table receives these values.
            string queryText = "UPDATE configMyAppointmentNow SET TemplateId=?TemplateId, Url=?Url, UrlLabel=?UrlLabel, TextNow=?TextNow, EnabledEmail=?EnabledEmail, EnabledTextPage=?EnabledTextPage, ScheduleBufferInHours=?ScheduleBufferInHours, EnabledOnlineBooking=?EnabledOnlineBooking";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?TemplateId", nTemplateId);
            parameters.Add("?Url", strUrl);
            parameters.Add("?UrlLabel", strUrlLabel);
            parameters.Add("?TextNow", strTextNowMessge);
            parameters.Add("?EnabledEmail", bEnabledEmail);
            parameters.Add("?EnabledTextPage", bEnabledTextPage);
            parameters.Add("?ScheduleBufferInHours", nScheduleBufferInHours);
            parameters.Add("?EnabledOnlineBooking", bEnabledOnlineBooking);

            Client.Execute(queryText, parameters);

            Client.DataSetCaching.Update("ConfigMyAppointmentNOW");
            Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
        }
        public void UpdateDayTime(int dayOfWeek, int timeOfDay)
        {
            // Also has no filter, so the day and time fields are set on every row.
            string queryText = "UPDATE configMyAppointmentNow SET DaysOfTheWeek = ?DaysOfTheWeek, TimesOfDay = ?TimesOfDay";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?DaysOfTheWeek", dayOfWeek);
            parameters.Add("?TimesOfDay", timeOfDay);

            Client.Execute(queryText, parameters);

            Client.DataSetCaching.Update("ConfigMyAppointmentNOW");
            Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
        }
        public void UpdateLastSynced()
        {
            // Takes the timestamp from the database clock through NOW(), not from the application.
            string queryText = "UPDATE configMyAppointmentNow SET LastSynched = NOW()";
            Client.Execute(queryText, null);

            Client.DataSetCaching.Update("ConfigMyAppointmentNOW");
            Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
        }

        public DateTime GetOnlineBookingLastSynched()
        {
            try
            {
                string strSelect = @"SELECT OnlineBookingLastSynched
                        FROM ConfigMyAppointmentNOW
                        WHERE ConfigMyAppointmentNOW.Id = 1;";

                return Client.GetValue<DateTime>(strSelect);
            }
            catch (Exception ex)
            {
                // When the column is missing, the message is logged with the user name and the
                // current local time is returned, so callers see the last sync as having just
                // happened. Any other error is rethrown.
                if (ex.Message.ToLower().Contains("unknown column")) {
                    logger.Info($"[{Client.LoggedPracticeMembershipUserName}] " + ex.Message);
                    return DateTime.Now;
                }
                else
                {
                    throw ex;
                }
            }
        }

        public void UpdateOnlineBookingLastSynched(DateTime? dateTime = null)
        {
            try
            {
                // A null argument is replaced with the application's local time, whereas
                // UpdateLastSynched uses the database clock.
                if (dateTime == null)
                {
                    dateTime = DateTime.Now;
                }

                string queryText = "UPDATE configMyAppointmentNow SET OnlineBookingLastSynched = ?OnlineBookingLastSynched";

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("?OnlineBookingLastSynched", dateTime);

                Client.Execute(queryText, parameters);

                Client.DataSetCaching.Update("ConfigMyAppointmentNOW");
                Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
            }
            catch (Exception ex)
            {
                // A missing column is logged and the error is swallowed. Because Execute threw
                // first, the cache refresh is skipped. Any other error propagates.
                if (ex.Message.ToLower().Contains("unknown column"))
                {
                    logger.Info($"[{Client.LoggedPracticeMembershipUserName}] " + ex.Message);
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Reads the buffer from row Id 1 directly, bypassing the cached copy.
        /// </summary>
        public int GetScheduleBufferInHours()
        {
            string strSelect = @"SELECT ScheduleBufferInHours
                        FROM ConfigMyAppointmentNOW
                        WHERE ConfigMyAppointmentNOW.Id = 1;";

            return Client.GetValue<int>(strSelect);
        }
    }
}

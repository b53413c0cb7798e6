/*
 * Connects to the Google Calendar API as a service account and uses it to create, look up and
 * delete calendars, to keep one user reader sharing rule per calendar, and to push appointment
 * rows from a DataSet as calendar events. The constructor builds the authenticated CalendarService
 * that every other method calls through, and Dispose releases it. UpdateEventBatch stores the
 * DataSet and the list of queued rows in fields that BatchInsertCallback later reads by index, so
 * each batch answer is written back into the row it came from. ParseEvent turns a row into an
 * Event. For recurring rows it adds RRULE, RDATE and EXDATE lines from getGoogleRecurrence and
 * moves the start to the first occurrence found by getFirstDateRecurrence, and both read the same
 * day-of-week bit mask.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Configuration;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;

using Google.Apis.Auth.OAuth2.Flows;

using System.Security.Cryptography.X509Certificates;
using Google.Apis.Calendar.v3;
using Google.Apis.Http;
using Google.Apis.Requests;
using System.Net.Http;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// One instance holds one CalendarService for its whole life, so callers can wrap it in a using
    /// block to release the service when done.
    /// </summary>
    public class GoogleCalendar : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and shared by every API call in the class; nothing
        /// replaces it afterwards.
        /// </summary>
        CalendarService calendarService;
        /// <summary>
        /// The DataSet passed to the latest UpdateEventBatch call, kept here so the batch callbacks
        /// work on the same rows; each call overwrites it.
        /// </summary>
        DataSet _dsAppointments;
        /// <summary>
        /// Rows in the order their insert requests were queued, so a batch callback's index points
        /// straight at the row it answers; rebuilt on each UpdateEventBatch call.
        /// </summary>
        List<DataRow> _lstQueuedInsertRows;

        /// <summary>
        /// All configuration and certificate loading happens here, so a missing setting or
        /// certificate file makes construction itself throw, not a later call.
        /// </summary>
        public GoogleCalendar()
        {
            this.calendarService = getCalendarService();
        }

        /// <summary>
        /// Authenticate to Google Using oauth2 Service account.
        /// </summary>
        /// <returns>Oauth2 CalendarService authorized</returns>
        private CalendarService getCalendarService()
        {
            
            // Four appSettings keys are read; a missing key gives null, and calling ToString on it
            // throws at once.
            String serviceAccountEmail = ConfigurationManager.AppSettings["GoogleServiceAccountEmail"].ToString();
            string strCertName = ConfigurationManager.AppSettings["GoogleCertificateName"].ToString();
            string strCertPass = ConfigurationManager.AppSettings["GoogleCertificatePassword"].ToString();
            string strAppName = ConfigurationManager.AppSettings["GoogleApplicationName"].ToString();

            // The file path is the application base directory joined to the setting by plain
            // concatenation. MachineKeySet keeps the private key in the machine key store rather
            // than a user profile, and Exportable allows that key to be exported.
            var certificate = new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory + strCertName,
                strCertPass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

            ServiceAccountCredential credential;
            // The credential asks for the full Calendar scope, which the calendar, event and ACL
            // writes elsewhere in this class need.
            ServiceAccountCredential.Initializer initializer = new ServiceAccountCredential.Initializer(serviceAccountEmail)
            {
                Scopes = new[] { CalendarService.Scope.Calendar }
            };
            // FromCertificate makes the credential sign its token requests with the certificate's
            // private key.
            credential = new ServiceAccountCredential(initializer.FromCertificate(certificate));

            // Create the calendar service using an initializer instance
            return new CalendarService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = strAppName
            });
        }

        /// <summary>
        /// Only the service is released; the DataSet and row list fields are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (this.calendarService != null)
            {
                this.calendarService.Dispose();
            }
        }

        /// <returns>Google Calendar Id</returns>
        public string CreateCalendar(string CalendarName, string GoogleTimeZone, string GoogleAddress)
        {
            // The empty string is returned only when Insert gives back null; an API failure throws
            // out of this method.
            string strCalendarId = "";
            // Create a new calendar 
            Google.Apis.Calendar.v3.Data.Calendar calendar = new Google.Apis.Calendar.v3.Data.Calendar();
            // Only the name and time zone are set on the calendar; the address is not stored on it
            // but becomes a sharing rule below.
            calendar.Summary = CalendarName;
            calendar.TimeZone = GoogleTimeZone;

            calendar = this.calendarService.Calendars.Insert(calendar).Execute();

            if (calendar != null)
            {
                strCalendarId = calendar.Id;
                // Grants reader access to the given address, first removing any other user reader
                // rules, so the new calendar ends with just this one.
                InsertUpdateAcl(strCalendarId, GoogleAddress);
            }
            return strCalendarId;
        }
        /// <summary>
        /// Exists Google Calendar
        /// </summary>
        public bool ExistsCalendar(string googleCalendarId)
        {
            // Stays null when the service answers not found, so the method returns false for that
            // case alone.
            Google.Apis.Calendar.v3.Data.Calendar calendar = null;
            try
            {
                calendar = this.calendarService.Calendars.Get(googleCalendarId).Execute();
            }
            catch (Exception exc) 
            {
                // Only a not-found error is turned into false, and it is detected by the status
                // code of the service's answer. Any other failure is thrown again.
                if ((exc as Google.GoogleApiException)?.HttpStatusCode != System.Net.HttpStatusCode.NotFound)
                    throw;
            }
            // True whenever Get returned a calendar object.
            return calendar != null;
        }
        /// <summary>
        /// Get Google Calendar Name and Address 
        /// </summary>
        public void GetCalendarNameAndGoogleAddress(string GoogleCalendarId, out string CalendarName, out string GoogleAddress)
        {
            // Both outputs are given empty values first because out parameters must be set on
            // every path, including the one where the calendar comes back null.
            CalendarName = "";
            GoogleAddress = "";

            Google.Apis.Calendar.v3.Data.Calendar calendar = null;

            // Get is not wrapped here, so any API error, a missing calendar included, is thrown to
            // the caller.
            calendar = this.calendarService.Calendars.Get(GoogleCalendarId).Execute();
            if (calendar != null)
            {
                CalendarName = calendar.Summary;

                // The address is read back from the sharing rules, because CreateCalendar stores
                // it only there.
                Acl acl = this.calendarService.Acl.List(GoogleCalendarId).Execute();
                foreach (var rule in acl.Items)
                {
                    // Role and scope type are compared in lower case. If several rules match, each
                    // overwrites the address, so the last matching rule in the list wins.
                    if (rule.Role.ToLower() == "reader" && rule.Scope.Type.ToLower() == "user")
                    {
                        GoogleAddress = rule.Scope.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Not use. is possible delete events
        /// </summary>
        bool ClearCalendar(string strCalendarId)
        {
            // True when Execute returned a non-null value; API errors are thrown, not turned into
            // false.
            bool bRes = false;
            var request = this.calendarService.Calendars.Clear(strCalendarId);
            bRes = request.Execute() != null;
            return bRes;
        }
        public bool DeleteCalendar(string GoogleCalendarId)
        {
            bool blbRes = false;
            // The calendar is fetched first; an API error here leaves the calendar and its rules
            // untouched.
            Google.Apis.Calendar.v3.Data.Calendar googleCalendar = this.calendarService.Calendars.Get(GoogleCalendarId).Execute();
            if (googleCalendar != null)
            {
                // The user reader rules are removed before the calendar itself is deleted.
                DeleteAcl(GoogleCalendarId);

                var request = this.calendarService.Calendars.Delete(GoogleCalendarId);
                // The result is true when the delete request returned a non-null value.
                blbRes = request.Execute() != null;
            }
            return blbRes;
        }
        /// <summary>
        /// Calls Google API to Insert Events to Google Calendar use only one request
        /// </summary>
        public void UpdateEventBatch(ref DataSet dsAppointments)
        {
            // Kept in fields because the batch callbacks receive only a position index, not the
            // row; the rows are changed in place, so the caller sees event ids and error text in
            // its own DataSet.
            _dsAppointments = dsAppointments;
            // A fresh list each call keeps callback indexes from pointing at rows of an earlier
            // batch.
            _lstQueuedInsertRows = new List<DataRow>();
            // All inserts and deletes go into this one batch, which is sent once at the end.
            var batch = new BatchRequest(this.calendarService);
            BatchRequest.OnResponse<Event> callbackInsert = new BatchRequest.OnResponse<Event>(BatchInsertCallback);
            BatchRequest.OnResponse<string> callbackDelete = new BatchRequest.OnResponse<string>(BatchDeleteCallback);

            //Insert Events
            if (_dsAppointments.Tables.Contains("ApptsToInsert"))
            {
                // Each row has its own try, so a row that fails to convert is marked in its
                // ErrorMessage column and the loop goes on with the next row; that column must
                // exist.
                foreach (DataRow drRow in _dsAppointments.Tables["ApptsToInsert"].Rows)
                {
                    try
                    {
                        DataRow drRecurrenceInfo = null;
                        DataRow[] arRecurrenceInfoExceptionDates = null;
                        DataRow[] arRecurrenceInfoAdditionalDates = null;

                        // OfficeAppointmentId and IsRecurring must be present and convertible, or
                        // the row gets an error message and is skipped.
                        int nOfficeAppointmentId = Convert.ToInt32(drRow["OfficeAppointmentId"]);
                        bool blIsRecurring = Convert.ToBoolean(drRow["IsRecurring"]);

                        // Recurrence rows are looked up only for a positive id on a recurring
                        // appointment; the three recurrence tables must then exist in the DataSet.
                        if (nOfficeAppointmentId > 0 & blIsRecurring)
                        {
                            // The filter is built from the integer id. When several recurrence
                            // rows match, only the first is used; when none match, the row is sent
                            // as a single event.
                            DataRow[] dataRows = _dsAppointments.Tables["RecurrenceInfo"].Select("OfficeAppointmentId = " + nOfficeAppointmentId);
                            if (dataRows != null && dataRows.Length > 0) drRecurrenceInfo = dataRows[0];

                            // An empty exception or additional-date table leaves the array null,
                            // which getGoogleRecurrence handles the same as an empty array.
                            if (_dsAppointments.Tables["RecurrenceInfoExceptionDates"].Rows.Count > 0)
                            {
                                arRecurrenceInfoExceptionDates = _dsAppointments.Tables["RecurrenceInfoExceptionDates"].Select("OfficeAppointmentId = " + nOfficeAppointmentId);
                            }

                            if (_dsAppointments.Tables["RecurrenceInfoAdditionalDates"].Rows.Count > 0)
                            {
                                arRecurrenceInfoAdditionalDates = _dsAppointments.Tables["RecurrenceInfoAdditionalDates"].Select("OfficeAppointmentId = " + nOfficeAppointmentId);
                            }
                        }

                        // ParseEvent can throw, for example when an UNTIL end date falls before
                        // the first occurrence; the row is then marked with the error and never
                        // queued.
                        Event googleEvent = ParseEvent(drRow, drRecurrenceInfo, arRecurrenceInfoExceptionDates, arRecurrenceInfoAdditionalDates);

                        // Each row names its own calendar, so one batch can write to several
                        // calendars.
                        var insertRequest = this.calendarService.Events.Insert(googleEvent, Convert.ToString(drRow["GoogleCalendarId"]));
                        batch.Queue<Event>(insertRequest, callbackInsert);
                        // The row is added only after Queue succeeds, keeping this list's
                        // positions equal to the insert requests' positions in the batch.
                        _lstQueuedInsertRows.Add(drRow);
                    }
                    catch (Exception exc)
                    {
                        drRow["ErrorMessage"] = String.Format("{0}. {1}", exc.GetType(), exc.Message);
                    }
                }
            }

            //Delete Events 
            if (_dsAppointments.Tables.Contains("ApptsToDelete"))
            {
                // Deletes are queued after every insert, so their batch indexes come after all
                // insert indexes and never collide with the insert row list. Their callback does
                // nothing, so delete failures are not recorded in any row.
                foreach (DataRow drRow in _dsAppointments.Tables["ApptsToDelete"].Rows)
                {
                    // A list of events to be deleted/inserted into Google Calendar => main Request
                    var deleteRequest = this.calendarService.Events.Delete(Convert.ToString(drRow["GoogleCalendarId"]), Convert.ToString(drRow["GoogleAppointmentId"]));
                    batch.Queue<String>(deleteRequest, callbackDelete);
                }
            }

            //Send batch Request to Google Http
            batch.ExecuteAsync().Wait();
        }

        #region Calendar Events
        /// <summary>
        /// Get CallBack to Google Batch Insert Events
        /// </summary>
        internal void BatchInsertCallback(Event content, RequestError error, int index, HttpResponseMessage message)
        {
            // When the service reports an error, its message goes into the row and no event id is
            // written.
            if (error != null)
            {
                // The callback index is the position of the request in the batch, which is the
                // position of its row among the queued rows: a row that failed in ParseEvent is
                // never queued, so it takes no place there.
                _lstQueuedInsertRows[index]["ErrorMessage"] = (error.Message);
                return;
            }
            // On success the id the service gave the new event is stored in the row's
            // GoogleAppointmentId column, which must exist.
            _lstQueuedInsertRows[index]["GoogleAppointmentId"] = (content.Id);
        }

        /// <summary>
        /// Not use. 
        /// </summary>
        void BatchDeleteCallback(string content, RequestError error, int index, System.Net.Http.HttpResponseMessage message)
        {

        }
        /// <summary>
        /// Delete Event of GoogleCalendar use only one request
        /// </summary>
        public bool DeleteEvent(string strCalendarId, string strEventId)
        {
            // Any exception from Get, not only not found, leaves this null and is swallowed, so
            // the method then returns true without trying a delete.
            Event eGoogleEvent = null;
            try
            {
                eGoogleEvent = this.calendarService.Events.Get(strCalendarId, strEventId).Execute();
            }
            catch { }

            // An event that is missing or already has the cancelled status counts as deleted, so
            // repeated calls for the same event return true.
            if (eGoogleEvent == null || eGoogleEvent.Status.ToLower() == "cancelled")
                return true;

            // Only here is a delete request sent; its errors are thrown, and the result is whether
            // it returned a non-null value.
            return this.calendarService.Events.Delete(strCalendarId, strEventId).Execute() != null;
        }
        /// <summary>
        /// Makes strAddress the one user reader of the calendar: every existing user reader rule is
        /// deleted, then one new rule is inserted. Rules with other roles or scope types, such as
        /// the owner's, are not touched.
        /// </summary>
        void InsertUpdateAcl(string strCalendarId, string strAddress)
        {
            Acl acl = this.calendarService.Acl.List(strCalendarId).Execute();
            foreach (AclRule rule in acl.Items)
            {
                if (rule.Role.ToLower() == "reader" && rule.Scope.Type.ToLower() == "user")
                {
                    // Each matching rule costs one delete request; if one fails, the exception
                    // stops the loop and no new rule is added.
                    this.calendarService.Acl.Delete(strCalendarId, rule.Id).Execute();
                }
            }
            AclRule aclRule = new AclRule
            {
                Role = "reader",
                Scope = new AclRule.ScopeData() { Type = "user", Value = strAddress }
            };
            // Inserted after the deletes, so the new rule is never removed by the loop above.
            this.calendarService.Acl.Insert(aclRule, strCalendarId).Execute();
        }
        /// <summary>
        /// Same filter as InsertUpdateAcl without adding a rule, used by DeleteCalendar before the
        /// calendar is deleted.
        /// </summary>
        void DeleteAcl(string strCalendarId)
        {
            Acl acl = this.calendarService.Acl.List(strCalendarId).Execute();
            foreach (AclRule rule in acl.Items)
            {
                if (rule.Role.ToLower() == "reader" && rule.Scope.Type.ToLower() == "user")
                {
                    this.calendarService.Acl.Delete(strCalendarId, rule.Id).Execute();
                }
            }
        }

        #region Recurrence functions

        /// <summary>
        /// Returns an empty list when there is no recurrence row; otherwise exactly one RRULE line,
        /// then an RDATE line if there are additional dates and an EXDATE line if there are
        /// exception dates. Example: frequency 1, interval 2, day mask 40, RangeLimit 1,
        /// RangeMaxOcurrences 10 gives RRULE:FREQ=WEEKLY;INTERVAL=2;WKST=SU;BYDAY=MO,WE;COUNT=10;.
        /// </summary>
        List<string> getGoogleRecurrence(DataRow drRecurrenceInfo, DataRow[] arRecurrenceInfoExceptionDates, DataRow[] arRecurrenceInfoAdditionalDates, string strTimeZone)
        {
            List<string> arGoogleRecurrence = new List<string>();
            if (drRecurrenceInfo != null)
            {
                DateTime EndDate = Convert.ToDateTime(drRecurrenceInfo["EndDate"]);
                int nRangeMaxOcurrences = Convert.ToInt32(drRecurrenceInfo["RangeMaxOcurrences"]);
                int nRangeLimit = Convert.ToInt32(drRecurrenceInfo["RangeLimit"]);
                int nPatternFrequency = Convert.ToInt32(drRecurrenceInfo["PatternFrequency"]);
                int nPatternInterval = Convert.ToInt32(drRecurrenceInfo["PatternInterval"]);
                int nPatternDaysOfWeek = Convert.ToInt32(drRecurrenceInfo["PatternDaysOfWeek"]);
                int nPatternDayOfMonth = Convert.ToInt32(drRecurrenceInfo["PatternDayOfMonth"]);
                int nPatternMonthOfYear = Convert.ToInt32(drRecurrenceInfo["PatternMonthOfYear"]);
                int nPatternOcurrenceInMonth = Convert.ToInt32(drRecurrenceInfo["PatternOcurrenceInMonth"]);
                int nPatternType = Convert.ToInt32(drRecurrenceInfo["PatternType"]);
                string rrule = "RRULE:";
                bool blPatterTypeDates = false;
                // PatternType 0 selects the nth-weekday form in the monthly and yearly branches;
                // any other value selects the day-of-month form.
                if (nPatternType == 0) blPatterTypeDates = true;
                //Daily
                if (nPatternFrequency == 0)
                {
                    // With mask 1023 the rule is a plain daily one with INTERVAL; any other mask
                    // becomes a weekly rule over the listed days, with no INTERVAL written.
                    if (nPatternDaysOfWeek == 1023)
                    {
                        rrule += "FREQ=DAILY;";
                        rrule += String.Format("INTERVAL={0};", nPatternInterval);
                    }
                    else
                    {
                        rrule += "FREQ=WEEKLY;";
                        rrule += String.Format("WKST=SU;BYDAY={0};", getDOWMask(nPatternDaysOfWeek));
                    }
                }
                //Weekly
                else if (nPatternFrequency == 1)
                {
                    rrule += "FREQ=WEEKLY;";
                    rrule += String.Format("INTERVAL={0};", nPatternInterval);
                    // WKST=SU sets the week start for the day list; it is written the same way in
                    // every weekly rule here.
                    rrule += String.Format("WKST=SU;BYDAY={0};", getDOWMask(nPatternDaysOfWeek));
                }
                //Monthly
                else if (nPatternFrequency == 2)
                {
                    if (blPatterTypeDates)
                    {
                        // The stored ordinal 0 to 3 becomes 1 to 4, and 4 becomes -1. For example,
                        // a stored 1 with mask 16 gives BYDAY=2TU.
                        int nPatternOcurrenceInMonth2 = nPatternOcurrenceInMonth + 1;
                        if (nPatternOcurrenceInMonth == 4) nPatternOcurrenceInMonth2 = -1;

                        rrule += "FREQ=MONTHLY;";
                        rrule += String.Format("INTERVAL={0};", nPatternInterval);
                        // For masks 1023, 250 and 772, getDOWMask returns several days (all seven,
                        // MO to FR, and SU,SA), so the ordinal goes into BYSETPOS instead of
                        // prefixing a single day. Mask 250 with stored ordinal 4 gives
                        // BYDAY=MO,TU,WE,TH,FR;BYSETPOS=-1;.
                        if (nPatternDaysOfWeek == 1023 || nPatternDaysOfWeek == 250 || nPatternDaysOfWeek == 772)
                        {
                            rrule += String.Format("BYDAY={0};BYSETPOS={1};", getDOWMask(nPatternDaysOfWeek), nPatternOcurrenceInMonth2);
                        }
                        else
                        {
                            rrule += String.Format("BYDAY={0}{1};", nPatternOcurrenceInMonth2, getDOWMask(nPatternDaysOfWeek));
                        }
                    }
                    else
                    {
                        rrule += "FREQ=MONTHLY;";
                        // Day-of-month form: the series repeats on that day number every INTERVAL
                        // months.
                        rrule += String.Format("BYMONTHDAY={0};", nPatternDayOfMonth);
                        rrule += String.Format("INTERVAL={0};", nPatternInterval);
                    }
                }
                //Yearly
                else if (nPatternFrequency == 3)
                {
                    if (blPatterTypeDates)
                    {
                        int nPatternOcurrenceInMonth2 = nPatternOcurrenceInMonth + 1;
                        if (nPatternOcurrenceInMonth == 4) nPatternOcurrenceInMonth2 = -1;

                        rrule += "FREQ=YEARLY;";
                        if (nPatternDaysOfWeek == 1023 || nPatternDaysOfWeek == 250 || nPatternDaysOfWeek == 772)
                        {
                            // The yearly forms differ from the monthly ones only by adding BYMONTH
                            // and writing no INTERVAL.
                            rrule += String.Format("BYMONTH={0};", nPatternMonthOfYear);
                            rrule += String.Format("BYDAY={0};BYSETPOS={1};", getDOWMask(nPatternDaysOfWeek), nPatternOcurrenceInMonth2);
                        }
                        else
                        {
                            rrule += String.Format("BYMONTH={0};", nPatternMonthOfYear);
                            rrule += String.Format("BYDAY={0}{1};", nPatternOcurrenceInMonth2, getDOWMask(nPatternDaysOfWeek));
                        }
                    }
                    else
                    {
                        //YEARLY;BYMONTH=11;BYMONTHDAY=14
                        rrule += "FREQ=YEARLY;";
                        rrule += String.Format("BYMONTH={0};", nPatternMonthOfYear);
                        rrule += String.Format("BYMONTHDAY={0};", nPatternDayOfMonth);
                    }
                }

                // RangeLimit 1 ends after a count, 2 ends at a date, and any other value writes no
                // end, which leaves the series open.
                if (nRangeLimit == 1)
                {
                    rrule += String.Format("COUNT={0};", nRangeMaxOcurrences);
                }
                else if (nRangeLimit == 2)
                {
                    // UNTIL is the last second of EndDate's day, such as yyyyMMddT235959Z; the T
                    // and the Z are literal characters in the format string, not converted values.
                    rrule += String.Format("UNTIL={0};", (EndDate.Date.AddDays(1).AddSeconds(-1)).ToString("yyyyMMddTHHmmssZ"));
                }

                arGoogleRecurrence.Add(rrule);

                if (arRecurrenceInfoAdditionalDates != null && arRecurrenceInfoAdditionalDates.Length > 0)
                {
                    List<string> arRecurrenceInfoAdditionalDates2 = new List<string>();
                    foreach (DataRow drAdd in arRecurrenceInfoAdditionalDates)
                    {
                        // Dates are written with no zone suffix, so the TZID parameter on the line
                        // below names the zone in which they are read.
                        arRecurrenceInfoAdditionalDates2.Add(Convert.ToDateTime(drAdd["AdditionalDate"]).ToString("yyyyMMddTHHmmss"));
                    }

                    if (arRecurrenceInfoAdditionalDates2.Count > 0)
                    {
                        // All additional dates share one line, as RDATE;TZID=zone:first,second.
                        string strRDATE = "RDATE;TZID=" + strTimeZone + ":" + String.Join(",", arRecurrenceInfoAdditionalDates2);
                        arGoogleRecurrence.Add(strRDATE);
                    }
                }
                if (arRecurrenceInfoExceptionDates != null && arRecurrenceInfoExceptionDates.Length > 0)
                {
                    List<string> arRecurrenceInfoExceptionDates2 = new List<string>();
                    foreach (DataRow drEx in arRecurrenceInfoExceptionDates)
                    {
                        // Exception dates use the same format and zone as the additional dates, so
                        // they line up with the occurrences they remove.
                        arRecurrenceInfoExceptionDates2.Add(Convert.ToDateTime(drEx["ExceptionDate"]).ToString("yyyyMMddTHHmmss"));
                    }

                    if (arRecurrenceInfoExceptionDates2.Count > 0)
                    {
                        string strEXDATE = "EXDATE;TZID=" + strTimeZone + ":" + String.Join(",", arRecurrenceInfoExceptionDates2);
                        arGoogleRecurrence.Add(strEXDATE);
                    }
                }
            }
            return arGoogleRecurrence;
        }

        /// <summary>
        /// The combined flags are tested first in the order 4, 2, 1, so a later match replaces an
        /// earlier one and 1 wins over 2, which wins over 4. Only when none of them is set are the
        /// single-day bits listed, Sunday first. Example: 40 has bits 8 and 32 only, so it gives
        /// MO,WE. A mask with no known bit gives the empty string.
        /// </summary>
        string getDOWMask(int nPatternDaysOfWeek)
        {
            string strDowMask = "";
            //0000 0100 = SunWeekend = _SU_SA 
            if ((nPatternDaysOfWeek & 4) == 4) strDowMask = "SU,SA";

            //0000 0010 = WeekDays =_MO_TU_WE_TH_FR
            if ((nPatternDaysOfWeek & 2) == 2) strDowMask = "MO,TU,WE,TH,FR";

            //0000 0001 = EveryDay = _SU_MO_TU_WE_TH_FR_SA
            if ((nPatternDaysOfWeek & 1) == 1) strDowMask = "SU,MO,TU,WE,TH,FR,SA";

            // Reached only when no combined flag matched; each single-day bit then adds its day
            // followed by a comma.
            if (strDowMask == "")
            {
                //0000 0010 0000 0000 = _SU
                if ((nPatternDaysOfWeek & 512) == 512) strDowMask += "SU,";
                //0000 0000 0000 1000 = _MO
                if ((nPatternDaysOfWeek & 8) == 8) strDowMask += "MO,";
                //0000 0000 0001 0000 = _TU
                if ((nPatternDaysOfWeek & 16) == 16) strDowMask += "TU,";
                //0000 0000 0010 0000 = _WE
                if ((nPatternDaysOfWeek & 32) == 32) strDowMask += "WE,";
                //0000 0000 0100 0000 = _TH
                if ((nPatternDaysOfWeek & 64) == 64) strDowMask += "TH,";
                //0000 0000 1000 0000 = _FR
                if ((nPatternDaysOfWeek & 128) == 128) strDowMask += "FR,";
                //0000 0000 0001 0000 0000 = _SA
                if ((nPatternDaysOfWeek & 256) == 256) strDowMask += "SA,";
            }

            // Removes the trailing comma left by the single-day branch.
            if (strDowMask.EndsWith(","))
            {
                strDowMask = strDowMask.TrimEnd(',');
            }
            return strDowMask;
        }

        /// <summary>
        /// Finds the first occurrence on or after the recurrence row's StartDate, using the same
        /// frequency and pattern-type choices as getGoogleRecurrence. ParseEvent uses only the date
        /// part of the result.
        /// </summary>
        public DateTime getFirstDateRecurrence(DataRow drRecurrenceInfo)
        {
            // The start comes from the recurrence row, not from the appointment row, and its
            // column must hold a convertible date.
            DateTime dtStart = Convert.ToDateTime(drRecurrenceInfo["StartDate"]);
            DateTime dtRes = dtStart;
            if (drRecurrenceInfo != null)
            {
                int nPatternFrequency = Convert.ToInt32(drRecurrenceInfo["PatternFrequency"]);
                int nPatternDaysOfWeek = Convert.ToInt32(drRecurrenceInfo["PatternDaysOfWeek"]);
                int nPatternDayOfMonth = Convert.ToInt32(drRecurrenceInfo["PatternDayOfMonth"]);
                int nPatternMonthOfYear = Convert.ToInt32(drRecurrenceInfo["PatternMonthOfYear"]);
                int nPatternOcurrenceInMonth = Convert.ToInt32(drRecurrenceInfo["PatternOcurrenceInMonth"]);
                int nPatternType = Convert.ToInt32(drRecurrenceInfo["PatternType"]);

                bool blPatterTypeDates = false;
                if (nPatternType == 0) blPatterTypeDates = true;
                //Daily
                if (nPatternFrequency == 0)
                {
                    if (nPatternDaysOfWeek != 1023)
                    {
                        // A pattern restricted to certain days becomes a weekly rule, so the
                        // series starts on the first of those days on or after StartDate.
                        dtRes = getFirstOccurrenceOfWeek(dtStart, nPatternDaysOfWeek);
                    }
                    else
                    {
                        dtRes = dtStart;
                    }
                }
                //Weekly
                else if (nPatternFrequency == 1)
                {
                    // A weekly series starts on the first listed day on or after StartDate.
                    dtRes = getFirstOccurrenceOfWeek(dtStart, nPatternDaysOfWeek);
                }
                //Monthly
                else if (nPatternFrequency == 2)
                {
                    if (blPatterTypeDates)
                    {
                        // Same ordinal mapping as in the RRULE, so the computed start agrees with
                        // the BYDAY or BYSETPOS value sent to the service.
                        int nPatternOcurrenceInMonth2 = nPatternOcurrenceInMonth + 1;
                        if (nPatternOcurrenceInMonth == 4) nPatternOcurrenceInMonth2 = -1;
                        dtRes = getFirstOccurrenceOfMonth(dtStart, nPatternDaysOfWeek, nPatternOcurrenceInMonth2);
                    }
                    else
                    {
                        // Day-of-month form: that day in StartDate's month, or in the next month
                        // if it has already passed.
                        dtRes = getFirstOccurrenceOfMonth(dtStart, nPatternDayOfMonth);
                    }
                }
                //Yearly
                else if (nPatternFrequency == 3)
                {
                    if (blPatterTypeDates)
                    {
                        int nPatternOcurrenceInMonth2 = nPatternOcurrenceInMonth + 1;
                        if (nPatternOcurrenceInMonth == 4) nPatternOcurrenceInMonth2 = -1;
                        // The yearly nth-weekday form searches in the pattern's month, moving one
                        // year at a time.
                        dtRes = getFirstOccurrenceOfYear(dtStart, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOcurrenceInMonth2);
                    }
                    else
                    {
                        dtRes = getFirstOccurrenceOfYear(dtStart, nPatternMonthOfYear, nPatternDayOfMonth);
                    }
                }
            }
            return dtRes;
        }
        /// <summary>
        /// True only when the day's own bit is set; the combined flags 1, 2 and 4 are not read
        /// here. In masks 1023, 250 and 772 the single-day bits match the days getDOWMask lists for
        /// them, so both functions agree on those masks.
        /// </summary>
        private bool isDayInPattern(DayOfWeek day, int nPatternDaysOfWeek)
        {
            bool res = false;
            //0000 0010 0000 0000 = _SU
            if ((nPatternDaysOfWeek & 512) == 512 && day == DayOfWeek.Sunday) res = true;
            //0000 0000 0000 1000 = _MO
            if ((nPatternDaysOfWeek & 8) == 8 && day == DayOfWeek.Monday) res = true;
            //0000 0000 0001 0000 = _TU
            if ((nPatternDaysOfWeek & 16) == 16 && day == DayOfWeek.Tuesday) res = true;
            //0000 0000 0010 0000 = _WE
            if ((nPatternDaysOfWeek & 32) == 32 && day == DayOfWeek.Wednesday) res = true;
            //0000 0000 0100 0000 = _TH
            if ((nPatternDaysOfWeek & 64) == 64 && day == DayOfWeek.Thursday) res = true;
            //0000 0000 1000 0000 = _FR
            if ((nPatternDaysOfWeek & 128) == 128 && day == DayOfWeek.Friday) res = true;
            //0000 0000 0001 0000 0000 = _SA
            if ((nPatternDaysOfWeek & 256) == 256 && day == DayOfWeek.Saturday) res = true;

            return res;
        }
        /// <summary>
        /// Steps forward from dtStart, at most seven times, and stops on the first day whose bit is
        /// set; the time of day is kept. If no day bit is set, the result is dtStart plus seven
        /// days.
        /// </summary>
        private DateTime getFirstOccurrenceOfWeek(DateTime dtStart, int nPatternDaysOfWeek)
        {
            DateTime dtRes = dtStart;
            for (int i = 1; i <= 7; i++)
            {
                //0000 0010 0000 0000 = _SU
                if ((nPatternDaysOfWeek & 512) == 512 && dtRes.DayOfWeek == DayOfWeek.Sunday) break;
                //0000 0000 0000 1000 = _MO
                if ((nPatternDaysOfWeek & 8) == 8 && dtRes.DayOfWeek == DayOfWeek.Monday) break;
                //0000 0000 0001 0000 = _TU
                if ((nPatternDaysOfWeek & 16) == 16 && dtRes.DayOfWeek == DayOfWeek.Tuesday) break;
                //0000 0000 0010 0000 = _WE
                if ((nPatternDaysOfWeek & 32) == 32 && dtRes.DayOfWeek == DayOfWeek.Wednesday) break;
                //0000 0000 0100 0000 = _TH
                if ((nPatternDaysOfWeek & 64) == 64 && dtRes.DayOfWeek == DayOfWeek.Thursday) break;
                //0000 0000 1000 0000 = _FR
                if ((nPatternDaysOfWeek & 128) == 128 && dtRes.DayOfWeek == DayOfWeek.Friday) break;
                //0000 0000 0001 0000 0000 = _SA
                if ((nPatternDaysOfWeek & 256) == 256 && dtRes.DayOfWeek == DayOfWeek.Saturday) break;
                dtRes = dtRes.AddDays(1);
            }
            return dtRes;
        }

        /// <summary>
        /// The day number must exist in StartDate's month, or the DateTime constructor throws
        /// ArgumentOutOfRangeException, which reaches the row's ErrorMessage through
        /// UpdateEventBatch. Example: a start on the 20th with day 5 gives the 5th of the next
        /// month.
        /// </summary>
        private DateTime getFirstOccurrenceOfMonth(DateTime dtStart, int nPatternDaysOfMonth)
        {
            //day number
            DateTime dtRes = new DateTime(dtStart.Year, dtStart.Month, nPatternDaysOfMonth);
            if (dtRes.Date < dtStart.Date) dtRes = dtRes.AddMonths(1);
            return dtRes;
        }
        /// <summary>
        /// Tries at most twelve months, beginning with StartDate's month. A negative ordinal takes
        /// the last matching day, searching back from month end; a positive one counts matching
        /// days from the 1st until the count equals the ordinal. Example: ordinal 2 with mask 16
        /// stops on the month's second Tuesday.
        /// </summary>
        private DateTime getFirstOccurrenceOfMonth(DateTime dtStart, int nPatternDaysOfWeek, int nPatternOcurrenceInMonth)
        {
            DateTime dtRes = new DateTime(dtStart.Year, dtStart.Month, 1);
            for (int i = 1; i <= 12; i++)
            {
                if (nPatternOcurrenceInMonth < 0)
                {
                    // Searching back from the last day of the month reaches every weekday within
                    // seven steps, so the eight-step limit is enough for any mask with a day bit
                    // set.
                    dtRes = new DateTime(dtRes.Year, dtRes.Month, DateTime.DaysInMonth(dtRes.Year, dtRes.Month));
                    for (int j = 1; j <= 8; j++)
                    {
                        if (isDayInPattern(dtRes.DayOfWeek, nPatternDaysOfWeek)) break;
                        dtRes = dtRes.AddDays(-1);
                    }
                }
                else
                {
                    int nOccurrence = 0;
                    // Each day that does not complete the count moves dtRes one day on, so the
                    // loop bound is the length of the current month.
                    for (int j = 1; j <= DateTime.DaysInMonth(dtRes.Year, dtRes.Month); j++)
                    {
                        if (isDayInPattern(dtRes.DayOfWeek, nPatternDaysOfWeek))
                        {
                            nOccurrence++;
                            if (nOccurrence == nPatternOcurrenceInMonth)
                                break;
                        }
                        dtRes = dtRes.AddDays(1);
                    }
                }

                // Only the dates are compared, so an occurrence on StartDate's own day counts
                // whatever the start time.
                if (dtRes.Date >= dtStart.Date) break;
                // Each new try starts on the 1st of StartDate's month plus i months, not from
                // dtRes, because the search above may already have moved dtRes into the next
                // month.
                dtRes = new DateTime(dtStart.Year, dtStart.Month, 1);
                dtRes = dtRes.AddMonths(i);
            }
            return dtRes;
        }

        /// <summary>
        /// Month and day must form a valid date in StartDate's year, or the constructor throws; a
        /// date already passed moves to the same day next year.
        /// </summary>
        private DateTime getFirstOccurrenceOfYear(DateTime dtStart, int nPatternMonthOfYear, int nPatternDaysOfMonth)
        {
            DateTime dtRes = new DateTime(dtStart.Year, nPatternMonthOfYear, nPatternDaysOfMonth);
            if (dtRes.Date < dtStart.Date) dtRes = dtRes.AddYears(1);
            return dtRes;
        }
        /// <summary>
        /// Works like the monthly nth-weekday search but stays in the pattern's month and moves one
        /// year per try, for up to twelve years.
        /// </summary>
        private DateTime getFirstOccurrenceOfYear(DateTime dtStart, int nPatternMonthOfYear, int nPatternDaysOfWeek, int nPatternOcurrenceInMonth)
        {
            DateTime dtRes = new DateTime(dtStart.Year, nPatternMonthOfYear, 1);
            for (int i = 1; i <= 12; i++)
            {
                if (nPatternOcurrenceInMonth < 0)
                {
                    dtRes = new DateTime(dtRes.Year, dtRes.Month, DateTime.DaysInMonth(dtRes.Year, dtRes.Month));
                    for (int j = 1; j <= 8; j++)
                    {
                        if (isDayInPattern(dtRes.DayOfWeek, nPatternDaysOfWeek)) break;
                        dtRes = dtRes.AddDays(-1);
                    }
                }
                else
                {
                    int nOccurrence = 0;
                    for (int j = 1; j <= DateTime.DaysInMonth(dtRes.Year, dtRes.Month); j++)
                    {
                        if (isDayInPattern(dtRes.DayOfWeek, nPatternDaysOfWeek))
                        {
                            nOccurrence++;
                            if (nOccurrence == nPatternOcurrenceInMonth)
                                break;
                        }
                        dtRes = dtRes.AddDays(1);
                    }
                }

                if (dtRes.Date >= dtStart.Date) break;
                // Each retry rebuilds the 1st of the pattern's month in StartDate's year plus i
                // years, for the same reason as in the monthly version.
                dtRes = new DateTime(dtStart.Year, nPatternMonthOfYear, 1);
                dtRes = dtRes.AddYears(i);
            }
            return dtRes;
        }

        #endregion

        /// <summary>
        /// Parse DataTable to Google Event use all tables
        /// </summary>
        private Event ParseEvent(DataRow drAppointment, DataRow drRecurrenceInfo, DataRow[] arRecurrenceInfoExceptionDates, DataRow[] arRecurrenceInfoAdditionalDates)
        {
            // Every column read here must exist and convert; a failure throws and the row is
            // marked by UpdateEventBatch.
            DateTime apptStartDate = Convert.ToDateTime(drAppointment["StartDate"]);
            int iApptDuration = Convert.ToInt32(drAppointment["Duration"]);
            int iPatientId = Convert.ToInt32(drAppointment["PatientId"]);
            string strPatientLastName = Convert.ToString(drAppointment["PatientLastName"]);
            string strPatientFirstName = Convert.ToString(drAppointment["PatientFirstName"]);
            string strPatientPhoneNumber = Convert.ToString(drAppointment["PatientPhoneNumber"]);
            string strProvider = Convert.ToString(drAppointment["Provider"]);
            string strFacility = Convert.ToString(drAppointment["Facility"]);
            string strReason = Convert.ToString(drAppointment["Reason"]);
            bool bIsRecurring = Convert.ToBoolean(drAppointment["IsRecurring"]);
            string strGoogleTimeZone = Convert.ToString(drAppointment["GoogleTimeZone"]);

            string strPatientId = "";
            string strPatientPhone = "";

            // strPatientId starts empty, so a positive id gives ". Id: 7" and a zero or negative
            // id adds nothing.
            if (iPatientId > 0)
                strPatientId = strPatientId + ". Id: " + iPatientId.ToString();
            if (strPatientPhoneNumber != null && strPatientPhoneNumber.Length > 0)
                strPatientPhone = " " + strPatientPhoneNumber;

            // Trimming removes separators left by empty fields. A reason R with empty names gives
            // "R - " plus a space, trimmed to "R"; empty names with id 7 and provider P give a
            // description starting "  . Id: 7", trimmed to "Id: 7 - P". Reminders with UseDefault
            // false and no overrides leave the event with no reminders.
            Event googleEvent = new Event
            {
                Summary = (strReason + " - " + strPatientFirstName + " " + strPatientLastName).TrimEnd(' ', '-'),
                Description = (strPatientFirstName + " " + strPatientLastName + strPatientId + strPatientPhone + " - " + strProvider).TrimStart(' ', '-', '.'),
                Visibility = "public",
                Start = new EventDateTime
                {
                    DateTime = apptStartDate,
                    TimeZone = strGoogleTimeZone
                },
                End = new EventDateTime
                {
                    DateTime = apptStartDate.AddMinutes(iApptDuration),
                    TimeZone = strGoogleTimeZone
                },
                Locked = true,
                Location = strFacility,
                Reminders = new Event.RemindersData { UseDefault = false, Overrides = new List<EventReminder>() }
            };
            //Workaround for Google time Zone offset issues
            googleEvent.Start.DateTimeRaw = apptStartDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
            // The end is the start plus Duration minutes. Both raw strings hold wall-clock time
            // with no offset, which leaves the zone to the TimeZone field.
            googleEvent.End.DateTimeRaw = apptStartDate.AddMinutes(iApptDuration).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");

            // A recurring row with no recurrence row found is sent as a single event at its own
            // start time.
            if (bIsRecurring && drRecurrenceInfo != null)
            {
                int iRangeLimit = Convert.ToInt32(drRecurrenceInfo["RangeLimit"]);
                DateTime recEndDate = Convert.ToDateTime(drRecurrenceInfo["EndDate"]);

                //Set recurrence info
                googleEvent.Recurrence = getGoogleRecurrence(drRecurrenceInfo, arRecurrenceInfoExceptionDates, arRecurrenceInfoAdditionalDates, strGoogleTimeZone);

                // Only the date of the first occurrence is used; the appointment's time of day is
                // kept by adding whole days. Example: an appointment at 09:30 on day D whose first
                // occurrence falls on D plus 3 moves to D plus 3 at 09:30.
                DateTime dtFirstOccurence = getFirstDateRecurrence(drRecurrenceInfo);
                dtFirstOccurence = apptStartDate.AddDays((int)(dtFirstOccurence - apptStartDate.Date).TotalDays);
                // Only a date-limited series (RangeLimit 2) is checked; a count-limited or open
                // series whose first occurrence lies past EndDate is sent as is.
                if (iRangeLimit == 2 && recEndDate.Date < dtFirstOccurence.Date)
                {
                    throw new Exception(String.Format("The first ocurrence [{1}] of the series occurs after End Date [{0}]", recEndDate.ToShortDateString(), dtFirstOccurence.ToShortDateString()));
                }
                // Start, end and both raw strings all move to the first occurrence, and the
                // duration stays the same.
                googleEvent.Start.DateTime = dtFirstOccurence;
                googleEvent.End.DateTime = dtFirstOccurence.AddMinutes(iApptDuration);

                googleEvent.Start.DateTimeRaw = dtFirstOccurence.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
                googleEvent.End.DateTimeRaw = dtFirstOccurence.AddMinutes(iApptDuration).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
            }
            return googleEvent;
        }
        #endregion
    }

}

/*
 * Read-only queries about reminders already sent: one fetches a table of send errors and two
 * answer yes or no. None of them writes or clears a cache. The two boolean methods send their ids
 * as GET parameters and return the bool from Execute<bool> unchanged.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    [TraceSource("JaltaLio.DataAccess.Web.EventTypeRemiders", "Auto Generated Web Access Class for table: EventTypeRemindersSent")]
    public class EventTypeRemindersSent : DataAccessObject, IEventTypeRemindersSent
    {
        #region "  Public Methods  "
        
        /// <summary>
        /// Uses the GetDataTable overload with no parameter dictionary, so the request names only
        /// the path and the verb.
        /// </summary>
        public DataTable GetSentErrorsToUpdate()
        {
            return Client.GetDataTable("EventTypeRemindersSent/GetSentErrorsToUpdate", "GET");
        }



        /// <summary>
        /// nSentType defaults to -1, and that -1 is sent like any other value, so callers that omit
        /// it still send the key.
        /// </summary>
        public bool WasAlreadySent(int nPatientAppointmentId, int nEventTypeReminderId, int nSentType = -1)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nPatientAppointmentId", nPatientAppointmentId },
                { "nEventTypeReminderId", nEventTypeReminderId },
                { "nSentType", nSentType }
            };

            bool bExists = Client.Execute<bool>("EventTypeRemindersSent/WasAlreadySent", "GET", webParams);                        
            return bExists;
        }
                
        
        /// <summary>
        /// Asks with five values, including patient and event type ids that WasAlreadySent does not
        /// send; here nSentType has no default.
        /// </summary>
        public bool WasReminderAlreadySent(int nPatientId, int nSentType, int nPatientAppointmentId, int nEventTypeId, int nEventTypeReminderId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nSentType", nSentType },
                { "nPatientAppointmentId", nPatientAppointmentId },
                { "nEventTypeId", nEventTypeId },
                { "nEventTypeReminderId", nEventTypeReminderId }
            };

            bool bSent = Client.Execute<bool>("EventTypeRemindersSent/WasReminderAlreadySent", "GET", webParams);
            return bSent;
        }


        #endregion

    }
}

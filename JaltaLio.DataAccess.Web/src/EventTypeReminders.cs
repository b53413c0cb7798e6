/*
 * Sends event-type reminder reads and writes to the web service through the inherited Client. Get
 * reads the whole set by the name "EventTypeReminders", the same name that Insert, Update and
 * UpdateAll pass to ClearCache after their request returns. Insert creates a row with its owner,
 * order and name. Update then sets one row's send settings by id, while UpdateAll sets them by
 * order number. The two queries at the end go to their own sub-routes with the event type id and
 * clear nothing.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This class holds reminder rows belonging to an event type. Each change clears the
    /// "EventTypeReminders" cache.
    /// </summary>
    [TraceSource("JaltaLio.DataAccess.Web.EventTypeReminders", "Auto Generated Web Access Class for table: EventTypeReminders")]
    public class EventTypeReminders : DataAccessObject, IEventTypeReminders
    {
        #region "  Public Methods  "

        /// <summary>
        /// Reads by the cache name rather than by a route, and sends no arguments.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("EventTypeReminders");
        }


        /// <summary>
        /// Only the owner, order and name are set at insert. The timing and channel fields are set
        /// afterwards through Update.
        /// </summary>
        public int Insert(
			int nEventTypeId,
			int nOrder,
			string strName)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
			    { "nOrder", nOrder },
			    { "strName", strName }
            };

            // The service's return value is kept as the new id. The cache is cleared only after
            // Execute returns, so if the request throws, the cached set is left as it was.
            int nId = Client.Execute<int>("EventTypeReminders", "POST", webParams);
            // This explicit null check has the same effect as the ?. form used by Update: with no
            // cache client, only the server write happens.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("EventTypeReminders");
            return nId;
        }


        /// <summary>
        /// This targets a single reminder by its row id and overwrites all of its send settings.
        /// </summary>
        public void Update(
			int nId,
			bool bEnabled,
			bool bSendText,
			bool bSendEmail,
			int eTimePriorToSendDaysType,
			int nTimePriorToSendDaysValue,
			int nTimePriorToSendHoursValue,
			int eTimePriorToSendHoursType,
			int nEmailDocumentTemplateId,
			int nEmailDocumentTemplatePackageId,
			string strTextComments)
        {
            // Every setting is sent on each call, so a caller changing one field must pass the
            // current values of all the others.
            var webParams = new Dictionary<string, object>
            {
                { "nId", nId },
			    { "bEnabled", bEnabled },
			    { "bSendText", bSendText },
			    { "bSendEmail", bSendEmail },
			    { "eTimePriorToSendDaysType", eTimePriorToSendDaysType },
			    { "nTimePriorToSendDaysValue", nTimePriorToSendDaysValue },
			    { "nTimePriorToSendHoursValue", nTimePriorToSendHoursValue },
			    { "eTimePriorToSendHoursType", eTimePriorToSendHoursType },
			    { "nEmailDocumentTemplateId", nEmailDocumentTemplateId },
			    { "nEmailDocumentTemplatePackageId", nEmailDocumentTemplatePackageId },
			    { "strTextComments", strTextComments }
            };

            // Update and Insert share the base route. Only the verb differs, PUT here and POST
            // there.
            Client.Execute("EventTypeReminders", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventTypeReminders");
        }


        /// <summary>
        /// No row id is sent here. The rows affected are chosen by "nOrderNum", so one call can
        /// change the reminder at that position for many event types.
        /// </summary>
        public void UpdateAll(
			int nOrderNum,
			bool bEnabled,
			bool bSendText,
			bool bSendEmail,
			int eTimePriorToSendDaysType,
			int nTimePriorToSendDaysValue,
			int nTimePriorToSendHoursValue,
			int eTimePriorToSendHoursType,
			int nEmailDocumentTemplateId,
			int nEmailDocumentTemplatePackageId,
			string strTextComments)
        {
            // The ten setting keys match those in Update, and nOrderNum takes the place of nId.
            var webParams = new Dictionary<string, object>
            {
                { "bEnabled", bEnabled },
                { "bSendText", bSendText },
                { "bSendEmail", bSendEmail },
                { "eTimePriorToSendDaysType", eTimePriorToSendDaysType },
                { "nTimePriorToSendDaysValue", nTimePriorToSendDaysValue },
                { "nTimePriorToSendHoursValue", nTimePriorToSendHoursValue },
                { "eTimePriorToSendHoursType", eTimePriorToSendHoursType },
                { "nEmailDocumentTemplateId", nEmailDocumentTemplateId },
                { "nEmailDocumentTemplatePackageId", nEmailDocumentTemplatePackageId },
                { "strTextComments", strTextComments },
                { "nOrderNum", nOrderNum }
            };

            // The UpdateAll sub-route is what separates this call from Update, which sends the
            // same verb to the base route.
            Client.Execute("EventTypeReminders/UpdateAll", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventTypeReminders");
        }


        #endregion

        /// <summary>
        /// Returns a DataTable for one event type id from its own GET route. What counts as enabled
        /// is decided by the service.
        /// </summary>
        public DataTable GetEnableWhereEventTypeId(int nEventTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId }
            };
            return this.Client.GetDataTable("EventTypeReminders/GetEnableWhereEventTypeId", HttpMethods.GET, args);
        }

        /// <summary>
        /// Returns the service's count as an int for one event type id. It is sent by route, not by
        /// the cache name that the writes clear.
        /// </summary>
        public int GetCountByEventTypeId(int nEventTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId }
            };
            return this.Client.Execute<int>("EventTypeReminders/GetCountByEventTypeId", HttpMethods.GET, args);
        }
    }
}

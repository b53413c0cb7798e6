/*
 * Web access for EventTypeAutobook entries, each pairing an event type id with an appointment
 * resource id. Get reads the whole set by name. Insert posts a pair and returns the int Execute
 * yields, and Delete sends a DELETE naming the same pair. Both writes clear the
 * "EventTypeAutobook" cache entry when a cache client exists.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    [TraceSource("JaltaLio.DataAccess.Web.EventTypeAutobook", "Auto Generated Web Access Class for table: EventTypeAutobook")]
    public class EventTypeAutobook : DataAccessObject, IEventTypeAutobook
    {
        #region "  Public Methods  "

        public DataSet Get()
        {
            return Client.GetDataSetByName("EventTypeAutobook");
        }


        public int Insert(
			int nEventTypeId,
			int nApptResourceId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
			    { "nApptResourceId", nApptResourceId }
            };

            int nId = Client.Execute<int>("EventTypeAutobook", "POST", webParams);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("EventTypeAutobook");
            return nId;
        }

        /// <summary>
        /// Takes the same two ids Insert took, not the id Insert returned, so a caller needs only
        /// the pair to remove it.
        /// </summary>
        public void Delete(
            int nEventTypeId,
            int nApptResourceId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nApptResourceId", nApptResourceId }
            };

            Client.Execute("EventTypeAutobook", "DELETE", webParams);
            // Cleared only after the DELETE returns; a throwing call leaves the cache untouched.
            Client.CacheClient?.ClearCache("EventTypeAutobook");
        }
        
        #endregion
    }
}

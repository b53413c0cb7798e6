using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This class holds resource links per event type, keyed by event type id and resource id. Each
    /// change clears the "EventTypeResources" cache.
    /// </summary>
    [TraceSource("JaltaLio.DataAccess.Web.EventTypeResources", "Auto Generated Web Access Class for table: EventTypeResources")]
    public class EventTypeResources : DataAccessObject, IEventTypeResources
    {
        #region "  Public Methods  "

        public DataSet Get()
        {
            return Client.GetDataSetByName("EventTypeResources");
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

            int nId = Client.Execute<int>("EventTypeResources", "POST", webParams);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("EventTypeResources");
            return nId;
        }


        /// <summary>
        /// The row is removed by the id pair, so the id returned from Insert is not needed.
        /// </summary>
        public void Delete(int nEventTypeId, int nApptResourceId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nApptResourceId", nApptResourceId }
            };

            Client.Execute("EventTypeResources", "DELETE", webParams);
            Client.CacheClient?.ClearCache("EventTypeResources");
        }


        /// <summary>
        /// This changes only the required flag on an existing link found by the id pair.
        /// </summary>
        public void UpdateRequired(int nEventTypeId, int nApptResourceId, bool bRequired)
        {
            var webParams = new Dictionary<string, object>
            {
                { "bRequired", bRequired },
                { "nEventTypeId", nEventTypeId },
                { "nApptResourceId", nApptResourceId }
            };

            Client.Execute("EventTypeResources/UpdateRequired", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventTypeResources");
        }
        
        #endregion
    }
}

/*
 * Forwards links between event types and appointment resources to the web service. Each link is
 * addressed by the pair of event type id and resource id: Insert returns a new id, but Delete,
 * UpdateRequired and Exists take the pair instead. Insert, Delete and UpdateRequired clear the
 * "EventTypeResources" entry after their request returns, and Get reads through that name. The
 * remaining methods are GET or POST calls on sub-routes keyed by event type, resource type or
 * service facility id.
 */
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


        /// <summary>
        /// Sends the pair by POST to the base route and returns the id the service gives back.
        /// </summary>
        public int Insert(
			int nEventTypeId,
			int nApptResourceId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
			    { "nApptResourceId", nApptResourceId }
            };

            // The cache is cleared only after Execute returns. A failed insert throws first and
            // leaves the cache as it was.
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

            // Delete uses the base route with DELETE, so Insert and Delete differ only in their
            // verb.
            Client.Execute("EventTypeResources", "DELETE", webParams);
            Client.CacheClient?.ClearCache("EventTypeResources");
        }


        /// <summary>
        /// This changes only the required flag on an existing link found by the id pair.
        /// </summary>
        public void UpdateRequired(int nEventTypeId, int nApptResourceId, bool bRequired)
        {
            // The flag is sent together with the same pair of keys that Delete uses.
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

        /// <summary>
        /// Sends the same pair of keys as Delete, but with GET, and returns the service's boolean.
        /// It reads the service and clears nothing.
        /// </summary>
        public bool Exists(int nEventTypeId, int nApptResourceId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nApptResourceId", nApptResourceId }
            };
            return this.Client.Execute<bool>("EventTypeResources/Exists", HttpMethods.GET, args);
        }

        /// <summary>
        /// Returns the ints the service sends back for one event type id, deserialized into a
        /// List&lt;int&gt;.
        /// </summary>
        public List<int> GetByEventTypeId(int nEventTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId }
            };
            return this.Client.Execute<List<int>>("EventTypeResources/GetByEventTypeId", HttpMethods.GET, args);
        }

        /// <summary>
        /// The keys here lack the n prefix used elsewhere in this class and must match the
        /// service's names exactly as written.
        /// </summary>
        public List<int> GetByEventTypeIdAndTypeId(int EventTypeId, int ResourceType)
        {
            var args = new Dictionary<string, object>
            {
                { "EventTypeId", EventTypeId },
                { "ResourceType", ResourceType }
            };
            return this.Client.Execute<List<int>>("EventTypeResources/GetByEventTypeIdAndTypeId", HttpMethods.GET, args);
        }

        /// <summary>
        /// Takes both an event type id and a service facility id and returns a whole DataSet rather
        /// than a list.
        /// </summary>
        public DataSet GetByEventTypeIdAndServiceFacilityId(int nEventTypeId, int nServiceFacilityId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nServiceFacilityId", nServiceFacilityId }
            };
            return this.Client.GetDataSet("EventTypeResources/GetByEventTypeIdAndServiceFacilityId", HttpMethods.GET, args);
        }

        /// <summary>
        /// A POST that sends only the event type id. Unlike the other writes, it does not clear the
        /// "EventTypeResources" entry.
        /// </summary>
        public void BookingUpdate(int nEventTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId }
            };
            this.Client.Execute("EventTypeResources/BookingUpdate", HttpMethods.POST, args);
        }

        public DataTable GetInfoByEventTypeId(int nEventTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId }
            };
            return this.Client.GetDataTable("EventTypeResources/GetInfoByEventTypeId", HttpMethods.GET, args);
        }

        /// <summary>
        /// Takes only a facility id, with no event type, and returns the rows as a DataTable.
        /// </summary>
        public DataTable GetNotInFacility(int nServiceFacilityId)
        {
            var args = new Dictionary<string, object>
            {
                { "nServiceFacilityId", nServiceFacilityId }
            };
            return this.Client.GetDataTable("EventTypeResources/GetNotInFacility", HttpMethods.GET, args);
        }
    }
}

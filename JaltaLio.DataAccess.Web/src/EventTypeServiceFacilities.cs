/*
 * Reads and edits the links between event types and service facilities through the shared Client.
 * Get loads the whole set by the name "EventTypeServiceFacilities". Insert and Delete send both
 * ids to the resource of that name, then clear the cache entry under the same name.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Web
{
    public class EventTypeServiceFacilities : DataAccessObject, IEventTypeServiceFacilities
    {
        public DataSet Get()
            => Client.GetDataSetByName("EventTypeServiceFacilities");
        public int Insert(int nEventTypeId, int nServiceFacilityId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nServiceFacilityId", nServiceFacilityId }
            };
            int Result = Client.Execute<int>("EventTypeServiceFacilities", HttpMethods.POST, parameters);

            // Runs only after Execute returns, so an insert that throws leaves the cache as it
            // was; when CacheClient is null, nothing is cleared.
            Client.CacheClient?.ClearCache("EventTypeServiceFacilities");

            return Result;
        }
        public void Delete(int nEventTypeId, int nServiceFacilityId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
                { "nServiceFacilityId", nServiceFacilityId }
            };
            Client.Execute("EventTypeServiceFacilities", HttpMethods.DELETE, parameters);

            // Clears the same entry that Insert clears, so both edits affect the cache in the same
            // way.
            Client.CacheClient?.ClearCache("EventTypeServiceFacilities");
        }
    }
}

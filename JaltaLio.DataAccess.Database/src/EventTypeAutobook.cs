/*
 * Adds and removes EventTypeAutoBook rows linking an event type to an appointment resource; after
 * each write it refreshes the dataset under 'EventTypeAutobook', the name Get loads, and clears
 * the optional cache client.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class EventTypeAutobook : DataAccessObject, IEventTypeAutobook
    {
		public DataSet Get()
		{
			return Client.GetDataSetByName("EventTypeAutobook");
		}
        
        /// <summary>
        /// Returns whatever Execute returns; the caches are refreshed only after the insert runs.
        /// </summary>
        public int Insert(int nEventTypeId, int nApptResourceId)
        {
            var sql = @"INSERT INTO EventTypeAutoBook (EventTypeId, ApptResourceId) VALUES (?eventtypeid,?apptresourceidid)";

            var parameters = new Dictionary<string, object> { { "?eventtypeid", nEventTypeId},
                                                              { "?apptresourceidid", nApptResourceId}
                                                            };
            var result = Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventTypeAutobook");
            Client.CacheClient?.ClearCache("EventTypeAutobook");
            return result;
        }
        
        /// <summary>
        /// Deletes only the row matching both ids; a pair that is not present changes nothing, yet
        /// the caches are still refreshed.
        /// </summary>
        public void Delete(int nEventTypeId, int nApptResourceId)
        {
            var sql = @"DELETE FROM EventTypeAutoBook WHERE EventTypeId=?eventtypeid AND ApptResourceId=?nApptResourceId";

            var parameters = new Dictionary<string, object> { { "?eventtypeid", nEventTypeId},
                                                              { "?nApptResourceId", nApptResourceId}
                                                            };
                                                        
            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("EventTypeAutobook");
            Client.CacheClient?.ClearCache("EventTypeAutobook");
        }
    }
}

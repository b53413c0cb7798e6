/*
 * Maintains the links between event types and service facilities, and pushes each event type's
 * resulting facility list to the booking service. Insert and Delete run parameterized SQL on one
 * pair, refresh the named dataset cache, clear the optional cache client, then call BookingUpdate
 * for that event type. Exists checks one pair by fetching a row. BookingUpdate builds comma-joined
 * facility ids per event type, parses them into integer lists and sends them all in one request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database 
{
    public class EventTypeServiceFacilities : DataAccessObject, IEventTypeServiceFacilities
    {
        public DataSet Get()
        {
            // Reads the whole table through the client's named dataset lookup, which Insert and
            // Delete refresh after each write.
            return Client.GetDataSetByName("EventTypeServiceFacilities");
        }

        public int Insert(int nEventTypeId, int nServiceFacilityId)
        {
            const string sql =
                @"INSERT INTO EventTypeServiceFacilities (EventTypeId, ServiceFacilityId) VALUES (?eventtypeid,?servicefacilityid)";

            var parameters = new Dictionary<string, object>
            {
                {
                    "?eventtypeid", nEventTypeId
                },
                {
                    "?servicefacilityid", nServiceFacilityId
                }
            };

            // The cache steps and BookingUpdate run only after the write, so the booking query
            // reads the changed table.
            int result = Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("EventTypeServiceFacilities");

            Client.CacheClient?.ClearCache("EventTypeServiceFacilities");
            BookingUpdate(nEventTypeId);
            return result;
        }


        public void Delete(int nEventTypeId, int nServiceFacilityId)
        {
            const string sql =
                @"DELETE FROM EventTypeServiceFacilities WHERE EventTypeId = ?eventtypeid AND ServiceFacilityId = ?servicefacilityid";

            var parameters = new Dictionary<string, object>
            {
                {
                    "?eventtypeid", nEventTypeId
                },
                {
                    "?servicefacilityid", nServiceFacilityId
                }
            };

            // The affected-row count is ignored, so deleting a pair that does not exist still
            // refreshes caches and sends a booking update.
            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("EventTypeServiceFacilities");

            Client.CacheClient?.ClearCache("EventTypeServiceFacilities");
            BookingUpdate(nEventTypeId);
        }

        public bool Exists(int nEventTypeId, int nServiceFacilityId)
        {
            const string sql =
                @"SELECT EventTypeId FROM EventTypeServiceFacilities WHERE EventTypeId = ?eventtypeid AND ServiceFacilityId = ?servicefacilityid";

            var parameters = new Dictionary<string, object>
            {
                {
                    "?eventtypeid", nEventTypeId
                },
                {
                    "?servicefacilityid", nServiceFacilityId
                }
            };

            DataRow row = Client.GetDataRow(sql, parameters);

            // Any returned row counts as a match, so duplicate pairs still give true.
            if (row is null == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With the default 0, or any non-positive id, no filter is added and every event type is
        /// sent in one request.
        /// </summary>
        public void BookingUpdate(int nEventTypeId = 0)
        {
            // Group concat locations per event type
            string sqlLocations =
                @"SELECT 
                            EventType.EventTypeId, 
                            IFNULL(GROUP_CONCAT(EventTypeServiceFacilities.servicefacilityid ORDER BY EventTypeServiceFacilities.servicefacilityid), '') AS LocationIds
                        FROM EventType
                        LEFT JOIN EventTypeServiceFacilities ON EventType.EventTypeId = EventTypeServiceFacilities.EventTypeId
					                                        AND EventTypeServiceFacilities.servicefacilityid IN (SELECT servicefacilityid FROM servicefacilities)
                        LEFT JOIN servicefacilities ON EventTypeServiceFacilities.servicefacilityid = servicefacilities.servicefacilityid
                        WHERE 1=1
                          AND LENGTH(TRIM(IFNULL(servicefacilities.name, '1'))) > 0
                        GROUP BY EventType.EventTypeId";

            // Specifying an Event Type ID restricts the query to that event type
            if (nEventTypeId > 0)
            {
                // The filter goes in at the only "1=1" in the query text.
                sqlLocations = sqlLocations.Replace("1=1", "1=1 AND EventType.EventTypeId=?EventTypeId");
            }

            // The parameter is always supplied, even when the query has no placeholder for it.
            var parameters = new Dictionary<string, object>
            {
                {
                    "?EventTypeId",
                    nEventTypeId
                }
            };

            // The IN subquery drops links to facilities absent from servicefacilities.
            // IFNULL(name, '1') keeps event types with no link. The LENGTH filter drops rows whose
            // facility name is blank, so an event type whose only links have blank names yields no
            // row and is not sent. If no rows come back, no request is made.
            DataTable dtAppointmentTypesAndLocations =
                Client.GetDataTable(sqlLocations, parameters);

            // If table found, send update event to booking
            if (dtAppointmentTypesAndLocations is null == false && dtAppointmentTypesAndLocations.Rows.Count > 0)
            {
                // Each result row becomes one AppointmentTypeLocations entry.
                List<object> lToSend = new List<object>();
                foreach (DataRow drAppointmentType in dtAppointmentTypesAndLocations.Rows)
                {
                    // Get Type Ids and Location Ids
                    int nAppointmentTypeId = Convert.ToInt32(drAppointmentType["EventTypeId"]);
                    string nLocationIds = Convert.ToString(drAppointmentType["LocationIds"]);
                    // For example, "3,7,12" becomes [3, 7, 12], while the empty string that IFNULL
                    // gives for an unlinked event type becomes an empty list that is still sent.
                    List<int> lLocationIds = string.IsNullOrEmpty(nLocationIds)
                        ? new List<int>()
                        : nLocationIds.Split(',').Select(n => Convert.ToInt32(n)).ToList();

                    // Add to list
                    var t = new AppointmentTypeLocations(nAppointmentTypeId, lLocationIds);
                    lToSend.Add(t);
                }

                // Request Booking Locations Update
                Client.BookingServiceInterface.AppointmentTypesLocationsRequest(Client.LoggedPracticeMembershipUserName,
                    lToSend);
            }
        }
    }
}

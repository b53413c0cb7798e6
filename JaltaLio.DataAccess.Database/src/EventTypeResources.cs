/*
 * Manages the link table between event types and appointment resources. It reads the resource ids
 * or detail rows for an event type, leaving out disabled resources, and it inserts, flags or
 * deletes single links. Every write refreshes the "EventTypeResources" dataset cache and clears
 * the optional cache client under that same name, which is the name Get loads by. Insert and
 * Delete then call BookingUpdate, which groups provider ids per event type and sends them to the
 * booking service. All SQL goes through the inherited Client with named ?-parameters passed in a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
#pragma warning disable 1591



    public class EventTypeResources : DataAccessObject, IEventTypeResources
    {
        #region IEventTypeResources Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("EventTypeResources");
        }

        /// <summary>
        /// Returns the ids of enabled resources linked to the event type. The list is never null:
        /// it stays empty when no row matches or when the query gives no table.
        /// </summary>
        public List<int> GetByEventTypeId(int nEventTypeId)
        {
            List<int> resources = new List<int>();

            // The join to ApptResources is there only to drop links whose resource has its
            // Disabled flag set.
            string strSQL =
            @"SELECT EventTypeResources.apptresourceid
                            FROM EventTypeResources
                            INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE ApptResources.Disabled = 0 AND EventTypeResources.EventTypeId = ?EventTypeId";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = nEventTypeId;

            DataTable dtEventTypeResources = Client.GetDataTable(strSQL, dicParameterValues);
            if (dtEventTypeResources != null && dtEventTypeResources.Rows.Count > 0)
            {
                foreach (DataRow info in dtEventTypeResources.Rows)
                {
                    int nApptResourceId = Convert.ToInt32(info["apptresourceid"]);
                    resources.Add(nApptResourceId);
                }
            }

            return resources;
        }

        public int Insert(int nEventTypeId, int nApptResourceId)
        {
            // A new link always starts as not required (required = 0), and UpdateRequired can
            // change that later.
            string strSQL = "INSERT INTO EventTypeResources (EventTypeId, ApptResourceId, required) VALUES (?eventtypeid, ?apptresourceidid, 0)";
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?eventtypeid"] = nEventTypeId;
            dicParameterValues["?apptresourceidid"] = nApptResourceId;
            
            int nResult = Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("EventTypeResources");
            Client.CacheClient?.ClearCache("EventTypeResources");
            
            // update provider's appointment types
            BookingUpdate(nEventTypeId);

            // Returns Client.Execute's result unchanged, after the caches and the booking push
            // have already run.
            return nResult;
        }

        /// <summary>
        /// Sets the required flag on one existing link, and changes nothing if no row matches. It
        /// does not call BookingUpdate, whose query never reads required.
        /// </summary>
        public void UpdateRequired(int nEventTypeId, int nApptResourceId, bool bRequired)
        {
            string strSQL = "UPDATE EventTypeResources SET required = ?required WHERE EventTypeId = ?eventtypeid AND ApptResourceId = ?apptresourceidid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?eventtypeid"] = nEventTypeId;
            dicParameterValues["?apptresourceidid"] = nApptResourceId;
            dicParameterValues["?required"] = bRequired;

            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("EventTypeResources");
            Client.CacheClient?.ClearCache("EventTypeResources");
        }

        /// <summary>
        /// Removes the link, then refreshes the caches and resends the event type's providers. If
        /// no providers are left, the event type is sent with an empty list.
        /// </summary>
        public void Delete(int nEventTypeId, int nApptResourceId)
        {
            string strSQL = "DELETE FROM EventTypeResources WHERE EventTypeId=?eventtypeid AND ApptResourceId=?apptresourceidid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?eventtypeid"] = nEventTypeId;
            dicParameterValues["?apptresourceidid"] = nApptResourceId;
            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("EventTypeResources");
            Client.CacheClient?.ClearCache("EventTypeResources");
            
            // update provider's appointment types
            BookingUpdate(nEventTypeId);
        }

        /// <summary>
        /// True when at least one row links the pair. Unlike the read methods, this check ignores
        /// whether the resource is disabled.
        /// </summary>
        public bool Exists(int nEventTypeId, int nApptResourceId)
        {
            string strSQL = "SELECT EventTypeId FROM EventTypeResources WHERE EventTypeId = ?eventtypeid AND ApptResourceId = ?apptresourceidid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?eventtypeid"] = nEventTypeId;
            dicParameterValues["?apptresourceidid"] = nApptResourceId;

            DataRow drResource = Client.GetDataRow(strSQL, dicParameterValues);
            if (drResource != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs two statements in one call, so the DataSet holds two tables. The first matches
        /// GetInfoByEventTypeId, and the second matches GetNotInFacility.
        /// </summary>
        public DataSet GetByEventTypeIdAndServiceFacilityId(int nEventTypeId, int nServiceFacilityId)
        {
            string strSQL =
            @"SELECT EventTypeResources.apptresourceid, ApptResources.resourcetype, EventTypeResources.required
                            FROM EventTypeResources
                            INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE ApptResources.Disabled = 0 AND EventTypeResources.EventTypeId = ?EventTypeId;

                        SELECT apptresourceid FROM apptresources WHERE servicefacilityid > 0 AND servicefacilityid != ?ServiceFacilityId;";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = nEventTypeId;
            dicParameterValues["?ServiceFacilityId"] = nServiceFacilityId;

            return Client.GetDataSet(strSQL, dicParameterValues);
        }

        /// <summary>
        /// For one event type, or for all of them when given 0, builds the sorted provider ids
        /// reachable through its linked resources. It sends the whole batch in a single request
        /// under the logged-in practice user name.
        /// </summary>
        public void BookingUpdate(int nEventTypeId = 0)
        {
            //get all the provider ids associated with appointment types
            string strSQL =
            @"SELECT 
                            EventType.EventTypeId, 
                            IFNULL(GROUP_CONCAT(Providers.providerid ORDER BY Providers.providerid), '') AS ProviderIds 
                        FROM EventType
                        LEFT JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        LEFT JOIN Providers ON Providers.apptresourceid = EventTypeResources.apptresourceid
                        WHERE 1=1
                          AND LENGTH(TRIM(IFNULL(Providers.Provider, '1'))) > 0
                        GROUP BY EventType.EventTypeId";

            // A positive id adds a condition after the always-true '1=1' placeholder, which is why
            // the query keeps that clause.
            if (nEventTypeId > 0) //update only one event type
                strSQL = strSQL.Replace("1=1", "1=1 AND EventType.EventTypeId=?EventTypeId");

            // The parameter is added in every case, but it is only referenced when the condition
            // above was added.
            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = nEventTypeId;

            // The LEFT JOINs keep event types that have no resources or providers, and
            // IFNULL(...,'1') lets those null rows pass the WHERE. Providers with a blank Provider
            // value are dropped. For providers 7 and 3 the query gives '3,7', and it gives '' when
            // there are none.
            DataTable dtEventTypeResources = Client.GetDataTable(strSQL, dicParameterValues);
            // When the query returns no rows, no request is sent.
            if (dtEventTypeResources != null && dtEventTypeResources.Rows.Count > 0)
            {
                List<object> appointmentTypeProviders = new List<object>();

                foreach (DataRow info in dtEventTypeResources.Rows)
                {
                    int nEventTypeId1 = Convert.ToInt32(info["EventTypeId"]);
                    // An empty string becomes an empty list, and '3,7' becomes [3, 7], with each
                    // piece parsed by Convert.ToInt32.
                    string ProviderIds = Convert.ToString(info["ProviderIds"]);

                    //convert a string of provider ids to a list of integers
                    List<int> ProviderList = string.IsNullOrEmpty(ProviderIds) ? new List<int>() : ProviderIds.Split(',').Select(n => Convert.ToInt32(n)).ToList();

                    var appointmentTypeProvider = new AppointmentTypeProviders(nEventTypeId1, ProviderList);
                    appointmentTypeProviders.Add(appointmentTypeProvider);
                }
                Client.BookingServiceInterface.AppointmentTypesProvidersRequest(Client.LoggedPracticeMembershipUserName, appointmentTypeProviders);
            }
        }

        /// <summary>
        /// Uses the same filtered join as GetByEventTypeId but returns the raw table with resource
        /// type and required flag.
        /// </summary>
        public DataTable GetInfoByEventTypeId(int nEventTypeId)
        {
            string strSQL =
            @"SELECT EventTypeResources.apptresourceid, ApptResources.resourcetype, EventTypeResources.required
                            FROM EventTypeResources
                            INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE ApptResources.Disabled = 0 AND EventTypeResources.EventTypeId = ?EventTypeId;";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = nEventTypeId;

            return Client.GetDataTable(strSQL, dicParameterValues);
        }

        /// <summary>
        /// Returns resources assigned to a facility other than the given one. Resources with
        /// servicefacilityid 0 or below are never included, so passing 0 returns every resource
        /// that has a facility.
        /// </summary>
        public DataTable GetNotInFacility(int nServiceFacilityId)
        {
            string strSQL =
            @"SELECT apptresourceid FROM apptresources WHERE servicefacilityid > 0 AND servicefacilityid != ?ServiceFacilityId;";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?ServiceFacilityId"] = nServiceFacilityId;

            return Client.GetDataTable(strSQL, dicParameterValues);
        }

        /// <summary>
        /// Get all resource IDs for this event type with matching type
        /// </summary>
        /// <param name="EventTypeId"></param>
        /// <param name="ResourceType"></param>
        /// <returns></returns>
        public List<int> GetByEventTypeIdAndTypeId(int EventTypeId, int ResourceType)
        {
            // Works like GetByEventTypeId with an extra ResourceType match, and gives an empty
            // list when nothing matches.
            List<int> otherResourceIds = new List<int>();

            string strSQL =
                @"SELECT EventTypeResources.apptresourceid
                            FROM EventTypeResources
                            INNER JOIN ApptResources ON ApptResources.apptresourceid = EventTypeResources.apptresourceid
                            WHERE ApptResources.Disabled = 0 
                              AND EventTypeResources.EventTypeId = ?EventTypeId
							  AND ApptResources.ResourceType = ?ResourceType";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = EventTypeId;
            dicParameterValues["?ResourceType"] = ResourceType;

            DataTable dtEventTypeResources = Client.GetDataTable(strSQL, dicParameterValues);
            if (dtEventTypeResources != null && dtEventTypeResources.Rows.Count > 0)
            {
                foreach (DataRow info in dtEventTypeResources.Rows)
                {
                    int nApptResourceId = Convert.ToInt32(info["apptresourceid"]);
                    otherResourceIds.Add(nApptResourceId);
                }
            }

            return otherResourceIds;
        }

        #endregion
    }
#pragma warning restore 1591
}

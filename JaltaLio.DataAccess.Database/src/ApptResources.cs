using MySql.Data.MySqlClient;
using MySql.Data.Types;
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    ///<summary>
    ///Provides access to the apptresources tables.
    ///</summary>
    public class ApptResources : DataAccessObject, IApptResources
    {
        /// <summary>
        /// Get all appointment resource.
        /// </summary>
        public DataSet Get()
        {
            // This is served from the named dataset cache, which every write method below
            // refreshes.
            return Client.GetDataSetByName(nameof(ApptResources));
        }

        /// <summary>
        ///     Get all resources with name, identifier and sync to MyApptNOW option enabled.
        /// </summary>
        /// <returns></returns>
        public DataSet GetIdAndNameBySyncToMyApptNowAndDisabled()
        {
            string sql = @"SELECT ApptResourceId, ResourceName FROM ApptResources WHERE SyncToMyApptNow = 1 AND Disabled = 0";

            return Client.GetDataSet(sql);
        }

        /// <summary>
        ///     Get a resource id by it's name.
        /// </summary>
        /// <param name="strName">Appointment resource name.</param>
        /// <returns></returns>
        public int GetIdByName(string strName)
        {
            string sql = @"SELECT apptresourceid FROM ApptResources WHERE ResourceName = ?ResourceName";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?ResourceName", strName }
                };

            // If several resources share a name, any one of their ids may be returned; a missing
            // name gives GetValue's value for no row.
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// Get the name of an appointment resource with a specific id.
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        public string GetNameById(int nId)
        {
            string sql = "SELECT ResourceName FROM ApptResources WHERE apptresourceid = ?id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?id", nId }
                };

            return Client.GetValue<string>(sql, parameters);
        }

        /// <summary>
        /// Insert apptresource.
        /// </summary>
        /// <param name="strResource">Appointment resource name.</param>
        /// <returns>New appointment resource id.</returns>
        public int Insert(string strResource)
        {
            string sqlCmd = @"INSERT INTO apptresources (resourcename) VALUES (?strResource)";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?strResource", strResource}
                };
            // The value from Execute is returned to the caller as the new resource id, as the
            // summary states.
            int nRowsAffected = Client.Execute(sqlCmd, dctParameters);

            Client.DataSetCaching.Update(nameof(ApptResources));
            Client.CacheClient?.ClearCache(nameof(ApptResources));

            return nRowsAffected;
        }

        /// <summary>
        /// Insert apptresources from ResourcesUC.
        /// </summary>
        /// <param name="strName">Resource name.</param>
        /// <param name="strDescription">Resource description.</param>
        /// <param name="nResourceType">Resource type, Room or Equipment.</param>
        /// <param name="strExternalID">External id.</param>
        /// <param name="strEmail">Resource email.</param>
        /// <param name="strColor">Resource color.</param>
        /// <param name="bDisabled">Active or cancel status.</param>
        /// <param name="nOrderNum">Display order in appointment flow combo.</param>
        /// <param name="strScheduleBackgroundColor">Schedule sheet resource background color.</param>
        /// <param name="nServiceFacilityId">Service facility look up id.</param>
        /// <returns>New appointment resource id.</returns>
        public int InsertDetail(string strName, string strDescription, int nResourceType, string strExternalID, string strEmail, string strColor, bool bDisabled, int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId)
        {
            // Unlike Insert, this sets every editable column, including the service facility.
            string sqlCmd = @"INSERT INTO ApptResources (ResourceName, ResourceDesc, ResourceType, ExternalId, EmailAddress, ResourceColor, Disabled, OrderNum, ApptBackground, ServiceFacilityId) VALUES (?resourcename,?resourcedesc,?resourcetype,?externalid,?emailaddress,?resourcecolor,?disabled,?ordernum,?apptbackground,?servicefacilityid)";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?resourcename", strName},
                    {"?resourcedesc", strDescription},
                    {"?resourcetype", nResourceType},
                    {"?externalid", strExternalID},
                    {"?emailaddress", strEmail},
                    {"?resourcecolor", strColor},
                    {"?disabled", bDisabled},
                    {"?ordernum", nOrderNum},
                    {"?apptbackground", strScheduleBackgroundColor },
                    {"?servicefacilityid", nServiceFacilityId }
                };
            // This value is used below as the new resource id when the schedule rule is linked.
            int nRowsAffected = Client.Execute(sqlCmd, dctParameters);

            Client.DataSetCaching.Update(nameof(ApptResources));
            Client.CacheClient?.ClearCache(nameof(ApptResources));

            //Insert a schedule rule to prevent booking into another facility
            if (nServiceFacilityId > 0)
            {
                InsertScheduleRule(nRowsAffected, nServiceFacilityId);
            }

            return nRowsAffected;
        }

        /// <summary>
        /// Update an appointment resource.
        /// </summary>
        /// <param name="nApptResourceId">Appointment resource id.</param>
        /// <param name="strName">Resource name.</param>
        /// <param name="strDescription">Resource description.</param>
        /// <param name="nResourceType">Resource type, Room or Equipment.</param>
        /// <param name="strExternalID">External id.</param>
        /// <param name="strEmail">Resource email.</param>
        /// <param name="strColor">Resource color.</param>
        /// <param name="bDisabled">Active or cancel status.</param>
        /// <param name="nOrderNum">Display order in appointment flow combo.</param>
        /// <param name="strScheduleBackgroundColor">Schedule sheet resource background color.</param>
        /// <param name="nServiceFacilityId">Service facility look up id.</param>
        /// <param name="nOldServiceFacilityId">Old service facility look up id.</param>
        public void Update(int nApptResourceId, string strName, string strDescription, int nResourceType, string strExternalID, string strEmail, string strColor, bool bDisabled, int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId, int nOldServiceFacilityId)
        {
            string sqlCmd = @"UPDATE ApptResources SET ResourceName=?resourcename, ResourceDesc=?resourcedesc, ResourceType=?resourcetype, ExternalId=?externalid, EmailAddress=?emailaddress, ResourceColor=?resourcecolor, Disabled=?disabled, OrderNum=?ordernum, ApptBackground=?apptbackground, ServiceFacilityId=?servicefacilityid WHERE ApptResourceId=?apptresourceid";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?resourcename", strName},
                    {"?resourcedesc", strDescription},
                    {"?resourcetype", nResourceType},
                    {"?externalid", strExternalID},
                    {"?emailaddress", strEmail},
                    {"?resourcecolor", strColor},
                    {"?disabled", bDisabled},
                    {"?ordernum", nOrderNum},
                    {"?apptbackground", strScheduleBackgroundColor },
                    {"?servicefacilityid", nServiceFacilityId },
                    {"?apptresourceid", nApptResourceId}
                };
            Client.Execute(sqlCmd, dctParameters);

            //Update schedule rule to prevent booking into another facility
            if (nServiceFacilityId != nOldServiceFacilityId)
            {
                UpdateScheduleRule(nApptResourceId, nServiceFacilityId);
            }

            Client.DataSetCaching.Update(nameof(ApptResources));
            Client.CacheClient?.ClearCache(nameof(ApptResources));
        }

        /// <summary>
        /// Update appointment resource disabled flag.
        /// </summary>
        /// <param name="nApptResourceId">Appointment resource id.</param>        
        /// <param name="bDisabled">New disalbed flag value.</param>        
        public void Update(int nApptResourceId, bool bDisabled)
        {
            string sqlCmd = @"UPDATE ApptResources SET Disabled=?disabled WHERE ApptResourceId=?apptresourceid";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?disabled", bDisabled},
                    {"?apptresourceid", nApptResourceId}
                };
            Client.Execute(sqlCmd, dctParameters);

            Client.DataSetCaching.Update(nameof(ApptResources));
            Client.CacheClient?.ClearCache(nameof(ApptResources));
        }

        /// <summary>
        /// Update SyncToMyApptNOW flag for appointment resources.
        /// </summary>
        /// <param name="nResourceIds">Resource ids.</param>
        public void UpdateMyAppointmentNOW(List<int> nResourceIds)
        {
            // "0" keeps the IN list valid when no ids are given, and the statement then clears the
            // flag on every row.
            string strIds = "0";
            if (nResourceIds != null && nResourceIds.Count > 0)
            {
                // The ids are ints, so they are formatted into the SQL text rather than passed as
                // parameters.
                strIds = string.Join(",", nResourceIds.ToArray().Select(o => o.ToString()).ToArray());
            }

            // The statement has no WHERE clause: listed resources get 1 and every other resource
            // gets 0, so the list is the full set to sync.
            string strCmd = $"UPDATE ApptResources SET SyncToMyApptNow = (ApptResourceId IN ({strIds}))";
            Dictionary<string, object> dctParameters = new Dictionary<string, object>();

            Client.Execute(strCmd, dctParameters);

            Client.DataSetCaching.Update(nameof(ApptResources));
            Client.CacheClient?.ClearCache(nameof(ApptResources));
        }

        /// <summary>
        /// Get all apptresourceids from apptresources table.
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllIds()
        {
            string sql = @"SELECT apptresourceid FROM ApptResources;";

            return Client.GetList<int>(sql);
        }

        /// <summary>
        /// Get all appointment resources for use in schedule conflict comparisons.
        /// The returned data contains all resource data, including disabled/deleted resources.
        /// </summary>
        /// <returns>A DataTable with all appointment resources.</returns>
        public DataTable GetAllForScheduleConflicts()
        {
            string sql = @"SELECT ApptResourceId, ResourceName FROM ApptResources ORDER BY ApptResourceId";

            // Rows are matched later by id with Rows.Find, which needs a primary key on the table.
            var dt = Client.GetDataTable(sql);
            if (dt != null)
            {
                // A key that is already set is kept as it is.
                if (dt.PrimaryKey == null || dt.PrimaryKey.Length == 0)
                {
                    dt.PrimaryKey = new[] { dt.Columns["ApptResourceId"] };
                }
            }

            return dt;
        }

        /// <summary>
        /// Get an ApptResource data row from a DataTable by ApptResourceId.
        /// </summary>
        /// <param name="dtApptResources"></param>
        /// <param name="nApptResourceId"></param>
        /// <returns></returns>
        public DataRow GetById(DataTable dtApptResources, int nApptResourceId)
        {
            // A null table, an empty table or an unknown id all throw, so callers get either a row
            // or an exception.
            if (dtApptResources != null && dtApptResources.Rows.Count > 0)
            {
                var drApptResource = dtApptResources.Rows.Find(nApptResourceId);
                if (drApptResource != null)
                {
                    return drApptResource;
                }
            }

            throw new Exception($"Appt resource with id {nApptResourceId} not found");
        }

        /// <summary>
        /// Insert a new schedulerule with the given apptresourceId and servicefacilityId 
        /// </summary>
        /// <param name="nApptResourceId"></param>
        /// <param name="nServiceFacilityId"></param>
        private void InsertScheduleRule(int nApptResourceId, int nServiceFacilityId)
        {
            //Get the list of appointment resource ids parameter
            List<int> lstResourceIds = new List<int> { nApptResourceId };

            //Get the list of service facility ids parameter
            List<int> lstServiceFacilityIds = new List<int>
            {
                //Schedulerule for booking this resource only into this facility
                nServiceFacilityId
            };

            //Set the start time parameter
            DateTime dtScheduleStartTime = new DateTime(1900, 1, 1, 0, 0, 0);

            //Set the end time parameter
            DateTime dtScheduleEndTime = new DateTime(1900, 1, 1, 23, 59, 0);

            // The rule limits this resource to the one facility in the list; the new schedule id
            // is stored on the resource so it can be deleted later.
            int nNewScheduleId = Client.Schedule.Insert(null, null, false, dtScheduleStartTime, dtScheduleEndTime, 1, 1, 127, 0, 0, 0, 1, false, false, lstServiceFacilityIds, lstResourceIds);
            UpdateScheduleId(nApptResourceId, nNewScheduleId);
        }

        /// <summary>
        /// Delete the old schedule rule and instert the new one for the given apptresourceId and servicefacilityId 
        /// </summary>
        /// <param name="nApptResourceId"></param>
        /// <param name="nServiceFacilityId"></param>
        private void UpdateScheduleRule(int nApptResourceId, int nServiceFacilityId)
        {
            // A schedule id of 0 means the resource has no rule to remove.
            int nCurrentScheduleId = GetScheduleIdById(nApptResourceId);
            if (nCurrentScheduleId > 0)
            {
                // The link is cleared before the schedule is deleted, so the resource never points
                // at a deleted schedule.
                UpdateScheduleId(nApptResourceId, 0);
                Client.Schedule.Delete(nCurrentScheduleId);
            }
            if (nServiceFacilityId > 0)
            {
                InsertScheduleRule(nApptResourceId, nServiceFacilityId);
            }
        }

        private void UpdateScheduleId(int nApptResourceId, int nScheduleId)
        {
            string sql = @"UPDATE ApptResources SET ScheduleId = ?scheduleid WHERE ApptResourceId = ?apptresourceid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?scheduleid", nScheduleId },
                    { "?apptresourceid", nApptResourceId }
                };
            Client.Execute(sql, parameters);
        }

        private int GetScheduleIdById(int nApptResourceId)
        {
            string sql = @"SELECT scheduleid FROM ApptResources WHERE ApptResourceId = ?apptresourceid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?apptresourceid", nApptResourceId }
                };
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        ///     Get all active sync to myappointment now resources and active resources by event type id.
        /// </summary>
        /// <returns></returns>
        public DataSet GetIdAndNameBySyncToMyApptNowAndDisabled(int nEventTypeId)
        {
            // Only enabled resources that are flagged for sync and linked to the event type are
            // returned.
            string sql = @"SELECT ApptResourceId, ResourceName, ServiceFacilityId FROM ApptResources WHERE SyncToMyApptNow = 1 AND Disabled = 0 
                            AND ApptResourceId IN (SELECT apptresourceid FROM eventtyperesources WHERE eventtypeid = ?eventtypeid);";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?eventtypeid", nEventTypeId }
                };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// Get the name of an appointment resource with a specific id.
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        public DataRow GetNameAndServiceFacilityIdById(int nId)
        {
            string sql = "SELECT ResourceName, ServiceFacilityId FROM ApptResources WHERE apptresourceid = ?id";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?id", nId }
                };

            return Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// Gets a list of resources that are not set as required but are configured as associated with an event type.
        /// </summary>
        /// <param name="nEventTypeId">The Appointment Type.</param>
        /// <param name="dtDay">The selected day of appointment.</param>
        /// <param name="dtTime">The selected time of appointment.</param>
        /// <param name="nDuration">The selected duration of appointment.</param>
        /// <param name="nServiceFacilityId">The selected Service Facility.</param>
        /// <param name="bProcessRoom">Whether to process Rooms or not.</param>
        /// <param name="bProcessEquipment">Whether to process equipment or not.</param>
        /// <returns></returns>
        public DataSet GetOptionalIds(int nEventTypeId, DateTime dtDay, DateTime dtTime, int nDuration, int nServiceFacilityId, bool bProcessRoom, bool bProcessEquipment)
        {
            // Tables[0] holds the candidate resources for the event type and facility; Tables[1]
            // holds further resource ids taken into account.
            var dsResources = Client.EventTypeResources.GetByEventTypeIdAndServiceFacilityId(nEventTypeId, nServiceFacilityId);
            var dtServiceFacilitiesIds = Client.ServiceFacilities.GetIdsByEventTypeId(nEventTypeId);

            // Check for conflicts with any required resources
            int nUnassignedRoom = 0;
            // A value of 0 stays in place when a kind is skipped or has no candidates.
            int nUnassignedEquipment = 0;

            // Tables[1] is read whenever there is at least one table, so the dataset is expected
            // to hold two tables.
            if (dsResources != null && dsResources.Tables.Count > 0)
            {
                // ids of the resources held in the second table.
                var additionalResourceIds =
                    from row in dsResources.Tables[1].AsEnumerable()
                    where Convert.ToInt32(row["apptresourceid"]) > 0
                    select Convert.ToInt32(row["apptresourceid"]);

                // order rooms and equipment with the resources that aren't required (required = 0) first,
                // then take their resource ids.
                var orderedResourcesByNotRequired =
                    from row in dsResources.Tables[0].AsEnumerable()
                    where Convert.ToInt32(row["resourcetype"]) == (int)ApptResourceType.Room
                    orderby Convert.ToInt32(row["required"]), Convert.ToInt32(row["apptresourceid"])
                    select Convert.ToInt32(row["apptresourceid"]);

                // Rows are sorted by their required value and then by id. For example, optional
                // ids 7 and 3 with required id 1 give 3, 7, 1.
                var orderedEquipmentResourcesByNotRequired =
                    from row in dsResources.Tables[0].AsEnumerable()
                    where Convert.ToInt32(row["resourcetype"]) == (int)ApptResourceType.Equipment
                    orderby Convert.ToInt32(row["required"]), Convert.ToInt32(row["apptresourceid"])
                    select Convert.ToInt32(row["apptresourceid"]);

                // check which equipment or rooms don't conflict by calling the datalayer method
                if (bProcessRoom && orderedResourcesByNotRequired.Count() > 0)
                {
                    // dtDay.Date drops the time of day; the time is passed separately in dtTime.
                    nUnassignedRoom = Client.MyJaltaLio.setOptionalAppointmentResources(nEventTypeId, dtDay.Date, dtTime, nDuration, orderedResourcesByNotRequired.ToList(), additionalResourceIds.ToList(), dtServiceFacilitiesIds);
                }
                if (bProcessEquipment && orderedEquipmentResourcesByNotRequired.Count() > 0)
                {
                    nUnassignedEquipment = Client.MyJaltaLio.setOptionalAppointmentResources(nEventTypeId, dtDay.Date, dtTime, nDuration, orderedEquipmentResourcesByNotRequired.ToList(), additionalResourceIds.ToList(), dtServiceFacilitiesIds);
                }
            }

            // check to see if there was an existing conflict with an optional resource and equipment.
            var tupleout = new { nUnassignedRoom, nUnassignedEquipment };
            DataSet ds = new DataSet();
            // The two results are returned as a single row in a table named OptionalIds.
            ds.AddDataTables(tupleout.ToDataRow(), "OptionalIds");

            return ds;
        }

        /// <summary>
        /// Check if ApptResource exists by Id.
        /// </summary>
        /// <param name="ApptResourceId">ApptResource Id.</param>
        public bool ExistsById(int ApptResourceId)
        {
            string sql = @"SELECT 1 FROM ApptResources WHERE apptresourceid = ?ApptResourceId";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?ApptResourceId", ApptResourceId }
            };

            // SELECT 1 only tests whether a row exists; GetDataRow gives null when there is none.
            if (Client.GetDataRow(sql, dctParameters) != null)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Get the list of ApptResource Ids that are in the list but aren't in the database.
        /// </summary>
        /// <param name="ApptResourceIds"></param>
        /// <returns>List of ApptResource ids.</returns>
        public List<int> GetNonExistIds(List<int> ApptResourceIds)
        {
            var lstNonExistIds = new List<int>();

            foreach (int ApptResourceId in ApptResourceIds)
            {
                // This runs one query per id; the order of the input is kept, and duplicate ids
                // are repeated in the result.
                if (!ExistsById(ApptResourceId))
                {
                    lstNonExistIds.Add(ApptResourceId);
                }
            }

            return lstNonExistIds;
        }

        /// <summary>
        /// Get the lists of ApptResource Ids with a service facility Id that is not this
        /// </summary>
        /// <param name="nServiceFacilityId">The service facility id to filter for.</param>
        /// <returns>List of ApptResource ids.</returns>
        public List<int> GetIdsNotInServiceFacility(int nServiceFacilityId)
        {
            // Resources without a facility (0) are left out, as are those in the given facility.
            string sql = @"SELECT apptresourceid FROM apptresources WHERE servicefacilityid > 0 AND servicefacilityid != ?ServiceFacilityId;";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?ServiceFacilityId", nServiceFacilityId }
            };

            return Client.GetList<int>(sql, dctParameters);
        }

        /// <summary>
        /// Gets a list of Provider/resources falling within a list of resource Ids.
        /// </summary>
        /// <param name="lstResourceIds">A list consisting of the selected providers/resources to filter. Leave blank to return all resources.</param>
        public DataSet GetByIds(List<int> lstResourceIds)
        {
            // Filtering runs in memory on the cached Get table, so disabled resources are always
            // dropped; a null or empty list keeps all enabled ones.
            return Get().Tables[0].AsEnumerable()
                .Where(row => !Convert.ToBoolean(row["Disabled"]) && (lstResourceIds != null && lstResourceIds.Count > 0 ? (lstResourceIds.Contains(Convert.ToInt32(row["apptresourceid"]))) : true))
                .OrderBy(row => row["OrderNum"]).ThenBy(row => row["ResourceName"])
                .Select(row => new
                {
                    apptresourceid = Convert.ToString(row["apptresourceid"]),
                    resourcename = Convert.ToString(row["resourcename"]),
                    apptbackground = Convert.ToString(row["apptbackground"])
                }).ToDataSet();
        }

        /// <summary>
        /// Get a resource by its id.
        /// </summary>
        /// <param name="ApptResourceId">ApptResource Id.</param>
        public DataRow GetById(int ApptResourceId)
        {
            string sql = @"SELECT * FROM ApptResources WHERE apptresourceid = ?ApptResourceId";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?ApptResourceId", ApptResourceId }
            };

            return Client.GetDataRow(sql, dctParameters);
        }
    }
}

/*
 * Serves the scheduling API on top of the Client data layer: each public method checks its ids,
 * runs SQL or Client lookups, and maps rows into response objects, adding photo download URLs
 * through GetPresignedUrl. Patient appointment writes follow one path: validation, adding the
 * provider's resource, automatic optional picks, a conflict check, then Insert or Update. The two
 * availability methods call InitializeDictionary once. Their per-resource loop then goes through
 * GetAvailableStatus or ValidateConflicts, which share the keyed dataset caches with the resource
 * pickers. Office appointments are read in one query and expanded day by day in memory.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using TimeZoneConverter;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for scheduling. The per-request caches below are keyed by date range and ids.
    /// They are reset by InitializeDictionary, so each availability call starts with empty caches
    /// and reuses results only within that call.
    /// </summary>
    public class Scheduling : DataAccessObject, IScheduling
    {
        /// <summary>
        /// Schedule datasets keyed by start, end, resource ids and facility ids. The field is null
        /// until InitializeDictionary runs, and only GetDataSetSchedule fills it.
        /// </summary>
        private Dictionary<string, DataSet> dataSetScheduleDict;
        /// <summary>
        /// Schedule block datasets, with the same key form as the schedule cache but kept apart. A
        /// block result is never returned for a schedule request that uses an equal key.
        /// </summary>
        private Dictionary<string, DataSet> dataSetScheduleBlocksDict;
        /// <summary>
        /// Patient appointment datasets keyed by dates and resource ids only. The appointment query
        /// takes no facility argument, so the key has no facility part.
        /// </summary>
        private Dictionary<string, DataSet> dataSetAppointmentsDict;
        /// <summary>
        /// Office appointment datasets keyed by dates and the ready-made comma strings of resource
        /// and facility ids, as passed by the callers.
        /// </summary>
        private Dictionary<string, DataSet> dataSetOfficeAppointmentsDict;
        /// <summary>
        /// Online appointment datasets, keyed like the office appointment cache but stored
        /// separately.
        /// </summary>
        private Dictionary<string, DataSet> dataSetOnlineAppointmentsDict;
        /// <summary>
        /// Event type resource sets keyed by "type|facility".
        /// setRequiredAndOptionalAppointmentResources reads the first two tables of each set.
        /// </summary>
        private Dictionary<string, DataSet> dataSetEventTypeResourcesDict;
        /// <summary>
        /// Facility tables keyed by event type id alone. The resource pickers walk their
        /// servicefacilityid column, one conflict check per facility.
        /// </summary>
        private Dictionary<int, DataTable> dataTableServiceFacilitiesDict;

        /// <summary>
        /// Builds a download URL for a stored file. Ids of zero or below mean no file, and the
        /// method returns an empty string without touching storage.
        /// </summary>
        private string GetPresignedUrl(Int32 nStorageId)
        {
            // This early return runs before any storage call. Rows whose photo column came back as
            // 0 through IFNULL therefore cost nothing and map to an empty URL string.
            if (nStorageId <= 0)
            {
                return "";
            }

            // The numeric id is first resolved to the stored relative path. That path is later
            // prefixed with the practice folder to form the request path.
            String strStorageFilePath = Client.Storage.GetPathById(nStorageId);

            var deploymentFolder = "";
            // Some storage clients do not implement a practice path. In that case the folder stays
            // empty and the stored path is used on its own.
            try
            {
                // Only NotImplementedException is swallowed here. Any other exception from the
                // storage client propagates, and in the list methods it aborts the whole response,
                // not just one row.
                deploymentFolder = Client.StorageClient.GetPracticePath();
            }
            catch (NotImplementedException)
            { }


            // The request path is the practice folder followed by the stored path, with a leading
            // '>' marker.
            var deploymentFilePath = $">{deploymentFolder}{strStorageFilePath}";

            // For example, a practice folder "p1/" and a stored path "photos/a.jpg" give the
            // request path ">p1/photos/a.jpg". With no practice folder, the path is
            // ">photos/a.jpg".
            JaltaLio.Storage.GetPresignedUrlRequest request = new JaltaLio.Storage.GetPresignedUrlRequest() { Path = deploymentFilePath };
            // A photo costs three client calls: a path lookup, a folder lookup and the URL
            // request. A list of N rows with photos makes that many round trips.
            return Client.DeploymentStorageClient.GetPresignedUrl(request).Url;
        }
        /// <summary>
        /// Lists enabled resources, sorted by name. A resource with no provider, or with an enabled
        /// provider, is kept. Resources without a photo get an empty photo URL, because StorageId
        /// falls back to 0.
        /// </summary>
        public List<SchedulingResourcesResponse> GetResources(string practiceMembershipUserName, string user)
        {
           // The CR, LF and tab escapes in the string only lay out the SQL, and the database
           // treats them as whitespace. The query has no placeholders, so it runs without a
           // parameter dictionary.
           string strSql = "SELECT\r\n\t                        ApptResources.ApptResourceId AS Id,\r\n                            ApptResources.ResourceType AS Type,\r\n                            ApptResources.ResourceName AS Name,\r\n                            IFNULL(ProviderPhotos.StorageId, 0) AS StorageId\r\n                        FROM ApptResources\r\n                        LEFT JOIN Providers ON ApptResources.ApptResourceId = Providers.ApptResourceId\r\n                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId\r\n                        WHERE ApptResources.Disabled = 0 AND\r\n                            IFNULL(Providers.Disabled, 0) = 0\r\n                        ORDER BY ApptResources.ResourceName";

           // The result table comes back sorted by ResourceName. The loop keeps that order, so the
           // returned list is sorted the same way.
           DataTable dtResources = Client.GetDataTable(strSql);
           List<SchedulingResourcesResponse> resources = new List<SchedulingResourcesResponse>();
           foreach (DataRow drResource in dtResources.Rows)
           {
               // Type is the raw ResourceType number. Elsewhere in this class, 0, 1 and 2 are read
               // as person, room and equipment.
               SchedulingResourcesResponse getAppointmentResourcesResponse = new SchedulingResourcesResponse
               {
                   Id = Convert.ToInt32(drResource["Id"]),
                   Type = Convert.ToInt32(drResource["Type"]),
                   Name = Convert.ToString(drResource["Name"]),
                   DownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(drResource["StorageId"]))
               };

               resources.Add(getAppointmentResourcesResponse);
           }

           return resources;
        }

        /// <summary>
        /// Returns approved appointments of non-deleted patients whose ApptDate lies between
        /// dtStart and dtEnd, both ends included. The resource, location and cancel or delete flags
        /// can narrow the result. Unknown resource or location ids throw BadRequestException before
        /// any appointment query runs.
        /// </summary>
        public List<SchedulingAppointmentsResponse> GetByDatesAndResourceAndLocation(string practiceMembershipUserName, string user, 
            DateTime dtStart, 
            DateTime dtEnd, 
            Boolean bShowKeepApptCancel, 
            Boolean bShowKeepApptDeleted,
            List<Int32> ApptResourceIds,
            List<Int32> LocationIds)
        {
           // If there are ApptResourceIds validate they exist
           if (ApptResourceIds != null && ApptResourceIds.Count > 0)
           {
               // The returned ids are treated as the missing ones and listed in the message. For
               // example, asking for [3, 99] when only 3 exists throws with "[99]".
               List<int> idsNotExist = Client.ApptResources.GetNonExistIds(ApptResourceIds);
               if (idsNotExist.Count > 0)
               {
                   throw new BadRequestException("InvalidId", "The list of Appt Resource Id [" + string.Join(", ", idsNotExist) + "] do not exist");
               }
           }

           // If there are LocationIds validate they exist
           if (LocationIds != null && LocationIds.Count > 0)
           {
               // Location ids are checked the same way and after the resources, so when both lists
               // hold bad ids only the resource error is reported.
               List<int> idsNotExist = Client.ServiceFacilities.GetNonExistIds(LocationIds);
               if (idsNotExist.Count > 0)
               {
                   throw new BadRequestException("InvalidId", "The list of Location Id [" + string.Join(", ", idsNotExist) + "] do not exist");
               }
           }

           // Every optional filter is added by replacing the "WHERE 1=1" marker. Each later
           // Replace puts its condition right after the marker, ahead of the conditions added
           // before it. The marker must stay exactly as written, or the filters stop being
           // applied.
           string strSql = @"
                         SELECT 
                            PatientAppointments.ApptId AS Id, 
                            PatientAppointments.PatientId,
                            Patients.FirstName AS PatientFirstName,
                            Patients.LastName AS PatientLastName,
                            Patients.DOB,
                            PatientAppointments.EventTypeId,
                            EventType.Name AS EventTypeName,
                            AppointmentCategories.Name AS EventTypeCategoryName,
                            PatientAppointments.Reason,
                            PatientAppointments.ApptDate AS StartDate, 
                            PatientAppointments.ApptDuration AS Duration, 
                            CAST(PatientAppointments.Cancelled as unsigned) AS Cancelled,
                            PatientAppointments.CheckedIn, 
                            PatientAppointments.CheckedOut, 
                            PatientAppointments.NoShow, 
                            PatientAppointments.DeletedUserID > 0 AS Deleted,
                            PatientAppointments.Confirmed, 
                            PatientAppointments.EmailReminderDate, 
                            PatientAppointments.TextReminderDate,
                            PatientAppointments.ConfirmationCleared,
                            IFNULL(ReasonApptCancel.Label, '') AS CancelReason,
                            Providers.ProviderId,
                            Providers.Provider AS ProviderName,
                            PatientAppointments.ServiceFacilityId,
                            ServiceFacilities.Name AS LocationName,
                            IFNULL(EventType.BackgroundColor, '') AS BackgroundColor, 
                            GROUP_CONCAT(PatientApptResources.apptresourceid ORDER BY PatientApptResources.apptresourceid) AS ApptResourcesIds,
                            PatientAppointments.Comments,
                            CASE
                                WHEN PatientAppointments.DeletedUserID > 0 THEN 'Deleted'
                                WHEN PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 1 THEN 'CancelledNoShow'
                                WHEN PatientAppointments.Cancelled = 1 AND LOWER(IFNULL(ReasonApptCancel.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
                                WHEN PatientAppointments.Cancelled = 1 THEN 'Cancelled'
                                WHEN PatientAppointments.CheckedOut = 1 THEN 'CheckedOut'
                                WHEN PatientAppointments.CheckedIn = 1 THEN 'CheckedIn'
                                WHEN YEAR(PatientAppointments.Confirmed) > 2000 THEN 'Confirmed'
                                ELSE ''
                            END AS PatApptStatus,
                            IFNULL(PatientPresentAddress.Cell, '') AS  Cellphone,
                            IFNULL(ProviderPhotos.StorageId, '0') AS ProviderStorageId,
                            IFNULL(PatientPhotos.StorageId, 0) AS PatientStorageId,
                            IFNULL(ServiceFacilities.LocationCode, '') AS LocationCode
                         FROM PatientAppointments
						 INNER JOIN Patients ON Patients.PatientId=PatientAppointments.PatientID 
						 LEFT JOIN PatientApptResources ON PatientApptResources.PatientApptId = PatientAppointments.ApptId
						 LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
						 LEFT JOIN Providers on patientappointments.Provider = Providers.provider
                         LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                         LEFT JOIN AppointmentCategories ON EventType.AppointmentCategoryId = AppointmentCategories.Id
                         LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                         LEFT JOIN PatientPresentAddress ON Patients.PatientId = PatientPresentAddress.PatientId
                         LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                         LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = Patients.PatientId
						 WHERE 1=1
							AND PatientAppointments.ApptDate>=?datestart 
							AND PatientAppointments.ApptDate<=?dateend 
							AND PatientAppointments.Approved = 1 
							AND Patients.DeletedUserId = 0
						 GROUP BY PatientAppointments.ApptId";

            // When both flags are false, deleted and cancelled appointments are both excluded.
            // With one flag, that kind is added back next to the normal rows. When both are true,
            // no status filter is added at all.
            if (!bShowKeepApptDeleted && !bShowKeepApptCancel)
            {
                 // In MySQL, NOT applied to a number is true only for 0. Any non-zero
                 // DeletedUserID therefore removes the row, and Cancelled is treated the same way.
                 strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.Cancelled) ");
            }
            else if (bShowKeepApptDeleted && !bShowKeepApptCancel)
            {
                // A row with a non-zero DeletedUserID passes whatever its Cancelled value. A
                // deleted and cancelled appointment is shown, while a cancelled one that is not
                // deleted is dropped.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientAppointments.DeletedUserID OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) ");
            }
            else if (bShowKeepApptCancel && !bShowKeepApptDeleted)
            {
                // This mirrors the case above. A cancelled appointment passes even when it is also
                // deleted, while a deleted appointment that is not cancelled fails both parts and
                // is dropped.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientAppointments.Cancelled OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) ");
            }

            // The first condition keeps only appointments that use at least one of the requested
            // resources.
            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                // The subquery collects the ids of appointments that use any of the requested
                // resources. The appointment is kept even when it also uses other resources. The
                // ids are joined as integers, so [4, 7] becomes IN (4,7).
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientAppointments.ApptId IN(SELECT DISTINCT ApptId FROM PatientAppointments INNER JOIN PatientApptResources ON PatientApptResources.PatientApptId = PatientAppointments.ApptId AND PatientApptResources.apptresourceid IN (" + String.Join(",", ApptResourceIds) + ")) ");
                // This condition is inserted ahead of the one above, because both replace the same
                // marker.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientApptResources.apptresourceid IN(SELECT DISTINCT PatientApptResources.apptresourceid FROM PatientApptResources WHERE PatientApptId = PatientAppointments.ApptId) ");
            }

            // Locations filter on the appointment's own ServiceFacilityId, not on the facilities
            // its resources belong to.
            if (LocationIds != null && LocationIds.Count > 0)
            {
                // All Replace calls target the same marker, so each new condition lands in front.
                // With every filter set, the order is: location, resource self-check, resource
                // subquery, status, then the fixed date, approval and patient conditions.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientAppointments.ServiceFacilityId IN (" + String.Join(",", LocationIds) + ") ");
            }

            // ORDER BY is appended after GROUP BY, so it must stay the last clause added.
            strSql = strSql + " ORDER BY ApptDate Asc";

            // Only the dates are bound parameters. The id lists are joined into the SQL text.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?datestart", dtStart },
                { "?dateend", dtEnd },
            };

            // Only the two dates are bound. ApptDate<=?dateend includes the end instant itself, so
            // a dtEnd of midnight covers appointments at exactly that midnight but none later that
            // day.
            DataTable dtAppts = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentsResponse> appts = new List<SchedulingAppointmentsResponse>();
            // GROUP BY ApptId collapses the resource join to one row per appointment. GROUP_CONCAT
            // keeps all of its resource ids in ascending order, for example "3,8,12".
            foreach (DataRow dRow in dtAppts.Rows)
            {
                // StartDate is the only column mapped to null when it is DBNull. The other Convert
                // calls depend on the query returning values.
                SchedulingAppointmentsResponse getAppointmentResponse = new SchedulingAppointmentsResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    PatientId = Convert.ToInt32(dRow["PatientId"]),
                    PatientFirstName = Convert.ToString(dRow["PatientFirstName"]),
                    PatientLastName = Convert.ToString(dRow["PatientLastName"]),
                    DOB = Convert.ToDateTime(dRow["DOB"]),
                    EventTypeId = Convert.ToInt32(dRow["EventTypeId"]),
                    EventTypeName = Convert.ToString(dRow["EventTypeName"]),
                    EventTypeCategoryName = Convert.ToString(dRow["EventTypeCategoryName"]),
                    Reason = Convert.ToString(dRow["Reason"]),
                    StartDate = dRow["StartDate"] != DBNull.Value ? (Convert.ToDateTime(dRow["StartDate"]))
                                                            : null,
                    Duration = Convert.ToInt32(dRow["Duration"]),
                    Cancelled = Convert.ToBoolean(dRow["Cancelled"]),
                    CheckedIn = Convert.ToBoolean(dRow["CheckedIn"]),
                    CheckedOut = Convert.ToBoolean(dRow["CheckedOut"]),
                    NoShow = Convert.ToBoolean(dRow["NoShow"]),
                    Deleted = Convert.ToBoolean(dRow["Deleted"]),
                    Confirmed = Convert.ToDateTime(dRow["Confirmed"]),
                    EmailReminderDate = Convert.ToDateTime(dRow["EmailReminderDate"]),
                    TextReminderDate = Convert.ToDateTime(dRow["TextReminderDate"]),
                    ConfirmationCleared = Convert.ToDateTime(dRow["ConfirmationCleared"]),
                    CancelReason = Convert.ToString(dRow["CancelReason"]),
                    ProviderId = Convert.ToInt32(dRow["ProviderId"]),
                    ProviderName = Convert.ToString(dRow["ProviderName"]),
                    ServiceFacilityId = Convert.ToInt32(dRow["ServiceFacilityId"]),
                    LocationName = Convert.ToString(dRow["LocationName"]),
                    BackgroundColor = Convert.ToString(dRow["BackgroundColor"]),
                    ApptResourcesIds = Convert.ToString(dRow["ApptResourcesIds"]).Length > 0 ? Convert.ToString(dRow["ApptResourcesIds"]).Split(',').Select(int.Parse).ToList() : new List<Int32>(),
                    Comments = Convert.ToString(dRow["Comments"]),
                    Status = Convert.ToString(dRow["PatApptStatus"]),
                    Cellphone = Convert.ToString(dRow["Cellphone"]),
                    ProviderPhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["ProviderStorageId"])),
                    PatientPhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["PatientStorageId"])),
                    LocationCode = Convert.ToString(dRow["LocationCode"])
                };
                // ApptResourcesIds was split back into integers, so "3,8,12" became [3, 8, 12]. An
                // appointment with no resources gets an empty list, because Convert.ToString of
                // DBNull yields an empty string.
                appts.Add(getAppointmentResponse);
            }

            return appts;
        }

        /// <summary>
        /// Returns one schedule per resource per day in the range. An empty or null resource list
        /// means all resources.
        /// </summary>
        public List<SchedulingApptResourceSchedule> GetByRange(string practiceMembershipUserName, string user, 
            DateTime StartDate,
            DateTime EndDate,
            List<Int32> ApptResourceIds,
            List<Int32> FacilityIds)
        {
            // Check resourceIds exist
            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                // The resource ids are checked first, and then the facility ids. The first list
                // that holds an unknown id decides the message.
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(ApptResourceIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "Appointment Resource Ids provided do not exist: [" + String.Join(", ", idsNotExist) + "].");
                }
            }

            // Facility ids are validated here but go only to the schedule query. They do not
            // narrow the resource list that LoadSchedule walks.
            if (FacilityIds != null && FacilityIds.Count > 0)
            {
                List<int> idsNotExist = Client.ServiceFacilities.GetNonExistIds(FacilityIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "Location Ids provided do not exist: [" + String.Join(", ", idsNotExist) + "].");
                }
            }

            // Get IDs and Names to return
            DataSet dataSetApptResources = null;
            // With no resource filter, every resource id is loaded. LoadSchedule then covers all
            // of them, while the schedule query gets the original null or empty list.
            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                // LoadSchedule reads ResourceName, ApptResourceId and ApptBackground from the
                // first table of this set, so the rows must carry those columns.
                dataSetApptResources = Client.ApptResources.GetByIds(ApptResourceIds);
            }
            else
            {
                // With no filter, two calls load every resource. If even that yields no rows,
                // LoadSchedule throws InvalidConfiguration rather than returning an empty list.
                List<Int32> allAppts = Client.ApptResources.GetAllIds();
                dataSetApptResources = Client.ApptResources.GetByIds(allAppts);
            }
            // Call DAL (this receives list of allowed Ids)
            DataSet dataSetSchedule = Client.Schedule.GetByRange(StartDate, EndDate, ApptResourceIds, FacilityIds);
            // Insert appointments into scheduling object
            return LoadSchedule(dataSetApptResources, StartDate, EndDate, dataSetSchedule);
        }

        /// <summary>
        /// Lists appointment types offered at a location, optionally filtered by type and resource.
        /// The location is required and must exist.
        /// </summary>
        public List<SchedulingAppointmentTypesResponse> GetAppointmentTypes(string practiceMembershipUserName, string user, 
            int LocationId,
            List<Int32> Types,
            List<Int32> ApptResourceIds)
        {
            // Validate Location
            if (LocationId <= 0)
            {
                // A non-positive id fails here, before the existence lookup, so it never reaches
                // the database.
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("InvalidId", string.Format("Location Id {0} does not exist", LocationId));
            }

            // Validate Types
            if (Types != null && Types.Count > 0)
            {
                // Only types 0, 1 and 2 are accepted. For example, [1, 5] rejects 5.
                List<int> invalidTypes = Types.Where(x => x < 0 || x > 2).ToList();
                if (invalidTypes.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "The list of Appointment Type [" + string.Join(", ", invalidTypes) + "] do not exist");
                }
            }

            // Validate ApptResources
            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(ApptResourceIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "Appointment Resource Ids provided do not exist: [" + String.Join(", ", idsNotExist) + "].");
                }
            }

            // Query the appointments types
            string strSql = @"
                         SELECT DISTINCT
	                        EventType.EventTypeId AS Id,
                            EventType.AppointmentCategoryId as CategoryId,
                            EventType.Code,
                            EventType.Name,
                            EventType.ApptType AS Type,
                            EventType.DefaultDuration AS Duration,
                            EventType.Disabled
                        FROM EventType
                        INNER JOIN EventTypeServiceFacilities ON EventType.EventTypeId = EventTypeServiceFacilities.EventTypeId
                        INNER JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        WHERE 1=1
                          AND EventTypeServiceFacilities.ServiceFacilityId = ?LocationId";

            // The type values were already limited to 0, 1 and 2 above, so only those integers can
            // reach this IN list.
            if (Types != null && Types.Count > 0)
            {
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND EventType.ApptType IN (" + String.Join(",", Types) + ") ");
            }

            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                // Both filters insert themselves right after the marker. With both set, the WHERE
                // reads: resource condition, type condition, then the bound location condition.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND EventTypeResources.ApptResourceId IN (" + String.Join(",", ApptResourceIds) + ") ");
            }

            // DISTINCT removes the repeats created by the INNER JOIN on EventTypeResources, one
            // per linked resource, so each type appears once before ordering by name.
            strSql = strSql + " ORDER BY EventType.Name";

            // Only the location is bound as a parameter. The type and resource ids are already
            // written into the SQL text.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?LocationId", LocationId },
            };

            // Both joins are INNER, so a type with no resource link, or no link to this location,
            // is missing from the result.
            DataTable dtAppts = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentTypesResponse> appts = new List<SchedulingAppointmentTypesResponse>();
            foreach (DataRow dRow in dtAppts.Rows)
            {
                SchedulingAppointmentTypesResponse getAppointmentTypesResponse = new SchedulingAppointmentTypesResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    CategoryId = Convert.ToInt32(dRow["CategoryId"]),
                    Code = Convert.ToString(dRow["Code"]),
                    Name = Convert.ToString(dRow["Name"]),
                    Type = Convert.ToInt32(dRow["Type"]),
                    Duration = Convert.ToInt32(dRow["Duration"]),
                    Disabled = Convert.ToBoolean(dRow["Disabled"])
                };
                appts.Add(getAppointmentTypesResponse);
            }

            return appts;
        }

        /// <summary>
        /// Lists the providers whose resource is linked to the appointment type. Disabled providers
        /// and disabled resources are returned with their flags set, not filtered out.
        /// </summary>
        public List<SchedulingAppointmentTypeProvidersResponse> GetAppointmentTypeProviders(string practiceMembershipUserName, string user, 
            int AppointmentTypeId)
        {
            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                // A non-positive id is rejected first. Then the type must exist, so an empty
                // result from the query means only that no provider resource is linked to the
                // type.
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }

            // Query the providers
            string strSql = @"
                        SELECT
	                        Providers.ProviderId AS Id,
                            Providers.Provider AS Name,
                            EventTypeResources.ApptResourceId AS AppointmentResourceId,
                            Providers.Disabled,
                            ApptResources.Disabled AS AppointmentResourceDisabled,
                            IFNULL(ProviderPhotos.StorageId, '0') AS StorageId
                        FROM EventType
                        INNER JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        INNER JOIN Providers ON Providers.ApptResourceId = EventTypeResources.ApptResourceId
                        INNER JOIN ApptResources ON Providers.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                        WHERE EventType.EventTypeId = ?AppointmentTypeId
                        ORDER BY Providers.Provider";

            // The id is bound as ?AppointmentTypeId, the name used in the WHERE clause.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?AppointmentTypeId", AppointmentTypeId },
            };

            // Rows come sorted by provider name. StorageId is the string '0' when there is no
            // photo, and Convert.ToInt32 turns it into 0, which GetPresignedUrl maps to an empty
            // URL.
            DataTable dtProviders = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentTypeProvidersResponse> providers = new List<SchedulingAppointmentTypeProvidersResponse>();
            foreach (DataRow dRow in dtProviders.Rows)
            {
                SchedulingAppointmentTypeProvidersResponse getProvidersResponse = new SchedulingAppointmentTypeProvidersResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    Name = Convert.ToString(dRow["Name"]),
                    AppointmentResourceId = Convert.ToInt32(dRow["AppointmentResourceId"]),
                    Disabled = Convert.ToBoolean(dRow["Disabled"]),
                    AppointmentResourceDisabled = Convert.ToBoolean(dRow["AppointmentResourceDisabled"]),
                    PhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["StorageId"]))
                };
                providers.Add(getProvidersResponse);
            }

            return providers;
        }

        /// <summary>
        /// Lists the resources linked to an appointment type. Resources that belong to a disabled
        /// provider are dropped, while resources with no provider are kept.
        /// </summary>
        public List<SchedulingAppointmentTypeResourcesResponse> GetAppointmentTypeResources(string practiceMembershipUserName, string user, 
            int AppointmentTypeId,
            List<Int32> Types)
        {
            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                // The type id checks match GetAppointmentTypeProviders. The resource type list is
                // validated after them.
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }

            // Validate Types
            if (Types != null && Types.Count > 0)
            {
                // Resource types must be 0, 1 or 2, which matches the person, room and equipment
                // grouping used elsewhere.
                List<int> invalidTypes = Types.Where(x => x < 0 || x > 2).ToList();
                if (invalidTypes.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "The list of Resource Type [" + string.Join(", ", invalidTypes) + "] do not exist");
                }
            }

            // Query the resources
            string strSql = @"
                         SELECT
	                        ApptResources.ApptResourceId AS Id,
                            ApptResources.ResourceType AS Type,
                            ApptResources.ResourceName AS Name,
                            EventTypeResources.Required,
                            ApptResources.Disabled,
                            IFNULL(ProviderPhotos.StorageId, '0') AS StorageId
                        FROM EventType
                        INNER JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        INNER JOIN ApptResources ON EventTypeResources.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN Providers ON Providers.ApptResourceId = EventTypeResources.ApptResourceId
                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                        WHERE 1=1
                          AND EventType.EventTypeId = ?EventTypeId
                          AND IFNULL(Providers.Disabled, 0) = 0";

            // Only ResourceType values from the validated list are kept. A null or empty list adds
            // no condition and keeps every resource type.
            if (Types != null && Types.Count > 0)
            {
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ApptResources.ResourceType IN (" + String.Join(",", Types) + ") ");
            }

            // ORDER BY is appended after the last AND, so the condition on disabled providers
            // stays the final WHERE term.
            strSql = strSql + " ORDER BY ApptResources.ResourceName";

            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?EventTypeId", AppointmentTypeId },
            };

            // StorageId comes from the provider photo, so a resource without a provider row gets
            // StorageId '0' and an empty DownloadPhotoUrl.
            DataTable dtResources = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentTypeResourcesResponse> resources = new List<SchedulingAppointmentTypeResourcesResponse>();
            foreach (DataRow dRow in dtResources.Rows)
            {
                SchedulingAppointmentTypeResourcesResponse getAppointmentTypeResourcesResponse = new SchedulingAppointmentTypeResourcesResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    Name = Convert.ToString(dRow["Name"]),
                    Type = Convert.ToInt32(dRow["Type"]),
                    Required = Convert.ToBoolean(dRow["Required"]),
                    Disabled = Convert.ToBoolean(dRow["Disabled"]),
                    DownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["StorageId"]))
                };
                resources.Add(getAppointmentTypeResourcesResponse);
            }

            return resources;
        }

        /// <summary>
        /// Returns all locations, disabled ones included, ordered by code and then name.
        /// </summary>
        public List<SchedulingLocationsResponse> GetLocations(string practiceMembershipUserName, string user)
        {
            // The query has no WHERE clause, so disabled locations come back with Disabled set.
            // Any filtering is left to the caller.
            string strSql = @"SELECT
	                        ServiceFacilityId AS Id,
                            LocationCode AS Code,
                            Name,
                            Disabled
                        FROM ServiceFacilities
                        ORDER BY LocationCode, Name;";

            DataTable dtLocations = Client.GetDataTable(strSql);
            List<SchedulingLocationsResponse> locations = new List<SchedulingLocationsResponse>();
            foreach (DataRow dRow in dtLocations.Rows)
            {
                SchedulingLocationsResponse getLocationsResponse = new SchedulingLocationsResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    Code = Convert.ToString(dRow["Code"]),
                    Name = Convert.ToString(dRow["Name"]),
                    Disabled = Convert.ToBoolean(dRow["Disabled"]),
                };
                locations.Add(getLocationsResponse);
            }

            return locations;
        }

        /// <summary>
        /// For each resource group (people, rooms, equipment) that the caller left empty, tries to
        /// assign one allowed resource. It mutates the passed lists. A group that had no
        /// candidates, or was already filled, keeps its flag true.
        /// </summary>
        private void setOptionalAppointmentResources(
            int ApptId,
            int LocationId,
            int ApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int Duration,
            List<int> listAssignedPeople,
            List<int> listAssignedRoom,
            List<int> listAssignedEquipment,
            out bool bOptionalPeopleToBooked,
            out bool bOptionalRoomsToBooked,
            out bool bOptionalEquipmentToBooked)
        {
            // True means either nothing had to be chosen or a free resource was found. Only a
            // failed attempt to pick sets a flag to false.
            bOptionalPeopleToBooked = true;
            bOptionalRoomsToBooked = true;
            bOptionalEquipmentToBooked = true;
            // Get available resources
            List<int> listAllowedPeople = Client.EventTypeResources.GetByEventTypeIdAndTypeId(ApptTypeId, (int)ApptResourceType.Person);
            // Each allowed list holds the event type's linked resources of one kind. All three are
            // fetched even when the caller already filled every group.
            List<int> listAllowedRooms = Client.EventTypeResources.GetByEventTypeIdAndTypeId(ApptTypeId, (int)ApptResourceType.Room);
            List<int> listAllowedEquiptments = Client.EventTypeResources.GetByEventTypeIdAndTypeId(ApptTypeId, (int)ApptResourceType.Equipment);
            // If there are no people for row 0 calculate one person that can be schedule
            if (listAssignedPeople.Count == 0 && listAllowedPeople.Count > 0)
            {
                // The overload that takes list arguments moves one free id from the allowed list
                // into the assigned list and returns whether it found one.
                bOptionalPeopleToBooked = setOptionalAppointmentResources(ApptId, LocationId, ApptTypeId, dtDay, dtTime, Duration, listAllowedPeople, listAssignedPeople);
            }
            // If there are no people for row 1 calculate one room that can be schedule
            if (listAssignedRoom.Count == 0 && listAllowedRooms.Count > 0)
            {
                // Rooms use the same search. A false result here later becomes the "Rooms" entry
                // built by getOptionalAppointmentResourcesConflicts.
                bOptionalRoomsToBooked = setOptionalAppointmentResources(ApptId, LocationId, ApptTypeId, dtDay, dtTime, Duration, listAllowedRooms, listAssignedRoom);
            }
            // If there are no people for row 2 calculate one equiptment that can be schedule
            if (listAssignedEquipment.Count == 0 && listAllowedEquiptments.Count > 0)
            {
                // Equipment follows the same pattern. A false result becomes the "Equipment"
                // entry, so the caller's conflict list grows by one.
                bOptionalEquipmentToBooked = setOptionalAppointmentResources(ApptId, LocationId, ApptTypeId, dtDay, dtTime, Duration, listAllowedEquiptments, listAssignedEquipment);
            }

        }
        /// <summary>
        /// Moves the first allowed resource that has no conflict and belongs to the facility from
        /// listViewAllowed into listViewAssigned. Returns false if none qualifies.
        /// </summary>
        private bool setOptionalAppointmentResources(
            int ApptId,
            int nServiceFacilityId,
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            List<int> listViewAllowed,
            List<int> listViewAssigned)
        {

            // Resources outside the facility are skipped even when they are free.
            List<int> idsNotInServiceFacility = Client.ApptResources.GetIdsNotInServiceFacility(nServiceFacilityId);
            // Loop thru that group: room/person/equipment
            for (int i = 0; i < listViewAllowed.Count; i++)
            {
                // Candidates are tried in list order, with one conflict check per resource.
                Int32 nApptResourceId = listViewAllowed[i];
                // GetConflicts takes a list of ids, so the single candidate is wrapped in a
                // one-element list.
                List<Int32> nApptResourceIds = new List<Int32>() { nApptResourceId };
                bool bConflict = false;
                List<Conflict> conflicts = new List<Conflict>();
                // Check again the availability
                try
                {
                    // ApptId is forwarded as given. The insert passes 0 and the update passes the
                    // appointment's own id.
                    bConflict = Client.ScheduleManagement.GetConflicts(
                    ApptId,
                    0,
                    nApptResourceIds,
                    nServiceFacilityId,
                    nApptTypeId,
                    dtDay,
                    dtTime,
                    nDuration,
                    ref conflicts);
                }
                catch
                {
                    // Any failure in the conflict check ends the search with false, and the
                    // remaining candidates are not tried.
                    return false;
                }

                // The facility test uses the exclusion list loaded once before the loop. A free
                // resource outside the facility is skipped, and the next candidate is tried.
                if (!bConflict && !idsNotInServiceFacility.Contains(nApptResourceId))
                {
                    // The first free candidate wins, so the order of listViewAllowed decides which
                    // resource gets booked.
                    listViewAllowed.Remove(nApptResourceId);
                    listViewAssigned.Add(nApptResourceId);
                    return true;
                }
            }
            // This is reached when every candidate had a conflict or lay outside the facility, so
            // the assigned list is left unchanged.
            return false;
        }

        /// <summary>
        /// Turns failed optional picks into non-severe conflicts. Only the room and equipment flags
        /// produce entries, so a person flag of false adds nothing here.
        /// </summary>
        private List<Conflict> getOptionalAppointmentResourcesConflicts(
            bool bOptionalPeopleToBooked,
            bool bOptionalRoomsToBooked,
            bool bOptionalEquipmentToBooked)
        {
            List<Conflict> list = new List<Conflict>();
            // Each entry is marked non-severe, but the insert and update methods test the list
            // count, not Severe. Any entry therefore still blocks the save unless
            // OverrideSchedulingConflicts is true.
            if (!bOptionalRoomsToBooked)
            {
                Conflict conflict = new Conflict();
                conflict.Header = "Rooms";
                conflict.Severe = false;
                conflict.Text = "All Allowed Rooms are already booked";
                list.Add(conflict);
            }
            if (!bOptionalEquipmentToBooked)
            {
                Conflict conflict = new Conflict();
                conflict.Header = "Equipment";
                conflict.Severe = false;
                conflict.Text = "All Allowed Equipment is already booked";
                list.Add(conflict);
            }
            return list;
        }
        /// <summary>
        /// Runs the conflict check separately for each non-empty group and concatenates the results
        /// as people, rooms, then equipment. An empty group is skipped and counts as having no
        /// conflicts.
        /// </summary>
        private List<Conflict> processAppointmentResourcesConflicts(
            int ApptId,
            int nServiceFacilityId,
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            List<int> nApptResourcePeopleIds,
            List<int> nApptResourceRoomIds,
            List<int> nApptResourceEquipmentIds,
            ref bool bAreThereConflicts
            )
        {
            // The ref flag is reset on entry, so a true value from an earlier call never carries
            // over.
            bAreThereConflicts = false;
            List<Conflict> fullconflicts = new List<Conflict>();
            List<Conflict> peopleConflicts = new List<Conflict>();
            List<Conflict> roomConflicts = new List<Conflict>();
            List<Conflict> equipmentConflicts = new List<Conflict>();
            Boolean boolPeopleConflicts = false;
            Boolean boolRoomConflicts = false;
            Boolean boolEquipmentConflicts = false;
            // Each group is checked in one call with all of its ids together. The results go into
            // separate lists, so the combined order is fixed as people, rooms, equipment.
            if (nApptResourcePeopleIds.Count > 0)
            {
                boolPeopleConflicts = Client.ScheduleManagement.GetConflicts(
                    ApptId,
                    0,
                    nApptResourcePeopleIds,
                    nServiceFacilityId,
                    nApptTypeId,
                    dtDay,
                    dtTime,
                    nDuration,
                    ref peopleConflicts);
            }
            if (nApptResourceRoomIds.Count > 0)
            {
                boolRoomConflicts = Client.ScheduleManagement.GetConflicts(
                    ApptId,
                    0,
                    nApptResourceRoomIds,
                    nServiceFacilityId,
                    nApptTypeId,
                    dtDay,
                    dtTime,
                    nDuration,
                    ref roomConflicts);
            }
            if (nApptResourceEquipmentIds.Count > 0)
            {
                boolEquipmentConflicts = Client.ScheduleManagement.GetConflicts(
                    ApptId,
                    0,
                    nApptResourceEquipmentIds,
                    nServiceFacilityId,
                    nApptTypeId,
                    dtDay,
                    dtTime,
                    nDuration,
                    ref equipmentConflicts);
            }


            // Callers test this combined list's count. The ref flag below is set from the three
            // booleans the checks returned.
            fullconflicts.AddRange(peopleConflicts);
            fullconflicts.AddRange(roomConflicts);
            fullconflicts.AddRange(equipmentConflicts);

            // Any group whose check reported a conflict sets the flag.
            if (boolPeopleConflicts || boolRoomConflicts || boolEquipmentConflicts)
            {
                bAreThereConflicts = true;
            }

            return fullconflicts;
        }

        /// <summary>
        /// Validates every id, auto-fills optional resources, checks conflicts, then inserts.
        /// Conflicts block the insert unless OverrideSchedulingConflicts is true. The method
        /// returns the id produced by Insert.
        /// </summary>
        public int InsertPatientAppointment(string practiceMembershipUserName, string user, 
            int PatientId,
            DateTime AppointmentDate,
            int Duration,
            bool Approved,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            int PatientTreatmentPlanId,
            DateTime ConfirmedDate,
            int ReasonId,
            Int32 LocationId,
            Int32 ConfirmedUserId,
            String ComputerName,
            String ComputerUserName,
            int ProviderId,
            int CoordinatorId,
            bool SettingProcAppt,
            int OldCoordinatorId,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds,
            List<int> ProcedureCategoryIds,
            int FormPatientTreatmentPlanId,
            int NextAppointmentId,
            bool IsEventTypeTelehealth,
            bool OverrideSchedulingConflicts)
        {
            // Validate PatientId
            if (PatientId <= 0)
            {
                // Validation runs in a fixed order and stops at the first failure. A request with
                // several bad ids reports only the earliest one.
                throw new BadRequestException("InvalidId", "Patient Id must be bigger than 0");
            }
            if (!Client.Patients.Exists(PatientId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Id {0} does not exist", PatientId));
            }

            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("NotExists", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }
            // The type must also count as a patient appointment. Office types fail here and are
            // accepted only by the office appointment methods.
            if (!Client.EventType.IsPatientAppointment(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id is not a Patient Appointment");
            }

            // Validate ReasonId
            if (ReasonId > 0 && !Client.ReasonApptConfirms.Exists(ReasonId))
            {
                // Only a positive ReasonId is looked up. Zero or a negative value means no reason
                // and passes.
                throw new BadRequestException("NotExists", string.Format("Reason Appt Confirm Id {0} does not exist", ReasonId));
            }

            // Validate Location
            if (LocationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", LocationId));
            }

            // The type must be offered at the location. This is a link lookup, separate from the
            // location existence check above.
            if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
            {
                throw new BadRequestException("NotAllowed", "Location is not allowed for the Appointment Type");
            }

            // Validate Confirmed By
            if (ConfirmedUserId > 0 && !Client.Users.Exists(ConfirmedUserId))
            {
                // ConfirmedUserId follows the same rule as ReasonId: zero or below means none.
                throw new BadRequestException("NotExists", string.Format("Confirmed User Id {0} does not exist", ConfirmedUserId));
            }

            // Validate Provider
            if (ProviderId <= 0)
            {
                // Unlike the coordinator, a provider is mandatory, because its appointment
                // resource is added to the people list further down.
                throw new BadRequestException("InvalidId", "Provider Id must be bigger than 0");
            }
            if (!Client.Providers.Exists(ProviderId))
            {
                throw new BadRequestException("NotExists", string.Format("Provider Id {0} does not exist", ProviderId));
            }

            // Validate Coordinator
            if (CoordinatorId > 0 && !Client.Coordinators.Exists(CoordinatorId))
            {
                // A CoordinatorId of 0 or below skips the check and is passed on unchanged.
                throw new BadRequestException("NotExists", string.Format("Coordinator Id {0} does not exist", CoordinatorId));
            }

            // First validate if AssignedPersonIds, AssignedRoomIds and AssignedEquipmentIds exists and is available for schedule
            if (AssignedPersonIds != null && AssignedPersonIds.Count > 0)
            {
                // People ids are checked only for existence, with no location test.
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedPersonIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Person Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }
            // Rooms and equipment must belong to the location. People are only checked for
            // existence, not for location.
            List<int> idsNotInServiceFacility = Client.ApptResources.GetIdsNotInServiceFacility(LocationId);
            // The exclusion list is loaded once and reused for both rooms and equipment, even when
            // neither list was sent.
            if (AssignedRoomIds != null && AssignedRoomIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedRoomIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Room Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                // Every offending room is collected before throwing, so the message lists all of
                // them, for example "[4, 9]", rather than the first only.
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int roomId in AssignedRoomIds)
                {
                    if (idsNotInServiceFacility.Contains(roomId))
                    {
                        idsNotAllowedForLocation.Add(roomId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Room Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }
            if (AssignedEquipmentIds != null && AssignedEquipmentIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedEquipmentIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Equipment Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                // Equipment goes through the same two steps as rooms: first existence, then the
                // location exclusion list.
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int equipmentId in AssignedEquipmentIds)
                {
                    if (idsNotInServiceFacility.Contains(equipmentId))
                    {
                        idsNotAllowedForLocation.Add(equipmentId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Equipment Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }

            // Procedure categories are optional. A null or empty list skips the check.
            if (ProcedureCategoryIds != null && ProcedureCategoryIds.Count > 0)
            {
                List<int> idsNotExist = Client.ProcedureCategories.GetNonExistIds(ProcedureCategoryIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Procedure Category Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }

            // These start true, but the out arguments of setOptionalAppointmentResources overwrite
            // all three before they are read.
            bool getOptionalPeopleBoolean = true,
                getOptionalRoomBoolean = true,
                getOptionalEquipmentBoolean = true;

            // add provider id to people id list if it is not there
            Int32 nApptResourceIdFromProviderId = Client.Providers.GetApptResourceIdById(Convert.ToInt32(ProviderId));
            // The provider's own resource is always part of the people list. The caller's list is
            // modified in place, so a null list fails here even though the checks above allowed
            // null.
            if (!AssignedPersonIds.Contains(nApptResourceIdFromProviderId))
            {
                // The provider's resource is added at the end, so it is stored after any people
                // the caller sent.
                AssignedPersonIds.Add(nApptResourceIdFromProviderId);
            }
            // If there are no optional people, rooms or equipment, sees if it needs to give one
            setOptionalAppointmentResources(0, LocationId, AppointmentTypeId, AppointmentDate.Date, AppointmentDate, Duration, AssignedPersonIds, AssignedRoomIds, AssignedEquipmentIds,
                out getOptionalPeopleBoolean,
                out getOptionalRoomBoolean,
                out getOptionalEquipmentBoolean);
            // Display Conflicts that might have appear for optional resources
            List<Conflict> conflicts = getOptionalAppointmentResourcesConflicts(getOptionalPeopleBoolean, getOptionalRoomBoolean, getOptionalEquipmentBoolean);

            // Validate optional and mandatory resources
            var isEventTypeTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            // The combined list is both the compatibility input below and the resource set that
            // gets stored with the appointment.
            List<int> listAllAssigned = new List<int>();
            // People come first, then rooms, then equipment. Any optional picks made above are
            // already inside these lists.
            listAllAssigned.AddRange(AssignedPersonIds);
            listAllAssigned.AddRange(AssignedRoomIds);
            listAllAssigned.AddRange(AssignedEquipmentIds);

            // The type must come back in the list allowed for the whole assigned set. If it is
            // missing, at least one resource does not support it.
            if (Client.EventType.GetForComboBoxByApptResourceId(listAllAssigned, (int)ApptResourceType.Person, (int)ApptResourceType.Room, false, -1, isEventTypeTelehealthEnabled).Tables[0].Select(string.Format("Id={0}", AppointmentTypeId)).Length == 0)
            {
                // All the resources needs to support appt type id
                throw new BadRequestException("NotAllowed", "The Appointment Type is not allowed for all the Appointment Resources");
            }

            // The conflict check runs after the optional picks, so the picked resources are
            // checked again, together with the caller's own.
            bool bExtraConflicts = false;
            // ApptId 0 marks a new appointment, so no existing booking is excluded from the
            // conflict search.
            List<Conflict> extraconflicts = processAppointmentResourcesConflicts(
                0,
                LocationId,
                AppointmentTypeId,
                AppointmentDate.Date,
                AppointmentDate,
                Duration,
                AssignedPersonIds,
                AssignedRoomIds,
                AssignedEquipmentIds,
                ref bExtraConflicts);

            // Conflicts from explicit resources come first, followed by conflicts from failed
            // optional picks.
            if (!OverrideSchedulingConflicts && (extraconflicts.Count > 0 || conflicts.Count > 0))
            {
                List<Conflict> newListOfConflicts = new List<Conflict>();
                newListOfConflicts.AddRange(extraconflicts);
                newListOfConflicts.AddRange(conflicts);
                // Nothing has been written at this point. The in-memory lists were extended, but
                // the exception leaves the database untouched.
                throw new ConflictRequestException("Conflicts", "Scheduling Conflicts", newListOfConflicts);
            }
            // Any failure while looking up names or inserting is rethrown as a BadRequestException
            // that carries only the message.
            try
            {
                // The creation stamp comes from the server clock, not the local machine's clock.
                DateTime dtCreatedOn = Client.JaltaLioClock.GetServerDateTime();
                // The provider's user id and the provider, location and type names are looked up
                // here. The names are stored as text with the appointment, next to the ids.
                Int32 UserId = Client.Providers.GetUserIdById(ProviderId);
                String ProviderName = Client.Providers.GetNameById(ProviderId);
                String LocationName = Client.ServiceFacilities.GetNameById(LocationId);
                String AppointmentTypeName = Client.EventType.GetNameById(AppointmentTypeId);

                // The external appointment id is an empty string. The combined resource list, the
                // practice telehealth setting and the request's telehealth flag go in together.
                Int32 nApptResult = Client.PatientAppointments.Insert(
                        PatientId,
                        "", //external Appt ID
                        AppointmentDate,
                        Duration,
                        ProviderName,
                        AppointmentTypeName,
                        Approved,
                        CreateSystem,
                        Comments,
                        LocationName,
                        AppointmentTypeId,
                        PatientTreatmentPlanId,
                        ConfirmedDate,
                        ReasonId,
                        LocationId,
                        ConfirmedUserId,
                        ComputerName,
                        ComputerUserName,
                        ProviderId,
                        dtCreatedOn,
                        CoordinatorId,
                        SettingProcAppt,
                        OldCoordinatorId,
                        listAllAssigned,
                        ProcedureCategoryIds,
                        FormPatientTreatmentPlanId,
                        NextAppointmentId,
                        isEventTypeTelehealthEnabled,
                        IsEventTypeTelehealth,
                        UserId);

                return nApptResult;
            }
            catch (Exception e)
            {
                // Only the message survives. The original exception type and stack trace are not
                // carried into the BadRequestException.
                throw new BadRequestException("Exception", e.Message);
            }
        }

        /// <summary>
        /// Same flow as the insert. The appointment's own id is passed to the conflict checks so
        /// the booking being edited does not conflict with itself.
        /// </summary>
        public void UpdatePatientAppointment(string practiceMembershipUserName, string user, 
            int ApptId,
            int PatientId,
            DateTime AppointmentDate,
            int Duration,
            bool Approved,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            int PatientTreatmentPlanId,
            DateTime ConfirmedDate,
            int ReasonId,
            Int32 LocationId,
            Int32 ConfirmedUserId,
            String ComputerName,
            String ComputerUserName,
            int ProviderId,
            int CoordinatorId,
            bool SettingProcAppt,
            int OldCoordinatorId,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds,
            List<int> ProcedureCategoryIds,
            int FormPatientTreatmentPlanId,
            int NextAppointmentId,
            bool IsEventTypeTelehealth,
            bool OverrideSchedulingConflicts)
        {
            // Validate PatientId
            if (PatientId <= 0)
            {
                // The checks mirror InsertPatientAppointment, with an extra existence test for the
                // appointment being edited.
                throw new BadRequestException("InvalidId", "Patient Id must be bigger than 0");
            }
            if (!Client.Patients.Exists(PatientId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Id {0} does not exist", PatientId));
            }

            // Validate ApptId
            if (ApptId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
            }
            // Only existence is checked. The stored patient is not compared with PatientId, which
            // goes to Update as given.
            if (!Client.PatientAppointments.Exists(ApptId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", ApptId));
            }

            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("NotExists", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }
            if (!Client.EventType.IsPatientAppointment(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id is not a Patient Appointment");
            }

            // Validate ReasonId
            if (ReasonId > 0 && !Client.ReasonApptConfirms.Exists(ReasonId))
            {
                throw new BadRequestException("NotExists", string.Format("Reason Appt Confirm Id {0} does not exist", ReasonId));
            }

            // Validate Location
            if (LocationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", LocationId));
            }

            if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
            {
                throw new BadRequestException("NotAllowed", "Location is not allowed for the Appointment Type");
            }

            // Validate Confirmed By
            if (ConfirmedUserId > 0 && !Client.Users.Exists(ConfirmedUserId))
            {
                throw new BadRequestException("NotExists", string.Format("Confirmed User Id {0} does not exist", ConfirmedUserId));
            }

            // Validate Provider
            if (ProviderId <= 0)
            {
                throw new BadRequestException("InvalidId", "Provider Id must be bigger than 0");
            }
            if (!Client.Providers.Exists(ProviderId))
            {
                throw new BadRequestException("NotExists", string.Format("Provider Id {0} does not exist", ProviderId));
            }

            // Validate Coordinator
            if (CoordinatorId > 0 && !Client.Coordinators.Exists(CoordinatorId))
            {
                throw new BadRequestException("NotExists", string.Format("Coordinator Id {0} does not exist", CoordinatorId));
            }

            // First validate if AssignedPersonIds, AssignedRoomIds and AssignedEquipmentIds exists and is available for schedule
            if (AssignedPersonIds != null && AssignedPersonIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedPersonIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Person Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }
            // This list is loaded even when no rooms or equipment were sent, as in the insert.
            List<int> idsNotInServiceFacility = Client.ApptResources.GetIdsNotInServiceFacility(LocationId);
            if (AssignedRoomIds != null && AssignedRoomIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedRoomIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Room Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int roomId in AssignedRoomIds)
                {
                    if (idsNotInServiceFacility.Contains(roomId))
                    {
                        idsNotAllowedForLocation.Add(roomId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Room Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }
            if (AssignedEquipmentIds != null && AssignedEquipmentIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedEquipmentIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Equipment Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int equipmentId in AssignedEquipmentIds)
                {
                    if (idsNotInServiceFacility.Contains(equipmentId))
                    {
                        idsNotAllowedForLocation.Add(equipmentId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Equipment Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }

            if (ProcedureCategoryIds != null && ProcedureCategoryIds.Count > 0)
            {
                List<int> idsNotExist = Client.ProcedureCategories.GetNonExistIds(ProcedureCategoryIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Procedure Category Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }

            bool getOptionalPeopleBoolean = true,
                getOptionalRoomBoolean = true,
                getOptionalEquipmentBoolean = true;

            // add provider id to people id list if it is not there
            Int32 nApptResourceIdFromProviderId = Client.Providers.GetApptResourceIdById(Convert.ToInt32(ProviderId));
            // As in the insert, the provider's resource joins the caller's people list in place,
            // at the end.
            if (!AssignedPersonIds.Contains(nApptResourceIdFromProviderId))
            {
                AssignedPersonIds.Add(nApptResourceIdFromProviderId);
            }
            // If there are no optional people, rooms or equipment, sees if it needs to give one
            setOptionalAppointmentResources(ApptId, LocationId, AppointmentTypeId, AppointmentDate.Date, AppointmentDate, Duration, AssignedPersonIds, AssignedRoomIds, AssignedEquipmentIds,
                out getOptionalPeopleBoolean,
                out getOptionalRoomBoolean,
                out getOptionalEquipmentBoolean);
            // Display Conflicts that might have appear for optional resources
            List<Conflict> conflicts = getOptionalAppointmentResourcesConflicts(getOptionalPeopleBoolean, getOptionalRoomBoolean, getOptionalEquipmentBoolean);

            // Validate optional and mandatory resources
            var isEventTypeTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            // This combined list is what Update receives as the appointment's resources, and what
            // the allowed-type check tests below.
            List<int> listAllAssigned = new List<int>();
            listAllAssigned.AddRange(AssignedPersonIds);
            listAllAssigned.AddRange(AssignedRoomIds);
            listAllAssigned.AddRange(AssignedEquipmentIds);
            if (Client.EventType.GetForComboBoxByApptResourceId(listAllAssigned, (int)ApptResourceType.Person, (int)ApptResourceType.Room, false, -1, isEventTypeTelehealthEnabled).Tables[0].Select(string.Format("Id={0}", AppointmentTypeId)).Length == 0)
            {
                // All the resources needs to support appt type id
                throw new BadRequestException("NotAllowed", "The Appointment Type is not allowed for all the Appointment Resources");
            }

            // Validate if there are extra conflicts
            bool bExtraConflicts = false;
            // The appointment's own id goes to each group check, unlike the insert, which passes
            // 0.
            List<Conflict> extraconflicts = processAppointmentResourcesConflicts(
                ApptId,
                LocationId,
                AppointmentTypeId,
                AppointmentDate.Date,
                AppointmentDate,
                Duration,
                AssignedPersonIds,
                AssignedRoomIds,
                AssignedEquipmentIds,
                ref bExtraConflicts);

            // The blocking rule is the same as in the insert: any entry, severe or not, stops the
            // update unless OverrideSchedulingConflicts is true.
            if (!OverrideSchedulingConflicts && ((extraconflicts.Count > 0 || conflicts.Count > 0)))
            {
                List<Conflict> newListOfConflicts = new List<Conflict>();
                newListOfConflicts.AddRange(extraconflicts);
                newListOfConflicts.AddRange(conflicts);
                throw new ConflictRequestException("Conflicts", "Scheduling Conflicts", newListOfConflicts);
            }
            try
            {
                // The server time of this call is passed to Update in the dtCreatedOn position.
                DateTime dtCreatedOn = Client.JaltaLioClock.GetServerDateTime();
                Int32 UserId = Client.Providers.GetUserIdById(ProviderId);
                String ProviderName = Client.Providers.GetNameById(ProviderId);
                String LocationName = Client.ServiceFacilities.GetNameById(LocationId);
                String AppointmentTypeName = Client.EventType.GetNameById(AppointmentTypeId);

                // Update takes the appointment id first, then the same resource list and
                // telehealth values as the insert.
                Client.PatientAppointments.Update(
                        ApptId,
                        AppointmentDate,
                        Duration,
                        ProviderName,
                        AppointmentTypeName,
                        Approved,
                        Comments,
                        LocationName,
                        AppointmentTypeId,
                        PatientTreatmentPlanId,
                        ConfirmedDate,
                        ReasonId,
                        PatientId,
                        LocationId,
                        ComputerName,
                        ComputerUserName,
                        ProviderId,
                        dtCreatedOn,
                        CoordinatorId,
                        SettingProcAppt,
                        OldCoordinatorId,
                        listAllAssigned,
                        ProcedureCategoryIds,
                        FormPatientTreatmentPlanId,
                        NextAppointmentId,
                        isEventTypeTelehealthEnabled,
                        IsEventTypeTelehealth,
                        UserId);
            }
            catch (Exception e)
            {
                throw new BadRequestException("Exception", e.Message);
            }
        }

        /// <summary>
        /// Looks up the telehealth flags before deleting and passes them to Delete, so that
        /// telehealth appointments can be handled there.
        /// </summary>
        public void DeletePatientAppointment(string practiceMembershipUserName, string user, 
            Int32 ApptId,
            String ComputerName,
            String ComputerUserName)
        {

            // The appointment must exist, otherwise NotExists is thrown before any flag is read.
            if (ApptId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
            }
            if (!Client.PatientAppointments.Exists(ApptId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", ApptId));
            }

            var isEventTypeTelehealthEnabled = Client.Practices.IsTelehealthEnabled();
            // Both telehealth values are read before Delete runs and are passed to it unchanged.
            var isTelehealth = Client.PatientAppointments.IsTelehealth(ApptId);
            Client.PatientAppointments.Delete(
                ApptId,
                ComputerName,
                ComputerUserName,
                isEventTypeTelehealthEnabled,
                isTelehealth);
        }

        /// <summary>
        /// Returns one appointment with its resources split by type: 0 for people, 1 for rooms, 2
        /// for equipment. An appointment that is not approved, or whose patient is deleted, gives
        /// no row and throws NotExists.
        /// </summary>
        public SchedulingAppointmentResponse GetPatientAppointmentById(string practiceMembershipUserName, string user, Int32 ApptId)
        {
            if (ApptId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
            }
            if (!Client.PatientAppointments.Exists(ApptId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", ApptId));
            }

            // One GROUP_CONCAT per resource type splits the ids. IF returns null for the other
            // types, and GROUP_CONCAT skips nulls, so a room id never lands in the people list.
            string strSql = @"
                         SELECT 
                            PatientAppointments.ApptId AS Id, 
                            PatientAppointments.PatientId,
                            Providers.ProviderId,
                            Providers.Provider AS ProviderName,
                            PatientAppointments.ServiceFacilityId AS LocationId,
                            ServiceFacilities.Name AS LocationName,
                            PatientAppointments.EventTypeId AS AppointmentTypeId,
                            PatientAppointments.ApptDate AS AppointmentDateTime, 
                            PatientAppointments.ApptDuration AS Duration,
                            CASE
                                WHEN PatientAppointments.DeletedUserID > 0 THEN 'Deleted'
                                WHEN PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 1 THEN 'CancelledNoShow'
                                WHEN PatientAppointments.Cancelled = 1 AND LOWER(IFNULL(ReasonApptCancel.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
                                WHEN PatientAppointments.Cancelled = 1 THEN 'Cancelled'
                                WHEN PatientAppointments.CheckedOut = 1 THEN 'CheckedOut'
                                WHEN PatientAppointments.CheckedIn = 1 THEN 'CheckedIn'
                                WHEN YEAR(PatientAppointments.Confirmed) > 2000 THEN 'Confirmed'
                                ELSE ''
                            END AS PatApptStatus, 
                            PatientAppointments.Reason,
                            IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 0, PatientApptResources.apptresourceid, null) ORDER BY PatientApptResources.apptresourceid), '') AS PeopleApptResourcesIds,
                            IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 1, PatientApptResources.apptresourceid, null) ORDER BY PatientApptResources.apptresourceid), '') AS RoomApptResourcesIds,
                            IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 2, PatientApptResources.apptresourceid, null) ORDER BY PatientApptResources.apptresourceid), '') AS EquipmentApptResourcesIds,
                            PatientAppointments.Comments
                         FROM PatientAppointments
						 LEFT JOIN Patients ON Patients.PatientId=PatientAppointments.PatientID 
						 LEFT JOIN PatientApptResources ON PatientApptResources.PatientApptId = PatientAppointments.ApptId
						 LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
						 LEFT JOIN Providers on patientappointments.Provider = Providers.provider
                         LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                         LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                         LEFT JOIN ApptResources ON PatientApptResources.apptresourceid = ApptResources.apptresourceid
						 WHERE 1=1
							AND PatientAppointments.Approved = 1 
							AND Patients.DeletedUserId = 0
						AND PatientAppointments.ApptId = ?ApptId
						 GROUP BY PatientAppointments.ApptId";

            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?ApptId", ApptId },
            };

            // GetDataRow's result is tested for null below. A missing row leads to the NotExists
            // exception rather than an empty response.
            DataRow drAppt = Client.GetDataRow(strSql, Params);

            if (drAppt != null)
            {
                // Each id string is parsed with int.Parse, so "2,7" gives [2, 7]. IFNULL turns a
                // type with no resources into an empty string, which maps to an empty list.
                SchedulingAppointmentResponse getAppointmentResponse = new SchedulingAppointmentResponse
                {
                    Id = Convert.ToInt32(drAppt["Id"]),
                    PatientId = Convert.ToInt32(drAppt["PatientId"]),
                    ProviderId = Convert.ToInt32(drAppt["ProviderId"]),
                    ProviderName = Convert.ToString(drAppt["ProviderName"]),
                    LocationId = Convert.ToInt32(drAppt["LocationId"]),
                    LocationName = Convert.ToString(drAppt["LocationName"]),
                    AppointmentTypeId = Convert.ToInt32(drAppt["AppointmentTypeId"]),
                    AppointmentDateTime = Convert.ToDateTime(drAppt["AppointmentDateTime"]),
                    Duration = Convert.ToInt32(drAppt["Duration"]),
                    Status = Convert.ToString(drAppt["PatApptStatus"]),
                    Reason = Convert.ToString(drAppt["Reason"]),
                    PeopleApptResourceIds = Convert.ToString(drAppt["PeopleApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["PeopleApptResourcesIds"]).Split(',').Select(int.Parse).ToList():new List<Int32>(),
                    RoomApptResourceIds = Convert.ToString(drAppt["RoomApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["RoomApptResourcesIds"]).Split(',').Select(int.Parse).ToList():new List<Int32>(),
                    EquiptmentApptResourceIds = Convert.ToString(drAppt["EquipmentApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["EquipmentApptResourcesIds"]).Split(',').Select(int.Parse).ToList():new List<Int32>(),
                    Comments = Convert.ToString(drAppt["Comments"])
                };
                return getAppointmentResponse;
            }
            else
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not return results", ApptId));
            }
        }

        /// <summary>
        /// Lists enabled categories whose names contain the substring and that have at least one
        /// enabled event type at the location. The type and resource filters are inserted into the
        /// subquery's "WHERE 1=1".
        /// </summary>
        public List<SchedulingAppointmentCategoriesResponse> GetAppointmentCategories(string practiceMembershipUserName, string user, 
            string substring,
            Int32? type,
            int locationId,
            List<Int32> apptResourceIds)
        {
            // Validate locationId
            if (locationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be greater than 0.");
            }
            if (!Client.ServiceFacilities.ExistsById(locationId))
            {
                throw new BadRequestException("InvalidId", string.Format("Location Id {0} does not exist.", locationId));
            }

            // Validate type
            if (type != null && (type < 0 || type > 2))
            {
                // A null type means any type. When given, only 0, 1 and 2 are accepted.
                throw new BadRequestException("InvalidId", string.Format("Appointment Type {0} does not exist.", type));
            }

            // Validate ApptResources
            if (apptResourceIds != null && apptResourceIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(apptResourceIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "Appointment Resource Ids provided do not exist: [" + String.Join(", ", idsNotExist) + "].");
                }
            }

            // The outer query has no "WHERE 1=1" of its own, so both Replace calls below edit the
            // subquery.
            string strSql = @"
                        SELECT
                            AppointmentCategories.Id,
                            AppointmentCategories.Name,
                            AppointmentCategories.Disabled
                        FROM AppointmentCategories
                        WHERE
                            AppointmentCategories.Disabled = 0 AND
                            AppointmentCategories.Name like ?substring AND
                            AppointmentCategories.Id IN (
                                     SELECT DISTINCT
	                                    EventType.AppointmentCategoryId AS CategoryId
                                    FROM EventType
                                    INNER JOIN EventTypeServiceFacilities ON EventType.EventTypeId = EventTypeServiceFacilities.EventTypeId
                                    INNER JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                                    WHERE 1=1
                                      AND EventType.Disabled = 0 
                                      AND EventTypeServiceFacilities.ServiceFacilityId = ?locationId
                                    )
                        ORDER BY AppointmentCategories.Name";

            if (type != null)
            {
                // The type stays a bound parameter here, while the resource ids are written into
                // the text.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND EventType.ApptType = ?type ");
            }

            if (apptResourceIds != null && apptResourceIds.Count > 0)
            {
                // The resource ids keep only categories whose enabled types are linked to at least
                // one listed resource.
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND EventTypeResources.ApptResourceId IN (" + String.Join(",", apptResourceIds) + ") ");
            }

            // ?type is always bound, even when its condition was not added. It may then be null
            // and is unused.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?substring", "%" + substring + "%" }, 
                { "?locationId", locationId },
                { "?type", type }
            };

            // The substring is wrapped in % on both sides. A null or empty value gives "%%", which
            // matches every non-null name, and a % or _ inside the substring acts as a wildcard.
            DataTable dtAppointmentCategories = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentCategoriesResponse> appointmentCategories = new List<SchedulingAppointmentCategoriesResponse>();
            foreach (DataRow drAppointmentCategory in dtAppointmentCategories.Rows)
            {
                {
                    SchedulingAppointmentCategoriesResponse appointmentCategoriesResponse = new SchedulingAppointmentCategoriesResponse
                    {
                        Id = Convert.ToInt32(drAppointmentCategory["Id"]),
                        Name = Convert.ToString(drAppointmentCategory["Name"]),
                        Disabled = Convert.ToBoolean(drAppointmentCategory["Disabled"])
                    };
                    appointmentCategories.Add(appointmentCategoriesResponse);
                }
            }

            return appointmentCategories;
        }

        /// <summary>
        /// Contains match on first or last name with a latin1 Swedish collation, so matching
        /// follows that collation, including case-insensitivity.
        /// </summary>
        public List<SchedulingPatientSearchResponse> GetPatientSearch(string practiceMembershipUserName, string user, 
            string Search)
        {
            // Null, empty and whitespace-only input is rejected. Other input is used as typed,
            // including any surrounding spaces, inside the LIKE pattern.
            if (String.IsNullOrEmpty(Search) || String.IsNullOrWhiteSpace(Search))
            {
                throw new BadRequestException("InvalidSearch", "Search must not be empty or space");
            }

            // The query has no LIMIT and no ORDER BY, so every matching non-deleted patient comes
            // back, in the order the database returns them.
            string strSql = @"SELECT 
	                            Patients.PatientId,
                                Patients.FirstName,
                                Patients.LastName,
                                Patients.DOB,
                                IFNULL(PatientPhotos.StorageId, 0) AS StorageId,
                                IFNULL(PatientPresentAddress.Cell, '') AS  Cellphone
                            FROM Patients
                            LEFT JOIN PatientPhotos ON PatientPhotos.PatientId = Patients.PatientId
                            LEFT JOIN PatientPresentAddress ON Patients.PatientId = PatientPresentAddress.PatientId
                            WHERE Patients.DeletedUserId = 0
                              AND (Patients.FirstName LIKE CONVERT(?search USING latin1) COLLATE latin1_swedish_ci
                                   OR Patients.LastName LIKE CONVERT(?search USING latin1) COLLATE latin1_swedish_ci)";

            // The same parameter serves both LIKE clauses, so one term is matched against first
            // and last names. A % or _ typed by the user acts as a wildcard.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?search", "%" + Search + "%" },
            };

            DataTable dtPatients = Client.GetDataTable(strSql, Params);
            List<SchedulingPatientSearchResponse> patients = new List<SchedulingPatientSearchResponse>();
            foreach (DataRow dRow in dtPatients.Rows)
            {
                SchedulingPatientSearchResponse patientSearchResponse = new SchedulingPatientSearchResponse
                {
                    Id = Convert.ToInt32(dRow["PatientId"]),
                    FirstName = Convert.ToString(dRow["FirstName"]),
                    LastName = Convert.ToString(dRow["LastName"]),
                    DOB = Convert.ToDateTime(dRow["DOB"]),
                    Cellphone = Convert.ToString(dRow["Cellphone"]),
                    DownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["StorageId"]))
                };
                patients.Add(patientSearchResponse);
            }

            return patients;
        }

        /// <summary>
        /// Maps each row of the first table returned by ReasonApptCancel.Get, in that table's
        /// order. The Disabled flag is copied, not used to filter.
        /// </summary>
        public List<SchedulingReasonApptCancelResponse> GetReasonApptCancel(string practiceMembershipUserName, string user)
        {
            DataSet ds = Client.ReasonApptCancel.Get();
            List<SchedulingReasonApptCancelResponse> reasons = new List<SchedulingReasonApptCancelResponse>();
            foreach (DataRow drRow in ds.Tables[0].Rows)
            {
                SchedulingReasonApptCancelResponse reason = new SchedulingReasonApptCancelResponse
                {
                    Id = Convert.ToInt32(drRow["reasonapptcancelid"]),
                    Label = Convert.ToString(drRow["Label"]),
                    OrderNum = Convert.ToInt32(drRow["OrderNum"]),
                    Disabled = Convert.ToBoolean(drRow["Disabled"])
                };

                reasons.Add(reason);
            }

            return reasons;
        }

        /// <summary>
        /// Loads the confirm reasons of the Appointment reason type and maps each row, Color
        /// included, in the order returned.
        /// </summary>
        public List<SchedulingReasonApptConfirmsResponse> GetReasonApptConfirms(string practiceMembershipUserName, string user)
        {
            DataSet ds = Client.ReasonApptConfirms.Get(ReasonType.Appointment);
            List<SchedulingReasonApptConfirmsResponse> reasons = new List<SchedulingReasonApptConfirmsResponse>();
            foreach (DataRow dRow in ds.Tables[0].Rows)
            {
                SchedulingReasonApptConfirmsResponse reason = new SchedulingReasonApptConfirmsResponse
                {
                    Id = Convert.ToInt32(dRow["reasonapptconfirmid"]),
                    Label = Convert.ToString(dRow["Label"]),
                    OrderNum = Convert.ToInt32(dRow["OrderNum"]),
                    Color = Convert.ToString(dRow["Color"]),
                    Disabled = Convert.ToBoolean(dRow["Disabled"])
                };
                reasons.Add(reason);
            }

            return reasons;
        }
        /// <summary>
        /// Builds one entry per resource, with one day per calendar date from start to end
        /// inclusive. Days without a schedule row are marked as non-working with ScheduleId 0.
        /// </summary>
        public List<SchedulingApptResourceSchedule> LoadSchedule(DataSet dataSetApptResources, DateTime dtStartDate, DateTime dtEndDate, DataSet dataSetSchedule)
        {
            List<SchedulingApptResourceSchedule> SchedulingApptResourceSchedule = new List<SchedulingApptResourceSchedule>();
            // A null set, a set with no tables and a first table with no rows all go to the
            // InvalidConfiguration exception below.
            if (dataSetApptResources != null && dataSetApptResources.Tables.Count > 0 && dataSetApptResources.Tables[0].Rows.Count > 0)
            {
                int row = 0; //counter 
                // Names seen so far, used to reject duplicates. The List.Contains test is exact
                // and case-sensitive, so "Room A" and "room a" are both accepted.
                List<String> ResourcesNames = new List<string>();
                //load all the days between startdate and enddate
                foreach (DataRow dr in dataSetApptResources.Tables[0].Rows)
                {
                    SchedulingApptResourceSchedule schedulingApptResourceSchedule = new SchedulingApptResourceSchedule();

                    var resname = dr["ResourceName"].ToString();
                    var resId = Convert.ToInt32(dr["ApptResourceId"]);
                    var resBgColor = dr["ApptBackground"].ToString();

                    schedulingApptResourceSchedule.ApptResourceId = Convert.ToInt32(dr["ApptResourceId"]);
                    schedulingApptResourceSchedule.ApptResourceName = resname;

                    // Blank names become "Unknown" before the duplicate check, so two blank-named
                    // resources also collide.
                    if (resname.Trim().Length == 0)
                    {
                        resname = "Unknown";
                        schedulingApptResourceSchedule.ApptResourceName = "Unknown";
                    }

                    // check if this name is already in the queue if so it is duplicated name
                    if (ResourcesNames.Contains(resname))
                    {
                        // The whole call fails on the first duplicate, so no partial schedule is
                        // returned.
                        string strMsg = $"The resource '{resname}' is duplicated";
                        throw new BadRequestException("DuplicatedResource", strMsg);
                    }
                    ResourcesNames.Add(resname);

                    //run this until the temp start date is greater or equal to the end date
                    int rngleast = 0;
                    // Counts whole calendar days between the two dates. For example, Mon 09:00 to
                    // Wed 08:00 gives 2, and the loop builds 3 days.
                    int rnglength = (dtEndDate.Date - dtStartDate.Date).Days;
                    // DayOfDate starts at midnight of the start day and moves forward one day per
                    // pass, whatever time dtStartDate carried.
                    DateTime DayOfDate = new DateTime(dtStartDate.Year, dtStartDate.Month, dtStartDate.Day);

                    while (rngleast <= rnglength)
                    { //loop through every day in range
                        DataRow drSchedule = null;

                        SchedulingScheduleDay schedulingScheduleDay = new SchedulingScheduleDay();
                        // dataSetSchedule is passed in, so each day's lookup works from rows the
                        // caller loaded once, not from a new query per day.
                        if (Client.ScheduleManagement.GetSchedule(resId, 0, DayOfDate, dataSetSchedule, out drSchedule))
                        {
                            //dig thru the dataset to find the schedules for that resource
                            Int32 nScheduleId = Convert.ToInt32(drSchedule["Id"]);
                            Boolean bCLosed = Convert.ToBoolean(drSchedule["Closed"]);
                            DateTime dtStartTime = Convert.ToDateTime(drSchedule["StartTime"]);
                            DateTime dtEndTime = Convert.ToDateTime(drSchedule["EndTime"]);

                            schedulingScheduleDay.Day = DayOfDate.Date;
                            // A closed day reports ScheduleId 0 and IsWorkDay false. Its start and
                            // end times are still copied from the row.
                            schedulingScheduleDay.ScheduleId = bCLosed ? 0 : nScheduleId;
                            schedulingScheduleDay.IsWorkDay = !bCLosed;
                            schedulingScheduleDay.StartTime = Convert.ToDateTime(dtStartTime);
                            schedulingScheduleDay.EndTime = Convert.ToDateTime(dtEndTime);
                            // AllFacilities and FacilityIds are copied as stored, with no
                            // cross-check between them.
                            schedulingScheduleDay.AllFacilities = Convert.ToBoolean(drSchedule["AllFacilities"]);
                            // An empty facility string gives an empty list. Otherwise the comma
                            // list is parsed, so "2,5" becomes [2, 5].
                            schedulingScheduleDay.FacilityIds = Convert.ToString(drSchedule["FacilityIds"]).Length > 0 ? Convert.ToString(drSchedule["FacilityIds"]).Split(',').Select(int.Parse).ToList() : new List<Int32>();
                        }
                        else
                        {
                            // Only Day, IsWorkDay and ScheduleId are set for a day without a row.
                            // The times and facility fields keep whatever defaults
                            // SchedulingScheduleDay gives them.
                            schedulingScheduleDay.Day = DayOfDate.Date;
                            schedulingScheduleDay.IsWorkDay = false;
                            schedulingScheduleDay.ScheduleId = 0;
                        }
                        schedulingApptResourceSchedule.ScheduleDays.Add(schedulingScheduleDay);
                        rngleast++;
                        DayOfDate = DayOfDate.AddDays(1);
                    }//END OF DOWHILE
                    SchedulingApptResourceSchedule.Add(schedulingApptResourceSchedule);
                    row++;
                }
            }
            else
            {
                // An empty or missing resource set is a configuration error, not an empty result.
                throw new BadRequestException("InvalidConfiguration", "No Resources Created");
            }

            return SchedulingApptResourceSchedule;
        }

        /// <summary>
        /// Must be called before the GetDataSet helpers are used, because they read these
        /// dictionaries without null checks.
        /// </summary>
        private void InitializeDictionary()
        {
            // New dictionary instances replace any earlier ones, so nothing cached by a previous
            // call survives.
            dataSetScheduleDict = new Dictionary<string, DataSet>();
            dataSetScheduleBlocksDict = new Dictionary<string, DataSet>();
            dataSetAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetOfficeAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetOnlineAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetEventTypeResourcesDict = new Dictionary<string, DataSet>();
            dataTableServiceFacilitiesDict = new Dictionary<int, DataTable>();
        }

        /// <summary>
        /// Caches schedule datasets by start, end, resource ids and facility ids. For example,
        /// 2024-01-02T00:00:00|2024-01-03T00:00:00|5|2. The id order is part of the key.
        /// </summary>
        private DataSet GetDataSetSchedule(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources, ArrayList lstFacilties)
        {
            // Each element is turned into text with ToString, so [5, 12] becomes "5,12" in the
            // key. [12, 5] makes a different key and a second query.
            IEnumerable<string> strResourceIds = lstResources.Cast<object>().Select(o => o.ToString());
            IEnumerable<string> strFacilityIds = lstFacilties.Cast<object>().Select(o => o.ToString());
            string strKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + String.Join(",", strResourceIds.ToArray()) + "|" + String.Join(",", strFacilityIds.ToArray());

            // On a miss, the query runs once and the result stays cached until the next
            // InitializeDictionary, even if the data changes in the meantime.
            if (!dataSetScheduleDict.ContainsKey(strKey))
            {
                dataSetScheduleDict[strKey] = Client.Schedule.GetByRange(dtStartDate, dtEndDate, lstResources, lstFacilties);
            }
            return dataSetScheduleDict[strKey];
        }


        /// <summary>
        /// Uses the same key form as GetDataSetSchedule but a separate dictionary, so schedules and
        /// blocks never overwrite each other.
        /// </summary>
        private DataSet GetDataSetScheduleBlocks(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources, ArrayList lstFacilties)
        {
            IEnumerable<string> strResourceIds = lstResources.Cast<object>().Select(o => o.ToString());
            IEnumerable<string> strFacilityIds = lstFacilties.Cast<object>().Select(o => o.ToString());
            string strKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + String.Join(",", strResourceIds.ToArray()) + "|" + String.Join(",", strFacilityIds.ToArray());

            if (!dataSetScheduleBlocksDict.ContainsKey(strKey))
            {
                dataSetScheduleBlocksDict[strKey] = Client.ScheduleBlock.GetByRange(dtStartDate, dtEndDate, lstResources, lstFacilties);
            }
            return dataSetScheduleBlocksDict[strKey];
        }


        /// <summary>
        /// The appointment cache key has no facility part, because that query takes only dates and
        /// resources.
        /// </summary>
        private DataSet GetDataSetAppointments(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources)
        {
            IEnumerable<string> strResourceIds = lstResources.Cast<object>().Select(o => o.ToString());
            string strKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + String.Join(",", strResourceIds.ToArray());

            if (!dataSetAppointmentsDict.ContainsKey(strKey))
            {
                // Facility lists given to the other getters in the same call have no effect on
                // this cache.
                dataSetAppointmentsDict[strKey] = Client.PatientAppointments.GetByDatesAndResourceIds(dtStartDate, dtEndDate, lstResources);
            }
            return dataSetAppointmentsDict[strKey];
        }

        /// <summary>
        /// The comma strings are used verbatim in the key. The key is only as stable as the way
        /// callers build those strings.
        /// </summary>
        private DataSet GetDataSetOfficeAppointments(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            string strKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + strResourceIds + "|" + strFacilityIds;

            if (!dataSetOfficeAppointmentsDict.ContainsKey(strKey))
            {
                dataSetOfficeAppointmentsDict[strKey] = Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, strResourceIds, strFacilityIds);
            }
            return dataSetOfficeAppointmentsDict[strKey];
        }

        /// <summary>
        /// Online appointments use the same key form as office appointments, in their own
        /// dictionary.
        /// </summary>
        private DataSet GetDataSetOnlineAppointments(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            string strKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + strResourceIds + "|" + strFacilityIds;

            if (!dataSetOnlineAppointmentsDict.ContainsKey(strKey))
            {
                dataSetOnlineAppointmentsDict[strKey] = Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, strResourceIds, strFacilityIds);
            }
            return dataSetOnlineAppointmentsDict[strKey];
        }


        /// <summary>
        /// Cached per type and facility pair, for example "12|3".
        /// </summary>
        private DataSet GetDataSetEventTypeResources(int nApptTypeId, int nServiceFacilityId)
        {
            string strKey = nApptTypeId.ToString() + "|" + nServiceFacilityId.ToString();
            if (!dataSetEventTypeResourcesDict.ContainsKey(strKey))
            {
                dataSetEventTypeResourcesDict[strKey] = Client.EventTypeResources.GetByEventTypeIdAndServiceFacilityId(nApptTypeId, nServiceFacilityId);
            }
            return dataSetEventTypeResourcesDict[strKey];
        }

        /// <summary>
        /// Keyed by type id alone. The resource pickers read the table's servicefacilityid column
        /// and test each facility in turn.
        /// </summary>
        private DataTable GetDataTableServiceFacilities(int nApptTypeId)
        {
            if (!dataTableServiceFacilitiesDict.ContainsKey(nApptTypeId))
            {
                dataTableServiceFacilitiesDict[nApptTypeId] = Client.ServiceFacilities.GetIdsByEventTypeId(nApptTypeId);
            }
            return dataTableServiceFacilitiesDict[nApptTypeId];
        }
        /// <summary>
        /// Gives a status string for one resource: "N Conflict(s)" when time conflicts exist.
        /// Otherwise "Available" only if the required and optional resources can also be covered,
        /// and "1 Conflict." if not.
        /// </summary>
        private string GetAvailableStatus(
            DateTime dtStart,
            DateTime dtEnd,
            DateTime dtFind,
            int AppointmentTypeId,
            int nApptTypeDuration,
            int ServiceFacilityId,
            int AppointmentResourceId)
        {
            // The string starts empty, and every branch below assigns or appends a text. The
            // result is therefore never empty.
            String strAvailableStatus = "";

            // The cache getters take an ArrayList, so the single resource id is placed in one. The
            // same id also makes the comma string for the office and online caches.
            ArrayList lstApptResourceIds = new ArrayList();
            lstApptResourceIds.Add(AppointmentResourceId);
            string strResourceIds = String.Join(",", lstApptResourceIds.ToArray()); 

            List<Int32> availableResourceIds = null;

            List<Int32> serviceFacilities = new List<Int32>();
            serviceFacilities.Add(ServiceFacilityId);

            // Two one-element ArrayLists hold the same facility id. Their contents are equal, so
            // the schedule and block keys match what ValidateConflicts builds for the same inputs.
            ArrayList lstFacilityIds = new ArrayList();
            lstFacilityIds.Add(ServiceFacilityId);

            ArrayList lstServiceFacilityIds = new ArrayList();
            lstServiceFacilityIds.Add(ServiceFacilityId);

            // Get data

            DataSet dataSetSchedule = GetDataSetSchedule(dtStart, dtEnd, lstApptResourceIds, lstServiceFacilityIds);
            DataSet dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtStart, dtEnd, lstApptResourceIds, lstFacilityIds);
            DataSet dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtStart, dtEnd, strResourceIds, ServiceFacilityId.ToString());
            DataSet dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtStart, dtEnd, strResourceIds, ServiceFacilityId.ToString());
            DataSet dataSetAppointments = GetDataSetAppointments(dtStart, dtEnd, lstApptResourceIds);

            // Get all the resources
            DataTable allApptResources = Client.ApptResources.GetAllForScheduleConflicts();

            // All five datasets cover the whole day from dtStart to dtEnd. dtFind and the type
            // duration give the slot actually tested against them.
            List<Conflict> conflicts = Client.ScheduleManagement.GetConflicts2(
                AppointmentResourceId,
                serviceFacilities,
                AppointmentTypeId,
                dtFind.Date,
                dtFind,
                nApptTypeDuration,
                dataSetSchedule,
                dataSetScheduleBlocks,
                dataSetAppointments,
                dataSetOfficeAppointments,
                dataSetOnlineAppointments,
                new List<Int32>(),
                allApptResources,
                out availableResourceIds,
                false /* this is a new appointment */,
                0 /* this is a new appointment */);

            if (conflicts.Count > 0)
            {
                if (conflicts.Count > 1)
                {
                    // The plural form is used from 2 conflicts upward. One conflict reads "1
                    // Conflict", without a trailing period.
                    strAvailableStatus += string.Format("{0} Conflicts", conflicts.Count);
                }
                else
                {
                    strAvailableStatus += string.Format("{0} Conflict", conflicts.Count);
                }
            }
            else
            {
                // now, required and optional resources will be available
                bool bAvailablePerson = true, bAvailableRoom = true, bAvailableEquipment = true;
                // This is reached only with no time conflicts. The helper then checks whether the
                // type's other resources can be covered at dtFind.
                setRequiredAndOptionalAppointmentResources(ServiceFacilityId, AppointmentTypeId, dtFind.Date, dtFind, nApptTypeDuration, AppointmentResourceId, out bAvailablePerson, out bAvailableRoom, out bAvailableEquipment, allApptResources, 0);

                if (bAvailablePerson && bAvailableRoom && bAvailableEquipment)
                {

                    strAvailableStatus = "Available";
                }
                else
                {
                    // A coverage failure always reports one conflict, whatever number of groups
                    // failed, and the text ends with a period.
                    strAvailableStatus += "1 Conflict" + ".";
                }
            }

            return (strAvailableStatus);
        }
        /// <summary>
        /// Works out which of the event type's other resources can be booked at the time. Returns
        /// the chosen ids and reports per group whether the group can be covered. The resource
        /// being checked is excluded from every candidate list.
        /// </summary>
        private List<Int32> setRequiredAndOptionalAppointmentResources(
            int nServiceFacilityId,
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            int nApptResourceId,
            out bool bAvailablePerson,
            out bool bAvailableRoom,
            out bool bAvailableEquipment,
            DataTable dtAllApptResources,
            Int32 ApptId)
        {
            // All flags start true, so a group with no candidates counts as available.
            bAvailablePerson = true;
            bAvailableRoom = true;
            bAvailableEquipment = true;
            // Collects the ids confirmed free or picked. ValidateConflicts reads the returned
            // list.
            List<int> requiredId = new List<int>();
            // Truncated to midnight, so schedule lookups are keyed by the day and not by the
            // appointment time.
            DateTime dtDate = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day, 0, 0, 0);
            //Get All the Resources from the event type
            DataSet dataSetEventTypeResources = GetDataSetEventTypeResources(nApptTypeId, nServiceFacilityId);
            //Get resourceid not available in the servicefacility
            DataTable dataTableServiceFacilities = GetDataTableServiceFacilities(nApptTypeId);
            // If the event type set is null or has no tables, nothing is checked. The flags stay
            // true and an empty list is returned.
            if (dataSetEventTypeResources != null && dataSetEventTypeResources.Tables.Count > 0)
            {
                //table dataSetEventTypeResources.Tables[0] is all week(apptresourceid,required,resourcetype,servicefacilityid)
                //table dataSetEventTypeResources.Tables[1] is all week available resources (resourcetype)
                EnumerableRowCollection<DataRow> rowsResources = dataSetEventTypeResources.Tables[0].AsEnumerable();
                // Tables[1] is read as well. Its rows with apptresourceid above 0 form the
                // not-in-facility list used by every group below.
                EnumerableRowCollection<DataRow> rowsFacilities = dataSetEventTypeResources.Tables[1].AsEnumerable();
                // What kind of appt does this appt have?
                int nApptResourceType = 0;
                // The type of the resource being checked defaults to 0 when it is not among the
                // event type's resources.
                var results = rowsResources.Where(row => Convert.ToInt32((row["apptresourceid"])) == nApptResourceId).Select(row => Convert.ToInt32(row["resourcetype"]));
                if (results != null && results.Count() > 0)
                {
                    nApptResourceType = results.ToList()[0];
                }
                // things that need to be retrieved 
                // 0-person,1-room,2-equiptment,-1 selected
                var lstApptResourcesNotInFacility = rowsFacilities.Where(row => ((Convert.ToInt32(row["apptresourceid"])) > 0)).Select(row => Convert.ToInt32(row["apptresourceid"]));
                // Here the "Optional" lists hold required=1 rows and the "NotOptional" lists hold
                // required=0 rows. Every required resource must be free, while only one
                // non-required resource is picked.
                var lstOptionalPeopleResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 0 && ((Convert.ToInt32(row["required"])) == 1 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));
                var lstNotOptionalPeopleResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 0 && ((Convert.ToInt32(row["required"])) == 0 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));

                // Rooms and equipment use the same split as people. The resource being checked is
                // left out of every list, so it is never tested against itself.
                var lstOptionalRoomResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 1 && ((Convert.ToInt32(row["required"])) == 1 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));
                var lstNotOptionalRoomResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 1 && ((Convert.ToInt32(row["required"])) == 0 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));

                var lstOptionalEquiptmentResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 2 && ((Convert.ToInt32(row["required"])) == 1 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));
                var lstNotOptionalEquiptmentResources = rowsResources.Where(row => ((Convert.ToInt32(row["resourcetype"])) == 2 && ((Convert.ToInt32(row["required"])) == 0 && ((Convert.ToInt32(row["apptresourceid"])) != nApptResourceId)))).Select(row => Convert.ToInt32(row["apptresourceid"]));
                // listoptional gathers the required people found free. Its count is compared with
                // the number of required people.
                List<Int32> listoptional = new List<int>();

                // Optional select only one if none selected
                List<int> lstIdSelectedPeople;
                List<int> lstIdSelectedRoom;
                List<int> lstIdSelectedEquipment;

                // setRequiredAppointmentResources returns every free required candidate, not just
                // one.
                if (lstOptionalPeopleResources.Count() > 0)
                {
                    lstIdSelectedPeople = setRequiredAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstOptionalPeopleResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources);
                    if (lstIdSelectedPeople.Count > 0)
                    {
                        listoptional.AddRange(lstIdSelectedPeople);
                    }
                    // The group is unavailable unless every required resource was free. For
                    // example, 3 required and 2 free makes it false.
                    if (lstOptionalPeopleResources.Count() != listoptional.Count)
                    {
                        bAvailablePerson = false;
                    }
                }
                // If at least one required person was free, no extra non-required person is
                // searched for.
                if (listoptional.Count > 0)
                {
                    requiredId.AddRange(listoptional);
                }
                else
                {
                    // No extra person is picked when the checked resource is itself a person. A
                    // failed pick here leaves the person flag untouched, unlike rooms and
                    // equipment.
                    if (nApptResourceType != (int)ApptResourceType.Person)
                    {
                        if (lstNotOptionalPeopleResources.Count() > 0)
                        {
                            // ApptId is forwarded so that, when editing, the appointment's own
                            // booking does not block the pick.
                            int nApptResourceIdToBooked = setOptionalAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstNotOptionalPeopleResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources, ApptId);
                            if (nApptResourceIdToBooked > 0)
                            {
                                requiredId.Add(nApptResourceIdToBooked);
                            }
                        }
                    }
                }
                // Rooms
                List<Int32> listoptionalRoom = new List<int>();
                // Rooms follow the people logic, except that a failed non-required pick also
                // clears bAvailableRoom.
                if (lstOptionalRoomResources.Count() > 0)
                {
                    lstIdSelectedRoom = setRequiredAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstOptionalRoomResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources);
                    if (lstIdSelectedRoom.Count > 0)
                    {
                        listoptionalRoom.AddRange(lstIdSelectedRoom);
                    }
                    if (lstOptionalRoomResources.Count() != listoptionalRoom.Count)
                    {
                        bAvailableRoom = false;
                    }
                }
                if (listoptionalRoom.Count > 0)
                {
                    requiredId.AddRange(listoptionalRoom);
                }
                else
                {
                    // The non-required search is skipped when the checked resource is itself a
                    // room.
                    if (nApptResourceType != (int)ApptResourceType.Room)
                    {
                        if (lstNotOptionalRoomResources.Count() > 0)
                        {
                            int nApptResourceIdToBooked = setOptionalAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstNotOptionalRoomResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources, ApptId);
                            if (nApptResourceIdToBooked > 0)
                            {
                                requiredId.Add(nApptResourceIdToBooked);
                            }
                            else
                            {
                                // No non-required room was free, so the room group is reported
                                // unavailable.
                                bAvailableRoom = false;
                            }
                        }
                        else
                        {
                            bAvailableRoom = true;
                        }
                    }
                }
                // Equipment
                List<Int32> listoptionalEquipment = new List<int>();
                // Equipment repeats the room steps with its own lists and flag.
                if (lstOptionalEquiptmentResources.Count() > 0)
                {
                    lstIdSelectedEquipment = setRequiredAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstOptionalEquiptmentResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources);
                    if (lstIdSelectedEquipment.Count > 0)
                    {
                        listoptionalEquipment.AddRange(lstIdSelectedEquipment);
                    }
                    if (lstOptionalEquiptmentResources.Count() != listoptionalEquipment.Count)
                    {
                        bAvailableEquipment = false;
                    }
                }
                if (listoptionalEquipment.Count > 0)
                {
                    requiredId.AddRange(listoptionalEquipment);
                }
                else
                {

                    if (nApptResourceType != (int)ApptResourceType.Equipment)
                    {
                        if (lstNotOptionalEquiptmentResources.Count() > 0)
                        {
                            int nApptResourceIdToBooked = setOptionalAppointmentResources(nApptTypeId, dtDate, dtTime, nDuration, lstNotOptionalEquiptmentResources.ToList(), lstApptResourcesNotInFacility.ToList(), dataTableServiceFacilities, dtAllApptResources, ApptId);
                            if (nApptResourceIdToBooked > 0)
                            {
                                requiredId.Add(nApptResourceIdToBooked);
                            }
                            else
                            {
                                bAvailableEquipment = false;
                            }
                        }
                        else
                        {
                            bAvailableEquipment = true;
                        }
                    }
                }
            }
            // For example, if the checked resource is a person, one required person is free and
            // one non-required room is free, the list is [that person, that room].
            return requiredId;
        }

        /// <summary>
        /// Returns the allowed resources that are inside the facility and have no conflict at any
        /// facility listed for the type. One conflicting facility rules the resource out.
        /// </summary>
        private List<int> setRequiredAppointmentResources(
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            List<int> allowedResources,
            List<int> lstApptResourcesNotInFacility,
            DataTable dtAllFacilities,
            DataTable dtAllApptResources
            )
        {
            List<Int32> arrResourceRequired = new List<int>();
            // An empty facility string goes to the office and online getters, so those cache
            // entries hold unfiltered data for the resource and day.
            string strFacilityIds = "";
            foreach (Int32 nApptResourceId in allowedResources)
            {
                // A resource in the not-in-facility list is skipped without a conflict check and
                // is never returned.
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceId))
                {
                    List<Int32> lstApptResourceIds = new List<int>() { nApptResourceId };
                    bool bFound = false;

                    // The cache getters take an ArrayList, so the one-element id list is copied
                    // into one.
                    ArrayList lstResourceIds = new ArrayList();
                    foreach (Int32 nResourceId in lstApptResourceIds)
                    {
                        lstResourceIds.Add(nResourceId);
                    }

                    ArrayList lstFacilityIds = new ArrayList();
                    string strResourceIds = string.Join(",", lstApptResourceIds);

                    // Empty facility lists give an unfiltered cache entry that is shared by every
                    // call for the same day and resource.
                    DataSet dataSetSchedule = GetDataSetSchedule(dtDay, dtDay, lstResourceIds, lstFacilityIds);
                    DataSet dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtDay, dtDay, lstResourceIds, lstFacilityIds);
                    DataSet dataSetAppointments = GetDataSetAppointments(dtDay, dtDay, lstResourceIds);
                    DataSet dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtDay, dtDay, strResourceIds, strFacilityIds);
                    DataSet dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtDay, dtDay, strResourceIds, strFacilityIds);

                    // Each row is a facility linked to the type. The resource is tested once per
                    // facility against the same cached data.
                    foreach (DataRow drFacility in dtAllFacilities.Rows)
                    {
                        Int32 nFacilityId = Convert.ToInt32((drFacility["servicefacilityid"]));
                        bool bConflict = false;
                        List<Conflict> conflicts = new List<Conflict>();
                        try
                        {
                            // GET CONFLICTS
                            bConflict = GetConflicts(
                                        0,
                                        0,
                                        lstApptResourceIds,
                                        nFacilityId,
                                        nApptTypeId,
                                        dtDay,
                                        dtTime,
                                        nDuration,
                                        ref conflicts,
                                        dataSetSchedule,
                                        dataSetScheduleBlocks,
                                        dataSetAppointments,
                                        dataSetOfficeAppointments,
                                        dataSetOnlineAppointments,
                                        dtAllApptResources);
                        }
                        catch (Exception)
                        {
                        }

                        // If the check throws, bConflict stays false, so that facility counts as
                        // conflict-free.
                        if (bConflict)
                        {
                            // One conflicting facility is enough, and the remaining facilities are
                            // not tested.
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        // Free resources are added in allowedResources order.
                        arrResourceRequired.Add(nApptResourceId);
                    }
                }
            }
            return arrResourceRequired;
        }

        /// <summary>
        /// this would grab only ONE available group/room/equipment that would avoid time conflicts
        /// </summary>
        public int setOptionalAppointmentResources(
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            List<int> allowedResources,
            List<int> lstApptResourcesNotInFacility,
            DataTable dtAllFacilities,
            DataTable dtAllApptResources,
            Int32 ApptId)
        {
            // Returns the first candidate inside the facility with no conflict at any of the
            // type's facilities. Returns 0 when none qualifies, and callers treat 0 as no pick.
            foreach (Int32 nApptResourceId in allowedResources)
            {
                // Uses the same facility filter and per-facility loop as
                // setRequiredAppointmentResources, but returns the first passing candidate at
                // once.
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceId))
                {
                    List<Int32> lstApptResourceIds = new List<int>() { nApptResourceId };
                    bool bFound = false;

                    ArrayList lstResourceIds = new ArrayList();
                    foreach (Int32 nResourceId in lstApptResourceIds)
                    {
                        lstResourceIds.Add(nResourceId);
                    }

                    ArrayList lstFacilityIds = new ArrayList();
                    string strResourceIds = string.Join(",", lstApptResourceIds);
                    string strFacilityIds = "";
                    DataSet dataSetSchedule = GetDataSetSchedule(dtDay, dtDay, lstResourceIds, lstFacilityIds);
                    DataSet dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtDay, dtDay, lstResourceIds, lstFacilityIds);
                    DataSet dataSetAppointments = GetDataSetAppointments(dtDay, dtDay, lstResourceIds);
                    DataSet dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtDay, dtDay, strResourceIds, strFacilityIds);
                    DataSet dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtDay, dtDay, strResourceIds, strFacilityIds);


                    foreach (DataRow drFacility in dtAllFacilities.Rows)
                    {

                        Int32 nFacilityId = Convert.ToInt32((drFacility["servicefacilityid"]));
                        bool bConflict = false;
                        List<Conflict> conflicts = new List<Conflict>();
                        try
                        {
                            // GET CONFLICTS
                            bConflict = GetConflicts(
                                        ApptId,
                                        0,
                                        lstApptResourceIds,
                                        nFacilityId,
                                        nApptTypeId,
                                        dtDay,
                                        dtTime,
                                        nDuration,
                                        ref conflicts,
                                        dataSetSchedule,
                                        dataSetScheduleBlocks,
                                        dataSetAppointments,
                                        dataSetOfficeAppointments,
                                        dataSetOnlineAppointments,
                                        dtAllApptResources);

                            // A lone "facility not in the assigned facilities" conflict is
                            // ignored, because every listed facility is tried in turn.
                            if (bConflict && conflicts.Count == 1 && conflicts[0].Text.ToLower().Contains("this service facility is not in the assigned service facilities"))
                            {
                                // The match is a lowercase substring test on the conflict text. If
                                // that message is worded differently, this exception no longer
                                // applies.
                                bConflict = false;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Any other conflict at one facility rules the candidate out.
                        if (bConflict)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        // For example, with candidates [4, 9], where 4 conflicts at one facility
                        // and 9 is free at all of them, 9 is returned.
                        return nApptResourceId;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Thin wrapper that fills conflicts from preloaded datasets. It returns true when at least
        /// one conflict was added, including conflicts already in the list.
        /// </summary>
        public Boolean GetConflicts(
            int nPatientAppointmentId,
            int nOfficeAppointmentId,
            List<Int32> nApptResourceIds,
            int nServiceFacilityId,
            int nApptTypeId,
            DateTime dtDay,
            DateTime dtTime,
            int nDuration,
            ref List<Conflict> conflicts,
            DataSet dataSetSchedule,
            DataSet dataSetScheduleBlocks,
            DataSet dataSetAppointments,
            DataSet dataSetOfficeAppointments,
            DataSet dataSetOnlineAppointments,
            DataTable dtAllApptResources)
        {
            // The argument order differs from this method's own: the datasets and the resource
            // table come before the conflict list, which goes last by ref.
            Client.ScheduleManagement.GetConflicts(
            nPatientAppointmentId,
            nOfficeAppointmentId,
            nApptResourceIds,
            nServiceFacilityId,
            nApptTypeId,
            dtDay,
            dtTime,
            nDuration,
            dataSetSchedule,
            dataSetScheduleBlocks,
            dataSetAppointments,
            dataSetOfficeAppointments,
            dataSetOnlineAppointments,
            dtAllApptResources,
            ref conflicts);

            return conflicts.Count > 0;
        }

        /// <summary>
        /// For each resource of the type, reports availability at the given start time and duration
        /// at the location.
        /// </summary>
        public List<SchedulingAppointmentTypeResourcesAvailabilityResponse> GetAppointmentTypeResourcesAvailability(string practiceMembershipUserName, string user, 
            int AppointmentTypeId,
            List<Int32> Types,
            DateTime Date,
            int Duration,
            int LocationId)
        {
            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("NotExists", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }

            // Validate Types
            if (Types != null && Types.Count > 0)
            {
                List<int> invalidTypes = Types.Where(x => x < 0 || x > 2).ToList();
                if (invalidTypes.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Resource Type Ids provided do not exist [" + string.Join(", ", invalidTypes) + "]");
                }
            }

            // Validate Duration
            if (Duration <= 0)
            {
                // A duration of zero or below is rejected before any query.
                throw new BadRequestException("InvalidDuration", "Duration must be bigger than 0");
            }

            // Validate Location
            if (LocationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", LocationId));
            }


            // Query the appointments types
            string strSql = @"
                         SELECT
	                        ApptResources.ApptResourceId AS Id,
                            ApptResources.ResourceType AS Type,
                            ApptResources.ResourceName AS Name,
                            EventTypeResources.Required,
                            ApptResources.Disabled,
                            IFNULL(ProviderPhotos.StorageId, '0') AS StorageId
                        FROM EventType
                        INNER JOIN EventTypeResources ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        INNER JOIN ApptResources ON EventTypeResources.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN Providers ON Providers.ApptResourceId = EventTypeResources.ApptResourceId
                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                        WHERE 1=1
                          AND EventType.EventTypeId = ?EventTypeId
                          AND IFNULL(Providers.Disabled, 0) = 0";

            // This is the same query as GetAppointmentTypeResources. Only the resource-type filter
            // is optional.
            if (Types != null && Types.Count > 0)
            {
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ApptResources.ResourceType IN (" + String.Join(",", Types) + ") ");
            }

            strSql = strSql + " ORDER BY ApptResources.ResourceName";

            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?EventTypeId", AppointmentTypeId },
            };

            DataTable dtResources = Client.GetDataTable(strSql, Params);
            List<SchedulingAppointmentTypeResourcesAvailabilityResponse> resources = new List<SchedulingAppointmentTypeResourcesAvailabilityResponse>();

            // Initialize
            InitializeDictionary();

            DateTime dtStart = Date.Date;
            // End is the next midnight. For example, 2024-03-05 14:30 gives 2024-03-05 00:00 to
            // 2024-03-06 00:00.
            DateTime dtEnd = Date.AddDays(1).Date;

            // Each row calls GetAvailableStatus. A cached dataset is reused only when the same
            // resource and facility key repeats, so each distinct resource loads its own data.
            foreach (DataRow drResource in dtResources.Rows)
            {
                SchedulingAppointmentTypeResourcesAvailabilityResponse getAppointmentTypeResourcesResponse = new SchedulingAppointmentTypeResourcesAvailabilityResponse
                {
                    Id = Convert.ToInt32(drResource["Id"]),
                    Name = Convert.ToString(drResource["Name"]),
                    DownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(drResource["StorageId"])),
                    Availability = GetAvailableStatus(
                        dtStart,
                        dtEnd,
                        Date,
                        AppointmentTypeId,
                        Duration,
                        LocationId,
                        Convert.ToInt32(drResource["Id"])),
                    Type = Convert.ToInt32(drResource["Type"]),
                    Required = Convert.ToBoolean(drResource["Required"]),
                    Disabled = Convert.ToBoolean(drResource["Disabled"])
                };

                resources.Add(getAppointmentTypeResourcesResponse);
            }

            return resources;
        }

        /// <summary>
        /// Validates and inserts an office appointment with a fixed recurrence setup, starting and
        /// ending on the appointment's day. There is no conflict check, unlike patient
        /// appointments.
        /// </summary>
        public int InsertOfficeAppointment(string practiceMembershipUserName, string user, 
            DateTime AppointmentDate,
            int Duration,
            string CreateSystem,
            string Comments,
            int AppointmentTypeId,
            Int32 LocationId,
            String ComputerName,
            String ComputerUserName,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds)
        {

            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                // Office appointments need no patient, provider or conflict checks. Only the
                // office type, the location and the resources are validated.
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("NotExists", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }
            // The type must count as an office appointment. Patient types fail here, mirroring the
            // check in InsertPatientAppointment.
            if (!Client.EventType.IsOfficeAppointment(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id is not an Office Appointment");
            }

            // Validate Location
            if (LocationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", LocationId));
            }

            if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
            {
                throw new BadRequestException("NotAllowed", "Location is not allowed for the Appointment Type");
            }


            // First validate if AssignedPersonIds, AssignedRoomIds and AssignedEquipmentIds exists and is available for schedule
            if (AssignedPersonIds != null && AssignedPersonIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedPersonIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Person Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }
            List<int> idsNotInServiceFacility = Client.ApptResources.GetIdsNotInServiceFacility(LocationId);
            if (AssignedRoomIds != null && AssignedRoomIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedRoomIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Room Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int roomId in AssignedRoomIds)
                {
                    if (idsNotInServiceFacility.Contains(roomId))
                    {
                        idsNotAllowedForLocation.Add(roomId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Room Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }
            if (AssignedEquipmentIds != null && AssignedEquipmentIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedEquipmentIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Equipment Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int equipmentId in AssignedEquipmentIds)
                {
                    if (idsNotInServiceFacility.Contains(equipmentId))
                    {
                        idsNotAllowedForLocation.Add(equipmentId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Equipment Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }


            // Validate optional and mandatory resources
            List<int> listAllAssigned = new List<int>();
            // AddRange on a null list throws, so all three lists must be non-null here even though
            // the checks above allowed null.
            listAllAssigned.AddRange(AssignedPersonIds);
            listAllAssigned.AddRange(AssignedRoomIds);
            listAllAssigned.AddRange(AssignedEquipmentIds);
            // The rule matches the patient path: the type id must appear in the first table
            // returned for the assigned set. The numeric arguments differ, and telehealth is
            // passed as false.
            if (Client.EventType.GetForComboBoxByApptResourceId(listAllAssigned, (int)ApptResourceType.Equipment, -1, false, -1, false).Tables[0].Select(string.Format("Id={0}", AppointmentTypeId)).Length == 0)
            {
                // All the resources needs to support appt type id
                throw new BadRequestException("NotAllowed", "The Appointment Type is not allowed for all the Appointment Resources");
            }

            try
            {
                // The names are looked up inside the try, so a lookup failure also becomes a
                // BadRequestException with the code "Exception".
                string FacilityName = Client.ServiceFacilities.GetNameById(LocationId);

                string AppointmentTypeName = Client.EventType.GetNameById(AppointmentTypeId);

                // AppointmentDate.Date is passed as both the range start and the range end, and
                // the duration is passed twice. The recurrence values are fixed for every office
                // appointment made here.
                Int32 nApptResult = Client.OfficeAppointments.Insert(
                    "",
                    AppointmentDate,
                    Duration,
                    AppointmentTypeName,
                    CreateSystem,
                    Comments,
                    FacilityName,
                    AppointmentTypeId,
                    false,
                    AppointmentDate.Date,
                    Duration,
                    AppointmentDate.Date,
                    10,//color
                    0,//nonOccRecurInterval
                    0,//nonOccRecurOccurrences
                    1,//recurrenceflag
                    1023,//recurrencedaysofweek
                    0,//recurrenceweekdaysofmonth
                    0,//recurrencedayofmonth
                    0,//recurrencemonthofyear
                    1,//recurrencefrequency
                    listAllAssigned,
                    ComputerName,
                    ComputerUserName);

                return nApptResult;
            }
            catch (Exception e)
            {
                throw new BadRequestException("Exception", e.Message);
            }
        }

        /// <summary>
        /// Same validation as the insert. The two empty date lists passed to Update clear any
        /// additional and exception dates.
        /// </summary>
        public void UpdateOfficeAppointment(string practiceMembershipUserName, string user, 
            Int32 AppointmentId,
            DateTime AppointmentDate,
            int Duration,
            string Comments,
            int AppointmentTypeId,
            Int32 LocationId,
            String ComputerName,
            String ComputerUserName,
            List<int> AssignedPersonIds,
            List<int> AssignedRoomIds,
            List<int> AssignedEquipmentIds)
        {
            // Validate AppointmentId
            if (AppointmentId <= 0)
            {
                // Office appointments have their own existence check, separate from patient
                // appointments.
                throw new BadRequestException("InvalidId", "Office Appointment Id must be bigger than 0");
            }
            if (!Client.OfficeAppointments.ExistsById(AppointmentId))
            {
                throw new BadRequestException("NotExists", string.Format("Office Appointment Id {0} does not exist", AppointmentId));
            }

            // Validate AppointmentTypeId
            if (AppointmentTypeId <= 0)
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
            }
            if (!Client.EventType.ExistsById(AppointmentTypeId))
            {
                throw new BadRequestException("NotExists", string.Format("Appointment Type Id {0} does not exist", AppointmentTypeId));
            }
            if (!Client.EventType.IsOfficeAppointment(AppointmentTypeId))
            {
                throw new BadRequestException("InvalidId", "Appointment Type Id is not an Office Appointment");
            }

            // Validate Location
            if (LocationId <= 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
            }
            if (!Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", LocationId));
            }

            if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
            {
                throw new BadRequestException("NotAllowed", "Location is not allowed for the Appointment Type");
            }


            // First validate if AssignedPersonIds, AssignedRoomIds and AssignedEquipmentIds exists and is available for schedule
            if (AssignedPersonIds != null && AssignedPersonIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedPersonIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Person Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
            }
            List<int> idsNotInServiceFacility = Client.ApptResources.GetIdsNotInServiceFacility(LocationId);
            if (AssignedRoomIds != null && AssignedRoomIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedRoomIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Room Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int roomId in AssignedRoomIds)
                {
                    if (idsNotInServiceFacility.Contains(roomId))
                    {
                        idsNotAllowedForLocation.Add(roomId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Rooms Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }
            if (AssignedEquipmentIds != null && AssignedEquipmentIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(AssignedEquipmentIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("NotExists", "Equipment Appt Resource Ids provided do not exist [" + String.Join(", ", idsNotExist) + "]");
                }
                List<int> idsNotAllowedForLocation = new List<int>();
                foreach (int equipmentId in AssignedEquipmentIds)
                {
                    if (idsNotInServiceFacility.Contains(equipmentId))
                    {
                        idsNotAllowedForLocation.Add(equipmentId);
                    }
                }
                if (idsNotAllowedForLocation.Count > 0)
                {
                    throw new BadRequestException("NotAllowed", string.Format("Equipment Appt Resource Ids [{0}] are not allowed for the Location Id [{1}]", string.Join(", ", idsNotAllowedForLocation), LocationId));
                }
            }

            // Validate optional and mandatory resources
            List<int> listAllAssigned = new List<int>();
            listAllAssigned.AddRange(AssignedPersonIds);
            listAllAssigned.AddRange(AssignedRoomIds);
            listAllAssigned.AddRange(AssignedEquipmentIds);
            // The allowed-type rule and arguments match InsertOfficeAppointment.
            if (Client.EventType.GetForComboBoxByApptResourceId(listAllAssigned, (int)ApptResourceType.Equipment, -1, false, -1, false).Tables[0].Select(string.Format("Id={0}", AppointmentTypeId)).Length == 0)
            {
                // All the resources needs to support appt type id
                throw new BadRequestException("NotAllowed", "The Appointment Type is not allowed for all the Appointment Resources");
            }

            try
            {
                string FacilityName = Client.ServiceFacilities.GetNameById(LocationId);

                string AppointmentTypeName = Client.EventType.GetNameById(AppointmentTypeId);

                // The same fixed recurrence values as the insert are passed, with the resource
                // list and two empty date lists.
                Client.OfficeAppointments.Update(
                    AppointmentId,
                    AppointmentDate,
                    Duration,
                    AppointmentTypeName,
                    Comments,
                    FacilityName,
                    AppointmentTypeId,
                    false,
                    AppointmentDate.Date,
                    Duration,
                    AppointmentDate.Date,
                    10,//color
                    0,//nonOccRecurInterval
                    0,//nonOccRecurOccurrences
                    1,//recurrenceflag
                    1023,//recurrencedaysofweek
                    0,//recurrenceweekdaysofmonth
                    0,//recurrencedayofmonth
                    0,//recurrencemonthofyear
                    1,//recurrencefrequency
                    listAllAssigned,
                    new List<DateTime>(),
                    new List<DateTime>(),
                    ComputerName,
                    ComputerUserName);
            }
            catch (Exception e)
            {
                throw new BadRequestException("Exception", e.Message);
            }
        }

        /// <summary>
        /// Validates the id and checks that the appointment exists, then deletes. Any failure in
        /// Delete is rethrown as a BadRequestException carrying only the message.
        /// </summary>
        public void DeleteOfficeAppointments(string practiceMembershipUserName, string user, 
           Int32 AppointmentId)
        {

            if (AppointmentId <= 0)
            {
                throw new BadRequestException("InvalidId", "Office Appointment Id must be bigger than 0");
            }
            if (!Client.OfficeAppointments.ExistsById(AppointmentId))
            {
                throw new BadRequestException("NotExists", string.Format("Office Appointment Id {0} does not exist", AppointmentId));
            }
            try
            {
                Client.OfficeAppointments.Delete(AppointmentId);
            }
            catch (Exception e)
            {
                throw new BadRequestException("Exception", e.Message);
            }
        }

        /// <summary>
        /// The location is found by matching the facility name, so renaming a facility breaks the
        /// link and LocationId comes back 0.
        /// </summary>
        public SchedulingOfficeAppointmentResponse GetOfficeAppointmentById(string practiceMembershipUserName, string user, Int32 AppointmentId)
        {
            if (AppointmentId <= 0)
            {
                throw new BadRequestException("InvalidId", "Office Appointment Id must be bigger than 0");
            }
            if (!Client.OfficeAppointments.ExistsById(AppointmentId))
            {
                throw new BadRequestException("NotExists", string.Format("Office Appointment Id {0} does not exist", AppointmentId));
            }

            // Unlike the patient lookup, there is no deleted filter. A deleted office appointment
            // is returned with Deleted set to true.
            string strSql = @"
                        SELECT 
	                        OfficeAppointments.ApptId AS Id,
                            OfficeAppointments.ApptDate AS AppointmentDateTime,
                            OfficeAppointments.ApptDuration AS Duration,
                            OfficeAppointments.Reason,
                            OfficeAppointments.Comments,
                            OfficeAppointments.EventTypeId AS AppointmentTypeId,
	                        IFNULL(ServiceFacilities.ServiceFacilityId, 0) AS LocationId,
                            IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 0, OfficeApptResources.apptresourceid, null) ORDER BY OfficeApptResources.apptresourceid), '') AS PeopleApptResourcesIds,
	                        IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 1, OfficeApptResources.apptresourceid, null) ORDER BY OfficeApptResources.apptresourceid), '') AS RoomApptResourcesIds,
	                        IFNULL(GROUP_CONCAT(IF(ApptResources.ResourceType = 2, OfficeApptResources.apptresourceid, null) ORDER BY OfficeApptResources.apptresourceid), '') AS EquipmentApptResourcesIds,
                            OfficeAppointments.DeletedUserId > 0 AS Deleted
                        FROM OfficeAppointments
                        LEFT JOIN OfficeApptResources ON OfficeApptResources.OfficeApptId = OfficeAppointments.ApptId
                        LEFT JOIN ApptResources ON OfficeApptResources.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN ServiceFacilities on OfficeAppointments.Facility = ServiceFacilities.Name
                        WHERE OfficeAppointments.ApptId = ?ApptId";

            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?ApptId", AppointmentId },
            };

            DataRow drAppt = Client.GetDataRow(strSql, Params);

            if (drAppt != null)
            {
                // The resource id strings are split per type exactly as in
                // GetPatientAppointmentById.
                SchedulingOfficeAppointmentResponse getAppointmentResponse = new SchedulingOfficeAppointmentResponse
                {
                    Id = Convert.ToInt32(drAppt["Id"]),
                    AppointmentDateTime = Convert.ToDateTime(drAppt["AppointmentDateTime"]),
                    Duration = Convert.ToInt32(drAppt["Duration"]),
                    Reason = Convert.ToString(drAppt["Reason"]),
                    Comments = Convert.ToString(drAppt["Comments"]),
                    AppointmentTypeId = Convert.ToInt32(drAppt["AppointmentTypeId"]),
                    LocationId = Convert.ToInt32(drAppt["LocationId"]),
                    PeopleApptResourceIds = Convert.ToString(drAppt["PeopleApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["PeopleApptResourcesIds"]).Split(',').Select(int.Parse).ToList() : new List<Int32>(),
                    RoomApptResourceIds = Convert.ToString(drAppt["RoomApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["RoomApptResourcesIds"]).Split(',').Select(int.Parse).ToList() : new List<Int32>(),
                    EquiptmentApptResourceIds = Convert.ToString(drAppt["EquipmentApptResourcesIds"]).Length > 0 ? Convert.ToString(drAppt["EquipmentApptResourcesIds"]).Split(',').Select(int.Parse).ToList() : new List<Int32>(),
                    Deleted = Convert.ToBoolean(drAppt["Deleted"])
                };
                return getAppointmentResponse;
            }
            else
            {
                throw new BadRequestException("NotExists", string.Format("Office Appointment Id {0} does not return results", AppointmentId));
            }
        }

        /// <summary>
        /// Pages a patient's appointments from newest to oldest. Page is zero-based, and PageSize
        /// must be between 1 and 100.
        /// </summary>
        public SchedulingRecentAppointmentsResponse GetRecentAppointments(string practiceMembershipUserName, string user, 
            Int32 PatientId,
            Int32 Page,
            Int32 PageSize,
            Boolean IncludePastAppointments)
        {
            // Validate Page
            if (Page < 0)
            {
                // Page and size are checked before the patient lookup, so bad paging fails without
                // a query.
                throw new BadRequestException("InvalidPage", "Page must be 0 or bigger");
            }

            // Validate PageSize
            if (PageSize < 1)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 1 and 100");
            }
            if (PageSize > 100)
            {
                throw new BadRequestException("InvalidPageSize", "Page size must between 1 and 100");
            }

            // Validate PatientId
            if (PatientId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Id must be bigger than 0");
            }
            if (!Client.Patients.Exists(PatientId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Id {0} does not exist", PatientId));
            }

            // Page and PageSize are echoed back in the response.
            SchedulingRecentAppointmentsResponse getAppointmentsResponse = new SchedulingRecentAppointmentsResponse
            {
                PatientAppointments = new List<PatientAppointment>(),
                Page = Page,
                PageSize = PageSize
            };

            // Count the total appointments first
            string strSqlCount = @"
                SELECT 
	                COUNT(*)
                FROM PatientAppointments
                LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                WHERE 1=1 AND PatientId = ?PatientId
                ";

            // Both queries contain "WHERE 1=1 AND ", so the same Replace can add the date limit to
            // each of them.
            string strSqlData = @"
                SELECT 
	                ApptId AS Id,
                    ApptDate AS DateTime,
                    ApptDuration AS Duration,
                    EventType.EventTypeId AS EventTypeId,
                    Reason,
                    AppointmentCategories.Id AS AppointmentCategoryId,
                    AppointmentCategories.Name AS AppointmentCategoryName,  
                    Providers.ProviderId,
                    Providers.Provider AS ProviderName,
                    PatientAppointments.ServiceFacilityId AS LocationId,
                    ServiceFacilities.Name AS LocationName,
                    IFNULL(ServiceFacilities.LocationCode, '') AS LocationCode,
                    CASE
	                WHEN PatientAppointments.DeletedUserID > 0 THEN 'Deleted'
	                WHEN PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 1 THEN 'CancelledNoShow'
	                WHEN PatientAppointments.Cancelled = 1 AND LOWER(IFNULL(ReasonApptCancel.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
	                WHEN PatientAppointments.Cancelled = 1 THEN 'Cancelled'
	                WHEN PatientAppointments.CheckedOut = 1 THEN 'CheckedOut'
	                WHEN PatientAppointments.CheckedIn = 1 THEN 'CheckedIn'
	                WHEN YEAR(PatientAppointments.Confirmed) > 2000 THEN 'Confirmed'
	                ELSE ''
	                END AS Status,
                    CAST(PatientAppointments.Cancelled as unsigned) AS Cancelled,
                    PatientAppointments.CheckedIn, 
                    PatientAppointments.CheckedOut, 
                    PatientAppointments.NoShow, 
                    PatientAppointments.DeletedUserID > 0 AS Deleted,
                    PatientAppointments.Confirmed 
                FROM PatientAppointments
                LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                LEFT JOIN AppointmentCategories ON AppointmentCategories.Id = EventType.AppointmentCategoryId
                WHERE 1=1 AND PatientId = ?PatientId
                ORDER BY ApptDate DESC
                LIMIT ?pageSize OFFSET ?pageStart
                ";

            if (!IncludePastAppointments)
            {
                // Without past appointments, both queries keep only dates after 90 days before
                // today, so count and data stay consistent.
                strSqlCount = strSqlCount.Replace("1=1 AND ", "1=1 AND ApptDate > date_add(Current_Date, interval -90 day) AND ");
                strSqlData = strSqlData.Replace("1=1 AND ", "1=1 AND ApptDate > date_add(Current_Date, interval -90 day) AND ");
            }

            // One dictionary serves both queries. The offset is size times page, so page 2 at size
            // 20 skips 40 rows. The count query has no paging placeholders.
            Dictionary<string, object> ParametersHashTable = new Dictionary<string, object>() {
                { "?PatientId", PatientId },
                { "?pageSize", getAppointmentsResponse.PageSize },
                { "?pageStart", getAppointmentsResponse.PageSize * getAppointmentsResponse.Page },
            };

            // The count uses the same patient and date filter as the data query but no LIMIT, so
            // it counts the rows on all pages.
            int counter = Client.GetValue<int>(strSqlCount, ParametersHashTable);
            DataTable dtResources = Client.GetDataTable(strSqlData, ParametersHashTable);

            // Ceiling division. 45 rows at size 20 gives 3 pages, and 0 rows gives 0 pages.
            getAppointmentsResponse.TotalPages = (counter + getAppointmentsResponse.PageSize - 1) / getAppointmentsResponse.PageSize;
            // This is the number of rows on this page, not the total.
            getAppointmentsResponse.PatientAppointmentsCount = dtResources.Rows.Count;
            getAppointmentsResponse.TotalPatientAppointments = counter;

            // Neither query filters deleted or cancelled rows, so they appear here with their
            // flags set.
            foreach (DataRow drAppointment in dtResources.Rows)
            {
                PatientAppointment appointment = new PatientAppointment
                {
                    Id = Convert.ToInt32(drAppointment["Id"]),
                    DateTime = Convert.ToDateTime(drAppointment["DateTime"]),
                    Duration = Convert.ToInt32(drAppointment["Duration"]),
                    EventTypeId = Convert.ToInt32(drAppointment["EventTypeId"]),
                    Reason = Convert.ToString(drAppointment["Reason"]),
                    AppointmentCategoryId = Convert.ToInt32(drAppointment["AppointmentCategoryId"]),
                    AppointmentCategoryName = Convert.ToString(drAppointment["AppointmentCategoryName"]),
                    ProviderId = Convert.ToInt32(drAppointment["ProviderId"]),
                    ProviderName = Convert.ToString(drAppointment["ProviderName"]),
                    LocationId = Convert.ToInt32(drAppointment["LocationId"]),
                    LocationName = Convert.ToString(drAppointment["LocationName"]),
                    LocationCode = Convert.ToString(drAppointment["LocationCode"]),
                    Status = Convert.ToString(drAppointment["Status"]),
                    Cancelled = Convert.ToBoolean(drAppointment["Cancelled"]),
                    CheckedIn = Convert.ToBoolean(drAppointment["CheckedIn"]),
                    CheckedOut = Convert.ToBoolean(drAppointment["CheckedOut"]),
                    NoShow = Convert.ToBoolean(drAppointment["NoShow"]),
                    Deleted = Convert.ToBoolean(drAppointment["Deleted"]),
                    Confirmed = Convert.ToDateTime(drAppointment["Confirmed"]),
                };
                getAppointmentsResponse.PatientAppointments.Add(appointment);
            }

            return getAppointmentsResponse;
        }

        /// <summary>
        /// Validates the patient, then lists all of that patient's appointments in the window,
        /// oldest first. Deleted and cancelled ones are included with their flags.
        /// </summary>
        public List<PatientAppointment> GetPatientAppointments(string practiceMembershipUserName, string user, 
            int patientId,
            DateTime appointmentDate)
        {
            // Validate PatientId
            if (patientId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Id must be greater than 0.");
            }
            if (!Client.Patients.Exists(patientId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Id {0} does not exist.", patientId));
            }

            // The half-open range covers the calendar day starting at appointmentDate. Passing a
            // time shifts the window to start from that time.
            string strSqlData = @"
                SELECT 
	                ApptId AS Id,
                    ApptDate AS DateTime,
                    ApptDuration AS Duration,
                    EventType.EventTypeId AS EventTypeId,
                    Reason,
                    AppointmentCategories.Id AS AppointmentCategoryId,
                    AppointmentCategories.Name AS AppointmentCategoryName,  
                    Providers.ProviderId,
                    Providers.Provider AS ProviderName,
                    PatientAppointments.ServiceFacilityId AS LocationId,
                    ServiceFacilities.Name AS LocationName,
                    IFNULL(ServiceFacilities.LocationCode, '') AS LocationCode,
                    CASE
	                WHEN PatientAppointments.DeletedUserID > 0 THEN 'Deleted'
	                WHEN PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 1 THEN 'CancelledNoShow'
	                WHEN PatientAppointments.Cancelled = 1 AND LOWER(IFNULL(ReasonApptCancel.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
	                WHEN PatientAppointments.Cancelled = 1 THEN 'Cancelled'
	                WHEN PatientAppointments.CheckedOut = 1 THEN 'CheckedOut'
	                WHEN PatientAppointments.CheckedIn = 1 THEN 'CheckedIn'
	                WHEN YEAR(PatientAppointments.Confirmed) > 2000 THEN 'Confirmed'
	                ELSE ''
	                END AS Status,
                    CAST(PatientAppointments.Cancelled as unsigned) AS Cancelled,
                    PatientAppointments.CheckedIn,
                    PatientAppointments.CheckedOut,
                    PatientAppointments.NoShow,
                    PatientAppointments.DeletedUserID > 0 AS Deleted,
                    PatientAppointments.Confirmed
                FROM PatientAppointments
                LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientAppointments.ServiceFacilityId
                LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                LEFT JOIN AppointmentCategories ON AppointmentCategories.Id = EventType.AppointmentCategoryId
                WHERE 1=1 AND PatientId = ?PatientId
                AND ApptDate >= ?AppointmentDate AND ApptDate < DATE_ADD(?AppointmentDate, INTERVAL 1 DAY)
                ORDER BY ApptDate ASC
                ";

            // The same date parameter is used twice in the SQL, once for each bound of the window.
            Dictionary<string, object> ParametersHashTable = new Dictionary<string, object>() {
                { "?PatientId", patientId },
                { "?AppointmentDate", appointmentDate },
            };

            DataTable dtResources = Client.GetDataTable(strSqlData, ParametersHashTable);
            List<PatientAppointment> patientAppointments = new List<PatientAppointment>();

            foreach (DataRow drAppointment in dtResources.Rows)
            {
                PatientAppointment appointment = new PatientAppointment
                {
                    Id = Convert.ToInt32(drAppointment["Id"]),
                    DateTime = Convert.ToDateTime(drAppointment["DateTime"]),
                    Duration = Convert.ToInt32(drAppointment["Duration"]),
                    EventTypeId = Convert.ToInt32(drAppointment["EventTypeId"]),
                    Reason = Convert.ToString(drAppointment["Reason"]),
                    AppointmentCategoryId = Convert.ToInt32(drAppointment["AppointmentCategoryId"]),
                    AppointmentCategoryName = Convert.ToString(drAppointment["AppointmentCategoryName"]),
                    ProviderId = Convert.ToInt32(drAppointment["ProviderId"]),
                    ProviderName = Convert.ToString(drAppointment["ProviderName"]),
                    LocationId = Convert.ToInt32(drAppointment["LocationId"]),
                    LocationName = Convert.ToString(drAppointment["LocationName"]),
                    LocationCode = Convert.ToString(drAppointment["LocationCode"]),
                    Status = Convert.ToString(drAppointment["Status"]),
                    Cancelled = Convert.ToBoolean(drAppointment["Cancelled"]),
                    CheckedIn = Convert.ToBoolean(drAppointment["CheckedIn"]),
                    CheckedOut = Convert.ToBoolean(drAppointment["CheckedOut"]),
                    NoShow = Convert.ToBoolean(drAppointment["NoShow"]),
                    Deleted = Convert.ToBoolean(drAppointment["Deleted"]),
                    Confirmed = Convert.ToDateTime(drAppointment["Confirmed"]),
                };

                patientAppointments.Add(appointment);
            }

            return patientAppointments;
        }

        /// <summary>
        /// Maps each audit row of an appointment. Every column is converted without null checks, so
        /// the change query must return a value for each one.
        /// </summary>
        public List<SchedulingPatientAppointmentChangesResponse> GetPatientAppointmentChanges(string practiceMembershipUserName, string user, 
            Int32 AppointmentId)
        {
            if (AppointmentId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
            }
            if (!Client.PatientAppointments.Exists(AppointmentId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", AppointmentId));
            }

            // Only the first table of the returned set is read.
            DataSet ds = Client.PatientAppointmentChanges.GetApptChangesByApptId(AppointmentId);
            List<SchedulingPatientAppointmentChangesResponse> patientAppointmentChanges = new List<SchedulingPatientAppointmentChangesResponse>();

            foreach (DataRow drAppointmentChange in ds.Tables[0].Rows)
            {
                // PatientId is mapped as a string here, while the other ids in this record are
                // integers.
                SchedulingPatientAppointmentChangesResponse appointmentChange = new SchedulingPatientAppointmentChangesResponse
                {
                    ApptChangeId = Convert.ToInt32(drAppointmentChange["ApptChangeId"]),
                    ChangeUserId = Convert.ToInt32(drAppointmentChange["ChangeUserId"]),
                    ChangeUserFirstName = Convert.ToString(drAppointmentChange["ChangeUserFirstName"]),
                    ChangeUserLastName = Convert.ToString(drAppointmentChange["ChangeUserLastName"]),
                    Computer = Convert.ToString(drAppointmentChange["Computer"]),
                    OSUser = Convert.ToString(drAppointmentChange["OSUser"]),
                    ChangeTime = Convert.ToDateTime(drAppointmentChange["ChangeTime"]),
                    ApptId = Convert.ToInt32(drAppointmentChange["ApptId"]),
                    PatientId = Convert.ToString(drAppointmentChange["PatientId"]),
                    PatientFirstName = Convert.ToString(drAppointmentChange["PatientFirstName"]),
                    PatientLastName = Convert.ToString(drAppointmentChange["PatientLastName"]),
                    External_Apptid = Convert.ToString(drAppointmentChange["External_Apptid"]),
                    ApptDate = Convert.ToDateTime(drAppointmentChange["ApptDate"]),
                    ApptDuration = Convert.ToInt32(drAppointmentChange["ApptDuration"]),
                    Provider = Convert.ToString(drAppointmentChange["Provider"]),
                    Reason = Convert.ToString(drAppointmentChange["Reason"]),
                    Approved = Convert.ToBoolean(drAppointmentChange["Approved"]),
                    Cancelled = Convert.ToBoolean(drAppointmentChange["Cancelled"]),
                    Checkedin = Convert.ToBoolean(drAppointmentChange["Checkedin"]),
                    Canceltime = Convert.ToDateTime(drAppointmentChange["Canceltime"]),
                    CheckInTime = Convert.ToDateTime(drAppointmentChange["CheckInTime"]),
                    CheckOutTime = Convert.ToDateTime(drAppointmentChange["CheckOutTime"]),
                    CheckedOut = Convert.ToBoolean(drAppointmentChange["CheckedOut"]),
                    CreateUserId = Convert.ToInt32(drAppointmentChange["CreateUserId"]),
                    CreateUserFirstName = Convert.ToString(drAppointmentChange["CreateUserFirstName"]),
                    CreateUserLastName = Convert.ToString(drAppointmentChange["CreateUserLastName"]),
                    CreateSystem = Convert.ToString(drAppointmentChange["CreateSystem"]),
                    CreateDate = Convert.ToDateTime(drAppointmentChange["CreateDate"]),
                    CancelUserId = Convert.ToInt32(drAppointmentChange["CancelUserId"]),
                    CancelUserFirstName = Convert.ToString(drAppointmentChange["CancelUserFirstName"]),
                    CancelUserLastName = Convert.ToString(drAppointmentChange["CancelUserLastName"]),
                    CheckInUserId = Convert.ToInt32(drAppointmentChange["CheckInUserId"]),
                    CheckInUserFirstName = Convert.ToString(drAppointmentChange["CheckInUserFirstName"]),
                    CheckInUserLastName = Convert.ToString(drAppointmentChange["CheckInUserLastName"]),
                    CheckOutUserId = Convert.ToInt32(drAppointmentChange["CheckOutUserId"]),
                    CheckOutUserFirstName = Convert.ToString(drAppointmentChange["CheckOutUserFirstName"]),
                    CheckOutUserLastName = Convert.ToString(drAppointmentChange["CheckOutUserLastName"]),
                    Comments = Convert.ToString(drAppointmentChange["Comments"]),
                    Facility = Convert.ToString(drAppointmentChange["Facility"]),
                    TotalCharge = Convert.ToDouble(drAppointmentChange["TotalCharge"]),
                    TotalPaid = Convert.ToDouble(drAppointmentChange["TotalPaid"]),
                    AmountCollected = Convert.ToDouble(drAppointmentChange["AmountCollected"]),
                    CollectionMethod = Convert.ToString(drAppointmentChange["CollectionMethod"]),
                    TransactionId = Convert.ToString(drAppointmentChange["TransactionId"]),
                    EventTypeId = Convert.ToInt32(drAppointmentChange["EventTypeId"]),
                    EventTypeName = Convert.ToString(drAppointmentChange["EventTypeName"]),
                    PatientTreatmentPlanId = Convert.ToInt32(drAppointmentChange["PatientTreatmentPlanId"]),
                    PatientTreatmentPlanName = Convert.ToString(drAppointmentChange["PatientTreatmentPlanName"]),
                    NoShow = Convert.ToBoolean(drAppointmentChange["NoShow"]),
                    WFStatus = Convert.ToString(drAppointmentChange["WFStatus"]),
                    LastWFChange = Convert.ToDateTime(drAppointmentChange["LastWFChange"]),
                    Confirmed = Convert.ToDateTime(drAppointmentChange["Confirmed"]),
                    DeletedUserId = Convert.ToInt32(drAppointmentChange["DeletedUserId"]),
                    DeletedUserFirstName = Convert.ToString(drAppointmentChange["DeletedUserFirstName"]),
                    DeletedUserLastName = Convert.ToString(drAppointmentChange["DeletedUserLastName"]),
                    DeletedDate = Convert.ToDateTime(drAppointmentChange["DeletedDate"]),
                    ConfirmedUserId = Convert.ToInt32(drAppointmentChange["ConfirmedUserId"]),
                    ConfirmedUserFirstName = Convert.ToString(drAppointmentChange["ConfirmedUserFirstName"]),
                    ConfirmedUserLastName = Convert.ToString(drAppointmentChange["ConfirmedUserLastName"]),
                    ReasonApptCancelId = Convert.ToInt32(drAppointmentChange["ReasonApptCancelId"]),
                    ReasonApptCancelName = Convert.ToString(drAppointmentChange["ReasonApptCancelName"]),
                    EmailReminderDate = Convert.ToDateTime(drAppointmentChange["EmailReminderDate"]),
                    TextReminderDate = Convert.ToDateTime(drAppointmentChange["TextReminderDate"]),
                    IsSync = Convert.ToBoolean(drAppointmentChange["IsSync"]),
                    MyAppointmentNowEmailSent = Convert.ToBoolean(drAppointmentChange["MyAppointmentNowEmailSent"]),
                    MyAppointmentNowSmsSent = Convert.ToBoolean(drAppointmentChange["MyAppointmentNowSmsSent"]),
                    Patient = Convert.ToString(drAppointmentChange["Patient"]),
                    MyAppointmentNowId = Convert.ToInt32(drAppointmentChange["MyAppointmentNowId"])
                };

                patientAppointmentChanges.Add(appointmentChange);
            }

            return patientAppointmentChanges;
        }

        /// <summary>
        /// Applies one status change. UnCancel requires an existing cancel reason id, and UnConfirm
        /// requires an existing confirm reason id, both passed in ValueId.
        /// </summary>
        public void UpdatePatientAppointmentStatus(string practiceMembershipUserName, string user, 
            Int32 AppointmentId,
            String ComputerName,
            String ComputerUserName,
            PatientAppointmentChangeStatus Status,
            Int32 ValueId)
        {
            if (AppointmentId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
            }
            if (!Client.PatientAppointments.Exists(AppointmentId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", AppointmentId));
            }
            // For UnCancel, ValueId is the cancel reason id. It must be positive and must exist.
            if (Status == PatientAppointmentChangeStatus.UnCancel && ValueId <= 0)
            {
                throw new BadRequestException("InvalidId", "Cancel Reason Id must be bigger than 0");
            }
            if (Status == PatientAppointmentChangeStatus.UnCancel && !Client.ReasonApptCancel.Exists(ValueId))
            {
                throw new BadRequestException("NotExists", string.Format("Cancel Reason Id {0} does not exist", ValueId));
            }
            // For UnConfirm, ValueId is the confirm reason id, with the same two checks.
            if (Status == PatientAppointmentChangeStatus.UnConfirm && ValueId <= 0)
            {
                throw new BadRequestException("InvalidId", "Confirm Reason Id must be bigger than 0");
            }
            if (Status == PatientAppointmentChangeStatus.UnConfirm && !Client.ReasonApptConfirms.Exists(ValueId))
            {
                throw new BadRequestException("NotExists", string.Format("Confirm Reason Id {0} does not exist", ValueId));
            }


            // Fetched once before the switch. Only Cancel and In pass it on, while UnCancel passes
            // 0.
            Int32 PatientId = Client.PatientAppointments.GetPatientIdById(AppointmentId);

            // Each status maps to one client call. Any value not listed falls through to default
            // and throws InvalidStatus.
            switch (Status)
            {
                case PatientAppointmentChangeStatus.Canceled: // Update Appt = Cancelled
                    Client.PatientAppointments.Cancel(AppointmentId, true /* cancelled */, 0 /* ReasonApptCancelId */, false /* NoShow */, ComputerName, ComputerUserName, PatientId, null);
                    break;
                case PatientAppointmentChangeStatus.Deleted: // Update Appt = Delete
                    Client.PatientAppointments.Delete(AppointmentId, ComputerName, ComputerUserName, 0, null);
                    break;
                case PatientAppointmentChangeStatus.CheckedOut:
                    Client.PatientAppointments.CheckOut(AppointmentId, ComputerName, ComputerUserName, 0, null);
                    break;
                case PatientAppointmentChangeStatus.CheckedIn: // Update Appt = Check In

                    // Get the default check in  appt flow id from the database
                    int apptFlowId = Client.GlobalSettings.GetDefaultCheckInApptFlowIdById();
                    // The configured default flow id is turned into its status name, which CheckIn
                    // receives.
                    string apptFlowStatus = Client.ApptFlowStatuses.GetNameById(apptFlowId);

                    // A new, empty dictionary is handed to CheckIn.
                    Dictionary<int, Tuple<int, string>> changedWorkflows = new Dictionary<int, Tuple<int, string>>();

                    // CheckIn takes the patient id first and then the appointment id, the reverse
                    // of the other calls.
                    Client.PatientAppointments.CheckIn(PatientId, AppointmentId, apptFlowStatus, ComputerName, ComputerUserName, 0, 0, changedWorkflows);
                    break;
                case PatientAppointmentChangeStatus.UnCancel: // Update Appt = Uncancelled
                    Client.PatientAppointments.Cancel(AppointmentId, false /* cancelled */, ValueId /* ReasonApptCancelId */, false /* NoShow */, ComputerName, ComputerUserName, 0, null);
                    break;
                case PatientAppointmentChangeStatus.UnConfirm: // Update Appt = UnConfirmed
                    Client.PatientAppointments.UpdateConfirmed(AppointmentId, ValueId, ComputerName, ComputerUserName, 0, null);
                    break;
                case PatientAppointmentChangeStatus.ClearNoShow: // Update Appt = ClearNoShow
                    Client.PatientAppointments.ClearNoShowFlag(AppointmentId, ComputerName, ComputerUserName);
                    break;
                case PatientAppointmentChangeStatus.ClearDeleted: // Update Appt = ClearDeletedUserId
                    Client.PatientAppointments.ClearDeletedUserIdFlag(AppointmentId, ComputerName, ComputerUserName);
                    break;
                case PatientAppointmentChangeStatus.ClearCheckedOut: // Update Appt = ClearCheckedOut
                    Client.PatientAppointments.ClearCheckedOutFlag(AppointmentId, ComputerName, ComputerUserName);
                    break;
                case PatientAppointmentChangeStatus.ClearCheckedIn: // Update Appt = ClearCheckedIn
                    Client.PatientAppointments.ClearCheckedInFlag(AppointmentId, ComputerName, ComputerUserName);
                    break;
                case PatientAppointmentChangeStatus.ClearCanceled: // Update Appt = ClearCancelled
                    Client.PatientAppointments.ClearCancelledFlag(AppointmentId, ComputerName, ComputerUserName);
                    break;
                case PatientAppointmentChangeStatus.ClearConfirmed: // Update Appt = ClearConfirmed
                    Client.PatientAppointments.UpdateClearConfirmed(AppointmentId, ComputerName, ComputerUserName);
                    break;
                default:
                    throw new BadRequestException("InvalidStatus", string.Format("Status not supported {0}", Status));
            }
        }

        /// <summary>
        /// Expands office appointments, including recurring ones, into one entry per day they occur
        /// in the range.
        /// </summary>
        public List<SchedulingOfficeAppointmentsResponse> GetOfficeAppointmentsByDatesAndResourceAndLocation(string practiceMembershipUserName, string user, 
            DateTime dtStart,
            DateTime dtEnd,
            List<Int32> ApptResourceIds,
            List<Int32> LocationIds)
        {
            // If there are ApptResourceIds validate they exist
            if (ApptResourceIds != null && ApptResourceIds.Count > 0)
            {
                List<int> idsNotExist = Client.ApptResources.GetNonExistIds(ApptResourceIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "The list of Appt Resource Id [" + string.Join(", ", idsNotExist) + "] do not exist");
                }
            }

            // If there are LocationIds validate they exist
            if (LocationIds != null && LocationIds.Count > 0)
            {
                List<int> idsNotExist = Client.ServiceFacilities.GetNonExistIds(LocationIds);
                if (idsNotExist.Count > 0)
                {
                    throw new BadRequestException("InvalidId", "The list of Location Id [" + string.Join(", ", idsNotExist) + "] do not exist");
                }
            }

            // Both lists are joined directly, so callers must pass non-null lists.
            String strStaffIds = string.Join(",", ApptResourceIds);
            String strFacilityIds = string.Join(",", LocationIds);
            // One query loads the office appointments for the range, resources and facilities.
            // Recurring ones are then expanded in memory.
            DataSet dataSetAppointments = Client.OfficeAppointments.GetByRangeResourceFacility(dtStart, dtEnd, strStaffIds, strFacilityIds);
            // Show office appointments
            List<OfficeAppointment> listResourceOfficeAppointments = getAllOfficeAppointments(dataSetAppointments.Tables[0]);
            return loadWeeklySchedulingOfficeAppointments(dtStart, dtEnd, listResourceOfficeAppointments);
        }

        /// <summary>
        /// Maps rows into OfficeAppointment objects whose recurrence setters let
        /// hasScheduleAppointment decide which days an appointment falls on.
        /// </summary>
        private List<OfficeAppointment> getAllOfficeAppointments(DataTable dataTable)
        {
            List<OfficeAppointment> listResourceAppointmentsAux = new List<OfficeAppointment>();
            // A null table yields an empty list instead of an exception.
            if (dataTable == null)
            {
                return listResourceAppointmentsAux;
            }
            foreach (DataRow drAppt in dataTable.Rows)
            {
                // Plain values are assigned to fields. The range limit and pattern values go
                // through the set* methods on OfficeAppointment.
                OfficeAppointment OfficeAppointmentObj = new OfficeAppointment(Client);
                OfficeAppointmentObj._nOfficeAppointmentId = Convert.ToInt32(drAppt["apptid"]);
                OfficeAppointmentObj._dtApptStartTime = Convert.ToDateTime(drAppt["apptdate"]);
                OfficeAppointmentObj._nApptDuration = Convert.ToInt32(drAppt["apptduration"]);
                OfficeAppointmentObj._strReason = drAppt["reason"].ToString();
                OfficeAppointmentObj._strComments = drAppt["comments"].ToString();
                OfficeAppointmentObj._strFacility = drAppt["facility"].ToString();
                OfficeAppointmentObj._nEventTypeId = Convert.ToInt32(drAppt["eventtypeid"]);
                OfficeAppointmentObj._strBackgroundColor = Convert.ToString(drAppt["backgroundcolor"]);
                OfficeAppointmentObj._strEventType = drAppt["EventTypeName"].ToString();


                OfficeAppointmentObj._bRecurring = Convert.ToBoolean(drAppt["recurring"]);
                OfficeAppointmentObj._nDeletedUserId = Convert.ToInt32(drAppt["deleteduserid"]);
                OfficeAppointmentObj._strCategory = drAppt["EventTypeCategoryName"].ToString();
                OfficeAppointmentObj._nServiceFacilityId = Convert.ToInt32(drAppt["ServiceFacilityId"]);
                OfficeAppointmentObj._strLocationCode = Convert.ToString(drAppt["LocationCode"]);

                // As this is the original appt, this is the info for the first.
                OfficeAppointmentObj._dtOccurrenceStartTime = Convert.ToDateTime(drAppt["startdate"]); // as this is actually the original date, we'll store it here
                OfficeAppointmentObj._nOccurrenceDuration = Convert.ToInt32(drAppt["duration"]);
                // The end of the first occurrence is the start plus its duration. For example,
                // 09:00 plus 45 minutes is 09:45.
                OfficeAppointmentObj._dtOccurrenceEndTime = Convert.ToDateTime(drAppt["startdate"]).AddMinutes(OfficeAppointmentObj._nOccurrenceDuration);

                // Recurrence Values
                OfficeAppointmentObj._dtRangeStartDate = Convert.ToDateTime(drAppt["startdate"]);

                // If RangeType = End By we don't need to use RangeEndDate just
                // set the max occurrences to limit the recurring max occurrences
                OfficeAppointmentObj._dtRangeEndDate = Convert.ToDateTime(drAppt["enddate"]);
                OfficeAppointmentObj._nRangeMaxOccurrences = Convert.ToInt32(drAppt["rangemaxoccurrences"]);
                OfficeAppointmentObj.setRangeLimit(Convert.ToInt32(drAppt["rangelimit"]));

                OfficeAppointmentObj.setPatternFrequency(Convert.ToInt32(drAppt["patternfrequency"]));
                OfficeAppointmentObj._nPatternInterval = Convert.ToInt32(drAppt["patterninterval"]);
                OfficeAppointmentObj.setPatternDaysOfWeek(Convert.ToInt32(drAppt["patterndaysofweek"]));
                OfficeAppointmentObj._nPatternDayOfMonth = Convert.ToInt32(drAppt["patterndayofmonth"]);
                OfficeAppointmentObj._nPatternMonthOfYear = Convert.ToInt32(drAppt["patternmonthofyear"]);
                OfficeAppointmentObj.setPatternOccurrenceOfDayInMonth(Convert.ToInt32(drAppt["patternoccurrenceinmonth"]));
                OfficeAppointmentObj.setPatternType(Convert.ToInt32(drAppt["patterntype"]));

                // Additional dates and exception dates use the same parser, so an empty column
                // gives an empty list.
                OfficeAppointmentObj._arrayAdditionalDates = getExceptionDates(Convert.ToString(drAppt["AdditionalDates"]));
                OfficeAppointmentObj._arrayRemoveDates = getExceptionDates(Convert.ToString(drAppt["ExceptionDates"]));
                // Resource ids are parsed from the comma string, and empty parts are skipped.
                OfficeAppointmentObj._arrayResources = getResourcesIds(Convert.ToString(drAppt["ApptResourceIds"]));

                listResourceAppointmentsAux.Add(OfficeAppointmentObj);
            }
            return listResourceAppointmentsAux;
        }

        /// <summary>
        /// Parses a comma list of dates and skips empty parts, so "" yields an empty list.
        /// </summary>
        private ArrayList getExceptionDates(string strDates)
        {
            ArrayList arrayRet = new ArrayList();
            // DateTime.Parse uses the current culture, so each stored part must parse in it. One
            // bad part throws and stops the mapping of the whole table.
            foreach (string strDate in strDates.Split(','))
            {
                if (strDate.Length > 0)
                {
                    arrayRet.Add(DateTime.Parse(strDate));
                }
            }
            return arrayRet;
        }

        /// <summary>
        /// Parses a comma list of ids and skips empty parts. For example, "4,,9" gives [4, 9].
        /// </summary>
        private List<Int32> getResourcesIds(string strResourcesIds)
        {
            List<Int32> arrayRet = new List<Int32>();
            foreach (string strResourcesId in strResourcesIds.Split(','))
            {
                if (strResourcesId.Length > 0)
                {
                    // Convert.ToInt32 throws FormatException on a non-numeric part, which stops
                    // the mapping of the whole table.
                    arrayRet.Add(Convert.ToInt32(strResourcesId));
                }
            }
            return arrayRet;
        }
        /// <summary>
        /// Walks each day of the range and asks every office appointment whether it occurs that
        /// day. The output is ordered by day, then by input order within each day.
        /// </summary>
        private List<SchedulingOfficeAppointmentsResponse> loadWeeklySchedulingOfficeAppointments(DateTime dtStart, DateTime dtEnd, List<OfficeAppointment> resourceOfficeAppointments)
        {


            List<SchedulingOfficeAppointmentsResponse> schedulingOfficeAppointments = new List<SchedulingOfficeAppointmentsResponse>();

            //load all the days between startdate and enddate
            int rngleast = 0;
            // The day count is inclusive, as in LoadSchedule, so start and end on the same date
            // give one day.
            int rnglength = (dtEnd.Date - dtStart.Date).Days;
            DateTime DayOfDate = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day);

            while (rngleast <= rnglength)
            { //loop through every day in range

                // look thru every officeappointment object and see if it has an appointment on this particular day
                for (int i = 0; i < resourceOfficeAppointments.Count; i++)
                {
                    OfficeAppointment officeAppt = resourceOfficeAppointments[i];
                    // The appointment object decides whether it occurs on this date. It gets the
                    // day at midnight.
                    if (officeAppt.hasScheduleAppointment(DayOfDate.Date))
                    {
                        // StartDate joins this day with the original start's hour and minute and
                        // drops the seconds. An appointment starting at 09:30 shows 09:30 on every
                        // day it occurs.
                        SchedulingOfficeAppointmentsResponse schedulingOfficeAppointment = new SchedulingOfficeAppointmentsResponse
                        {
                            Id = officeAppt._nOfficeAppointmentId,
                            EventTypeId = officeAppt._nEventTypeId,
                            EventTypeName = officeAppt._strEventType,
                            EventTypeCategoryName = officeAppt._strCategory,
                            Reason = officeAppt._strReason,
                            StartDate = new DateTime(DayOfDate.Year, DayOfDate.Month, DayOfDate.Day, officeAppt._dtApptStartTime.Hour, officeAppt._dtApptStartTime.Minute, 0),
                            Duration = officeAppt._nApptDuration,
                            ServiceFacilityId = officeAppt._nServiceFacilityId,
                            ServiceFacilityCode = officeAppt._strLocationCode,
                            BackgroundColor = officeAppt._strBackgroundColor,
                            ApptResourcesIds = officeAppt._arrayResources,
                            Comments = officeAppt._strComments,
                            IsRecurring = officeAppt._bRecurring
                        };
                        schedulingOfficeAppointments.Add(schedulingOfficeAppointment);
                    }// END if (officeAppt.hasScheduleAppointment(DayOfDate))
                } // END for (int i = 0; i < OfficeAppointmentArray.Count; i++)
                rngleast++;
                DayOfDate = DayOfDate.AddDays(1);
            }//END OF DOWHILE

            return schedulingOfficeAppointments;
        }

        /// <summary>
        /// Returns the clock client's server time, the same source that stamps patient appointment
        /// creation.
        /// </summary>
        public DateTime GetServerDateTime(string practiceMembershipUserName, string user)
        {
            return Client.JaltaLioClock.GetServerDateTime();
        }

        /// <summary>
        /// LocationId 0 means all locations. ShowAll false keeps only checked-in, confirmed and
        /// plain statuses.
        /// </summary>
        public List<SchedulingDailyAppointmentsResponse> GetDailyPatientAppointments(string practiceMembershipUserName, string user, 
            DateTime Day,
            Int32 LocationId,
            Boolean ShowAll)
        {
            // Zero is allowed and means no location filter. Only negative ids are rejected.
            if (LocationId < 0)
            {
                throw new BadRequestException("InvalidId", "Location Id must be equals or bigger than 0");
            }

            if (LocationId > 0 && !Client.ServiceFacilities.ExistsById(LocationId))
            {
                throw new BadRequestException("InvalidId", string.Format("Location Id {0} does not exist", LocationId));
            }


            // The phone is the cell number, then the home phone, then the employer phone, with the
            // first non-empty one used.
            string strSql = @"
                    SELECT 
	                    ApptId AS Id,
                        Patients.PatientId,
                        Patients.Firstname AS PatientFirstName,
                        Patients.Lastname AS PatientLastName,
                        IFNULL(PatientPhotos.StorageId, 0) AS StorageId,
                        IF(PatientPresentAddress.cell <> '', PatientPresentAddress.cell, 
                        IF(PatientPresentAddress.homephone <> '', PatientPresentAddress.homephone, 
                        IF(PatientEmployerAddress.phone <> '', PatientEmployerAddress.phone, ''))) AS PatientPhone,
                        AppointmentCategories.Name AS AppointmentCategoryName,
                        Reason AS AppointmentName,
                        ApptDate AS AppointmentDateTime,
                        CASE
	                    WHEN PatientAppointments.DeletedUserID > 0 THEN 'Deleted'
	                    WHEN PatientAppointments.Cancelled = 1 AND PatientAppointments.NoShow = 1 THEN 'CancelledNoShow'
	                    WHEN PatientAppointments.Cancelled = 1 AND LOWER(IFNULL(ReasonApptCancel.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
	                    WHEN PatientAppointments.Cancelled = 1 THEN 'Cancelled'
	                    WHEN PatientAppointments.CheckedOut = 1 THEN 'CheckedOut'
	                    WHEN PatientAppointments.CheckedIn = 1 THEN 'CheckedIn'
	                    WHEN YEAR(PatientAppointments.Confirmed) > 2000 THEN 'Confirmed'
	                    ELSE ''
	                    END AS Status,
                        IF(Providers.Lastname = '' OR Providers.Firstname = '', Providers.Provider, CONCAT(Providers.Firstname, ' ', Providers.Lastname)) AS Provider
                    FROM PatientAppointments
                    LEFT JOIN Patients ON PatientAppointments.Patientid = Patients.PatientId
                    LEFT JOIN PatientPhotos ON Patients.PatientId = PatientPhotos.PatientId
                    LEFT JOIN PatientPresentAddress ON Patients.PatientId = PatientPresentAddress.PatientId
                    LEFT JOIN PatientEmployerAddress ON Patients.PatientId = PatientEmployerAddress.PatientId
                    LEFT JOIN EventType ON EventType.EventTypeId=PatientAppointments.EventTypeId 
                    LEFT JOIN AppointmentCategories ON EventType.AppointmentCategoryId = AppointmentCategories.Id
                    LEFT JOIN Providers ON Providers.Provider = PatientAppointments.Provider
                    LEFT JOIN ReasonApptCancel ON ReasonApptCancel.ReasonApptCancelId = PatientAppointments.ReasonApptCancelId
                    WHERE 1=1 
                    AND ApptDate BETWEEN DATE(?ApptDate) AND DATE_ADD(DATE(?ApptDate), interval 1 day) ";

            if (LocationId > 0)
            {
                // The location id is formatted into the SQL as an integer.
                strSql = strSql.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND PatientAppointments.ServiceFacilityId = {0} ", LocationId));
            }

            if (!ShowAll)
            {
                // HAVING filters on the computed Status alias. It must come after the WHERE
                // conditions and before ORDER BY.
                strSql = strSql + "HAVING Status IN ('CheckedIn', 'Confirmed', '') ";
            }

            // ORDER BY is appended last, after any HAVING clause.
            strSql = strSql + " ORDER BY ApptDate, Patients.LastName, Patients.Firstname";

            // The window runs from midnight of Day to the next midnight. BETWEEN includes both
            // ends, so an appointment at exactly the next midnight is also listed.
            Dictionary<string, object> Params = new Dictionary<string, object>() {
                { "?ApptDate", Day },
            };

            DataTable dtAppts = Client.GetDataTable(strSql, Params);
            List<SchedulingDailyAppointmentsResponse> appts = new List<SchedulingDailyAppointmentsResponse>();
            foreach (DataRow dRow in dtAppts.Rows)
            {
                // Provider shows the first and last name, or the raw provider value when either
                // name part is empty.
                SchedulingDailyAppointmentsResponse getDailyAppointmentsResponse = new SchedulingDailyAppointmentsResponse
                {
                    Id = Convert.ToInt32(dRow["Id"]),
                    PatientId = Convert.ToInt32(dRow["PatientId"]),
                    PatientFirstName = Convert.ToString(dRow["PatientFirstName"]),
                    PatientLastName = Convert.ToString(dRow["PatientLastName"]),
                    PatientPhone = Convert.ToString(dRow["PatientPhone"]), 
                    PatientDownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(dRow["StorageId"])),
                    AppointmentCategoryName = Convert.ToString(dRow["AppointmentCategoryName"]),
                    AppointmentName = Convert.ToString(dRow["AppointmentName"]),
                    AppointmentDateTime = Convert.ToDateTime(dRow["AppointmentDateTime"]),
                    Status = Convert.ToString(dRow["Status"]),
                    Provider = Convert.ToString(dRow["Provider"])
                };
                appts.Add(getDailyAppointmentsResponse);
            }

            return appts;
        }

        /// <summary>
        /// Lists providers whose resource is linked to at least one event type. DISTINCT collapses
        /// one row per linked type.
        /// </summary>
        public List<SchedulingAppointmentTypeProvidersResponse> GetProviders(string practiceMembershipUserName, string user)
        {
            // Disabled providers and disabled resources are included with their flags. A provider
            // is listed only if its resource is linked to some event type.
            string strSql = @"
                        SELECT DISTINCT
	                        Providers.ProviderId AS Id,
                            Providers.Provider AS Name,
                            IFNULL(EventTypeResources.ApptResourceId, 0) AS AppointmentResourceId,
                            Providers.Disabled,
                            IFNULL(ApptResources.Disabled, 1) AS AppointmentResourceDisabled,
                            IFNULL(ProviderPhotos.StorageId, 0) AS StorageId
                        FROM Providers 
                        INNER JOIN EventTypeResources ON Providers.ApptResourceId = EventTypeResources.ApptResourceId
                        INNER JOIN EventType ON EventType.EventTypeId = EventTypeResources.EventTypeId
                        INNER JOIN ApptResources ON Providers.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                        ORDER BY Providers.Provider";

            DataTable dtProviders = Client.GetDataTable(strSql);
            List<SchedulingAppointmentTypeProvidersResponse> providers = new List<SchedulingAppointmentTypeProvidersResponse>();
            foreach (DataRow drProvider in dtProviders.Rows)
            {
                SchedulingAppointmentTypeProvidersResponse resource = new SchedulingAppointmentTypeProvidersResponse
                {
                    Id = Convert.ToInt32(drProvider["Id"]),
                    Name = Convert.ToString(drProvider["Name"]),
                    AppointmentResourceId = Convert.ToInt32(drProvider["AppointmentResourceId"]),
                    Disabled = Convert.ToBoolean(drProvider["Disabled"]),
                    AppointmentResourceDisabled = Convert.ToBoolean(drProvider["AppointmentResourceDisabled"]),
                    PhotoUrl = GetPresignedUrl(Convert.ToInt32(drProvider["StorageId"]))
                };

                providers.Add(resource);
            }

            return providers;
        }

        /// <summary>
        /// Builds patient history widgets from three result sets: the last checked-in visit up to
        /// now, counts per category, and counts per status. Deleted appointments are excluded from
        /// the counts.
        /// </summary>
        public SchedulingPatientAppointmentsHistoryWidgetsResponse GetPatientAppointmentsHistoryWidgets(string practiceMembershipUserName, string user, Int32 PatientId)
        {
            // Validate PatientId
            if (PatientId <= 0)
            {
                throw new BadRequestException("InvalidId", "Patient Id must be bigger than 0");
            }
            if (!Client.Patients.Exists(PatientId))
            {
                throw new BadRequestException("NotExists", string.Format("Patient Id {0} does not exist", PatientId));
            }

            // Three statements in one batch give three result tables, in this order: last visit,
            // counts per category, counts per status.
            string strSql = @"
                    SELECT ApptDate FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1 AND PatientId = ?patientid AND ApptDate <= NOW() ORDER BY ApptDate DESC LIMIT 1;

                    SELECT
                        IFNULL(AppointmentCategories.Name, 'Other') AS category,
                        COUNT(*) AS total
                    FROM PatientAppointments
                    LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                    LEFT JOIN AppointmentCategories ON AppointmentCategories.Id = EventType.AppointmentCategoryId
                    WHERE PatientAppointments.DeletedUserID = 0 AND PatientId = ?patientid
                    GROUP BY AppointmentCategories.Id
                    ORDER BY total DESC;

                    SELECT status, COUNT(*) AS total FROM (
                        SELECT
                            CASE
                                WHEN PatAppt.DeletedUserID > 0 THEN 'Deleted'
                                WHEN PatAppt.Cancelled = 1 AND PatAppt.NoShow = 1 THEN 'No Show'
                                WHEN PatAppt.Cancelled = 1 AND LOWER(IFNULL(PatApptCancelReason.Label, '')) = 'rescheduled' THEN 'Rescheduled'
                                WHEN PatAppt.Cancelled = 1 THEN 'Cancelled'
                            WHEN PatAppt.CheckedOut = 1 THEN 'Checked Out'
                            WHEN PatAppt.CheckedIn = 1 THEN 'Checked In'
                            WHEN YEAR(PatAppt.Confirmed) > 2000 THEN 'Confirmed'
                            ELSE 'Not Confirmed'
                          END AS Status
                        FROM PatientAppointments PatAppt
                        LEFT JOIN ReasonApptCancel AS PatApptCancelReason ON(PatApptCancelReason.ReasonApptCancelId = PatAppt.ReasonApptCancelId)
                        WHERE PatAppt.DeletedUserID = 0 AND PatientId = ?patientid
                    ) PA
                    GROUP BY status
                    ORDER BY total DESC, status;
                ";

            Dictionary<string, object> ParametersHashTable = new Dictionary<string, object>() {
                { "?PatientId", PatientId },
            };

            // The DEFAULT_TIMEOUT from DataAccessObject is passed explicitly for this
            // multi-statement batch.
            DataSet ds = Client.GetDataSet(strSql, ParametersHashTable, DataAccessObject.DEFAULT_TIMEOUT);

            SchedulingPatientAppointmentsHistoryWidgetsResponse getAppointmentsHistoryWidgetsResponse = new SchedulingPatientAppointmentsHistoryWidgetsResponse
            {
                AppointmentsByCategory = new List<PatientAppointmentHistoryGroup>(),
                AppointmentsByStatus = new List<PatientAppointmentHistoryGroup>()
            };

            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // LastVisit stays at its default when the patient has no past checked-in
                    // appointment.
                    getAppointmentsHistoryWidgetsResponse.LastVisit = Convert.ToDateTime(ds.Tables[0].Rows[0][0]);
                }

                // Types without a category are named 'Other'. Because the GROUP BY is on the
                // category id, they all fall into one group.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow drCategories in ds.Tables[1].Rows)
                    {
                        PatientAppointmentHistoryGroup patientAppointmentHistoryGroup = new PatientAppointmentHistoryGroup();
                        patientAppointmentHistoryGroup.Name = Convert.ToString(drCategories["category"]);
                        patientAppointmentHistoryGroup.Value = Convert.ToInt32(drCategories["total"]);
                        // The total is the sum of category counts, so it counts every non-deleted
                        // appointment.
                        getAppointmentsHistoryWidgetsResponse.TotalAppointments += patientAppointmentHistoryGroup.Value;
                        getAppointmentsHistoryWidgetsResponse.AppointmentsByCategory.Add(patientAppointmentHistoryGroup);
                    }
                }

                if (ds.Tables[2].Rows.Count > 0)
                {
                    foreach (DataRow drStatus in ds.Tables[2].Rows)
                    {
                        PatientAppointmentHistoryGroup patientAppointmentHistoryGroup = new PatientAppointmentHistoryGroup();
                        patientAppointmentHistoryGroup.Name = Convert.ToString(drStatus["status"]);
                        patientAppointmentHistoryGroup.Value = Convert.ToInt32(drStatus["total"]);

                        // The status labels here are the widget query's spelled-out names ("No
                        // Show", "Cancelled"), not the codes used by the other queries.
                        if (patientAppointmentHistoryGroup.Name.ToLower() == "cancelled")
                        {
                            getAppointmentsHistoryWidgetsResponse.CancelledAppointments = patientAppointmentHistoryGroup.Value;
                        }
                        else if (patientAppointmentHistoryGroup.Name.ToLower() == "no show")
                        {
                            getAppointmentsHistoryWidgetsResponse.NoShowAppointments = patientAppointmentHistoryGroup.Value;
                        }

                        // Every status row, including the two copied into the counters above, is
                        // added to AppointmentsByStatus in count order.
                        getAppointmentsHistoryWidgetsResponse.AppointmentsByStatus.Add(patientAppointmentHistoryGroup);
                    }
                }
            }

            return getAppointmentsHistoryWidgetsResponse;
        }

        /// <summary>
        /// Lists enabled resources with flags for being required by the appointment type and by the
        /// provider. Conflicts are added only when type, date, duration and location are all given.
        /// </summary>
        public List<AppointmentsResourcesResponse> GetAppointmentsResources(string practiceMembershipUserName, string user, 
            GetAppointmentsResourcesRequest request)
        {
            // Validate appointment type Id
            if (request.AppointmentTypeId != null)
            { 
                // Each optional field is checked only when present. A null value skips both the
                // check and the matching filter.
                if (request.AppointmentTypeId <= 0)
                {
                    throw new BadRequestException("InvalidId", "Appointment Type Id must be bigger than 0");
                }
                if (!Client.EventType.ExistsById((Int32)(request.AppointmentTypeId)))
                {
                    throw new BadRequestException("InvalidId", string.Format("Appointment Type Id {0} does not exist", request.AppointmentTypeId));
                }
            }

            // Validate provider Id

            if (request.ProviderId != null)
            {
                if (request.ProviderId <= 0)
                {
                    throw new BadRequestException("InvalidId", "Provider Id must be bigger than 0");
                }
                if (!Client.Providers.Exists((Int32)(request.ProviderId)))
                {
                    throw new BadRequestException("InvalidId", string.Format("Provider Id {0} does not exist", request.ProviderId));
                }
            }

            if(request.Duration != null)
            { 
                if (request.Duration <= 0)
                {
                    throw new BadRequestException("InvalidDuration", "Duration must be bigger than 0");
                }
            }

            if (request.LocationId != null)
            {
                if (request.LocationId <= 0)
                {
                    throw new BadRequestException("InvalidId", "Location Id must be bigger than 0");
                }
                if (!Client.ServiceFacilities.ExistsById((Int32)(request.LocationId)))
                {
                    throw new BadRequestException("NotExists", string.Format("Location Id {0} does not exist", request.LocationId));
                }
            }

            // An AppointmentId marks an edit. It goes to the conflict checks so the appointment's
            // own booking is not counted.
            if(request.AppointmentId != null)
            {
                if (request.AppointmentId <= 0)
                {
                    throw new BadRequestException("InvalidId", "Patient Appointment Id must be bigger than 0");
                }
                if (!Client.PatientAppointments.Exists((Int32)(request.AppointmentId)))
                {
                    throw new BadRequestException("NotExists", string.Format("Patient Appointment Id {0} does not exist", request.AppointmentId));
                }
            }




            // These three fragments replace {FIELD}, {TABLE} and {CONDITION}. Left empty, the
            // placeholders simply disappear from the SQL.
            string strSqlDataFields = "";
            string strSqlDataTables = "";
            string strSqlDataConditions = "";

            // Availability is only checked when appt type, date, duration and location are all sent
            bool validateConflicts = (request.AppointmentTypeId != null) && (request.Date != null) && (request.Duration != null) && (request.LocationId != null);

            // If appt type, does appttype join
            // and returns IFNULL(EventTypeResources.Required, 0) AS RequiredByAppointmentType
            if(request.AppointmentTypeId != null)
            {
                // The appointment-type join is added only when a type is given. Without it the
                // RequiredByAppointmentType column does not exist, and the mapping below falls
                // back to false.
                strSqlDataFields += " , IFNULL(EventTypeResources.Required, 0) AS RequiredByAppointmentType";
                strSqlDataTables += @" LEFT JOIN EventTypeResources ON EventTypeResources.ApptResourceId = ApptResources.ApptResourceId
                        LEFT JOIN EventType ON EventTypeResources.EventTypeId = EventType.EventTypeId";

                // With a positive ?EventTypeId, only resources linked to that type pass, one row
                // per link.
                strSqlDataConditions += " AND IFNULL(EventType.Disabled, 0) = 0 AND IFNULL(EventTypeResources.EventTypeId, 0) = ?EventTypeId";
            }

            // RequiredByProvider is true only for the given provider's resource. With no provider,
            // ?ProviderId is 0 and the expression is false for every row.
            string strSqlData = @"SELECT
	                        ApptResources.ApptResourceId AS Id,
                            ApptResources.ResourceType AS Type,
                            ApptResources.ResourceName AS Name,
                            IFNULL(ProviderPhotos.StorageId, 0) AS StorageId,
                            (IFNULL(Providers.ProviderId, 0) = ?ProviderId AND ?ProviderId > 0) AS RequiredByProvider
                            {FIELD}
                        FROM ApptResources
                        LEFT JOIN Providers ON ApptResources.ApptResourceId = Providers.ApptResourceId
                        LEFT JOIN ProviderPhotos ON Providers.ProviderId = ProviderPhotos.ProviderId
                        {TABLE}
                        WHERE ApptResources.Disabled = 0 AND
                            IFNULL(Providers.Disabled, 0) = 0
                            {CONDITION}
                        ORDER BY ApptResources.ResourceName";

            // Each placeholder appears once, so the order of these three replacements does not
            // matter.
            strSqlData = strSqlData.Replace("{FIELD}", strSqlDataFields);
            strSqlData = strSqlData.Replace("{TABLE}", strSqlDataTables);
            strSqlData = strSqlData.Replace("{CONDITION}", strSqlDataConditions);

            // Null ids are bound as 0.
            Dictionary<string, object> ParametersHashTable = new Dictionary<string, object>() { 
                { "?ProviderId", request.ProviderId??0 },
                { "?EventTypeId", request.AppointmentTypeId??0 }
            };

            DataTable dtResources = Client.GetDataTable(strSqlData, ParametersHashTable);
            List<AppointmentsResourcesResponse> appointmentResourcesResponses = new List<AppointmentsResourcesResponse>();

            // The caches are reset per request and shared by all resources checked in the loop.
            InitializeDictionary();

            // A null Date leaves both bounds null. They are used only when validateConflicts is
            // true, which requires a Date.
            DateTime? dtStart = request.Date?.Date;
            DateTime? dtEnd = request.Date?.Date.AddDays(1);

            foreach (DataRow drResource in dtResources.Rows)
            {

                AppointmentsResourcesResponse @record = new AppointmentsResourcesResponse 
                { 
                    Id = Convert.ToInt32(drResource["Id"]),
                    Type = Convert.ToInt32(drResource["Type"]),
                    Name = Convert.ToString(drResource["Name"]),
                    DownloadPhotoUrl = GetPresignedUrl(Convert.ToInt32(drResource["StorageId"])),
                    RequiredByAppointmentType = drResource.Table.Columns.Contains("RequiredByAppointmentType") ? Convert.ToBoolean(drResource["RequiredByAppointmentType"]) : false,
                    RequiredByProvider = Convert.ToBoolean(drResource["RequiredByProvider"])
                };

                // validateConflicts already requires Date, type, duration and location, so only
                // AppointmentId can fall back to 0, which is treated as a new appointment.
                if (validateConflicts)
                {
                    ValidateConflicts(
                        dtStart??DateTime.Now,
                        dtEnd??DateTime.Now,
                        request.Date??DateTime.Now,
                        request.AppointmentTypeId??0,
                        request.Duration??0,
                        request.LocationId??0,
                        @record.Id,
                        request.AppointmentId??0,
                        @record);
                }
                appointmentResourcesResponses.Add(@record);
            }

            return appointmentResourcesResponses;
        }

        /// <summary>
        /// Sets the conflict fields on the record. With no time conflicts, availability depends on
        /// whether the other resources can be covered. Otherwise the conflicts are sorted into
        /// booking conflicts and time conflicts by header or text.
        /// </summary>
        private void ValidateConflicts(
            DateTime dtStart,
            DateTime dtEnd,
            DateTime dtFind,
            int AppointmentTypeId,
            int nApptTypeDuration,
            int ServiceFacilityId,
            int AppointmentResourceId,
            int AppointmentId,
            AppointmentsResourcesResponse @record)
        {

            // Data loading uses the same cache getters and key forms as GetAvailableStatus.
            ArrayList lstApptResourceIds = new ArrayList();
            lstApptResourceIds.Add(AppointmentResourceId);
            string strResourceIds = String.Join(",", lstApptResourceIds.ToArray());

            List<Int32> availableResourceIds = null;

            List<Int32> serviceFacilities = new List<Int32>();
            serviceFacilities.Add(ServiceFacilityId);

            ArrayList lstServiceFacilityIds = new ArrayList();
            lstServiceFacilityIds.Add(ServiceFacilityId);

            ArrayList lstFacilityIds = new ArrayList();
            lstFacilityIds.Add(ServiceFacilityId);

            // Get data

            DataSet dataSetSchedule = GetDataSetSchedule(dtStart, dtEnd, lstApptResourceIds, lstServiceFacilityIds);
            DataSet dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtStart, dtEnd, lstApptResourceIds, lstFacilityIds);
            DataSet dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtStart, dtEnd, strResourceIds, ServiceFacilityId.ToString());
            DataSet dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtStart, dtEnd, strResourceIds, ServiceFacilityId.ToString());
            DataSet dataSetAppointments = GetDataSetAppointments(dtStart, dtEnd, lstApptResourceIds);

            // Get all the resources
            DataTable allApptResources = Client.ApptResources.GetAllForScheduleConflicts();

            // Unlike GetAvailableStatus, the caller's AppointmentId is passed as the last
            // argument.
            List<Conflict> conflicts = Client.ScheduleManagement.GetConflicts2(
                AppointmentResourceId,
                serviceFacilities,
                AppointmentTypeId,
                dtFind.Date,
                dtFind,
                nApptTypeDuration,
                dataSetSchedule,
                dataSetScheduleBlocks,
                dataSetAppointments,
                dataSetOfficeAppointments,
                dataSetOnlineAppointments,
                new List<Int32>(),
                allApptResources,
                out availableResourceIds,
                false,
                AppointmentId);

            // With no conflicts, the type's other resources are checked for coverage next.
            if (conflicts.Count <= 0)
            {
                // now, required and optional resources will be available
                bool bAvailablePerson = true, bAvailableRoom = true, bAvailableEquipment = true;
                List<int> requiredId = setRequiredAndOptionalAppointmentResources(ServiceFacilityId, AppointmentTypeId, dtFind.Date, dtFind, nApptTypeDuration, AppointmentResourceId, out bAvailablePerson, out bAvailableRoom, out bAvailableEquipment, allApptResources, AppointmentId);


                // When editing an existing appointment, finding any coverable resource is enough
                // to count as available.
                if ((bAvailablePerson && bAvailableRoom && bAvailableEquipment) ||
                    (AppointmentId > 0 && requiredId.Count > 0))
                {
                    @record.AlreadyBookingConflict = false;
                    @record.TimeConflict = false;
                    @record.ConflictCount = 0;
                }
                else
                {
                    // A coverage failure counts as one booking conflict, not a time conflict.
                    @record.AlreadyBookingConflict = true;
                    @record.TimeConflict = false;
                    @record.ConflictCount = 1;
                }
            }
            else 
            {
                // Rooms and Equipment match the header exactly. The other searches match
                // substrings. Schedule, hours, time-off and block conflicts only set TimeConflict
                // and are not counted.
                SearchForConflict(@record, conflicts, "Rooms", "HEADER", false, true);
                SearchForConflict(@record, conflicts, "Equipment", "HEADER", false, true);
                SearchForConflict(@record, conflicts, "Appointment Conflict", "HEADER", false, false);
                SearchForConflict(@record, conflicts, "Office Appointment Conflict", "HEADER", false, false);
                SearchForConflict(@record, conflicts, "The appointment date/time has been reserved by", "TEXT", false, false);
                SearchForConflict(@record, conflicts, "Schedule Conflict", "HEADER", true, false);
                SearchForConflict(@record, conflicts, "Non Working Hours", "HEADER", true, false);
                SearchForConflict(@record, conflicts, "Scheduled Time Off", "HEADER", true, false);
                SearchForConflict(@record, conflicts, "Schedule Block Conflict", "HEADER", true, false);
            }
        }

        /// <summary>
        /// Counts the conflicts whose header or text matches. Time conflicts only raise the flag,
        /// while the others raise AlreadyBookingConflict and add to ConflictCount.
        /// </summary>
        private void SearchForConflict(
            AppointmentsResourcesResponse @record, 
            List<Conflict> conflicts, 
            string search, 
            string field,
            Boolean isTimeConflict,
            Boolean searchEquals)
        {
            int count = 0;
            if (field == "HEADER")
            {
                // Header and text comparisons are case-sensitive, both for equality and for
                // Contains.
                count = conflicts.Count(x => (searchEquals ? x.Header == search : x.Header.Contains(search)));
            }
            if (field == "TEXT")
            {
                count = conflicts.Count(x => (searchEquals ? x.Text == search : x.Text.Contains(search)));
            }

            // Time conflicts only feed TimeConflict and return before the count is updated.
            if(isTimeConflict)
            { 
                @record.TimeConflict = @record.TimeConflict || count > 0;
                return;
            }

            // The flag is OR-ed across searches, so a later search with no match never clears an
            // earlier hit. Counts add up over all the searches that are not time conflicts.
            @record.AlreadyBookingConflict = @record.AlreadyBookingConflict || count > 0;
            @record.ConflictCount += count;
        }
    }
}

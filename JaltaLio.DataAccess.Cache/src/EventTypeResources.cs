/*
 * Builds resource lists for an event type from two cached tables: the rows linking event types to
 * appointment resources, and the appointment resources read through obj.Client.ApptResources. Each
 * method filters the link rows by EventTypeId, matches them to resources on ApptResourceId, drops
 * resources flagged Disabled, sorts by ResourceName, and turns the projected rows into DataSets
 * with ToDataSet. Some methods return one DataSet. The others return six DataSets in a fixed
 * order, split by resourcetype values 0, 1 and 2 and by whether a resource is linked or required.
 * Callers read those six by position, so the order of the Add calls is part of the contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class EventTypeResources
    {
        /// <summary>
        /// Returns enabled resources that are linked to the event type when bAssigned is true, or
        /// not linked when it is false. For example, say event type 7 links resources 3 and 5,
        /// resource 5 is disabled, and resource 4 is enabled and unlinked. Then true yields only 3,
        /// false yields only 4, and 5 appears in neither result.
        /// </summary>
        public static DataSet GetForListView(this IEventTypeResources obj, int nEventTypeId, bool bAssigned)
        {
            var rowEventTypeResourcesList = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"]) == nEventTypeId)
                .Select(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["ApptResourceId"]));
            // Materialising the linked ids once stops the deferred link query from running again
            // for every resource row tested by Contains below.
            var listEventTypeResources = rowEventTypeResourcesList.ToList();

            // && binds tighter than ||, so the inner test reads (bAssigned && linked) ||
            // (!bAssigned && !linked). Every enabled resource therefore falls into exactly one of
            // the two results.
            var listDataTable = DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources)
                .Where(rowApptResources => (!Convert.ToBoolean(rowApptResources["Disabled"])) && (bAssigned && listEventTypeResources.Contains(Convert.ToInt32(rowApptResources["ApptResourceId"])) || (!bAssigned && !listEventTypeResources.Contains(Convert.ToInt32(rowApptResources["ApptResourceId"])))))
                .OrderBy(rowApptResources => rowApptResources["ResourceName"])
                .Select(rowApptResources => new
                {
                    Id = Convert.ToInt32(rowApptResources["apptresourceid"]),
                    Name = Convert.ToString(rowApptResources["resourcename"]),
                    ResourceColor = Convert.ToString(rowApptResources["resourcecolor"])
                });

            return listDataTable.ToDataSet();
        }

        /// <summary>
        /// A left outer join keeps every enabled resource and marks whether the event type links
        /// it. Unlinked resources get Assigned false and Required false. If the same resource is
        /// linked more than once, it appears once for each link.
        /// </summary>
        public static List<DataSet> GetForListView(this IEventTypeResources obj, int nEventTypeId)
        {
            List<DataSet> listReturn = new List<DataSet>();
            var rowEventTypeResourcesList = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"]) == nEventTypeId)
                .Select(rowEventTypeResources => new
                {
                    ApptResourceId = Convert.ToInt32(rowEventTypeResources["ApptResourceId"]),
                    Required = Convert.ToBoolean(rowEventTypeResources["Required"])
                });

            // The `into` clause with DefaultIfEmpty makes this a left join:
            // rowEventTypeResourcesOuter is null when a resource has no link row. That null is
            // what the Assigned and Required values below test.
            var listDataTable = from rowApptResources in DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources).AsEnumerable()
                                join rowEventTypeResources in rowEventTypeResourcesList.AsEnumerable() on Convert.ToInt32(rowApptResources["ApptResourceId"]) equals rowEventTypeResources.ApptResourceId into rowEventTypeResourcesJoin
                                from rowEventTypeResourcesOuter in rowEventTypeResourcesJoin.DefaultIfEmpty()
                                where (!Convert.ToBoolean(rowApptResources["Disabled"]))
                                orderby rowApptResources["ResourceName"]
                                select new {
                                    Id = Convert.ToInt32(rowApptResources["apptresourceid"]),
                                    Name = Convert.ToString(rowApptResources["resourcename"]),
                                    ResourceColor = Convert.ToString(rowApptResources["resourcecolor"]),
                                    ResourceType = Convert.ToInt32(rowApptResources["resourcetype"]),
                                    Assigned = rowEventTypeResourcesOuter != null,
                                    Required = ((rowEventTypeResourcesOuter != null) && rowEventTypeResourcesOuter.Required)
                                };

            // listDataTable is deferred, so each of the six filtered queries enumerates the full
            // join again when its ToDataSet runs. Resources whose resourcetype is not 0, 1 or 2
            // land in none of the six sets.
            var listResourceNotAssignedRoom = listDataTable.Where(row => row.ResourceType == 0 && !row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            // The assigned sets carry a Required column and the unassigned sets do not, so the
            // tables in this list do not all share one schema.
            var listResourceAssignedRoom = listDataTable.Where(row => row.ResourceType == 0 && row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.Required,
                row.ResourceColor
            });

            var listResourceNotAssignedProvider = listDataTable.Where(row => row.ResourceType == 1 && !row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceAssignedProvider = listDataTable.Where(row => row.ResourceType == 1 && row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.Required,
                row.ResourceColor
            });

            var listResourceNotAssignedMachine = listDataTable.Where(row => row.ResourceType == 2 && !row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceAssignedMachine = listDataTable.Where(row => row.ResourceType == 2 && row.Assigned).Select(row => new
            {
                row.Id,
                row.Name,
                row.Required,
                row.ResourceColor
            });

            // Result order is unassigned then assigned for type 0 (indexes 0–1), type 1 (indexes
            // 2–3) and type 2 (indexes 4–5).
            listReturn.Add(listResourceNotAssignedRoom.ToDataSet());
            listReturn.Add(listResourceAssignedRoom.ToDataSet());
            listReturn.Add(listResourceNotAssignedProvider.ToDataSet());
            listReturn.Add(listResourceAssignedProvider.ToDataSet());
            listReturn.Add(listResourceNotAssignedMachine.ToDataSet());
            listReturn.Add(listResourceAssignedMachine.ToDataSet());
            return listReturn;
        }

        /// <summary>
        /// Unlike the two-argument GetForListView, this uses an inner join, so only resources
        /// linked to the event type appear. They are split by the link's Required flag instead of
        /// by Assigned, and all six sets have the same columns: Id, Name, ResourceColor.
        /// </summary>
        public static List<DataSet> GetForAppointmentsListView(this IEventTypeResources obj, int nEventTypeId)
        {
            List<DataSet> listReturn = new List<DataSet>();
            var rowEventTypeResourcesList = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"]) == nEventTypeId)
                .Select(rowEventTypeResources => new {
                    ApptResourceId = Convert.ToInt32(rowEventTypeResources["ApptResourceId"]),
                    Required = Convert.ToBoolean(rowEventTypeResources["Required"])
                });

            // Without DefaultIfEmpty, any resource with no link row for nEventTypeId is dropped
            // here. Any link row that names no enabled resource is dropped as well.
            var listDataTable = from rowApptResources in DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources).AsEnumerable()
                                join rowEventTypeResources in rowEventTypeResourcesList.AsEnumerable() on Convert.ToInt32(rowApptResources["ApptResourceId"]) equals rowEventTypeResources.ApptResourceId
                                where (!Convert.ToBoolean(rowApptResources["Disabled"]))
                                orderby rowApptResources["ResourceName"]
                                select new {
                                    Id = Convert.ToInt32(rowApptResources["apptresourceid"]),
                                    Name = Convert.ToString(rowApptResources["resourcename"]),
                                    ResourceColor = Convert.ToString(rowApptResources["resourcecolor"]),
                                    ResourceType = Convert.ToInt32(rowApptResources["resourcetype"]),
                                    Required = rowEventTypeResources.Required
                                };

            // A linked type-0 resource with Required false goes here; with Required true it goes
            // into the next set. Each linked resource of types 0–2 therefore appears in exactly
            // one of the six sets.
            var listResourceNotRequiredRoom = listDataTable.Where(row => row.ResourceType == 0 && !row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceRequiredRoom = listDataTable.Where(row => row.ResourceType == 0 && row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceNotRequiredProvider = listDataTable.Where(row => row.ResourceType == 1 && !row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceRequiredProvider = listDataTable.Where(row => row.ResourceType == 1 && row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceNotRequiredMachine = listDataTable.Where(row => row.ResourceType == 2 && !row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            var listResourceRequiredMachine = listDataTable.Where(row => row.ResourceType == 2 && row.Required).Select(row => new {
                row.Id,
                row.Name,
                row.ResourceColor
            });

            // Same positional layout as GetForListView: not-required then required for type 0,
            // type 1 and type 2.
            listReturn.Add(listResourceNotRequiredRoom.ToDataSet());
            listReturn.Add(listResourceRequiredRoom.ToDataSet());
            listReturn.Add(listResourceNotRequiredProvider.ToDataSet());
            listReturn.Add(listResourceRequiredProvider.ToDataSet());
            listReturn.Add(listResourceNotRequiredMachine.ToDataSet());
            listReturn.Add(listResourceRequiredMachine.ToDataSet());
            return listReturn;
        }

        /// <summary>
        /// The test counts only enabled linked resources, because it goes through
        /// GetAllByEventTypeId. An event type whose links all point at disabled resources reports
        /// false.
        /// </summary>
        public static bool HasRecordsByEventTypeId(this IEventTypeResources obj, int nEventTypeId)
        {
            DataSet ds = obj.GetAllByEventTypeId(nEventTypeId);
            // A null DataSet, a DataSet with no tables, or an empty first table each count as
            // having no records.
            return ((ds != null) && (ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0));
        }

        /// <summary>
        /// Returns the same rows as GetForListView(nEventTypeId, true): enabled linked resources
        /// ordered by ResourceName, with Id, Name and ResourceColor.
        /// </summary>
        public static DataSet GetAllByEventTypeId(this IEventTypeResources obj, int nEventTypeId)
        {
            var rowEventTypeResourcesList = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["EventTypeId"]) == nEventTypeId)
                .Select(rowEventTypeResources => Convert.ToInt32(rowEventTypeResources["ApptResourceId"]));
            var listEventTypeResources = rowEventTypeResourcesList.ToList();

            // The Contains lookup runs against the list built just above, not the deferred link
            // query, so the link rows are read only once.
            var listDataTable = DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources)
                .Where(rowApptResources => (!Convert.ToBoolean(rowApptResources["Disabled"])) && listEventTypeResources.Contains(Convert.ToInt32(rowApptResources["ApptResourceId"])))
                .OrderBy(rowApptResources => rowApptResources["ResourceName"])
                .Select(rowApptResources => new
                {
                    Id = Convert.ToInt32(rowApptResources["apptresourceid"]),
                    Name = Convert.ToString(rowApptResources["resourcename"]),
                    ResourceColor = Convert.ToString(rowApptResources["resourcecolor"])
                });

            return listDataTable.ToDataSet();
        }
    }
}

/*
 * Builds combo box and list view data that link an event type to service facilities and
 * appointment resources, all from cached rows. The combo box joins the event type's facility links
 * to the facility table and keeps only enabled facilities. It also appends a currently selected
 * facility that would otherwise be missing. The list views split facilities or resources into
 * those assigned to the event type and those not assigned.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class EventTypeServiceFacilities
    {
        public static DataSet GetForComboBoxCache(this IEventTypeServiceFacilities obj, int nEventTypeId, int nSelectedFacilitiyId = 0)
        {
            var eventTypeServiceFacilitiesCache = DataAccessCacheObject.GetCacheDataRows(obj);
            var serviceFacilitiesCache = DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities);

            // The join compares the two servicefacilityid cells as objects, so both columns must
            // hold the same type for rows to match. Links for other event types and disabled
            // facilities are filtered out after the join.
            var joinTable = (from ets in eventTypeServiceFacilitiesCache
                             join sf in serviceFacilitiesCache on ets["servicefacilityid"] equals sf["servicefacilityid"]
                             select new { ets, sf })
                             .Where(a => Convert.ToInt32(a.ets["eventtypeid"]) == nEventTypeId && !Convert.ToBoolean(a.sf["Disabled"])).Select(a => new
                             {
                                 id = a.sf["servicefacilityid"],
                                 name = a.sf["name"]
                             });
            // The query is lazy: ToDataTable enumerates it here, and the Any check below
            // enumerates it again.
            var dataTable = joinTable.ToDataTable();

            // Suppose facility 7 is selected but is disabled or not linked to this event type. Its
            // row is then taken straight from the facility cache, without a Disabled check, and
            // merged in, so the existing selection still appears.
            if (nSelectedFacilitiyId > 0 && !joinTable.Any(item => Convert.ToInt32(item.id) == nSelectedFacilitiyId))
            {
                var require = serviceFacilitiesCache.Where(row => Convert.ToInt32(row["servicefacilityid"]) == nSelectedFacilitiyId)
                    .Select(row => new { id = row["servicefacilityid"], name = row["name"] });
                dataTable.Merge(require.ToDataTable());
            }

            // Sorting through DefaultView and copying with ToTable puts any merged row into name
            // order instead of leaving it at the end.
            dataTable.DefaultView.Sort = "name ASC";
            dataTable = dataTable.DefaultView.ToTable();

            DataSet retSet = new DataSet();
            retSet.Tables.Add(dataTable);
            return retSet;
        }

        /// <summary>
        /// Collects ApptResourceId values from this object's rows for the event type. It then
        /// returns enabled appointment resources sorted by ResourceName: those in the list when
        /// bAssigned is true, and those not in it when bAssigned is false.
        /// </summary>
        public static DataSet GetForListView(this IEventTypeServiceFacilities obj, int nEventTypeId, bool bAssigned)
        {
            IEnumerable<int> for_listview =
                from rowEventTypeResources in DataAccessCacheObject.GetCacheDataRows(obj)
                where
                    Convert.ToInt32(rowEventTypeResources["EventTypeId"]) == nEventTypeId
                select Convert.ToInt32(rowEventTypeResources["ApptResourceId"]);

            // The ids are materialised once, so the cache query does not re-run for every resource
            // checked with Contains.
            List<int> listEventTypeResources = for_listview.ToList();

            return (from rowApptResources in DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources)
                    where
                        !Convert.ToBoolean(rowApptResources["Disabled"]) && (bAssigned ? listEventTypeResources.Contains(Convert.ToInt32(rowApptResources["ApptResourceId"])) : !listEventTypeResources.Contains(Convert.ToInt32(rowApptResources["ApptResourceId"])))
                    orderby rowApptResources["ResourceName"]
                    select new
                    {
                        apptresourceid = Convert.ToInt32(rowApptResources["apptresourceid"]),
                        resourcename = Convert.ToString(rowApptResources["resourcename"]),
                        resourcecolor = Convert.ToString(rowApptResources["resourcecolor"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Returns two DataSets of enabled facilities sorted by Name. Index 0 holds facilities not
        /// linked to the event type, and index 1 holds those that are linked.
        /// </summary>
        public static List<DataSet> GetForListView(this IEventTypeServiceFacilities obj, int nEventTypeId)
        {
            List<DataSet> retset = new List<DataSet>();

            var rowEventTypeFacilities_list =
                from rowEventTypeFacilties in DataAccessCacheObject.GetCacheDataRows(obj)
                where
                    Convert.ToInt32(rowEventTypeFacilties["EventTypeId"]) == nEventTypeId
                select new { ServiceFacilityId = Convert.ToInt32(rowEventTypeFacilties["ServiceFacilityId"]) };

            // Left join on ServiceFacilityId: a facility with no link gets a null outer value and
            // is marked unassigned. A facility linked twice to the event type appears twice.
            var sf = (from rowServiceFacilities in DataAccessCacheObject.GetCacheDataRows(obj.Client.ServiceFacilities).AsEnumerable()
                      join rowEventTypeFacilitiesOuter in rowEventTypeFacilities_list.AsEnumerable()
                      on Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"]) equals rowEventTypeFacilitiesOuter.ServiceFacilityId into rowEventTypeFacilitiesJoin
                      from rowEventTypeFacilitiesOuter in rowEventTypeFacilitiesJoin.DefaultIfEmpty()
                      where !Convert.ToBoolean(rowServiceFacilities["Disabled"])
                      orderby rowServiceFacilities["Name"]
                      select new
                      {
                          Id = Convert.ToInt32(rowServiceFacilities["servicefacilityid"]),
                          Name = Convert.ToString(rowServiceFacilities["name"]),
                          Assigned = (rowEventTypeFacilitiesOuter != null) ? true : false,
                      });

            // sf is lazy, so each of these filters re-runs the join when its DataSet is built.
            // Where keeps the Name order.
            var available = sf.Where(row => !row.Assigned).Select(row => new { row.Id, row.Name });
            var assigned = sf.Where(row => row.Assigned).Select(row => new { row.Id, row.Name });

            retset.Add(available.ToDataSet());
            retset.Add(assigned.ToDataSet());
            return retset;
        }
    }
}

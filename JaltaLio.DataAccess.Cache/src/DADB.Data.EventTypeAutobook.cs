/*
 * Builds list-view DataSets of event types for one event type's autobook entries. Each method
 * first gathers the ApptResourceId values from autobook cache rows whose EventTypeId equals
 * nEventTypeId. It then scans the EventType cache reached through obj.Client, always dropping
 * disabled rows and ordering by Name, and keeps rows according to whether their EventTypeId is in
 * that list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;

namespace JaltaLio.DataAccess.Cache
{
    public static class EventTypeAutobook
    {
        public static DataSet GetForListView(this IEventTypeAutobook obj, int nEventTypeId, bool bAssigned)
        {
            // The list is empty when no autobook row has this event type. With bAssigned true that
            // gives no rows, and with bAssigned false every enabled event type is returned.
            List<int> listEventTypeAutoApprove = obj.GetCacheDataRows().Where(rowEventTypeAutobook => Convert.ToInt32(rowEventTypeAutobook["EventTypeId"]) == nEventTypeId).Select(rowEventTypeAutobook => Convert.ToInt32(rowEventTypeAutobook["ApptResourceId"])).ToList();

            // bAssigned true keeps members of the list and false keeps non-members, so the two
            // calls split the enabled rows between them.
            return obj.Client.EventType.GetCacheDataRows().Where(rowEventType => !Convert.ToBoolean(rowEventType["Disabled"]) && (bAssigned ? listEventTypeAutoApprove.Contains(Convert.ToInt32(rowEventType["EventTypeId"])) : !listEventTypeAutoApprove.Contains(Convert.ToInt32(rowEventType["EventTypeId"])))).OrderBy(rowEventType => rowEventType["Name"]).Select(rowEventType =>
                new {
                    EventTypeId = Convert.ToInt32(rowEventType["EventTypeId"]),
                    Name = Convert.ToString(rowEventType["Name"])
                }
            ).ToDataSet();
        }

        public static DataSet GetAllByEventTypeId(this IEventTypeAutobook obj, int nEventTypeId)
        {
            // Gathered in the same way as in GetForListView, and used here only for inclusion.
            List<int> listEventTypeAutoApprove = obj.GetCacheDataRows().Where(rowEventTypeAutobook => Convert.ToInt32(rowEventTypeAutobook["EventTypeId"]) == nEventTypeId).Select(rowEventTypeAutobook => Convert.ToInt32(rowEventTypeAutobook["ApptResourceId"])).ToList();

            return obj.Client.EventType.GetCacheDataRows().Where(rowEventType => !Convert.ToBoolean(rowEventType["Disabled"]) && listEventTypeAutoApprove.Contains(Convert.ToInt32(rowEventType["EventTypeId"]))).OrderBy(rowEventType => rowEventType["Name"]).Select(rowEventType =>
                new {
                    ApptResourceId = Convert.ToInt32(rowEventType["EventTypeId"]),
                    Name = Convert.ToString(rowEventType["Name"])
                }
            ).ToDataSet();
        }
    }
}

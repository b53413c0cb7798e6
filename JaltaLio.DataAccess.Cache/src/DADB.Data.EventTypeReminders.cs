/*
 * Extension methods over the event type reminder cache rows from IEventTypeReminders: a list view
 * of one event type's reminders, a count of them, and the OrderNum of a single reminder. The list
 * view and the count use the same filter, matching EventTypeId and skipping rows marked Deleted,
 * so the count equals the number of rows in the list view.
 */
using System.Data;
using System.Linq;
using System;

namespace JaltaLio.DataAccess.Cache
{
    public static class EventTypeReminders
    {
        public static DataSet GetForListView(this IEventTypeReminders obj, int nEventTypeId)
        {
            // Sorting uses OrderNum converted to int, so 2 comes before 10 rather than after it as
            // text. Each timing, channel and template column is copied over with a typed
            // conversion.
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["EventTypeId"]) == nEventTypeId && !Convert.ToBoolean(row["Deleted"])).OrderBy(row => Convert.ToInt32(row["OrderNum"])).Select(row => new
            {
                Id = Convert.ToInt32(row["Id"]),
                Name = Convert.ToString(row["Name"]),
                Enabled = Convert.ToBoolean(row["Enabled"]),
                SendText = Convert.ToBoolean(row["SendText"]),
                SendEmail = Convert.ToBoolean(row["SendEmail"]),
                TimePriorToSendDaysType = Convert.ToInt32(row["TimePriorToSendDaysType"]),
                TimePriorToSendDaysValue = Convert.ToInt32(row["TimePriorToSendDaysValue"]),
                TimePriorToSendHoursType = Convert.ToInt32(row["TimePriorToSendHoursType"]),
                TimePriorToSendHoursValue = Convert.ToInt32(row["TimePriorToSendHoursValue"]),
                EmailDocumentTemplateId = Convert.ToInt32(row["EmailDocumentTemplateId"]),
                EmailDocumentTemplatePackageId = Convert.ToInt32(row["EmailDocumentTemplatePackageId"]),
                TextComments = Convert.ToString(row["TextComments"]),
                OrderNum = Convert.ToInt32(row["OrderNum"])
            }).ToDataSet();
        }

        public static int GetCountByEventTypeIdCache(this IEventTypeReminders obj, int nEventTypeId)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["EventTypeId"]) == nEventTypeId && !Convert.ToBoolean(row["Deleted"])).Count();
        }

        public static int GetOrderNumById(this IEventTypeReminders obj, int nId)
        {
            // Deleted rows are searched too. An unknown id returns 0 through FirstOrDefault, and
            // when several rows share the id, the first in cache order wins.
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["Id"]) == nId).Select(row => Convert.ToInt32(row["OrderNum"])).FirstOrDefault();
        }
    }
}

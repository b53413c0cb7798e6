/*
 * Builds a list-view DataSet of cached booker treatment rows, each left-joined to the cached event
 * type whose EventTypeId equals the treatment's ApptTypeId. It also finds a row's Id by its
 * TreatmentId. Rows come from DataAccessCacheObject.GetCacheDataRows, for the treatment cache and
 * for obj.Client.EventType.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class BookerTreatments
    {

        public static DataSet GetForListView(this IBookerTreatments obj)
        {
            // The join range is named rowApptResources but holds event-type rows; DefaultIfEmpty
            // keeps treatments without a matching event type and pairs them with null.
            var q =
                from row in DataAccessCacheObject.GetCacheDataRows(obj)
                from rowApptResources in DataAccessCacheObject.GetCacheDataRows(obj.Client.EventType).Where(rowApptResources => Convert.ToInt32(row["ApptTypeId"]) == Convert.ToInt32(rowApptResources["EventTypeId"])).DefaultIfEmpty()
                select new { row, rowEventType = rowApptResources };

            // Sorted by TreatmentId first, so the category, name and event-type keys only order
            // rows that share a TreatmentId. With no event type, AptTypeInfo becomes " - " and
            // EventTypeId becomes 0.
            return q.OrderBy(a => a.row["TreatmentId"])
                .ThenBy(a => a.row["TreatmentCategoryName"])
                .ThenBy(a => a.row["TreatmentSubCategoryName"])
                .ThenBy(a => a.row["TreatmentName"])
                .ThenBy(a => a.rowEventType?["Code"])
                .ThenBy(a => a.rowEventType?["Name"])
                .Select(a => new
                {
                    Id = Convert.ToInt32(a.row["Id"]),
                    TreatmentId = Convert.ToString(a.row["TreatmentId"]),
                    TreatmentCategoryName = Convert.ToString(a.row["TreatmentCategoryName"]),
                    TreatmentSubCategoryName = Convert.ToString(a.row["TreatmentSubCategoryName"]),
                    TreatmentName = Convert.ToString(a.row["TreatmentName"]),
                    AptTypeInfo = string.Format("{0} - {1}", a.rowEventType?["Code"], a.rowEventType?["Name"]),
                    EventTypeId = Convert.ToInt32(a.rowEventType?["EventTypeId"] ?? 0)
                }).ToDataSet();
        }

        /// <summary>
        /// Returns 0 when no cached row has that TreatmentId.
        /// </summary>
        public static int GetIdByTreatmentId(this IBookerTreatments obj, int nTreatmentId)
        {
            return
                (
                    from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where Convert.ToInt32(row["TreatmentId"]) == nTreatmentId
                    select Convert.ToInt32(row["Id"])
                ).FirstOrDefault();
        }

    }
}

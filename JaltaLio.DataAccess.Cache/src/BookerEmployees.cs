/*
 * Builds a list-view DataSet of cached booker employee rows, each left-joined to the cached
 * appointment resource with the same ApptResourceId. It also looks up a row's Id by its
 * EmployeeId. Both methods read rows through DataAccessCacheObject.GetCacheDataRows.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class BookerEmployees
    {

        public static DataSet GetForListView(this IBookerEmployees obj)
        {
            // DefaultIfEmpty keeps employees with no matching resource and pairs them with a null
            // resource row; an employee matching two resources yields two rows.
            var q =
                from row in DataAccessCacheObject.GetCacheDataRows(obj)
                from rowApptResources in DataAccessCacheObject.GetCacheDataRows(obj.Client.ApptResources).Where(rowApptResources => Convert.ToInt32(row["ApptResourceId"]) == Convert.ToInt32(rowApptResources["ApptResourceId"])).DefaultIfEmpty()
                select new { row, rowApptResources };

            // A null resource row gives an empty ResourceName and an ApptResourceId of 0 through
            // the null-conditional lookups.
            return q.OrderBy(a => a.row["EmployeeId"])
                .ThenBy(a => a.row["EmployeeFirstName"])
                .ThenBy(a => a.row["EmployeeLastName"])
                .ThenBy(a => a.rowApptResources?["ResourceName"])
                .Select(a => new
                {
                    Id = Convert.ToInt32(a.row["Id"]),
                    EmployeeId = Convert.ToString(a.row["EmployeeId"]),
                    EmployeeName = string.Format("{0} {1}", a.row["EmployeeFirstName"], a.row["EmployeeLastName"]),
                    ResourceName = Convert.ToString(a.rowApptResources?["ResourceName"]),
                    ApptResourceId = Convert.ToInt32(a.rowApptResources?["ApptResourceId"] ?? 0)
                }).ToDataSet();
        }

        /// <summary>
        /// Returns 0 when no cached row has that EmployeeId; with duplicates the first row wins.
        /// </summary>
        public static int GetIdByEmployeeId(this IBookerEmployees obj, int nEmployeeId)
        {
            return
                (
                    from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where Convert.ToInt32(row["EmployeeId"]) == nEmployeeId
                    select Convert.ToInt32(row["Id"])
                ).FirstOrDefault();
        }

    }
}

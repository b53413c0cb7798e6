/*
 * Extension methods on IApptFlowStatuses turn cached flow status rows into DataSets for a list
 * view and a combo box. Both sort by OrderNum and then by status name for ties. The other methods
 * look up a single status row, or its name, by id.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ApptFlowStatuses
    {
        public static DataSet GetForListView(this IApptFlowStatuses obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["OrderNum"])
                .ThenBy(row => row["ApptFlowStatus"])
                .Select(row => new
                {
                    ApptFlowStatusId = Convert.ToInt32(row["ApptFlowStatusId"]),
                    ApptFlowStatus = Convert.ToString(row["ApptFlowStatus"]),
                    OrderNum = Convert.ToInt32(row["OrderNum"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Unlike GetForListView, this skips disabled statuses and renames the columns to Id and
        /// Name.
        /// </summary>
        public static DataSet GetForComboBox(this IApptFlowStatuses obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["OrderNum"])
                .ThenBy(row => row["ApptFlowStatus"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["ApptFlowStatusId"]),
                    Name = Convert.ToString(row["ApptFlowStatus"]),
                })
                .ToDataSet();
        }

        public static DataRow GetById(this IApptFlowStatuses obj, int id)
        {
            var cacheTable = DataAccessCacheObject.GetCacheDataTable(obj);
            if (cacheTable != null && cacheTable.Rows.Count > 0)
            {
                return cacheTable.Rows.Find(id);
            }
            return null;
        }

        public static string GetNameById(this IApptFlowStatuses obj, int id)
        {
            var nameRow = GetById(obj, id);
            if (nameRow != null)
            {
                // DataRow column lookup ignores case here, so this reads the same ApptFlowStatus
                // column the queries use. An unknown id gives an empty string rather than null.
                return Convert.ToString(nameRow["apptflowstatus"]);
            }
            return "";
        }
    }
}

/*
 * Provides cached delay reason codes for combo boxes, sorted by description, and as single rows by
 * id.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListDelayReasonCodes
    {
        public static DataSet GetForComboBox(this IListDelayReasonCodes obj, int nSelectedId = 0)
        {
            // Passing the id of a disabled code keeps it in the result; every other disabled code
            // is dropped.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["DelayReasonCodeId"]) == nSelectedId)
                .OrderBy(row => row["Description"])
                .Select(row => new
                {
                    DelayReasonCodeId = Convert.ToInt32(row["DelayReasonCodeId"]),
                    Description = Convert.ToString(row["Description"]),
                })
                .ToDataSet();
        }
        public static DataRow GetById(this IListDelayReasonCodes obj, int id)
        {
            // Rows.Find searches by the cached table's primary key; it is skipped, and null
            // returned, when the table is null or has no rows.
            DataTable dtDelayReasonCodes = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtDelayReasonCodes != null) && (dtDelayReasonCodes.Rows.Count > 0))
            {
                return dtDelayReasonCodes.Rows.Find(id);
            }
            return null;
        }
    }
}

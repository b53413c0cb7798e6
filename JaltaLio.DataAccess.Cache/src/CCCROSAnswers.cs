/*
 * Filters the cached ICCCROSAnswers rows to those whose CChiefComplaintId equals the given id and
 * returns them through ToDataTable.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class CCCROSAnswers
    {

        public static DataTable GetByCChiefComplaintId(this ICCCROSAnswers obj, int nCChiefComplaintID)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["CChiefComplaintId"]) == nCChiefComplaintID).ToDataTable();
        }
    }
}

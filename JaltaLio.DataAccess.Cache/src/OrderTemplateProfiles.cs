/*
 * Serves order template profile lookups from already-cached rows, without a separate query.
 * GetByServiceId keeps the enabled rows for one service and copies six of their columns into a new
 * DataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class OrderTemplateProfiles
    {
        public static DataSet GetByServiceId(this IOrderTemplateProfiles obj, int id)
        {
            // DataRow column lookups by name ignore case when only one column matches, so
            // "ServiceId" and "serviceid" read the same column. A null ServiceId or Disabled value
            // makes Convert throw rather than skip the row.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["ServiceId"]) == id
                        && !Convert.ToBoolean(row["Disabled"])
                    select new
                    {
                        id = Convert.ToInt32(row["id"]),
                        serviceid = Convert.ToInt32(row["serviceid"]),
                        code = Convert.ToString(row["code"]),
                        name = Convert.ToString(row["name"]),
                        type = Convert.ToInt32(row["type"]),
                        disabled = Convert.ToBoolean(row["disabled"])
                    }).ToDataSet();
        }
    }
}

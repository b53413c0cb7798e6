/*
 * Returns the first cached OR cost row, in cache order, whose ServiceFacilityId matches, or null
 * when none does. Later matches are ignored.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ORCost
    {
        public static DataRow GetByServiceFacilityId(this IORCost obj, int nServiceFacilityId)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["ServiceFacilityId"]) == nServiceFacilityId
                    select row).FirstOrDefault();
        }
    }
}

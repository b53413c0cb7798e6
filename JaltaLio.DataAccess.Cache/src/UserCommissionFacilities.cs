/*
 * Resolves the service facilities tied to a user commission. Per-commission link rows supply
 * facility ids, which GetByUserCommissionId matches against the ServiceFacilities cache reached
 * through obj.Client to add display names. A batch variant returns raw commission/facility id
 * pairs for a list of commissions as a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserCommissionFacilities
    {
        public static DataSet GetByUserCommissionId(this IUserCommissionFacilities obj, int nUserCommissionId)
        {
            var listFacilityIds = obj.GetFacilityIdsByUserCommissionId(nUserCommissionId);
            // Filtering runs over the facility rows, so output follows ServiceFacilities cache
            // order. A linked id with no facility row is silently dropped, and a facility linked
            // twice still appears once. Each row costs a linear Contains over the id list.
            var rowResults = obj.Client.ServiceFacilities.GetCacheDataRows().Where(row => listFacilityIds.Contains(Convert.ToInt32(row["ServiceFacilityId"])))
                                                                             .Select(row => new
                                                                             {
                                                                                 id = Convert.ToInt32(row["ServiceFacilityId"]),
                                                                                 text = Convert.ToString(row["Name"])
                                                                             });
            return rowResults.ToDataSet();
        }

        public static List<int> GetFacilityIdsByUserCommissionId(this IUserCommissionFacilities obj, int nUserCommissionId)
        {
            var colUserCommissionFacilityIds = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserCommissionId"]) == nUserCommissionId)
                                                                    .Select(row => Convert.ToInt32(row["FacilityId"]));
            return colUserCommissionFacilityIds.ToList();
        }

        public static DataTable GetFacilityIdsByUserCommissionIds(this IUserCommissionFacilities obj, List<int> nUserCommissionIds)
        {
            // An empty list yields no rows, while a null list throws as soon as a cache row is
            // tested.
            var rowResults = obj.GetCacheDataRows().Where(row => nUserCommissionIds.Contains(Convert.ToInt32(row["UserCommissionId"])))
                                                   .Select(row => new
                                                   {
                                                       UserCommissionId = Convert.ToInt32(row["UserCommissionId"]),
                                                       FacilityId = Convert.ToInt32(row["FacilityId"])
                                                   });
            return rowResults.ToDataTable();
        }
    }
}

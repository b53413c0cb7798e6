/*
 * Resolves the procedures linked to a user commission. Link rows in this cache supply ProcedureId
 * values, and GetByUserCommissionId matches them against the Procedures cache on obj.Client to
 * attach each procedure's Name. A batch method returns commission/procedure id pairs for several
 * commissions at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserCommissionProcedures
    {
        public static DataSet GetByUserCommissionId(this IUserCommissionProcedures obj, int nUserCommissionId)
        {
            var listProcedureIds = obj.GetProcedureIdsByUserCommissionId(nUserCommissionId);
            // Output follows Procedures cache order rather than link order. Ids with no procedure
            // row vanish, and repeated links collapse to one record.
            var rowResults = obj.Client.Procedures.GetCacheDataRows().Where(row => listProcedureIds.Contains(Convert.ToInt32(row["ProcedureId"])))
                                                                     .Select(row => new
                                                                     {
                                                                         id = Convert.ToInt32(row["ProcedureId"]),
                                                                         text = Convert.ToString(row["Name"])
                                                                     });
            return rowResults.ToDataSet();
        }

        public static List<int> GetProcedureIdsByUserCommissionId(this IUserCommissionProcedures obj, int nUserCommissionId)
        {
            // Returns an empty list, not null, when the commission has no procedure links.
            var colUserCommissionProcedureIds = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserCommissionId"]) == nUserCommissionId)
                                                                      .Select(row => Convert.ToInt32(row["ProcedureId"]));
            return colUserCommissionProcedureIds.ToList();
        }

        public static DataTable GetProcedureIdsByUserCommissionIds(this IUserCommissionProcedures obj, List<int> nUserCommissionIds)
        {
            // Each qualifying link row becomes one pair. With ids {3, 4} and links (3,10), (4,10),
            // (3,11), the table holds all three pairs in cache order.
            var rowResults = obj.GetCacheDataRows().Where(row => nUserCommissionIds.Contains(Convert.ToInt32(row["UserCommissionId"])))
                                                   .Select(row => new
                                                   {
                                                       UserCommissionId = Convert.ToInt32(row["UserCommissionId"]),
                                                       ProcedureId = Convert.ToInt32(row["ProcedureId"])
                                                   });
            return rowResults.ToDataTable();
        }
    }
}

/*
 * Finds the first cached anesthesia-cost row for a service facility id, or null when no row has
 * that id.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class AnesthesiaCost {
        public static DataRow GetByServiceFacilityId(this IAnesthesiaCost obj, int nServiceFacilityId) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["ServiceFacilityId"]) == nServiceFacilityId).FirstOrDefault();
        }
    }
}

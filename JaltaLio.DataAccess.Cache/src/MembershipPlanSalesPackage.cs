/*
 * Finds one cached row by primary key, returning null when the table is null or empty or no row
 * has that key.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class MembershipPlanSalesPackage
    {
        public static DataRow GetById(this IMembershipPlanSalesPackage obj, int nId)
        {
            DataTable dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(nId);

            return null;
        }
    }
}

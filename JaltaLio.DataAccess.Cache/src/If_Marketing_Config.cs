/*
 * Returns the first row of the cached marketing config table, or null when that table is missing
 * or has no rows.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class If_Marketing_Config
    {
        public static DataRow GetById(this IIf_Marketing_Config obj)
        {
            var dtResult = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtResult != null && dtResult.Rows.Count > 0)
                return dtResult.Rows[0];
            return null;
        }
    }
}

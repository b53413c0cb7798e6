/*
 * Reads the single cached configuration row with Id 1 and calls Update with the new url, user and
 * password only when at least one of them differs from that row; with no cached row, nothing is
 * updated.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ConfigOptumCodeService
    {

        public static DataRow GetByIdCache(this IConfigOptumCodeService obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["Id"]) == 1).FirstOrDefault();
        }

        public static void UpdateIfNeeded(this IConfigOptumCodeService obj, string url, string user, string password)
        {
            DataRow row = obj.GetByIdCache();
            if (row != null)
            {
                if (Convert.ToString(row["Url"]) != url || Convert.ToString(row["User"]) != user || Convert.ToString(row["Password"]) != password)
                {
                    obj.Update(url, user, password);
                }
            }
        }
        
    }
}

/*
 * Returns the first row from DataAccessCacheObject.GetCacheDataRows for the object, or null when
 * it yields none.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ConfigRamp
    {
        public static DataRow GetFirst(this IConfigRamp obj)
        {
            var row = DataAccessCacheObject.GetCacheDataRows(obj).Select(r => r).FirstOrDefault();
            return row;
        }
    }
}

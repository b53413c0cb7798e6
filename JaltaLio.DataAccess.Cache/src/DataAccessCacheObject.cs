/*
 * Base extension methods that the other cache accessors use to reach their data. The cache client
 * hands back a DataSet for the object, and only its first table is read as the cached table and
 * its rows.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class DataAccessCacheObject
    {
        /// <summary>
        /// Uses the runtime class name of the object, not an interface name.
        /// </summary>
        public static string GetCacheName(this IDataAccessCacheObject obj)
        {
            return obj.GetType().Name;
        }
        public static DataSet GetCacheDataSet(this IDataAccessCacheObject obj)
        {
            return obj.Client.CacheClient.GetCacheDataSet(obj);
        }
        public static DataTable GetCacheDataTable(this IDataAccessCacheObject obj)
        {
            DataSet ds = obj.GetCacheDataSet();
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }
        /// <summary>
        /// Returns null, not an empty sequence, when no table is cached.
        /// </summary>
        public static EnumerableRowCollection<DataRow> GetCacheDataRows(this IDataAccessCacheObject obj)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null)
            {
                return table.AsEnumerable();
            }
            return null;
        }
    }
}

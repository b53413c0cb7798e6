/*
 * Fetches an appointment-view configuration row by key. On a miss it calls InsertIfNotExists,
 * re-reads the cache table and tries Find once more, and the result can still be null if that
 * second search also fails.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserApptViewConfiguration
    {
        public static DataRow GetById(this IUserApptViewConfiguration obj, int id)
        {
            DataRow row = null;
            var dtResults = obj.GetCacheDataTable();
            if (dtResults != null && dtResults.Rows.Count > 0)
            {
                row = dtResults.Rows.Find(id);
            }
            if (row == null)
            {
                obj.InsertIfNotExists();
                dtResults = obj.GetCacheDataTable();
                if (dtResults != null && dtResults.Rows.Count > 0)
                {
                    row = dtResults.Rows.Find(id);
                }
            }
            return row;
        }
    }
}

/*
 * Finds a cached row by primary key, returning null when the cached table is null or has no rows.
 */
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    static public class Lists
    {
        static public DataRow GetById(this ILists obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(id) : null;
        }
    }
}

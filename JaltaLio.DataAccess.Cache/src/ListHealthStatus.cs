/*
 * Maps cached health status rows to id and description pairs for a combo box.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListHealthStatus
    {
        public static DataSet GetForComboBox(this IListHealthStatus obj)
        {
            // No sort is applied, so entries appear in the order the cache returns them.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["id"]),
                    Description = Convert.ToString(row["description"]),
                })
                .ToDataSet();
        }
    }
}

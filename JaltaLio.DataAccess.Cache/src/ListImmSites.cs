/*
 * Turns cached immunization site rows into id and description pairs for a combo box, sorted by
 * description.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListImmSites
    {
        public static DataSet GetForComboBox(this IListImmSites obj)
        {
            // Every row is kept; a DBNull Id makes Convert.ToInt32 throw.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["Description"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Description = Convert.ToString(row["Description"]),
                })
                .ToDataSet();
        }
    }
}

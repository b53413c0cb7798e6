/*
 * Returns every cached city row, sorted by city and reduced to cityid and city, as combo-box data
 * in a DataSet; no rows are filtered out.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Cities
    {

        public static DataSet GetForComboBox(this ICities obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["city"])
                .Select(row => new
                {
                    cityid = Convert.ToInt32(row["cityid"]),
                    city = Convert.ToString(row["city"])
                }).ToDataSet();
        }

    }
}

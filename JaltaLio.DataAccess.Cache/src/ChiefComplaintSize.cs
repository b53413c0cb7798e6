/*
 * Looks up enabled chief-complaint sizes in the cache, either by size text or as combo-box data
 * sorted by size. ExistsBySize is true exactly when GetBySize returns a row.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ChiefComplaintSize
    {

        public static bool ExistsBySize(this IChiefComplaintSize obj, string strSize)
        {
            if (obj.GetBySize(strSize) != null)
            {
                return true;
            }
            return false;
        }

        public static DataRow GetBySize(this IChiefComplaintSize obj, string strSize)
        {
            // This comparison is exact and case-sensitive, unlike the location lookup; disabled
            // rows are skipped and the first match is returned.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["size"]) == strSize)
                .FirstOrDefault();
        }

        public static DataSet GetForComboBox(this IChiefComplaintSize obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["size"])
                .Select(row => new
                {
                    ChiefComplaintSizeId = Convert.ToInt32(row["ChiefComplaintSizeId"]),
                    size = Convert.ToString(row["size"])
                }).ToDataSet();
        }

    }
}

/*
 * Looks up enabled chief-complaint locations in the cache, either by location text or as combo-box
 * data sorted by Location. ExistByLocation is true exactly when GetByLocation finds a row.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ChiefComplaintLocation
    {

        public static bool ExistByLocation(this IChiefComplaintLocation obj, string strLocation)
        {
            if (obj.GetByLocation(strLocation) != null)
            {
                return true;
            }
            return false;
        }

        public static DataRow GetByLocation(this IChiefComplaintLocation obj, string strLocation)
        {
            // Both sides are lowercased, so "Knee" finds a row stored as "knee"; disabled rows
            // never match and the first enabled match is returned.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["Location"]).ToLower() == strLocation.ToLower())
                .FirstOrDefault();
        }

        public static DataSet GetForComboBox(this IChiefComplaintLocation obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Location"])
                .Select(row => new
                {
                    ChiefComplaintLocationId = Convert.ToInt32(row["ChiefComplaintLocationId"]),
                    Location = Convert.ToString(row["Location"])
                }).ToDataSet();
        }

    }
}

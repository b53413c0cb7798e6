/*
 * Reads cached laser treatment types sorted by label for a list view or a combo box, and finds one
 * by id, which GetImageIdById uses to read its ImageId.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class LaserTreatmentType
    {
        public static DataSet GetForListView(this ILaserTreatmentType obj)
        {
            // Includes disabled types and returns the flag as a boolean.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["Label"])
                .Select(row => new
                {
                    lasertreatmenttypeid = Convert.ToInt32(row["lasertreatmenttypeid"]),
                    label = Convert.ToString(row["label"]),
                    disabled = Convert.ToBoolean(row["disabled"]),
                })
                .ToDataSet();
        }
        public static DataSet GetForComboBox(this ILaserTreatmentType obj)
        {
            // Same label order as the list view, with disabled types removed.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToBoolean(row["disabled"]) == false)
                .OrderBy(row => row["Label"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["lasertreatmenttypeid"]),
                    Description = Convert.ToString(row["label"]),
                })
                .ToDataSet();
        }
        public static DataRow GetById(this ILaserTreatmentType obj, int id)
        {
            // Rows.Find relies on the cached table's primary key; a null or empty table returns
            // null.
            DataTable dtSites = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtSites != null) && (dtSites.Rows.Count > 0))
            {
                return dtSites.Rows.Find(id);
            }
            return null;
        }
        /// <summary>
        /// Returns -1 rather than 0 for an unknown id, keeping it apart from a stored ImageId of 0;
        /// a DBNull ImageId makes Convert.ToInt32 throw.
        /// </summary>
        public static int GetImageIdById(this ILaserTreatmentType obj, int id)
        {
            DataRow row = GetById(obj, id);
            if (row != null)
            {
                return Convert.ToInt32(row["ImageId"]);
            }
            return -1;
        }
    }
}

/*
 * Shapes cached laser treatment spot rows for a list view and a combo box, and finds one by id.
 * Both lists sort by OrderNum and then by Label.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class LaserTreatmentSpot
    {
        public static DataSet GetForListView(this ILaserTreatmentSpot obj)
        {
            // Keeps disabled rows and returns disabled as a boolean; ordernum is made text only
            // after sorting, so the order follows the cached column's own values.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["OrderNum"])
                .ThenBy(row => row["Label"])
                .Select(row => new
                {
                    lasertreatmentspotid = Convert.ToInt32(row["lasertreatmentspotid"]),
                    label = Convert.ToString(row["label"]),
                    ordernum = Convert.ToString(row["ordernum"]),
                    disabled = Convert.ToBoolean(row["disabled"]),
                })
                .ToDataSet();
        }
        public static DataSet GetForComboBox(this ILaserTreatmentSpot obj)
        {
            // Disabled spots are removed before sorting.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToBoolean(row["disabled"]) == false)
                .OrderBy(row => row["OrderNum"])
                .ThenBy(row => row["Label"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["lasertreatmentspotid"]),
                    Description = Convert.ToString(row["label"]),
                })
                .ToDataSet();
        }
        public static DataRow GetById(this ILaserTreatmentSpot obj, int id)
        {
            // Rows.Find looks the id up against the table's primary key; a null or empty table
            // returns null.
            DataTable dtSites = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtSites != null) && (dtSites.Rows.Count > 0))
            {
                return dtSites.Rows.Find(id);
            }
            return null;
        }
    }
}

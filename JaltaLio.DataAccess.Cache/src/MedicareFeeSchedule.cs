/*
 * Combo-box data sets over cached Medicare fee schedule rows. GetForComboBox lists every schedule,
 * newest Year first, then by State and Locality, labelled "State Locality".
 * GetForComboBoxByServiceFacility crosses the schedules with the client's cached service
 * facilities and keeps only schedules referenced by an enabled facility, labelled by Locality
 * alone.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class MedicareFeeSchedule
    {
        static public DataSet GetForComboBox(this IMedicareFeeSchedule obj)
        {
            return obj.GetCacheDataRows()
                .OrderByDescending(row => row["Year"])
                .ThenBy(row => row["State"])
                .ThenBy(row => row["Locality"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["MedicareFeeScheduleId"]), string.Format("{0} {1}", Convert.ToString(row["State"]), Convert.ToString(row["Locality"]))))
                .ToDataSet();
        }

        static public DataSet GetForComboBoxByServiceFacility(this IMedicareFeeSchedule obj)
        {
            // Pairs every schedule row with every facility row, then keeps pairs with equal
            // schedule ids, an enabled facility and a positive id; a schedule used by two
            // facilities yields two identical items before Distinct.
            return obj.GetCacheDataRows()
                .SelectMany(row => obj.Client.ServiceFacilities.GetCacheDataRows(), (row, rowServiceFacility) => new { row, rowServiceFacility })
                .Where(a => Convert.ToInt32(a.row["MedicareFeeScheduleId"]) == Convert.ToInt32(a.rowServiceFacility["MedicareFeeScheduleId"])
                    && Convert.ToBoolean(a.rowServiceFacility["Disabled"]) == false && Convert.ToInt32(a.rowServiceFacility["MedicareFeeScheduleId"]) > 0)
                .OrderBy(a => a.row["Locality"])
                .Select(a => new IdNameItem<int, string>(Convert.ToInt32(a.row["MedicareFeeScheduleId"]), Convert.ToString(a.row["Locality"])))
                .Distinct()
                .ToList()
                .ToDataSet();
        }
    }
}

/*
 * Builds a combo-box DataSet from every cached Medicaid agency row, sorted by Name, taking the id
 * from the MedicaidAgency column.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class MedicaidAgencies
    {
        static public DataSet GetForComboBox(this IMedicaidAgencies obj)
        {
            return obj.GetCacheDataRows()
                .OrderBy(row => row["Name"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["MedicaidAgency"]), Convert.ToString(row["Name"])))
                .ToDataSet();
        }
    }
}

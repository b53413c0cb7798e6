/*
 * Builds the employee-status combo data from the cached rows, keeping cache order and all rows,
 * with no filtering or sorting.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class EmployeeStatus
    {
        public static DataSet GetForComboBox(this IEmployeeStatus obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Select(row => new
                {
                    EmployeeStatusId = Convert.ToInt32(row["EmployeeStatusId"]),
                    Name = Convert.ToString(row["Name"])
                })
                .ToDataSet();
        }
    }
}

/*
 * Turns cached marital status rows into a combo box DataSet of MaritalStatusId and Name pairs,
 * sorted by Name, with no rows filtered out.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class MaritalStatus
    {
        /// <summary>
        /// All rows are listed, sorted by Name.
        /// </summary>
        static public DataSet GetForComboBox(this IMaritalStatus obj)
        {
            // Sorting compares the raw Name column values, before they are converted to strings.
            return obj.GetCacheDataRows()
                .OrderBy(row => row["Name"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["MaritalStatusId"]), Convert.ToString(row["Name"])))
                .ToDataSet();
        }
    }
}

/*
 * Builds injury-type combo-box data from the cached rows: enabled rows, sorted by description,
 * become id/description pairs.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListInjuryTypes
    {
        public static DataSet GetForComboBox(this IListInjuryTypes obj)
        {
            // Sorting runs before the Disabled filter, so every cached row is ordered; a DBNull
            // Disabled value makes Convert.ToBoolean throw.
            var result = from row in obj.GetCacheDataRows().OrderBy(row => row["Description"]).Where(row => !Convert.ToBoolean(row["Disabled"]))
                         select new IdNameItem<int, string>(Convert.ToInt32(row["InjuryTypeId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }
    }
}

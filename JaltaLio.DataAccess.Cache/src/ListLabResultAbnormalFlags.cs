/*
 * Turns the cached lab result abnormal flag rows into an enabled-only, description-sorted
 * drop-down list, and finds a flag by its code, returning either the whole row or just its id.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Extension helpers over the cached lab result abnormal flag rows.
    /// </summary>
    public static class ListLabResultAbnormalFlags
    {
        public static DataSet GetForComboBox(this IListLabResultAbnormalFlags obj)
        {
            // Disabled flags are left out of the list, though GetByCode still finds them.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["ListLabResultAbnormalFlagsId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        public static DataRow GetByCode(this IListLabResultAbnormalFlags obj, string strCode)
        {
            // The match is exact and case-sensitive; disabled rows are still searched.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }

        public static int GetIdByCode(this IListLabResultAbnormalFlags obj, string strCode)
        {
            // The id lookup reuses GetByCode, so it has the same exact, case-sensitive matching.
            var dr = GetByCode(obj, strCode);
            if (dr != null)
            {
                return Convert.ToInt32(dr["ListLabResultAbnormalFlagsId"]);
            }
            // A code that matches no row gives 0.
            return 0;
        }
    }
}

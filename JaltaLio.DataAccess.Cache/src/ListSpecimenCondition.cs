/*
 * Extension methods over cached specimen-condition rows: a combo-box DataSet of enabled rows
 * sorted by Description, and a lookup by Code that GetIdByCode reduces to an id.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListSpecimenCondition
    {
        static public DataSet GetForComboBox(this IListSpecimenCondition obj)
        {
            return obj.GetCacheDataRows()
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["ListSpecimenConditionId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Linear scan using exact, case-sensitive string equality; returns the first matching row
        /// or null.
        /// </summary>
        static public DataRow GetByCode(this IListSpecimenCondition obj, string strCode)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["Code"]) == strCode)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row has this code.
        /// </summary>
        static public int GetIdByCode(this IListSpecimenCondition obj, string strCode)
        {
            DataRow dr = obj.GetByCode(strCode);
            return (dr != null) ? Convert.ToInt32(dr["ListSpecimenConditionId"]) : 0;
        }
    }
}

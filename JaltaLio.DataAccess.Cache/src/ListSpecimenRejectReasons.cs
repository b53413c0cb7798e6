/*
 * Extension methods over cached specimen reject reasons: a combo-box DataSet of enabled rows
 * sorted by Description, and a lookup by Description that GetIdByDescription reduces to an id.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListSpecimenRejectReasons
    {
        static public DataSet GetForComboBox(this IListSpecimenRejectReasons obj)
        {
            return obj.GetCacheDataRows()
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["ListSpecimenRejectReasonsId"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive equality on Description; the first match wins if
        /// descriptions repeat, null if none match.
        /// </summary>
        static public DataRow GetByDescription(this IListSpecimenRejectReasons obj, string strDescription)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["Description"]) == strDescription)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row matches.
        /// </summary>
        static public int GetIdByDescription(this IListSpecimenRejectReasons obj, string strDescription)
        {
            DataRow dr = obj.GetByDescription(strDescription);
            return (dr != null) ? Convert.ToInt32(dr["ListSpecimenRejectReasonsId"]) : 0;
        }
    }
}

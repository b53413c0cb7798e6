/*
 * Extension methods over cached specimen types: a combo-box DataSet of enabled rows labelled and
 * sorted by ConceptName, and a lookup by ConceptCode that GetIdByConceptCode reduces to an id.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListSpecimenTypes
    {
        static public DataSet GetForComboBox(this IListSpecimenTypes obj)
        {
            return obj.GetCacheDataRows()
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["ConceptName"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["ListSpecimenTypesId"]), Convert.ToString(row["ConceptName"])))
                .ToDataSet();
        }

        /// <summary>
        /// Linear scan with exact string equality on ConceptCode; returns the first match or null.
        /// </summary>
        static public DataRow GetByConceptCode(this IListSpecimenTypes obj, string strConceptCode)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["ConceptCode"]) == strConceptCode)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row has this concept code.
        /// </summary>
        static public int GetIdByConceptCode(this IListSpecimenTypes obj, string strConceptCode)
        {
            DataRow dr = obj.GetByConceptCode(strConceptCode);
            return (dr != null) ? Convert.ToInt32(dr["ListSpecimenTypesId"]) : 0;
        }
    }
}

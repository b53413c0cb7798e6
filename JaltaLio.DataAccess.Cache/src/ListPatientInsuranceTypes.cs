/*
 * Exposes cached patient insurance types as an enabled combo-box list ordered by id. The code and
 * description getters build on a primary-key row lookup, and a separate method scans the rows for
 * a code. The getters turn a missing row into an empty string instead of null.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListPatientInsuranceTypes
    {
        public static DataSet GetForComboBox(this IListPatientInsuranceTypes obj)
        {
            // Entries are ordered by PatientInsuranceTypeId rather than by Description, so the
            // display order follows the ids.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["PatientInsuranceTypeId"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["PatientInsuranceTypeId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null when the table is absent or empty or the id is not a key; Rows.Find needs a primary
        /// key.
        /// </summary>
        public static DataRow GetById(this IListPatientInsuranceTypes obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Code of the row found by GetById, or an empty string when none exists.
        /// </summary>
        public static string GetCodeById(this IListPatientInsuranceTypes obj, int id)
        {
            var row = GetById(obj, id);
            if (row != null)
            {
                return Convert.ToString(row["Code"]);
            }
            return "";
        }

        /// <summary>
        /// Same pattern as GetCodeById, reading the Description column instead.
        /// </summary>
        public static string GetDescriptionById(this IListPatientInsuranceTypes obj, int id)
        {
            var row = GetById(obj, id);
            if (row != null)
            {
                return Convert.ToString(row["Description"]);
            }
            return "";
        }

        public static DataRow GetByCode(this IListPatientInsuranceTypes obj, string strCode)
        {
            // First row whose Code equals strCode exactly, disabled ones included; null if none.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Code"]) == strCode).FirstOrDefault();
        }
    }
}

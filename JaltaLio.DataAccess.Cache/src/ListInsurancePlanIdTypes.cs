/*
 * Supplies cached insurance plan id types as combo-box data, split by whether a row is flagged for
 * providers or for facilities, plus a primary-key lookup by id. Both list methods keep the
 * caller's current selection listed even when that row is disabled, so a saved value can still be
 * shown.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListInsurancePlanIdTypes
    {
        /// <summary>
        /// A row is listed when Provider equals 1 and it is either enabled or its id equals
        /// nInsurancePlanIdTypeIdToSelect; with selection 7, a disabled provider row 7 stays and a
        /// disabled row 8 is dropped. Rows keep cache order.
        /// </summary>
        public static DataSet GetForComboBoxByProvider(this IListInsurancePlanIdTypes obj, int nInsurancePlanIdTypeIdToSelect)
        {
            var result = from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["Provider"]) == 1 && (!Convert.ToBoolean(row["Disabled"]) || Convert.ToInt32(row["InsurancePlanIdTypeId"]) == nInsurancePlanIdTypeIdToSelect))
                         select new IdNameItem<int, string>(Convert.ToInt32(row["InsurancePlanIdTypeId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Same rule as GetForComboBoxByProvider, applied to the Facility column.
        /// </summary>
        public static DataSet GetForComboBoxByFacility(this IListInsurancePlanIdTypes obj, int nInsurancePlanIdTypeIdToSelect)
        {
            var result = from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["Facility"]) == 1 &&(!Convert.ToBoolean(row["Disabled"]) || Convert.ToInt32(row["InsurancePlanIdTypeId"]) == nInsurancePlanIdTypeIdToSelect))
                         select new IdNameItem<int, string>(Convert.ToInt32(row["InsurancePlanIdTypeId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null for a missing or empty table or an unknown id; Rows.Find requires the cached table
        /// to carry a primary key.
        /// </summary>
        public static DataRow GetById(this IListInsurancePlanIdTypes obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }
    }
}

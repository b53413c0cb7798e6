/*
 * Supplies cached patient release information entries as enabled, description-sorted combo-box
 * pairs, and finds a single row by primary key or by matching text.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListPatientReleaseInformations
    {
        public static DataSet GetForComboBox(this IListPatientReleaseInformations obj)
        {
            // Only enabled rows reach the list, ordered by Description.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["PatientReleaseInformationId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null for a missing or empty table or an unknown id; Rows.Find relies on the table's
        /// primary key.
        /// </summary>
        public static DataRow GetByIdCache(this IListPatientReleaseInformations obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        public static DataRow GetByCodeCache(this IListPatientReleaseInformations obj, string strCode)
        {
            // Matches strCode against the Description column exactly and case-sensitively; the
            // first such row is returned, or null.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Description"]) == strCode).FirstOrDefault();
        }
    }
}

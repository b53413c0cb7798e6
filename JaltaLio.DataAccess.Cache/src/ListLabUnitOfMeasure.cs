/*
 * Serves cached lab units of measure. It builds an enabled, description-sorted combo-box list and
 * looks up a row by primary key. It also maps an Abbrevation column value to its row or id by
 * scanning the cached rows.
 */
using JaltaLio.Common;
#region NameSpaces

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class ListLabUnitOfMeasure
    {
        public static DataSet GetForComboBox(this IListLabUnitOfMeasure obj)
        {
            // Ids come from ListLabUnitofMeasureId, whose lower-case "of" must match the cached
            // column name exactly.
            var result = from row in obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Description"])
                         select new IdNameItem<int, string>(Convert.ToInt32(row["ListLabUnitofMeasureId"]), Convert.ToString(row["Description"]));
            return result.ToDataSet();
        }

        /// <summary>
        /// Null when the table is missing or empty or has no row with that key; Rows.Find needs a
        /// primary key.
        /// </summary>
        public static DataRow GetById(this IListLabUnitOfMeasure obj, int id)
        {
            var tblTemp = obj.GetCacheDataTable();
            if (tblTemp != null && tblTemp.Rows.Count > 0)
            {
                return tblTemp.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Matches the Abbrevation column exactly and case-sensitively, searching disabled rows
        /// too, and returns the first hit or null.
        /// </summary>
        public static DataRow GetByAbbrevation(this IListLabUnitOfMeasure obj, string strAbbrevation)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Abbrevation"]) == strAbbrevation).FirstOrDefault();
        }

        /// <summary>
        /// 0 marks an abbreviation that matched no row.
        /// </summary>
        public static int GetIdByAbbrevation(this IListLabUnitOfMeasure obj, string strAbbrevation)
        {
            var dr = GetByAbbrevation(obj, strAbbrevation);
            if (dr != null)
            {
                return Convert.ToInt32(dr["ListLabUnitofMeasureId"]);
            }
            return 0;
        }
    }
}

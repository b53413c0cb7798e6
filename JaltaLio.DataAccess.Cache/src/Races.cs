/*
 * Looks up cached race rows by description, race value, both together, or primary key. The Id
 * helpers wrap those row lookups and return 0 when nothing matches. Scans take the first matching
 * row in cache order, so a duplicate description or value resolves to whichever row comes first.
 * The list-view and combo-box DataSets sort by OrderNum and then Description.
 */
using JaltaLio.Common;
using JaltaLio.DataAccess.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Races
    {
        public static DataRow GetByDescription(this IRaces obj, string strDescription)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Description"]) == strDescription).FirstOrDefault();
        }

        /// <summary>
        /// A row is checked when its RaceId appears in nSelectedRaceIds, and a null list leaves
        /// every row unchecked. Contains scans the list once for each row.
        /// </summary>
        public static DataSet GetForListView(this IRaces obj, List<int> nSelectedRaceIds)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby row["OrderNum"], row["Description"]
                    select new CheckedListItem<int, string, bool>(Convert.ToInt32(row["RaceId"]), Convert.ToString(row["Description"]), nSelectedRaceIds != null && nSelectedRaceIds.Contains(Convert.ToInt32(row["RaceId"])))).ToDataSet();
        }

        public static DataSet GetForComboBox(this IRaces obj)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby row["OrderNum"], row["Description"]
                    select new IdNameItem<int, string>(Convert.ToInt32(row["RaceId"]), Convert.ToString(row["Description"]))).ToDataSet();
        }

        /// <summary>
        /// On a null or empty table this returns null without calling Find. Otherwise Find looks
        /// the id up by the table's primary key, returning null when the id is absent and throwing
        /// if the table has no primary key.
        /// </summary>
        public static DataRow GetById(this IRaces obj, int id)
        {
            var dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }

        public static int GetIdByRaceValue(this IRaces obj, string strValue)
        {
            var dr = obj.GetByRaceValue(strValue);
            return (dr != null) ? Convert.ToInt32(dr["RaceId"]) : 0;
        }

        public static DataRow GetByRaceValue(this IRaces obj, string strValue)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["RaceValue"]) == strValue).FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty string, not null, when no row has this exact, case-sensitive
        /// description.
        /// </summary>
        public static string GetRaceValueByDescriptionCache(this IRaces obj, string strDescription)
        {
            var dr = obj.GetByDescription(strDescription);
            return (dr != null) ? Convert.ToString(dr["RaceValue"]) : "";
        }

        public static int GetIdByDescriptionAndRaceValue(this IRaces obj, string strDescription, string strValue)
        {
            var dr = obj.GetByDescriptionAndRaceValue(strDescription, strValue);
            return (dr != null) ? Convert.ToInt32(dr["RaceId"]) : 0;
        }

        public static DataRow GetByDescriptionAndRaceValue(this IRaces obj, string strDescription, string strValue)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Description"]) == strDescription && Convert.ToString(row["RaceValue"]) == strValue).FirstOrDefault();
        }

        public static int GetIdByDescription(this IRaces obj, string strDescription)
        {
            var dr = obj.GetByDescription(strDescription);
            return (dr != null) ? Convert.ToInt32(dr["RaceId"]) : 0;
        }
    }
}

/*
 * Serves cached occupation rows as an enabled-only combo-box list, as a full list that carries the
 * disabled flag, and as single-row lookups by id or by description. GetIdByDescription builds on
 * GetByDescription and returns 0 when no description matches.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Occupation
    {
        public static DataSet GetForComboBox(this IOccupation obj)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(rowData["disabled"])
                    orderby rowData["description"]
                    select new
                    {
                        occupationid = Convert.ToInt32(rowData["occupationid"]),
                        description = Convert.ToString(rowData["description"])
                    }).ToDataSet();
        }

        public static DataSet GetForUltraDataRowsCollection(this IOccupation obj)
        {
            // Unlike GetForComboBox, this keeps disabled rows and returns their flag as a column.
            return (from rowData in obj.GetCacheDataRows()
                    orderby rowData["description"]
                    select new
                    {
                        occupationid = Convert.ToInt32(rowData["occupationid"]),
                        description = Convert.ToString(rowData["description"]),
                        disabled = Convert.ToBoolean(rowData["disabled"])
                    }).ToDataSet();
        }

        public static DataRow GetById(this IOccupation obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        public static int GetIdByDescription(this IOccupation obj, string strDescription)
        {
            // A row whose OccupationId is 0 and a description that matches nothing both give 0.
            DataRow row = obj.GetByDescription(strDescription);

            if (row != null)
                return Convert.ToInt32(row["OccupationId"]);

            return 0;
        }

        public static DataRow GetByDescription(this IOccupation obj, string strDescription)
        {
            // The match is exact and ordinal, so "Nurse" does not match "nurse". With duplicate
            // descriptions, the first row in cache order wins.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToString(row["Description"]) == strDescription
                    select row).FirstOrDefault();
        }

        public static DataTable GetAll(this IOccupation obj)
        {
            // Returns the cached rows themselves with all their columns, enabled only and sorted
            // by Description. The result is a DataTable, not a projected DataSet.
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(row["Disabled"])
                    orderby row["Description"]
                    select row).ToDataTable();
        }
    }
}

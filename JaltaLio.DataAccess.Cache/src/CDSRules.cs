/*
 * Serves cached CDS rule rows in three forms: a list view of all rules sorted by RuleName, a table
 * of enabled rules only, and a single row found by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class CDSRules
    {
        
        public static DataSet GetForListView(this ICDSRules obj)
        {
            // Disabled rules stay in the list view and carry their disabled flag.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["RuleName"])
                .Select(row => new
                {
                    cdsruleid = Convert.ToInt32(row["cdsruleid"]),
                    rulename = Convert.ToString(row["rulename"]),
                    disabled = Convert.ToBoolean(row["disabled"])
                }).ToDataSet();
        }

        public static DataTable GetAll(this ICDSRules obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).ToDataTable();
        }

        public static DataRow GetById(this ICDSRules obj, int id)
        {
            // Returns null for a missing or empty cache table; Rows.Find depends on the table's
            // primary key.
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }
    }
}

/*
 * Reads cached CDS rule detail rows, either all rows for one CDSRuleId as a DataTable or a single
 * row by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class CDSRuleDetails
    {

        public static DataTable GetByCDSRuleId(this ICDSRuleDetails obj, int nCDSRuleId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["CDSRuleId"]) == nCDSRuleId).ToDataTable();
        }

        public static DataRow GetById(this ICDSRuleDetails obj, int id)
        {
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);
            // Returns null for a missing or empty cache table; Rows.Find needs a primary key and
            // returns null when no row matches.
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }
    }
}

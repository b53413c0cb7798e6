/*
 * Reads cached patient list rule detail rows, either all rows of one rule copied into a table by
 * ToDataTable, or one row found by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class PatientListRuleDetails
    {
        public static DataTable GetByPatientListRuleId(this IPatientListRuleDetails obj, int nPatientListRuleId)
        {
            return (
                from row in obj.GetCacheDataRows()
                where Convert.ToInt32(row["PatientListRuleId"]) == nPatientListRuleId
                select row
            ).ToDataTable();
        }

        public static DataRow GetById(this IPatientListRuleDetails obj, int id)
        {
            // Returns null for a missing or empty table or when no row matches; Find requires a
            // primary key on the table.
            DataTable table = obj.GetCacheDataTable();

            if ((table != null) && (table.Rows.Count > 0))
            {
                return table.Rows.Find(id);
            }

            return null;
        }
    }
}

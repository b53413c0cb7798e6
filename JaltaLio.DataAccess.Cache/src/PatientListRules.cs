/*
 * Reads cached patient list rules, either as an id-and-name list of one rule type sorted by name
 * for a combo box, or as one row by primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class PatientListRules
    {
        public static DataSet GetForComboBox(this IPatientListRules obj, int ePatientListRuleType)
        {
            return
            (
                from row in obj.GetCacheDataRows()
                where Convert.ToInt32(row["Type"]) == ePatientListRuleType
                orderby row["RuleName"]
                select new
                {
                    patientlistruleid = Convert.ToInt32(row["patientlistruleid"]),
                    rulename = Convert.ToString(row["rulename"])
                }
            ).ToDataSet();
        }

        public static DataRow GetById(this IPatientListRules obj, int id)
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

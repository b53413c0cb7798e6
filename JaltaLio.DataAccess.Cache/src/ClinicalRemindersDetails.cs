/*
 * Looks up clinical reminder detail rows in the cache, either by their parent reminder id or by
 * primary key. GetByClinicalReminderId returns the matching cached rows unchanged, while
 * loadRulesDetails projects the same rows to a fixed set of typed rule fields. Neither method
 * sorts, so rows come out in cache order and searchorder is only carried along as data.
 */
using System;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class ClinicalRemindersDetails
    {
        public static DataTable GetByClinicalReminderId(this IClinicalRemindersDetails obj, int ClinicalReminderId)
        {
            // Parent ids are compared after conversion to int, so a reminder with no details
            // matches no rows.
            return ((from row in DataAccessCacheObject.GetCacheDataRows(obj)
                     where Convert.ToInt32(row["ClinicalReminderId"]) == ClinicalReminderId
                     select row).ToDataTable());
        }

        public static DataRow GetById(this IClinicalRemindersDetails obj, int id)
        {
            // Same lookup as the reminder GetById: a primary-key Find, with null for a missing
            // table, an empty table or an unknown id.
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);

            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }

            return null;
        }

        public static DataSet loadRulesDetails(this IClinicalRemindersDetails obj, int nClinicalReminderId)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where Convert.ToInt32(row["ClinicalReminderId"]) == nClinicalReminderId
                    select new
                    {
                        // Only the four rangefield text columns stay strings; every other rule
                        // field is converted to int.
                        clinicalreminderid = Convert.ToInt32(row["clinicalreminderid"]),
                        openparen = Convert.ToInt32(row["openparen"]),
                        searchfield = Convert.ToInt32(row["searchfield"]),
                        comparetype = Convert.ToInt32(row["comparetype"]),
                        rangefield1string = Convert.ToString(row["rangefield1string"]),
                        rangefield2string = Convert.ToString(row["rangefield2string"]),
                        closeparen = Convert.ToInt32(row["closeparen"]),
                        andor = Convert.ToInt32(row["andor"]),
                        searchorder = Convert.ToInt32(row["searchorder"]),
                        searchnameid = Convert.ToInt32(row["searchnameid"]),
                        rangefield1string2 = Convert.ToString(row["rangefield1string2"]),
                        rangefield2string2 = Convert.ToString(row["rangefield2string2"]),
                        diagCodeIcdVersion = Convert.ToInt32(row["diagCodeIcdVersion"])
                    }).ToDataSet();
        }
    }
}

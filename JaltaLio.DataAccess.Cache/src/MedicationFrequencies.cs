/*
 * Lookups over cached medication frequency rows, mapping id to Name and Name to id.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class MedicationFrequencies
    {
        /// <summary>
        /// Primary-key search; null when the cached table is null or empty.
        /// </summary>
        static public DataRow GetByIdCache(this IMedicationFrequencies obj, int nId)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(nId) : null;
        }

        /// <summary>
        /// No matching name gives 0, the int default from FirstOrDefault; if names repeat, the
        /// first row wins.
        /// </summary>
        static public int GetIdByName(this IMedicationFrequencies obj, string strName)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["Name"]) == strName)
                .Select(row => Convert.ToInt32(row["MedicationFrequencyId"]))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty string for an unknown id.
        /// </summary>
        static public string GetNameById(this IMedicationFrequencies obj, int nId)
        {
            DataRow dr = obj.GetByIdCache(nId);
            return (dr != null) ? Convert.ToString(dr["Name"]) : string.Empty;
        }
    }
}

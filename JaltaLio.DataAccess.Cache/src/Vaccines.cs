/*
 * Lookups and list projections over the cached vaccine table. Name lookups scan the rows for an
 * exact, case-sensitive match and take the first hit, and GetIdByName builds on GetByName. Id
 * lookups use DataRowCollection.Find, which needs the cached table to have a primary key.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class Vaccines
    {
        /// <summary>
        /// Maps a name miss to 0, so 0 is what callers receive for an unknown vaccine.
        /// </summary>
        public static Int32 GetIdByName(this IVaccines obj, string strVaccineName)
        {
            DataRow drVaccine = obj.GetByName(strVaccineName);
            if (drVaccine != null)
                return Convert.ToInt32(drVaccine["VaccineId"]);
            return 0;
        }
        public static DataRow GetByName(this IVaccines obj, string strVaccineName)
        {
            DataRow drVaccine = obj.GetCacheDataRows()
                .Where(row => Convert.ToString(row["VaccineName"]) == strVaccineName)
                .FirstOrDefault();
            return drVaccine;
        }
        /// <summary>
        /// Rows sort on the raw VaccineName object, and Active becomes the text Yes or No rather
        /// than a boolean.
        /// </summary>
        public static DataSet GetForListView(this IVaccines obj)
        {
            return obj.GetCacheDataRows()
                                .OrderBy(row => row["VaccineName"])
                                .Select(row => new
                                {
                                    nVaccineID = Convert.ToInt32(row["VaccineId"]),
                                    strCVXCode = Convert.ToString(row["CVXCode"]),
                                    strVaccineName = Convert.ToString(row["VaccineName"]),
                                    strDescription = Convert.ToString(row["Description"]),
                                    strActive = (Convert.ToBoolean(row["Active"]) ? "Yes": "No")
                                })
                                .ToDataSet();
        }
        /// <summary>
        /// A missing or empty table returns null without calling Find, and Find itself returns null
        /// when no row has that key.
        /// </summary>
        public static DataRow GetByIdCache(this IVaccines obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            else
                return null;
        }
    }
}

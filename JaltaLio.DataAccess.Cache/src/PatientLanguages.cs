/*
 * Lookups over the cached patient language rows: a combo box list sorted by OrderNum and then
 * Language, and first-match searches by language name or by the ISO_Code639_2b column.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class PatientLanguages
    {
        public static DataSet GetForComboBox(this IPatientLanguages obj)
        {
            return
            (
                from row in obj.GetCacheDataRows()
                orderby row["OrderNum"], row["Language"]
                select new
                {
                    patientlanguageid = Convert.ToInt32(row["PatientLanguageId"]),
                    language = Convert.ToString(row["Language"])
                }
            ).ToDataSet();
        }

        public static DataRow GetByLanguage(this IPatientLanguages obj, string strLanguage)
        {
            // String == compares ordinally and is case-sensitive; returns null when nothing
            // matches.
            return
            (
                from row in obj.GetCacheDataRows()
                where Convert.ToString(row["Language"]) == strLanguage
                select row
            ).FirstOrDefault();
        }

        public static DataRow GetByCode(this IPatientLanguages obj, string strCode)
        {
            return
                (
                    from row in obj.GetCacheDataRows()
                    where Convert.ToString(row["ISO_Code639_2b"]) == strCode
                    select row
                ).FirstOrDefault();
        }

        public static int GetIdByLanguage(this IPatientLanguages obj, string strLanguage)
        {
            // Returns 0 when no language matches, since FirstOrDefault yields the default int.
            return
            (
                from row in obj.GetCacheDataRows()
                where Convert.ToString(row["Language"]) == strLanguage
                select Convert.ToInt32(row["PatientLanguageId"])
            ).FirstOrDefault();
        }
    }
}

/*
 * Turns the cached language rows into a combo-box data set of code and name pairs, sorted by
 * language name.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class Languages
    {
        public static DataSet GetForComboBox(this ILanguages obj)
        {
            // The value of each entry is the language code, not a numeric id.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(row => row["LanguageName"])
                .Select(row => new
                {
                    Code = Convert.ToString(row["languagecode"]),
                    Name = Convert.ToString(row["languagename"]),
                })
                .ToDataSet();
        }
    }
}

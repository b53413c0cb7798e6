/*
 * Extension methods over the cached country table: a list view with every country, a combo box
 * with the enabled ones, and lookups by primary key or by exact name. The lookups return the row,
 * its id or one of its ISO 3166 code columns. Each scalar lookup goes through GetById or GetByName
 * and returns 0 or an empty string when no row matches.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Countries
    {
        /// <summary>
        /// Lists disabled countries too, ordered by name.
        /// </summary>
        public static DataSet GetForListView(this ICountries obj)
        {
            return EnumerableRowCollectionExtensions.OrderBy(obj.GetCacheDataRows(), row => row["Country"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["CountryId"]),
                    Name = System.Convert.ToString(row["Country"]),
                    Disabled = System.Convert.ToBoolean(row["Disabled"])
                })
                .ToDataSet();
        }
        public static DataSet GetForComboBox(this ICountries obj)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => !System.Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Country"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["CountryId"]),
                    Name = System.Convert.ToString(row["Country"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Find uses the table's primary key. A missing or empty table yields null.
        /// </summary>
        public static DataRow GetById(this ICountries obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }
        public static string GetIso3166Alpha2ByIdCache(this ICountries obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return System.Convert.ToString(row["iso3166alpha2"]);
            }
            return "";
        }

        /// <summary>
        /// The name match is an ordinal, case-sensitive string comparison, so a lowercase name does
        /// not find a capitalised one. The first matching row wins, disabled or not.
        /// </summary>
        public static DataRow GetByName(this ICountries obj, string strName)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => System.Convert.ToString(row["country"]) == strName).FirstOrDefault();
        }
        public static int GetIdByNameCache(this ICountries obj, string strName)
        {
            DataRow row = obj.GetByName(strName);
            if (row != null)
            {
                return System.Convert.ToInt32(row["CountryId"]);
            }
            return 0;
        }

        /// <summary>
        /// Both ISO helpers repeat the name scan on every call. An empty string means no country
        /// has that name.
        /// </summary>
        public static string GetIso3166Alpha2ByName(this ICountries obj, string strName)
        {
            DataRow row = obj.GetByName(strName);
            if (row != null)
            {
                return System.Convert.ToString(row["iso3166alpha2"]);
            }
            return "";
        }
        public static string GetIso31661ByName(this ICountries obj, string strName)
        {
            DataRow row = obj.GetByName(strName);
            if (row != null)
            {
                return System.Convert.ToString(row["iso3166_1"]);
            }
            return "";
        }
    }
}

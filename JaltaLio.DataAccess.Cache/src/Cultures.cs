/*
 * Extension methods over the cached culture table. Besides the list and combo box projections and
 * lookups by id, three methods read the current culture id from
 * obj.Client.GlobalSettings.GetCultureIdById. They return that culture's date format, phone format
 * or country phone code. A missing culture row gives an empty format string, or the default phone
 * code.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Cultures
    {
        /// <summary>
        /// Includes disabled cultures and their Code, ordered by Name.
        /// </summary>
        public static DataSet GetForListView(this ICultures obj)
        {
            return EnumerableRowCollectionExtensions.OrderBy(obj.GetCacheDataRows(), row => row["Name"])
                 .Select(row => new {
                    Id = System.Convert.ToInt32(row["CultureId"]),
                    Name = System.Convert.ToString(row["Name"]),
                    Code = System.Convert.ToString(row["Code"]),
                    Disabled = System.Convert.ToBoolean(row["Disabled"])
                 })
                .ToDataSet();
        }
        public static DataSet GetForComboBox(this ICultures obj)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => !System.Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Name"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["CultureId"]),
                    Name = System.Convert.ToString(row["Name"])
                 })
                .ToDataSet();
        }

        /// <summary>
        /// Find uses the table's primary key. An empty or missing table returns null.
        /// </summary>
        public static DataRow GetById(this ICultures obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }
        /// <summary>
        /// ToString turns a DBNull code into an empty string, the same result as when no row is
        /// found.
        /// </summary>
        public static string GetCodeById(this ICultures obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return row["code"].ToString();
            }
            return "";
        }
        /// <summary>
        /// Reads the global culture setting on every call instead of keeping it.
        /// </summary>
        public static string GetDateFormat(this ICultures obj)
        {
            int cultureId = obj.Client.GlobalSettings.GetCultureIdById();
            DataRow row = obj.GetById(cultureId);
            if (row != null)
            {
                return row["DateFormat"].ToString();
            }
            return "";
        }
        public static string GetPhoneFormat(this ICultures obj)
        {
            int cultureId = obj.Client.GlobalSettings.GetCultureIdById();
            DataRow row = obj.GetById(cultureId);
            if (row != null)
            {
                return row["PhoneFormat"].ToString();
            }
            return "";
        }
        /// <summary>
        /// Starts at "1" and changes only for the listed codes. The code is lowercased first, so
        /// "EN-AU" gives "61". en-us, en-ca, any other code and a missing culture row all give "1".
        /// </summary>
        public static string GetCountryPhoneCode(this ICultures obj)
        {
            string strCountryPhoneCode = "1";
            string strCode = "";
            int cultureId = obj.Client.GlobalSettings.GetCultureIdById();
            DataRow row = obj.GetById(cultureId);
            if (row != null)
            {
                strCode = row["Code"].ToString();
            }
            switch (strCode.ToLower())
            {
                case "en-us":
                case "en-ca":
                    strCountryPhoneCode = "1";
                    break;
                case "en-au":
                    strCountryPhoneCode = "61";
                    break;
            }
            return strCountryPhoneCode;
        }
    }
}

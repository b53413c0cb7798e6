/*
 * Stores culture rows that pair a culture code with phone and date format strings, and derives
 * phone and format settings for the configured culture from them. Get serves the cached Cultures
 * data set, while GetById and GetCodeById query directly. GetDefaultCountryPhoneCode,
 * GetPhoneFormat and GetDateFormat first ask Client.GlobalSettings for the active culture id and
 * then read that culture's row, so they follow whatever culture is currently configured. Insert
 * and Update refresh DataSetCaching and clear CacheClient under the name Cultures after writing.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Cultures : DataAccessObject, ICultures
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Cultures");
        }

        /// <summary>
        /// Returns the count Execute reports, not the new CultureID. Update overwrites all five
        /// columns of an existing row in the same way.
        /// </summary>
        public int Insert(string strName, string strCode, bool bDisabled, string strPhoneFormat, string strDateFormat)
        {
            const string strSQL = "INSERT INTO Cultures (Name, Code, Disabled, PhoneFormat, DateFormat) VALUES (?Name,?Code,?disabled,?PhoneFormat,?DateFormat)";
            var dicParams = new Dictionary<string, object> {
                    {"?Name", strName},
                    {"?Code", strCode},
                    {"?PhoneFormat", strPhoneFormat},
                    {"?DateFormat", strDateFormat},
                    {"?disabled", bDisabled}
                };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Cultures");
            Client.CacheClient?.ClearCache("Cultures");

            return nAffected;
        }

        public void Update(int nCultureID, string strName, string strCode, bool bDisabled, string strPhoneFormat, string strDateFormat)
        {
            const string strSQL = "UPDATE Cultures SET Name=?Name, Code=?Code, Disabled=?disabled, DateFormat=?DateFormat, PhoneFormat=?PhoneFormat WHERE CultureID=?Cultureid";
            var dicParams = new Dictionary<string, object> {
                    {"?Name", strName},
                    {"?Code", strCode},
                    {"?PhoneFormat", strPhoneFormat},
                    {"?DateFormat", strDateFormat},
                    {"?disabled", bDisabled},
                    {"?Cultureid", nCultureID}
                };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Cultures");
            Client.CacheClient?.ClearCache("Cultures");
        }

        public string GetCodeById(int nCultureID)
        {
            const string strSQL = "SELECT Code FROM Cultures WHERE CultureID = ?CultureId";
            var dicParams = new Dictionary<string, object> { { "?CultureId", nCultureID } };

            return Client.GetValue<string>(strSQL, dicParams);
        }

        public DataRow GetById(int id)
        {
            const string strSQL = "SELECT * FROM Cultures WHERE CultureId = ?CultureId";
            var dicParams = new Dictionary<string, object> { { "?CultureId", id } };

            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Returns default phone code depending of country
        /// </summary>
        /// <returns></returns>
        public string GetDefaultCountryPhoneCode()
        {
            // Starts at "1" so that a culture code matching none of the cases below still yields a
            // code.
            var strResult = "1";

            var nCulture = Client.GlobalSettings.GetCultureIdById();
            // Lowercasing makes the match case-insensitive: a stored code of "en-AU" becomes
            // "en-au" and gives "61", while "EN-US" or "en-CA" give "1".
            switch (GetCodeById(nCulture).ToLower())
            {
                case "en-us":
                case "en-ca":
                    strResult = "1";
                    break;
                case "en-au":
                    strResult = "61";
                    break;
            }

            return strResult;
        }

        /// <summary>
        /// Returns phone format - depending of country
        /// </summary>
        /// <returns></returns>
        public string GetPhoneFormat()
        {
            var nCulture = Client.GlobalSettings.GetCultureIdById();
            var dr = GetById(nCulture);

            // Returns an empty string, not null, when the configured culture id has no row.
            return dr != null ? dr["PhoneFormat"].ToString() : "";
        }

        /// <summary>
        /// Returns Date format - depending of country
        /// </summary>
        /// <returns></returns>
        public string GetDateFormat()
        {
            var nCulture = Client.GlobalSettings.GetCultureIdById();
            var dr = GetById(nCulture);

            return dr != null ? dr["DateFormat"].ToString() : "";
        }

        /// <summary>
        /// Fetches in one row just the three columns the format and phone-code helpers use, for a
        /// culture id the caller supplies instead of the configured one.
        /// </summary>
        public DataRow GetPhoneDateFormatCodeById(int nCultureID)
        {
            const string strSQL = "SELECT PhoneFormat, DateFormat, Code FROM Cultures WHERE CultureID = ?CultureId";
            var dicParams = new Dictionary<string, object> { { "?CultureId", nCultureID } };

            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Applies the same mapping as GetDefaultCountryPhoneCode to a code the caller already has,
        /// without touching the database. en-us and en-ca give "1", en-au gives "61", and anything
        /// else gives "1".
        /// </summary>
        public string GetCountryPhoneCodeByCultureCode(string strCultureCode)
        {
            string strResult = "1";

            switch (strCultureCode.ToLower())
            {
                case "en-us":
                case "en-ca":
                    strResult = "1";
                    break;
                case "en-au":
                    strResult = "61";
                    break;
            }
            return strResult;
        }
    }
}

/*
 * Looks up and maintains country rows, translating between a country's name, its numeric id and
 * its ISO 3166 two-letter code. Get serves the cached Countries data set, while the lookups query
 * the table directly. Insert, Update and Delete each run their statement through Client.Execute,
 * then refresh DataSetCaching and clear CacheClient under the name Countries so Get stops
 * returning the old rows.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Countries : DataAccessObject, ICountries
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Countries");
        }

        /// <summary>
        /// Matches the country column exactly. The line breaks and spaces inside the SQL text are
        /// only whitespace and don't change the query.
        /// </summary>
        public string GetIso3166Alpha2ByName(string strName)
        {
            const string strSQL = "SELECT iso3166alpha2 \r\n" +
                            "                            FROM Countries\r\n" +
                            "                            WHERE country = ?Country";
            var dicParams = new Dictionary<string, object> { { "?Country", strName } };

            return Client.GetValue<string>(strSQL, dicParams);
        }

        public string GetIso3166Alpha2ById(int nId)
        {
            const string strSQL = "SELECT iso3166alpha2 FROM Countries WHERE CountryId = ?nId";
            var dicParams = new Dictionary<string, object> { { "?nId", nId } };

            return Client.GetValue<string>(strSQL, dicParams);
        }

        /// <summary>
        /// Works like GetIso3166Alpha2ByName but returns CountryId, turning a name into the key
        /// that Update and Delete expect.
        /// </summary>
        public int GetIdByName(string strName)
        {
            const string strSQL = "SELECT CountryId FROM Countries WHERE country = ?Country";
            var dicParams = new Dictionary<string, object> { { "?Country", strName } };

            return Client.GetValue<int>(strSQL, dicParams);
        }

        /// <summary>
        /// strISONumber goes to ISO3166Numeric, strISOAlpha2 to ISO3166Alpha2 and strISO3166_1 to
        /// ISO3166_1. Returns the count Execute reports, not the new CountryId.
        /// </summary>
        public int Insert(string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled)
        {
                const string strSQL = "INSERT INTO Countries (Country, ExternalId, ISO3166Numeric, ISO3166Alpha2, ISO3166_1, Disabled) VALUES (?country,?externalid,?iso3166numeric,?iso3166alpha2, ?iso3166_1, ?disabled)";
                var dicParams = new Dictionary<string, object> {
                    {"?country", strCountry},
                    {"?externalid", strExternalId},
                    {"?iso3166numeric", strISONumber},
                    { "?iso3166alpha2", strISOAlpha2},
                    { "?iso3166_1", strISO3166_1},
                    { "?disabled", bDisabled}
                };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Countries");
            Client.CacheClient?.ClearCache("Countries");

            return nAffected;
        }

        /// <summary>
        /// Overwrites all six columns of the row identified by nCountryId, including Disabled, so
        /// unchanged values must be passed back as they are.
        /// </summary>
        public void Update(int nCountryId, string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled)
        {
                const string strSQL = "UPDATE Countries SET Country=?country, ExternalId=?externalid, ISO3166Numeric=?iso3166numeric, ISO3166Alpha2=?iso3166alpha2, ISO3166_1=?iso3166_1, Disabled=?disabled WHERE CountryId=?countryid";
                var dicParams = new Dictionary<string, object> {
                    {"?country", strCountry},
                    {"?externalid", strExternalId},
                    {"?iso3166numeric", strISONumber},
                    { "?iso3166alpha2", strISOAlpha2},
                    { "?iso3166_1", strISO3166_1},
                    { "?disabled", bDisabled},
                    {"?countryid", nCountryId}
                };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Countries");
            Client.CacheClient?.ClearCache("Countries");
        }

        /// <summary>
        /// Deletes a row from the database table, given the primary key
        /// </summary>
        /// <param name="nCountryId">Primary Key</param>
        public void Delete(int nCountryId)
        {
            // Removes the row outright rather than setting Disabled, unlike the soft delete used
            // for quick-pick rows. Lookups by name or code find nothing afterwards.
            const string strSQL = "DELETE FROM Countries WHERE CountryId=?countryid";
            var dicParams = new Dictionary<string, object> { { "?countryid", nCountryId } };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Countries");
            Client.CacheClient?.ClearCache("Countries");
        }

        /// <summary>
        /// The inverse of GetIso3166Alpha2ByName: it matches the two-letter code exactly and
        /// returns the country name.
        /// </summary>
        public string GetCountryNameByIso3166Alpha2(string strIso3166Alpha2)
        {
            const string strSQL = "SELECT country FROM Countries WHERE iso3166alpha2 = ?Iso3166Alpha2";
            var dicParams = new Dictionary<string, object> { { "?Iso3166Alpha2", strIso3166Alpha2 } };

            return Client.GetValue<string>(strSQL, dicParams);
        }
    }
}

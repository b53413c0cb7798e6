/*
 * Reads the "Countries" data set through the inherited Client and inserts, updates or deletes
 * countries by sending named arguments with POST, PUT or DELETE to the "Countries" route. The
 * "Countries" cache entry is cleared after each write returns.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Countries : DataAccessObject, ICountries
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Countries");
        }

        /// <summary>
        /// Returns the integer from the POST. The cache is cleared before returning, and if no
        /// CacheClient is set the clear is skipped.
        /// </summary>
        public int Insert(string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["strCountry"] = strCountry,
                ["strExternalId"] = strExternalId,
                ["strISONumber"] = strISONumber,
                ["strISOAlpha2"] = strISOAlpha2,
                ["strISO3166_1"] = strISO3166_1,
                ["bDisabled"] = bDisabled
            };

            int returnValue = Client.Execute<int>("Countries", "POST", args);
            Client.CacheClient?.ClearCache("Countries");
            return returnValue;
        }

        /// <summary>
        /// Carries nCountryId together with the six record fields Insert takes.
        /// </summary>
        public void Update(int nCountryId, string strCountry, string strExternalId, string strISONumber, string strISOAlpha2, string strISO3166_1, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["nCountryId"] = nCountryId,
                ["strCountry"] = strCountry,
                ["strExternalId"] = strExternalId,
                ["strISONumber"] = strISONumber,
                ["strISOAlpha2"] = strISOAlpha2,
                ["strISO3166_1"] = strISO3166_1,
                ["bDisabled"] = bDisabled
            };

            Client.Execute("Countries", "PUT", args);
            Client.CacheClient?.ClearCache("Countries");
        }

        /// <summary>
        /// Sends only nCountryId. Like the other writes, it clears the cache after Execute, so a
        /// failed delete leaves any cached set in place.
        /// </summary>
        public void Delete(int nCountryId)
        {
            var args = new Dictionary<string, object>
            {
                ["nCountryId"] = nCountryId
            };

            Client.Execute("Countries", "DELETE", args);
            Client.CacheClient?.ClearCache("Countries");
        }
    }
}

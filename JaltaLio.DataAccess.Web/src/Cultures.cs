/*
 * Reads the "Cultures" data set and inserts or updates cultures by sending named arguments with
 * POST or PUT to the "Cultures" route through the inherited Client. The "Cultures" cache entry is
 * cleared after each write returns normally.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Cultures : DataAccessObject, ICultures
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Cultures");
        }

        /// <summary>
        /// Returns the integer from the POST. The phone and date format strings are sent as given,
        /// and nothing here checks their content.
        /// </summary>
        public int Insert(string strName, string strCode, bool bDisabled, string strPhoneFormat, string strDateFormat)
        {
            var args = new Dictionary<string, object>
            {
                ["strName"] = strName,
                ["strCode"] = strCode,
                ["bDisabled"] = bDisabled,
                ["strPhoneFormat"] = strPhoneFormat,
                ["strDateFormat"] = strDateFormat
            };

            int returnValue = Client.Execute<int>("Cultures", "POST", args);
            Client.CacheClient?.ClearCache("Cultures");
            return returnValue;
        }

        /// <summary>
        /// Sends the same fields as Insert with nCultureID first; this class has no delete.
        /// </summary>
        public void Update(int nCultureID, string strName, string strCode, bool bDisabled, string strPhoneFormat, string strDateFormat)
        {
            var args = new Dictionary<string, object>
            {
                ["nCultureID"] = nCultureID,
                ["strName"] = strName,
                ["strCode"] = strCode,
                ["bDisabled"] = bDisabled,
                ["strPhoneFormat"] = strPhoneFormat,
                ["strDateFormat"] = strDateFormat
            };

            Client.Execute("Cultures", "PUT", args);
            Client.CacheClient?.ClearCache("Cultures");
        }
    }
}

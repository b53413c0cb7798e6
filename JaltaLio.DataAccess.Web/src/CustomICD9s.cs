/*
 * Reads the "CustomICD9s" data set and inserts or updates custom ICD9 entries by POST or PUT to
 * the "CustomICD9s" route through the inherited Client. The cache entry of that name is cleared
 * once each write returns.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class CustomICD9s : DataAccessObject, ICustomICD9s
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CustomICD9s");
        }

        /// <summary>
        /// Returns the integer from the POST. With no CacheClient set, the clear is skipped and the
        /// value is still returned.
        /// </summary>
        public int Insert(string strCustomICD9, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["strCustomICD9"] = strCustomICD9,
                ["strLongDescription"] = strLongDescription,
                ["strFullDescription"] = strFullDescription,
                ["bDisabled"] = bDisabled
            };

            int returnValue = Client.Execute<int>("CustomICD9s", "POST", args);
            Client.CacheClient?.ClearCache("CustomICD9s");
            return returnValue;
        }

        /// <summary>
        /// Sends nCustomICD9CodeID with four record fields by PUT and returns nothing. The clear
        /// runs only after Execute completes.
        /// </summary>
        public void Update(int nCustomICD9CodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["nCustomICD9CodeID"] = nCustomICD9CodeID,
                ["strCustomCPT"] = strCustomCPT,
                ["strLongDescription"] = strLongDescription,
                ["strFullDescription"] = strFullDescription,
                ["bDisabled"] = bDisabled
            };

            Client.Execute("CustomICD9s", "PUT", args);
            Client.CacheClient?.ClearCache("CustomICD9s");
        }
    }
}

/*
 * Reads the "CustomCpts" data set and inserts or updates custom CPT entries by POST or PUT to the
 * "CustomCpts" route through the inherited Client. The cache entry of that name is cleared once
 * each write returns.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class CustomCpts : DataAccessObject, ICustomCpts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CustomCpts");
        }

        /// <summary>
        /// Returns the integer from the POST. bDisabled is sent as given, so a new entry can be
        /// created already disabled.
        /// </summary>
        public int Insert(string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["strCustomCPT"] = strCustomCPT,
                ["strLongDescription"] = strLongDescription,
                ["strFullDescription"] = strFullDescription,
                ["bDisabled"] = bDisabled
            };

            int returnValue = Client.Execute<int>("CustomCpts", "POST", args);
            Client.CacheClient?.ClearCache("CustomCpts");
            return returnValue;
        }

        /// <summary>
        /// Sends nCustomCPTCodeID with the four fields Insert takes. If Execute throws, the cache
        /// stays as it was.
        /// </summary>
        public void Update(int nCustomCPTCodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            var args = new Dictionary<string, object>
            {
                ["nCustomCPTCodeID"] = nCustomCPTCodeID,
                ["strCustomCPT"] = strCustomCPT,
                ["strLongDescription"] = strLongDescription,
                ["strFullDescription"] = strFullDescription,
                ["bDisabled"] = bDisabled
            };

            Client.Execute("CustomCpts", "PUT", args);
            Client.CacheClient?.ClearCache("CustomCpts");
        }
    }
}

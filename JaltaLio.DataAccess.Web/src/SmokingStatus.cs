/*
 * Wraps the server's SmokingStatus resource. Get reads the whole table through
 * Client.GetDataSetByName. Insert (POST) and Update (PUT) send name-keyed parameter dictionaries
 * to the same resource name. After each write, the cache entry keyed "SmokingStatus" is cleared,
 * which is the same name Get reads by, so that string must stay identical in all three places.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SmokingStatus : DataAccessObject, ISmokingStatus, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets SmokingStatus.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("SmokingStatus");
        }

        /// <summary>
        /// Creates a new SmokingStatus.
        /// </summary>
        /// <param name="strRecode"></param>
        /// <param name="strLabel"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public int Insert(string strRecode, string strLabel, bool bDisabled, int nSocialHistoryDescriptionId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strRecode", strRecode},
                    {"strLabel", strLabel},
                    {"bDisabled", bDisabled},
                    {"nSocialHistoryDescriptionId", nSocialHistoryDescriptionId}
                };
            // The server's int reply is held so it can be returned after the cache clear. Because
            // the clear runs only after Execute returns, a write that throws leaves the cache
            // untouched.
            int result = this.Client.Execute<int>("SmokingStatus", "POST", param);
            // The ?. operator makes this a no-op when no cache client is set.
            this.Client.CacheClient?.ClearCache("SmokingStatus");
            return result;
        }

        /// <summary>
        /// Updates an existing SmokingStatus.
        /// </summary>
        /// <param name="nSmokingStatusId"></param>
        /// <param name="strrecode"></param>
        /// <param name="strLabel"></param>
        /// <param name="bDisabled"></param>
        /// strExternalId
        public void Update(int nSmokingStatusId, string strrecode, string strLabel, bool bDisabled, string strExternalId)
        {
            // Update sends strExternalId but no nSocialHistoryDescriptionId. Each key's spelling
            // is what the endpoint receives, so a key can be renamed only together with that
            // endpoint.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSmokingStatusId", nSmokingStatusId},
                    {"strrecode", strrecode},
                    {"strLabel", strLabel},
                    {"bDisabled", bDisabled},
                    {"strExternalId",strExternalId}
                };
            this.Client.Execute("SmokingStatus", "PUT", param);
            this.Client.CacheClient?.ClearCache("SmokingStatus");
        }
    }
}

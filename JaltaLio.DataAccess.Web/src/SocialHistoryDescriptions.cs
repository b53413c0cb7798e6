/*
 * Wraps the SocialHistoryDescriptions resource. Get reads the table by name, and Insert, Update
 * and Delete send POST, PUT and DELETE with name-keyed parameters. Each write clears only the
 * "SocialHistoryDescriptions" cache entry after the call returns. SmokingStatus.Insert sends a
 * nSocialHistoryDescriptionId, but that table's cache is not cleared from here.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SocialHistoryDescriptions : DataAccessObject, ISocialHistoryDescriptions, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets SocialHistoryDescriptions.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("SocialHistoryDescriptions");
        }

        /// <summary>
        /// Creates a new SocialHistoryDescriptions.
        /// </summary>
        /// <param name="strDescription"></param>
        /// <param name="strComments"></param>
        /// <param name="bIsSmokingStatus"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public int Insert(string strDescription, string strComments, bool bIsSmokingStatus, bool bDisabled)
        {
            // Insert sends the key bIsSmokingStatus while Update sends bIsSmokingstatus. Each
            // spelling is what its endpoint receives, so neither can be renamed on its own.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strDescription", strDescription},
                    {"strComments", strComments},
                    {"bIsSmokingStatus", bIsSmokingStatus},
                    {"bDisabled", bDisabled}
                };
            // The int reply is kept so the cache clear can run before it is returned.
            int result = this.Client.Execute<int>("SocialHistoryDescriptions", "POST", param);
            this.Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
            return result;
        }

        /// <summary>
        /// Updates an existing SocialHistoryDescriptions.
        /// </summary>
        /// <param name="nSocialHistoryDescriptionId"></param>
        /// <param name="strDescription"></param>
        /// <param name="strComments"></param>
        /// <param name="bIsSmokingstatus"></param>
        /// <param name="bDisabled"></param>
        public void Update(int nSocialHistoryDescriptionId, string strDescription, string strComments, bool bIsSmokingstatus, bool bDisabled)
        {
            // All five values are always sent; this method offers no way to leave a field out.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSocialHistoryDescriptionId", nSocialHistoryDescriptionId},
                    {"strDescription", strDescription},
                    {"strComments", strComments},
                    {"bIsSmokingstatus", bIsSmokingstatus},
                    {"bDisabled", bDisabled}
                };
            this.Client.Execute("SocialHistoryDescriptions", "PUT", param);
            this.Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
        }

        /// <summary>
        /// Deletes an existing SocialHistoryDescriptions.
        /// </summary>
        /// <param name="nSocialHistoryDescriptionId"></param>
        public void Delete(int nSocialHistoryDescriptionId)
        {
            // Deletion needs only the id. The ?. on the following clear makes it do nothing when
            // CacheClient is null.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSocialHistoryDescriptionId", nSocialHistoryDescriptionId}
                };
            this.Client.Execute("SocialHistoryDescriptions", "DELETE", param);
            this.Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
        }
    }
}

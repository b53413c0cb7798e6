/*
 * Wraps the Tabs resource. Get reads it by name, Insert posts a tab name, disabled flag and
 * external id, and Update puts the same values with the tab id. Insert clears only the "Tabs"
 * cache entry, while Update also clears "DocumentTemplates" and "PatientDocumentViews".
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Tabs : DataAccessObject, ITabs, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets Tabs.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Tabs");
        }

        /// <summary>
        /// Creates a new Tabs.
        /// </summary>
        /// <param name="strTabName"></param>
        /// <param name="bDisabled"></param>
        /// strExternalId
        /// <returns></returns>
        public int Insert(string strTabName, bool bDisabled, string strExternalId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strTabName", strTabName},
                    {"bDisabled", bDisabled},
                    {"strExternalId",strExternalId}
                };
            // The int reply is held so it can be returned after the cache clear.
            int result = this.Client.Execute<int>("Tabs", "POST", param);
            this.Client.CacheClient?.ClearCache("Tabs");
            return result;
        }

        /// <summary>
        /// Updates an existing Tabs.
        /// </summary>
        /// <param name="nTabID"></param>
        /// <param name="strTabName"></param>
        /// <param name="bDisabled"></param>
        /// strExternalId
        public void Update(int nTabID, string strTabName, bool bDisabled, string strExternalId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nTabID", nTabID},
                    {"strTabName", strTabName},
                    {"bDisabled", bDisabled },
                    {"strExternalId",strExternalId }
                };
            this.Client.Execute("Tabs", "PUT", param);
            // A tab update also drops the DocumentTemplates and PatientDocumentViews cache
            // entries. Any other cached table that should be dropped on a tab change needs its own
            // ClearCache call here.
            this.Client.CacheClient?.ClearCache("DocumentTemplates");
            this.Client.CacheClient?.ClearCache("PatientDocumentViews");
            this.Client.CacheClient?.ClearCache("Tabs");
        }
    }
}

/*
 * Reads, adds and edits document retention rules through the inherited Client. Get fetches the set
 * by the name "DocumentRetentionRules". Insert and Update send the rule's name, description and
 * three integer rule settings to the route of the same name, with POST or PUT. After the write
 * call returns, the cache entry under that name is cleared, but only if Client has a cache client.
 * If Execute throws, the clearing step is skipped.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DocumentRetentionRules : DataAccessObject, DataAccess.IDocumentRetentionRules
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentRetentionRules");
        }

        /// <summary>
        /// Returns the integer that the POST yields as the new rule's id.
        /// </summary>
        public int Insert(
            string strDocumentRetentionRuleName,
            string strDocumentRetentionRuleDesc,
            int nRuleStartDateType,
            int nRuleTimeUnits,
            int nRuleTimeType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("strDocumentRetentionRuleName", strDocumentRetentionRuleName);
            parameters.Add("strDocumentRetentionRuleDesc", strDocumentRetentionRuleDesc);
            parameters.Add("nRuleStartDateType", nRuleStartDateType);
            parameters.Add("nRuleTimeUnits", nRuleTimeUnits);
            parameters.Add("nRuleTimeType", nRuleTimeType);

            int nDocumentRetentionRuleID = Client.Execute<int>("DocumentRetentionRules", "POST", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentRetentionRules");
            }

            return nDocumentRetentionRuleID;
        }

        /// <summary>
        /// Sends the same five fields as Insert plus the rule id, with PUT, and returns nothing.
        /// Every field goes out on each call, so callers supply all of them, not only the ones that
        /// change.
        /// </summary>
        public void Update(
            int nDocumentRetentionRuleID,
            string strDocumentRetentionRuleName,
            string strDocumentRetentionRuleDesc,
            int nRuleStartDateType,
            int nRuleTimeUnits,
            int nRuleTimeType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("strDocumentRetentionRuleName", strDocumentRetentionRuleName);
            parameters.Add("strDocumentRetentionRuleDesc", strDocumentRetentionRuleDesc);
            parameters.Add("nRuleStartDateType", nRuleStartDateType);
            parameters.Add("nRuleTimeUnits", nRuleTimeUnits);
            parameters.Add("nRuleTimeType", nRuleTimeType);
            parameters.Add("nDocumentRetentionRuleID", nDocumentRetentionRuleID);

            Client.Execute("DocumentRetentionRules", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentRetentionRules");
            }
        }
    }
}

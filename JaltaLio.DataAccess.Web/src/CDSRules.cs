/*
 * Sends clinical decision support rule reads, writes and evaluations to a web service through the
 * inherited Client. Get fetches the "CDSRules" DataSet by name. Insert and Update pack their
 * arguments into a parameter dictionary, POST or PUT it, then drop the cache entry under that same
 * name. ExecuteRule posts to a separate sub-path and returns a boolean.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Clinical decision support rules; writes clear the "CDSRules" cache.
    /// </summary>
    public class CDSRules : DataAccessObject, ICDSRules
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("CDSRules");
        }

        public int Insert(String strRuleName, String strPopupText, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("strRuleName", strRuleName);
            parameters.Add("strPopupText", strPopupText);
            parameters.Add("bDisabled", bDisabled);

            // Returns the integer the service answers to the POST.
            int Output = this.Client.Execute<int>("CDSRules", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            // The null-conditional call skips clearing when no cache client is set; a failing
            // Execute throws before this line, so the cache is then left as it was.
            oCacheClient?.ClearCache("CDSRules");

            return Output;
        }

        public void Update(int nCDSRuleId, String strRuleName, String strPopupText, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCDSRuleId", nCDSRuleId);
            parameters.Add("strRuleName", strRuleName);
            parameters.Add("strPopupText", strPopupText);
            parameters.Add("bDisabled", bDisabled);

            // Every field is sent, not just the changed ones.
            this.Client.Execute("CDSRules", "PUT", parameters);

            Client.CacheClient?.ClearCache("CDSRules");
        }

        /// <summary>
        /// Evaluates rules for a patient on the service side and returns its boolean result; no
        /// cache is involved.
        /// </summary>
        public bool ExecuteRule(int nPatientId, List<Dictionary<String, Object>> parametersList)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("parametersList", parametersList);

            // The parameter list goes as a single entry of the body.
            bool Output = this.Client.Execute<bool>("CDSRules/ExecuteRule", "POST", parameters);
            return Output;
        }
    }
}

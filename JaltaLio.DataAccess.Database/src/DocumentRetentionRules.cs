/*
 * Reads and writes document retention rules. Each rule has a name, a description, a start-date
 * type, a count of time units and a time type. Insert and Update each run one SQL statement, then
 * stamp DocumentRetentionRules in DataSetCaching, and then clear the matching cache entry. This
 * way a cached copy is both marked out of date and dropped.
 */
namespace JaltaLio.DataAccess.Database
{
    using Newtonsoft.Json;
    using NLog;
    using System.Collections.Generic;
    using System.Data;

    public class DocumentRetentionRules : DataAccessObject, IDocumentRetentionRules
    {
        #region Functions

        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentRetentionRules");
        }
        
        public int Insert(string strDocumentRetentionRuleName, string strDocumentRetentionRuleDesc, int nRuleStartDateType,
            int nRuleTimeUnits, int nRuleTimeType)
        {
            // Each dictionary key is the exact token written in the SQL, not the column name. For
            // example, ?ruletimeunits feeds RuleTimeUnits, so renaming one side alone breaks the
            // binding.
            string strSql = "INSERT INTO DocumentRetentionRules (RuleName, RuleDescription, RuleStartDateType, RuleTimeUnits, RuleTimeType) VALUES (?documentretentionrulename,?documentretentionruledesc,?rulestartdatetype,?ruletimeunits,?ruletimetype)";
            var dict = new Dictionary<string, object> { { "?documentretentionrulename", strDocumentRetentionRuleName }, { "?documentretentionruledesc", strDocumentRetentionRuleDesc },{ "?rulestartdatetype", nRuleStartDateType }, { "?ruletimeunits", nRuleTimeUnits }, { "?ruletimetype", nRuleTimeType } };
            var result = Client.Execute(strSql, dict, 30);
            // The stamp is written before the cache is cleared, the same order as the other lookup
            // tables.
            Client.DataSetCaching.Update(strName: "DocumentRetentionRules"); 
            Client.CacheClient?.ClearCache("DocumentRetentionRules");
            return result;
        }

        public void Update(int nDocumentRetentionRuleID, string strDocumentRetentionRuleName, string strDocumentRetentionRuleDesc,
            int nRuleStartDateType, int nRuleTimeUnits, int nRuleTimeType)
        {
            // The WHERE picks one rule by ID. An unknown ID updates nothing, yet the stamp and
            // cache clear below still run.
            string strSql = @"UPDATE DocumentRetentionRules SET RuleName=?documentretentionrulename, RuleDescription=?documentretentionruledesc, RuleStartDateType=?rulestartdatetype, RuleTimeUnits=?ruletimeunits, RuleTimeType=?ruletimetype WHERE DocumentRetentionRuleID=?documentretentionruleid";
            var dict = new Dictionary<string, object> { { "?documentretentionrulename", strDocumentRetentionRuleName }, { "?documentretentionruledesc", strDocumentRetentionRuleDesc }, { "?rulestartdatetype", nRuleStartDateType }, { "?ruletimeunits", nRuleTimeUnits }, { "?ruletimetype", nRuleTimeType }, { "?documentretentionruleid", nDocumentRetentionRuleID } };
            Client.Execute(strSql, dict, 30);
            Client.DataSetCaching.Update(strName: "DocumentRetentionRules");
            Client.CacheClient?.ClearCache("DocumentRetentionRules");
        }
        #endregion
    }
}

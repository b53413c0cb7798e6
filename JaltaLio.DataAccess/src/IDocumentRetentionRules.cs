/*
 * Declares inserting and updating document retention rules. Each rule holds a name, a description,
 * a start-date type, a time-units value and a time type.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDocumentRetentionRules : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentDocumentRetentionRuleId)]
        int Insert(
            string strDocumentRetentionRuleName,
            string strDocumentRetentionRuleDesc,
            int nRuleStartDateType,
            int nRuleTimeUnits,
            int nRuleTimeType
        );
        /// <summary>
        /// Update takes the rule id first. The attribute names that parameter by the string
        /// nDocumentRetentionRuleID, so renaming the parameter means updating the string too.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentRetentionRuleId, "nDocumentRetentionRuleID")]
        void Update(
            int nDocumentRetentionRuleID,
            string strDocumentRetentionRuleName,
            string strDocumentRetentionRuleDesc,
            int nRuleStartDateType,
            int nRuleTimeUnits,
            int nRuleTimeType
        );
    }
}

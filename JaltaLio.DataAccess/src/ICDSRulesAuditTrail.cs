/*
 * Audit entries for a CDS rule. Insert records an action type and comments under a rule id, and
 * the read returns that rule's entries.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface ICDSRulesAuditTrail : IDataAccessObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCDSRulesAuditTrailId)]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentCDSRuleId, "nCDSRuleId")]
		int Insert(int nCDSRuleId, int nActionType, string strComments);

		DataSet GetByCDSRuleIdForUltraDataSource(int nCDSRuleId);
	}
}

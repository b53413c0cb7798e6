/*
 * Cacheable rules with a name, popup text and disabled flag. ExecuteRule evaluates one against a
 * patient id and a list of name-to-value dictionaries, returning a bool. Insert sets the rule
 * trace value that Update binds.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface ICDSRules : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCDSRuleId)]
		int Insert(string strRuleName, string strPopupText, bool bDisabled);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentCDSRuleId, "nCDSRuleId")]
		void Update(int nCDSRuleId, string strRuleName, string strPopupText, bool bDisabled);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentPatientId, "nPatientId")]
		bool ExecuteRule(int nPatientId, List<Dictionary<string, object>> parametersList);
	}
}

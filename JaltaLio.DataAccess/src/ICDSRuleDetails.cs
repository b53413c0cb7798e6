/*
 * Cacheable clause rows of a CDS rule. Each holds open and close paren values, a search field, a
 * comparison type, two range pairs as strings, an and/or value, a search order and an ICD version.
 * Delete is keyed by rule id.
 */
namespace JaltaLio.DataAccess
{
	public interface ICDSRuleDetails : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentCDSRuleDetailId)]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentCDSRuleId, "nCDSRuleId")]
		int Insert(int nCDSRuleId, int nOpenParen, int nSearchField, int nCompareType, 
			string strRangeField1String, string strRangeField1String2, 
			string strRangeField2String, string strRangeField2String2, 
			int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentCDSRuleId, "nCDSRuleId")]
		void Delete(int nCDSRuleId);
	}
}

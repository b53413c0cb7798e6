/*
 * Declares cached data access for the condition rows of a patient list rule. Each Insert adds one
 * condition with parentheses, search field, compare type, range strings, an and/or value and a
 * search order. Delete takes the rule id, not a detail id.
 */
namespace JaltaLio.DataAccess
{
    public partial interface IPatientListRuleDetails : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nPatientListRuleId, int nOpenParen, int nSearchField, int nCompareType, string strRangeField1String, string strRangeField1String2, string strRangeField2String, string strRangeField2String2, int nCloseParen, int nAndOr,
            int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion);

        void Delete(int nPatientListRuleId);
    }
}

/*
 * Declares cached create, rename and delete for named patient list rules. Each rule is identified
 * by the int that Insert returns.
 */
namespace JaltaLio.DataAccess
{
    public partial interface IPatientListRules : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strRuleName, int ePatientListRuleType);
        void Update(int nPatientListRuleId, string strRuleName);
        void Delete(int nPatientListRuleId);
    }
}

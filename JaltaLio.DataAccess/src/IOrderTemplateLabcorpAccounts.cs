/*
 * Declares account numbers per order template, provider and facility: insert one, change only the
 * number by id, or disable by id.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplateLabcorpAccounts : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nOrderTemplateId, int nProviderId, int nFacilityId, string strAccountNumber);
        void Update(int nLabCorpAccountId, string strAccountNumber);
        void DisableById(int nLabCorpAccountId);
    }
}

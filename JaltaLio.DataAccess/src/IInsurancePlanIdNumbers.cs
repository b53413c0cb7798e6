/*
 * Stores id numbers for an insurance plan by type, provider and facility. Update takes no plan id
 * and puts the row id fourth, not first.
 */
namespace JaltaLio.DataAccess
{
    public interface IInsurancePlanIdNumbers : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nInsurancePlanId, int eIdNumberType, int nInsurancePlanIdTypeId, string strIdNumber, int nProviderId, int nFacilityId);
        void Update(int eIdNumberType, int nInsurancePlanIdTypeId, string strIdNumber, int nInsurancePlanIdNumberId, int nProviderId, int nFacilityId);
        void Delete(int nInsurancePlanIdNumberId);
    }
}

/*
 * Declares storage for mappings that tie a merchant to a platform, facility and provider. It
 * covers a list view filtered by two flags, insert, full or facility-and-provider-only update, and
 * delete by a list of ids.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IMerchantsMapping : IDataAccessObject
    {
        System.Data.DataSet GetForListView(bool bIsPayrixEnabled, bool bIsCareCreditEnabled);
        int Insert(int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId);
        void Update(int nId, int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId);
        void UpdateFaciltyAndProvider(int nId, int nFacilityId, int nProviderId);
        void Delete(List<int> lstIds);
    }
}

/*
 * Manages mappings that tie a merchant and platform to a facility and provider. It covers a list
 * view filtered by two enable flags, an insert, a full update, a narrower facility-and-provider
 * update and a bulk delete by id. Each call sends its named values to a MerchantsMapping resource
 * through the shared Client.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MerchantsMapping : DataAccessObject, IMerchantsMapping
    {
        public DataSet GetForListView(bool bIsPayrixEnabled, bool bIsCareCreditEnabled)
        {
            var parameters = new Dictionary<string, object>
            {
                { "bIsPayrixEnabled", bIsPayrixEnabled },
                { "bIsCareCreditEnabled", bIsCareCreditEnabled }
            };
            return Client.GetDataSet("MerchantsMapping/GetForListView", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Returns the int that the Insert endpoint yields. ePlatform goes into the dictionary as
        /// the MerchantsMappingPlatform value itself, with no conversion here.
        /// </summary>
        public int Insert(int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nMerchantId", nMerchantId },
                { "ePlatform", ePlatform },
                { "nFacilityId", nFacilityId },
                { "nProviderId", nProviderId }
            };
            return Client.Execute<int>("MerchantsMapping/Insert", HttpMethods.POST, parameters);
        }
        /// <summary>
        /// Sends the same four values as Insert plus nId, which names the row being updated; the
        /// position of nId in the dictionary has no effect on lookup by key.
        /// </summary>
        public void Update(int nId, int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nMerchantId", nMerchantId },
                { "ePlatform", ePlatform },
                { "nFacilityId", nFacilityId },
                { "nProviderId", nProviderId },
                { "nId", nId }
            };
            Client.Execute("MerchantsMapping/Update", HttpMethods.PUT, parameters);
        }
        /// <summary>
        /// Sends only facility, provider and nId, leaving merchant and platform out of the request;
        /// it uses PUT like Update.
        /// </summary>
        public void UpdateFaciltyAndProvider(int nId, int nFacilityId, int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nFacilityId", nFacilityId },
                { "nProviderId", nProviderId },
                { "nId", nId }
            };
            Client.Execute("MerchantsMapping/UpdateFaciltyAndProvider", HttpMethods.PUT, parameters);
        }
        /// <summary>
        /// The whole id list is one parameter, so a single DELETE call carries every id given; an
        /// empty list still makes the call.
        /// </summary>
        public void Delete(List<int> lstIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { "lstIds", lstIds }
            };
            Client.Execute("MerchantsMapping/Delete", HttpMethods.DELETE, parameters);
        }
    }
}

/*
 * Looks up, creates and removes a provider's photo storage record. Each method sends nProviderId
 * to a ProviderPhotos resource through the shared Client, and only the lookup returns a value, an
 * int storage id.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Has no access modifier, so the class is internal and visible only inside its own assembly,
    /// unlike the public classes beside it.
    /// </summary>
    class ProviderPhotos : DataAccessObject, IProviderPhotos
    {
        public int GetStorageIdByProviderId(int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nProviderId", nProviderId }
            };
            return Client.Execute<int>("ProviderPhotos/GetStorageIdByProviderId", HttpMethods.GET, parameters);
        }
        public void InsertByProviderId(int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nProviderId", nProviderId }
            };
            Client.Execute("ProviderPhotos/InsertByProviderId", HttpMethods.POST, parameters);
        }
        public void DeleteByProviderId(int nProviderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nProviderId", nProviderId }
            };
            Client.Execute("ProviderPhotos/DeleteByProviderId", HttpMethods.DELETE, parameters);
        }
    }
}

/*
 * Maps a provider lookup reply: a platform id and one provider record holding its name, public and
 * secret keys, and a list of locations with id, name and address.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    public class GetProviderByPublicKeyResponse
    {
        [JsonProperty("platformId")]
        public string platformId { get; set; }
        [JsonProperty("providerInfo")]
        public ProviderInfo providerInfo { get; set; }
    }
    public class ProviderInfo
    {
        [JsonProperty("providerId")]
        public string providerId { get; set; }
        [JsonProperty("providerName")]
        public string providerName { get; set; }
        [JsonProperty("publicKey")]
        public string publicKey { get; set; }
        [JsonProperty("secretKey")]
        public string secretKey { get; set; }
        /// <summary>
        /// Stays null when the JSON lacks providerLocations, so check it before looping over
        /// locations.
        /// </summary>
        [JsonProperty("providerLocations")]
        public List<ProviderLocation> providerLocations { get; set; }
    }

    public class ProviderLocation
    {
        [JsonProperty("locationId")]
        public string locationId { get; set; }
        [JsonProperty("locationName")]
        public string locationName { get; set; }
        [JsonProperty("locationAddress")]
        public string locationAddress { get; set; }
    }
}

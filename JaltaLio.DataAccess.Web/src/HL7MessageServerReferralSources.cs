/*
 * Maintains referral-source mappings per HL7 message server. Get reads them by name, and Insert
 * posts a server id with a referral source id and source item id and returns the new id. Delete
 * sends only a server id. Each write then clears the cache entry of the same name when a cache
 * client is set, matching the key Get uses.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerReferralSources : DataAccessObject, IHL7MessageServerReferralSources, IDataAccessCacheObject
    {
        #region IHL7MessageServerReferralSources Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServerReferralSources");
        }

        public Int32 Insert(Int32 hl7messageserverid, Int32 RefSourceId, Int32 RefSourceItemId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "RefSourceId", RefSourceId },
                { "RefSourceItemId", RefSourceItemId }
            };

            var insertedId = Client.Execute<Int32>("HL7MessageServerReferralSources", "POST", parameters);


            // This is skipped when there is no cache client, and it runs only after the POST
            // returns without throwing.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerReferralSources");


            return insertedId;
        }

        public void Delete(Int32 hl7messageserverid)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid }
            };

            Client.Execute("HL7MessageServerReferralSources", "DELETE", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerReferralSources");
        }
        
        #endregion
    }
}

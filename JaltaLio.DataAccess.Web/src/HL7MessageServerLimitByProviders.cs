/*
 * Maintains the server-to-provider limit table. Get reads it by name, and Insert posts a server id
 * and provider id pair and returns the new id. Delete sends only a server id. Both writes clear
 * the cache entry named like the table after the client call returns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerLimitByProviders : DataAccessObject, IHL7MessageServerLimitByProviders, IDataAccessCacheObject
    {
        #region IHL7MessageServerLimitByProviders Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServerLimitByProviders");
        }

        public Int32 Insert(Int32 hl7messageserverid, Int32 Providerid)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "Providerid", Providerid }
            };

            var insertedId = Client.Execute<Int32>("HL7MessageServerLimitByProviders", "POST", parameters);


            // The cache client may be absent, and then clearing is skipped; the key is the same
            // name Get passes to GetDataSetByName.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerLimitByProviders");


            return insertedId;
        }

        public void Delete(Int32 hl7messageserverid)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid }
            };

            Client.Execute("HL7MessageServerLimitByProviders", "DELETE", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerLimitByProviders");
        }

        #endregion
    }
}

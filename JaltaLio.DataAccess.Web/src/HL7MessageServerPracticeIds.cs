/*
 * Maintains practice ids per HL7 message server and provider. Get reads the whole set by name.
 * Insert, Update and Delete each send one request to the same resource route, differing only in
 * the HTTP verb, and then clear the cached copy under that name if a cache client exists. Update
 * carries no separate row id, only the server id, provider id and practice id, the same three
 * fields Insert sends.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerPracticeIds : DataAccessObject, IHL7MessageServerPracticeIds, IDataAccessCacheObject
    {
        #region IHL7MessageServerPracticeIds Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServerPracticeIds");
        }

        public Int32 Insert(int nHL7MessageServerId, int nProviderId, string strPracticeId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nHL7MessageServerId", nHL7MessageServerId },
                { "nProviderId", nProviderId },
                { "strPracticeId", strPracticeId }
            };

            var insertedId = Client.Execute<Int32>("HL7MessageServerPracticeIds", "POST", parameters);


            // Clearing runs only after Execute returns, so a request that throws leaves the cache
            // entry as it was.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");


            return insertedId;
        }

        public void Update(int nHL7MessageServerId, int nProviderId, string strPracticeId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nHL7MessageServerId", nHL7MessageServerId },
                { "nProviderId", nProviderId },
                { "strPracticeId", strPracticeId }
            };

            Client.Execute("HL7MessageServerPracticeIds", "PUT", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
        }

        /// <summary>
        /// Delete identifies its target by the server and provider pair alone, without the practice
        /// id.
        /// </summary>
        public void Delete(int nHL7MessageServerId, int nProviderId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nHL7MessageServerId", nHL7MessageServerId },
                { "nProviderId", nProviderId }
            };

            Client.Execute("HL7MessageServerPracticeIds", "DELETE", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerPracticeIds");
        }

        #endregion

    }
}

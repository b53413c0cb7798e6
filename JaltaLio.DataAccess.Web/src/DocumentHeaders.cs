/*
 * Reads, adds and edits document header records through the inherited Client, building each
 * request as a dictionary of named values. Get fetches the whole set by the name
 * "DocumentHeaders". Insert and Update send POST or PUT to the route of that name and then clear
 * the cache entry with the same name, but only when Client has a cache client. A separate lookup
 * returns the storage id for one header.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DocumentHeaders : DataAccessObject, DataAccess.IDocumentHeaders
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentHeaders");
        }

        /// <summary>
        /// Sends the header id with a GET to the "DocumentHeaders/GetStorageIdById" route and
        /// returns the integer result of Execute&lt;int&gt;.
        /// </summary>
        public int GetStorageIdById(int nDocumentHeaderId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nDocumentHeaderId", nDocumentHeaderId);

            int newId = Client.Execute<int>("DocumentHeaders/GetStorageIdById", "GET", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentHeaders");
            }

            return newId;
        }

        public int Insert(string strDocName, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("strDocName", strDocName);
            parameters.Add("bDisabled", bDisabled);

            int newId = Client.Execute<int>("DocumentHeaders", "POST", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentHeaders");
            }

            return newId;
        }

        /// <summary>
        /// Sends nIndex together with the new name and disabled flag. Unlike Insert, it returns no
        /// value.
        /// </summary>
        public void Update(string strDocName, bool bDisabled, int nIndex)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("strDocName", strDocName);
            parameters.Add("bDisabled", bDisabled);
            parameters.Add("nIndex", nIndex);

            Client.Execute("DocumentHeaders", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentHeaders");
            }
        }
    }
}

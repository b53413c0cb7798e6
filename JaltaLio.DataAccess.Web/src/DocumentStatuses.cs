/*
 * Reads, adds and edits document status entries through the inherited Client. Get fetches the set
 * by the name "DocumentStatuses". Insert posts a status text with its disabled flag and returns
 * the new id, and Update puts the same two values with the status id. Both writes then clear the
 * "DocumentStatuses" cache entry when Client has a cache client.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DocumentStatuses : DataAccessObject, DataAccess.IDocumentStatuses
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentStatuses");
        }

        public int Insert(string strDocumentStatus, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("strDocumentStatus", strDocumentStatus);
            parameters.Add("bDisabled", bDisabled);

            var newId = Client.Execute<int>("DocumentStatuses", "POST", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentStatuses");
            }

            return newId;
        }

        public void Update(int nDocumentStatusID, string strDocumentStatus, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nDocumentStatusID", nDocumentStatusID);
            parameters.Add("strDocumentStatus", strDocumentStatus);
            parameters.Add("bDisabled", bDisabled);

            // The class has no delete call, so turning a status off goes through bDisabled.
            Client.Execute("DocumentStatuses", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("DocumentStatuses");
            }
        }
    }
}

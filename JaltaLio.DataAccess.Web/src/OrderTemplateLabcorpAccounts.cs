/*
 * Keeps account numbers tied to an order template, a provider and a facility through the inherited
 * Client. Get reads the set by the lowercase name "ordertemplatelabcorpaccounts". The writes post
 * or put through the "OrderTemplateLabcorpAccounts" routes and then clear the cache entry spelled
 * that way, when Client has a cache client. Parameter keys carry a leading "?" and are passed to
 * Client exactly as written.
 */
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplateLabcorpAccounts : DataAccessObject, DataAccess.IOrderTemplateLabcorpAccounts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ordertemplatelabcorpaccounts");
        }

        /// <summary>
        /// The Insert keys are all lower case, for example "?nordertemplateid". Returns the id that
        /// the POST gives back.
        /// </summary>
        public int Insert(int nOrderTemplateId, int nProviderId, int nFacilityId, string strAccountNumber)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nordertemplateid", nOrderTemplateId);
            parameters.Add("?nproviderid", nProviderId);
            parameters.Add("?nfacilityid", nFacilityId);
            parameters.Add("?straccountnumber", strAccountNumber);

            int newId = Client.Execute<int>("OrderTemplateLabcorpAccounts", "POST", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateLabcorpAccounts");
            }

            return newId;
        }

        /// <summary>
        /// Sends only the account id and the new number. Template, provider and facility are not
        /// part of this call, and its keys keep mixed case.
        /// </summary>
        public void Update(int nLabCorpAccountId, string strAccountNumber)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nLabCorpAccountId", nLabCorpAccountId);
            parameters.Add("?strAccountNumber", strAccountNumber);

            Client.Execute("OrderTemplateLabcorpAccounts", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateLabcorpAccounts");
            }
        }

        /// <summary>
        /// Uses a PUT to its own "DisableById" sub-route. The class has no delete call.
        /// </summary>
        public void DisableById(int nLabCorpAccountId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nLabCorpAccountId", nLabCorpAccountId);

            Client.Execute("OrderTemplateLabcorpAccounts/DisableById", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateLabcorpAccounts");
            }
        }
    }
}

/*
 * Manages order template profile entries, each under a service id, through the inherited Client.
 * Get reads the whole set by name, and GetByServiceId narrows it to one service with a GET.
 * Insert, Update and Disable send POST or PUT requests. Each of these three writes clears the
 * "OrderTemplateProfiles" cache entry afterwards when Client has a cache client. GetByServiceId
 * calls its route through GetDataSet rather than by name. Keys carry a leading "?".
 */
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplateProfiles : DataAccessObject, DataAccess.IOrderTemplateProfiles
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("OrderTemplateProfiles");
        }

        /// <summary>
        /// nType is sent only here. Update carries the code, name and service but no type.
        /// </summary>
        public int Insert(int nServiceId, string strCode, string strName, int nType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nServiceId", nServiceId);
            parameters.Add("?strCode", strCode);
            parameters.Add("?strName", strName);
            parameters.Add("?nType", nType);

            int newId = Client.Execute<int>("OrderTemplateProfiles", "POST", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateProfiles");
            }

            return newId;
        }

        public void Update(int nId, int nServiceId, string strCode, string strName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?strCode", strCode);
            parameters.Add("?strName", strName);
            parameters.Add("?nId", nId);
            parameters.Add("?nServiceId", nServiceId);

            Client.Execute("OrderTemplateProfiles", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateProfiles");
            }
        }

        /// <summary>
        /// Disables a profile by id with a PUT to the "Disable" sub-route. No call in this class
        /// deletes.
        /// </summary>
        public void Disable(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nId", nId);

            Client.Execute("OrderTemplateProfiles/Disable", "PUT", parameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("OrderTemplateProfiles");
            }
        }

        /// <summary>
        /// Sends only the service id and returns the rows as a DataSet. The cache is not touched.
        /// </summary>
        public DataSet GetByServiceId(int nServiceId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("?nServiceId", nServiceId);

            return Client.GetDataSet("OrderTemplateProfiles/GetByServiceId", "GET", parameters);
        }
    }
}

/*
 * Manages Occupation rows through the inherited Client with "Occupation" as route and cache key.
 * Insert, Update and Delete each send a small dictionary with POST, PUT or DELETE, then clear the
 * cache entry named "Occupation".
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class Occupation : DataAccessObject, IOccupation {
        public DataSet Get() {
            return Client.GetDataSetByName($"{nameof(Occupation)}");
        }

        /// <summary>
        /// Returns the int the service sends back for the new row.
        /// </summary>
        public int Insert(string strDescription, bool bDisabled) {
            var parameters = new Dictionary<string, object> { { "strDescription", strDescription },
                                                               { "bDisabled", bDisabled } };
            var result = Client.Execute<int>($"{nameof(Occupation)}", HttpMethods.POST, parameters);
            Client.CacheClient?.ClearCache($"{nameof(Occupation)}");
            return result;
        }

        /// <summary>
        /// Resends the description and disabled flag for the row identified by nOccupationId.
        /// </summary>
        public void Update(int nOccupationId, string strDescription, bool bDisabled) {
            var parameters = new Dictionary<string, object> { { "nOccupationId", nOccupationId },
                                                               { "strDescription", strDescription },
                                                               { "bDisabled", bDisabled } };
            Client.Execute($"{nameof(Occupation)}", HttpMethods.PUT, parameters);
            Client.CacheClient?.ClearCache($"{nameof(Occupation)}");
        }

        /// <summary>
        /// Sends bDisabled alongside the id, so the DELETE request carries a flag value as well as
        /// the key.
        /// </summary>
        public void Delete(int nOccupationId, bool bDisabled) {
            var parameters = new Dictionary<string, object> { { "nOccupationId", nOccupationId },
                                                               { "bDisabled", bDisabled } };
            Client.Execute($"{nameof(Occupation)}", HttpMethods.DELETE, parameters);
            Client.CacheClient?.ClearCache($"{nameof(Occupation)}");
        }
    }
}

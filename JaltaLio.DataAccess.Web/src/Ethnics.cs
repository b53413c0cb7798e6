/*
 * Maintains the Ethnics list. Get reads it by name, and one entry is created, updated or deleted
 * through POST, PUT or DELETE on the same Ethnics route, with the verb alone choosing the action.
 * Each write clears the Ethnics cache key after its request returns.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Ethnics : DataAccessObject, IEthnics
    {
        #region IDataAccessObject Implementation

        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Ethnics");
        }

        public int Insert(string strDescription, string strValue, int nOrder)
        {
            var dic = new Dictionary<string, object>
            {
                { "strDescription", strDescription},
                { "strValue", strValue},
                { "nOrder", nOrder}
            };

            // The int from the POST is captured before the clear, then returned.
            var result = this.Client.Execute<int>(@"Ethnics", "POST", dic);

            this.Client.CacheClient?.ClearCache("Ethnics");

            return result;
        }

        public void Update(int nEthnicId, string strDescription, string strValue, int nOrder)
        {
            var dic = new Dictionary<string, object>
            {
                { "nEthnicId", nEthnicId},
                { "strDescription", strDescription},
                { "strValue", strValue},
                { "nOrder", nOrder}
            };

            this.Client.Execute("Ethnics", "PUT", dic);

            this.Client.CacheClient?.ClearCache("Ethnics");
        }

        /// <summary>
        /// Passes only the id, keyed nEthnicId as in Update, with the DELETE verb.
        /// </summary>
        public void Delete(int nEthnicId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nEthnicId", nEthnicId}
            };

            this.Client.Execute("Ethnics", "DELETE", dic);

            this.Client.CacheClient?.ClearCache("Ethnics");
        }

        #endregion
    }
}

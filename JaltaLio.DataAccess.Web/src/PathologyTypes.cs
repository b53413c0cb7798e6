/*
 * Keeps the list of pathology types through the inherited Client, in the same shape as the sites
 * list. Get reads the whole PathologyTypes set by name. Insert posts, Update puts and Delete
 * deletes, each passing its arguments as a string-keyed dictionary. After each write returns, the
 * PathologyTypes cache entry is cleared if a CacheClient is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PathologyTypes : DataAccessObject, IPathologyTypes
    {
        #region IPathologyTypes Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("PathologyTypes"); return dataSet;
        }

        public int Insert(string strPathologyType, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "strPathologyType", strPathologyType },
                { "bDisabled", bDisabled }
            };
            // Execute<int> supplies the returned integer. The cache is cleared before the return,
            // and not at all if the POST throws.
            int result = Client.Execute<int>("PathologyTypes", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("PathologyTypes", null);
            return result;
        }

        /// <summary>
        /// nPathologyTypeId names the row, and both other fields are resent in full.
        /// </summary>
        public void Update(int nPathologyTypeId, string strPathologyType, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPathologyTypeId", nPathologyTypeId },
                { "strPathologyType", strPathologyType },
                { "bDisabled", bDisabled }
            };
            Client.Execute("PathologyTypes", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("PathologyTypes", null); return;
        }

        public void Delete(int nPathologyTypeId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPathologyTypeId", nPathologyTypeId }
            };
            Client.Execute("PathologyTypes", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("PathologyTypes", null); return;
        }

        #endregion
    }
}

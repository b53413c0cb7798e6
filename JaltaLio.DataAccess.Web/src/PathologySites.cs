/*
 * Keeps the list of pathology sites through the inherited Client. Get loads every site by name.
 * Insert, Update and Delete send POST, PUT and DELETE with a keyed dictionary. Each write clears
 * the PathologySites cache entry when a CacheClient exists, and only after Execute returns.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PathologySites : DataAccessObject, IPathologySites
    {
        #region IPathologySites Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("PathologySites"); return dataSet;
        }

        /// <summary>
        /// Returns the integer that Execute&lt;int&gt; yields, stored first so the cache clear can
        /// run before the return.
        /// </summary>
        public int Insert(string strPathologySite, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "strPathologySite", strPathologySite },
                { "bDisabled", bDisabled }
            };
            int result = Client.Execute<int>("PathologySites", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("PathologySites", null);
            return result;
        }

        public void Update(int nPathologySiteId, string strPathologySite, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPathologySiteId", nPathologySiteId },
                { "strPathologySite", strPathologySite },
                { "bDisabled", bDisabled }
            };
            Client.Execute("PathologySites", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("PathologySites", null); return;
        }

        /// <summary>
        /// Sends the id alone. Update can instead keep the row and set bDisabled.
        /// </summary>
        public void Delete(int nPathologySiteId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPathologySiteId", nPathologySiteId }
            };
            Client.Execute("PathologySites", "DELETE", parameterDictionary);
            // If Execute throws, this clear is not reached.
            this.Client.CacheClient?.ClearCache("PathologySites", null); return;
        }

        #endregion
    }
}

/*
 * Reads and writes the locations attached to order templates through the inherited Client. Get
 * loads the whole OrderTemplateLocations set by name. Insert posts a new location and Update puts
 * a changed one, each sending its arguments in a string-keyed dictionary. After either write
 * returns, the OrderTemplateLocations cache entry is cleared when a CacheClient exists, keeping it
 * tied to the name Get uses.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplateLocations : DataAccessObject, IOrderTemplateLocations
    {
        #region IOrderTemplateLocations Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplateLocations"); return dataSet;
        }

        public int Insert(int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateId", nOrderTemplateId },
                { "strName", strName },
                { "strCity", strCity },
                { "strLocation", strLocation },
                { "strAddress", strAddress },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "bDisabled", bDisabled }
            };
            // Returns whatever integer Execute<int> yields for the POST, holding it until the
            // cache is cleared.
            int result = Client.Execute<int>("OrderTemplateLocations", "POST", parameterDictionary);
            // Runs only after the POST returns, so an exception from Execute leaves the cache as
            // it was.
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplateLocations", null);
            return result;
        }

        /// <summary>
        /// Unlike Insert, carries nLocationId to pick the row. It resends every other field as
        /// well, including nOrderTemplateId.
        /// </summary>
        public void Update(int nLocationId, int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nLocationId", nLocationId },
                { "nOrderTemplateId", nOrderTemplateId },
                { "strName", strName },
                { "strCity", strCity },
                { "strLocation", strLocation },
                { "strAddress", strAddress },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "bDisabled", bDisabled }
            };
            Client.Execute("OrderTemplateLocations", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplateLocations", null); return;
        }

        #endregion
    }

}

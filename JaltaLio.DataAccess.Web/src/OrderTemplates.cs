/*
 * Reads and writes order templates through the inherited Client. Get loads all templates under the
 * name OrderTemplates. Insert posts only a name, a display name and a type, while Update puts the
 * full record. Both writes clear the OrderTemplates cache entry after Execute returns, when a
 * CacheClient is present.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplates : DataAccessObject, IOrderTemplates
    {
        #region IOrderTemplates Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplates"); return dataSet;
        }

        /// <summary>
        /// Creation sends three fields only. The fields Update also sets (bSelectDiags, the two
        /// column names, nDocumentTemplateID, bDisabled, nInteface, nOrderType) are not part of
        /// this request.
        /// </summary>
        public int Insert(string strTemplateName, string strDisplayName, int nTemplateType)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "strTemplateName", strTemplateName },
                { "strDisplayName", strDisplayName },
                { "nTemplateType", nTemplateType }
            };
            // The integer from Execute<int> is held while the cache is cleared, then returned.
            int result = Client.Execute<int>("OrderTemplates", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplates", null);
            return result;
        }

        public void Update(int nOrderTemplateID, string strTemplateName, string strDisplayName, int nTemplateType, bool bSelectDiags, string strServiceColumn1Name, string strServiceColumn2Name, int nDocumentTemplateID, bool bDisabled, int nInteface, int nOrderType)
        {
            // The key nInteface is spelled the same as the parameter. Changing its spelling
            // changes the key the request carries.
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "strTemplateName", strTemplateName },
                { "strDisplayName", strDisplayName },
                { "nTemplateType", nTemplateType },
                { "bSelectDiags", bSelectDiags },
                { "strServiceColumn1Name", strServiceColumn1Name },
                { "strServiceColumn2Name", strServiceColumn2Name },
                { "nDocumentTemplateID", nDocumentTemplateID },
                { "bDisabled", bDisabled },
                { "nInteface", nInteface },
                { "nOrderType", nOrderType }
            };
            Client.Execute("OrderTemplates", "PUT", parameterDictionary);
            // Skipped when there is no CacheClient, and never reached if the PUT throws.
            this.Client.CacheClient?.ClearCache("OrderTemplates", null); return;
        }


        #endregion
    }
}

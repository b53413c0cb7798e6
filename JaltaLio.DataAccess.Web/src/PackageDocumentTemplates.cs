/*
 * Manages the links between packages and document templates through the inherited Client. Get
 * loads every link by name. Insert and Delete take a package id and document template id pair, and
 * DeleteByPackageId sends the package id alone to its own route. Every write clears the
 * PackageDocumentTemplates cache entry afterwards if a CacheClient exists.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PackageDocumentTemplates : DataAccessObject, IPackageDocumentTemplates
    {
        #region IPackageDocumentTemplates Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("PackageDocumentTemplates"); return dataSet;
        }

        /// <summary>
        /// A link is named by its two ids. Insert returns the integer Execute&lt;int&gt; yields,
        /// kept until the cache is cleared.
        /// </summary>
        public int Insert(int nPackageID, int nDocumentTemplateID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageID", nPackageID },
                { "nDocumentTemplateID", nDocumentTemplateID }
            };
            int result = Client.Execute<int>("PackageDocumentTemplates", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("PackageDocumentTemplates", null);
            return result;
        }

        public void Delete(int nPackageID, int nDocumentTemplateID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageID", nPackageID },
                { "nDocumentTemplateID", nDocumentTemplateID }
            };
            Client.Execute("PackageDocumentTemplates", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("PackageDocumentTemplates", null); return;
        }

        /// <summary>
        /// Sends only nPackageID, with DELETE, to the DeleteByPackageId route instead of the base
        /// route Delete uses.
        /// </summary>
        public void DeleteByPackageId(int nPackageID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageID", nPackageID }
            };
            Client.Execute("PackageDocumentTemplates/DeleteByPackageId", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("PackageDocumentTemplates", null); return;
        }

        #endregion
    }
}

/*
 * Links packages to document templates through PackageId and DocumentTemplateId pairs. Get reads
 * the link table through the named data set "PackageDocumentTemplates". Each write refreshes that
 * data set and clears its cache entry after the statement runs.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PackageDocumentTemplates : DataAccessObject, IPackageDocumentTemplates
    {
        #region IPackageDocumentTemplates Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("PackageDocumentTemplates");
        }

        /// <summary>
        /// Adds one link. No check for an existing pair is made here. The return value is whatever
        /// Client.Execute gives.
        /// </summary>
        public int Insert(int nPackageID, int nDocumentTemplateID)
        {
            string sQuery = "INSERT INTO PackageDocumentTemplates (PackageId, DocumentTemplateId) VALUES (?packageid,?documentemplateid)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?packageid",nPackageID},
                {"?documentemplateid",nDocumentTemplateID},

            };

            int nResult = Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PackageDocumentTemplates");
            Client.CacheClient?.ClearCache("PackageDocumentTemplates");
            return nResult;
        }

        /// <summary>
        /// Removes the link for this exact pair. If the same pair was inserted more than once,
        /// every copy is removed.
        /// </summary>
        public void Delete(int nPackageID, int nDocumentTemplateID)
        {
            string sQuery = "DELETE FROM PackageDocumentTemplates WHERE PackageId=?packageid AND DocumentTemplateId=?documentemplateid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?packageid",nPackageID},
                {"?documentemplateid",nDocumentTemplateID},
            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PackageDocumentTemplates");
            Client.CacheClient?.ClearCache("PackageDocumentTemplates");
        }

        /// <summary>
        /// Removes every document template link of the package. Packages.Delete removes only the
        /// package row, so these links are cleared here.
        /// </summary>
        public void DeleteByPackageId(int nPackageID)
        {
            string sQuery = "DELETE FROM PackageDocumentTemplates WHERE PackageId=?packageid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?packageid",nPackageID},
            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PackageDocumentTemplates");
            Client.CacheClient?.ClearCache("PackageDocumentTemplates");
        }

        #endregion
    }
}

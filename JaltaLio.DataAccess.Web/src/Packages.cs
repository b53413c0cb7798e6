/*
 * Relays package reads and writes to the remote service through the inherited Client. Get asks for
 * the named "Packages" dataset. Each write builds a name-keyed map, sends it to a Packages route
 * with a verb, then clears the "Packages" entry when a cache client is present. GetPackageNameById
 * goes straight to the service and touches no cache.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Treatment packages; every write clears the "Packages" cache.
    /// </summary>
    public class Packages : DataAccessObject, IPackages
    {
        #region IPackages Members

        public DataSet Get()
        {
            // Uses the same name that every write below passes to ClearCache.
            DataSet dataSet = Client.GetDataSetByName("Packages"); return dataSet;
        }

        /// <summary>
        /// Insert takes a type and a name, while Update takes a name and a description; the type
        /// cannot be changed through Update.
        /// </summary>
        public int Insert(int nPackageType, string strPackageName)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageType", nPackageType },
                { "strPackageName", strPackageName }
            };
            // Returns the new package's id.
            int result = Client.Execute<int>("Packages", "POST", parameterDictionary);
            // The clear runs only after Execute returns, so if the call throws, the cache is left
            // as it was.
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("Packages", null);
            return result;
        }

        public void Update(int nPackageId, string strName, string strDescription)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageId", nPackageId },
                { "strName", strName },
                { "strDescription", strDescription }
            };
            // This method and the two above pass the verb as a plain string. The later methods use
            // HttpMethods constants and a WebExecuteType.
            Client.Execute("Packages", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("Packages", null); return;
        }

        /// <summary>
        /// Removes only the package; links in PackageDocumentTemplates are cleared by their own
        /// calls.
        /// </summary>
        public void Delete(int nPackageID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageID", nPackageID }
            };
            // The route is the bare "Packages" path also used by Insert and Update, so only the
            // verb picks the action.
            Client.Execute("Packages", "DELETE", parameterDictionary);
            // Cleared after the DELETE so a cached list does not keep the removed package.
            this.Client.CacheClient?.ClearCache("Packages", null); return;
        }

        #endregion

        public void UpdateUsePackageCosts(int nPackageId, string strName, string strDescription, bool bUsePackageCosts)
        {
            var args = new Dictionary<string, object>
            {
                { "nPackageId", nPackageId },
                { "strName", strName },
                { "strDescription", strDescription },
                { "bUsePackageCosts", bUsePackageCosts }
            };
            // This sends to its own sub-route. ClearCache is called with the name alone here,
            // while the earlier writes pass null as a second argument.
            this.Client.Execute("Packages/UpdateUsePackageCosts", HttpMethods.PUT, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
            Client.CacheClient?.ClearCache("Packages");
        }

        public void UpdateDetails(int nPackageId, string strName, string strDescription, bool bUsePackageCosts, double dORCost, double dAnesthesiaCost, bool bUseORCosts, bool bUseAnesthesiaCosts, int iPackageClass, double dProcedureCost, int proceduresInPackage)
        {
            // Eleven named values. Each key must match the UpdateDetails route as spelled,
            // including proceduresInPackage, which has no type prefix.
            var args = new Dictionary<string, object>
            {
                { "nPackageId", nPackageId },
                { "strName", strName },
                { "strDescription", strDescription },
                { "bUsePackageCosts", bUsePackageCosts },
                { "dORCost", dORCost },
                { "dAnesthesiaCost", dAnesthesiaCost },
                { "bUseORCosts", bUseORCosts },
                { "bUseAnesthesiaCosts", bUseAnesthesiaCosts },
                { "iPackageClass", iPackageClass },
                { "dProcedureCost", dProcedureCost },
                { "proceduresInPackage", proceduresInPackage }
            };
            this.Client.Execute("Packages/UpdateDetails", HttpMethods.PUT, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
            Client.CacheClient?.ClearCache("Packages");
        }

        public string GetPackageNameById(int nId)
        {
            var args = new Dictionary<string, object>
            {
                { "nId", nId }
            };
            // A read only, so no cache is cleared. The string comes back from the service as is.
            return this.Client.Execute<string>("Packages/GetPackageNameById", HttpMethods.GET, args);
        }
    }
}

/*
 * Reads package products through the inherited Client and removes them by package. Get loads the
 * whole set by name, and GetForListView fetches a DataSet for one package id. DeleteByPackageId
 * sends a DELETE and then clears the PackageProducts cache entry.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PackageProducts : DataAccessObject, IPackageProducts
    {
        #region IPackageProducts Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("PackageProducts"); return dataSet;
        }

        public DataSet GetForListView(int nPackageId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPackageId", nPackageId }
            };
            DataSet dataSet = Client.GetDataSet("PackageProducts/GetForListView", "GET", parameterDictionary); return dataSet;
        }

        #endregion

        public void DeleteByPackageId(int nPackageID)
        {
            var args = new Dictionary<string, object>
            {
                { "nPackageID", nPackageID }
            };
            // Uses the Execute overload that takes the HttpMethods enum and a WebExecuteType
            // instead of a verb string. The cache clear that follows passes only the name.
            this.Client.Execute("PackageProducts/DeleteByPackageId", HttpMethods.DELETE, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
            Client.CacheClient?.ClearCache("PackageProducts");
        }
    }
}

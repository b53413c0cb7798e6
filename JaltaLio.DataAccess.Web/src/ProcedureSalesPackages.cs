/*
 * Reads and writes the ProcedureSalesPackages resource through the inherited Client. Get loads the
 * data set by name. Insert and Delete send a name-keyed parameter dictionary with POST or DELETE,
 * then clear the cache entry of that same name if a cache client exists.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ProcedureSalesPackages : DataAccessObject, IProcedureSalesPackages {
        public ProcedureSalesPackages() {
        }
        #region IProcedureSalesPackages implementation

        public DataSet Get() {
            return Client.GetDataSetByName("ProcedureSalesPackages");
        }

        public int Insert(int nProcedureId, int nsalesPackageId) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureId", nProcedureId }, { "nsalesPackageId", nsalesPackageId }
            };
            // The clear below runs only after Execute returns, so a call that throws leaves the
            // cache as it was.
            int result = Client.Execute<int>("ProcedureSalesPackages", "POST", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProcedureSalesPackages");

            return result;
        }

        public void Delete(int nProcedureSalesPackageId) {
            var p = new Dictionary<string, object>()
            {
                { "nProcedureSalesPackageId", nProcedureSalesPackageId }
            };
            Client.Execute("ProcedureSalesPackages", "DELETE", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProcedureSalesPackages");
        }

        #endregion
    }
}

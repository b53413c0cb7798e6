/*
 * Fetches the ProductChanges rows for one product by sending nProductId with GET to a sub-path. It
 * writes nothing and touches no cache.
 */
using System.Data;
using System.Collections.Generic;

using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ProductChanges : DataAccessObject, IProductChanges {
        public ProductChanges() {
        }

        public DataSet GetByProductId(int nProductId) {
            var p = new Dictionary<string, object>()
            {
                { "nProductId", nProductId }
            };
            return Client.GetDataSet("ProductChanges/GetByProductId", "GET", p);
        }
    }
}

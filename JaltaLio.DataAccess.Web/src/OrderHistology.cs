/*
 * Reads OrderHistology for one order by sending nOrderId with GET to the "OrderHistology" route
 * and returning the resulting DataSet.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class OrderHistology : DataAccessObject, IOrderHistology {
        public DataSet GetByOrderId(int nOrderId) {
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId } };
            return Client.GetDataSet($"{nameof(OrderHistology)}", HttpMethods.GET, parameters);
        }
    }
}

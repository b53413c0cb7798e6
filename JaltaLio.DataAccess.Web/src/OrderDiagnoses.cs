/*
 * Reads OrderDiagnoses for one order through the inherited Client. Both methods send only nOrderId
 * with GET and return a DataSet.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class OrderDiagnoses : DataAccessObject, IOrderDiagnoses {
        public DataSet GetByOrderId(int nOrderId) {
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId } };
            return Client.GetDataSet($"{nameof(OrderDiagnoses)}", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Uses the "OrderDiagnoses/GetByIdForListview" sub-route, whose name differs from this
        /// method's name.
        /// </summary>
        public DataSet GetByOrderIdForListview(int nOrderId) {
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId } };
            return Client.GetDataSet($"{nameof(OrderDiagnoses)}/GetByIdForListview", HttpMethods.GET, parameters);
        }
    }
}

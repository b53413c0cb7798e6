/*
 * Adds diagnosis codes to an order in OrderDiagnoses and reads them back by order id, binding each
 * value as a named parameter.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class OrderDiagnoses : DataAccessObject, IOrderDiagnoses
    {
        public int Insert(int nOrderId, string strDiagCode, string strDescription, int diagCodeIcdVersion)
        {
            string strQuery = "INSERT INTO OrderDiagnoses (OrderId, DiagCode, Description, diagCodeIcdVersion) VALUES (?orderid, ?diagcode, ?description, ?diagCodeIcdVersion)";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {{ "?orderid", nOrderId }, { "?diagcode", strDiagCode }, { "?description", strDescription }, {"?diagCodeIcdVersion", diagCodeIcdVersion}};
            // Returns the value from Client.Execute without checking it.
            return Client.Execute(strQuery, parameters);
        }

        public DataSet GetByOrderId(int nOrderId)
        {
            string strQuery = "SELECT * FROM OrderDiagnoses WHERE OrderId=?orderid";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?orderId", nOrderId } };
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Runs the same query as GetByOrderId and returns every column, adding no list-specific
        /// shaping of its own.
        /// </summary>
        public DataSet GetByOrderIdForListview(int nOrderId)
        {
            string strQuery = "SELECT * FROM OrderDiagnoses WHERE OrderId=?orderid";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?orderId", nOrderId } };
            return Client.GetDataSet(strQuery, parameters);
        }
    }
}

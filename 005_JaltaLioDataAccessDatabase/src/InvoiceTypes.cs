using System.Data;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
    /// <summary>Class providing data access operations for InvoiceTypes.</summary>
    public class InvoiceTypes : DataAccessObject, IInvoiceTypes {

        /// <summary>
        /// The table name carries a prefix placeholder that the client resolves to the shared
        /// tables.
        /// </summary>
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}InvoiceTypes");
        }
    }
}

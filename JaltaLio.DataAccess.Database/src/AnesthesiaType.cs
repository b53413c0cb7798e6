using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides functionality for querying AnesthesiaType tables in the database.
    /// </summary>
    public class AnesthesiaType : DataAccessObject, IAnesthesiaType
    {
        /// <summary>
        /// Retrieves an AnesthesiaType table.
        /// </summary>
        /// <strongpreturns> AnesthesiaType DataSet contianing a single 
        /// table.</strongpreturns>
        public DataSet Get()
        {
            // The table name is passed with the {SharedTablesPrefix} token left unchanged, so any
            // substitution of that token is left to Client.
            return Client.GetDataSetByName("{SharedTablesPrefix}AnesthesiaType");
        }
    }
}

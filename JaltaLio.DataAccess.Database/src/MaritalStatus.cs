/*
 * Loads the whole shared MaritalStatus table as a DataSet through the Client's by-name lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MaritalStatus : DataAccessObject, IMaritalStatus
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}MaritalStatus");
        }
    }
}

/*
 * Loads the whole shared MedicaidAgencies table as a DataSet through the Client's by-name lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicaidAgencies : DataAccessObject, IMedicaidAgencies
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}MedicaidAgencies");
        }
    }
}

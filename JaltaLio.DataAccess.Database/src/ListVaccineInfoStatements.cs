/*
 * Loads the whole shared ListVaccineInfoStatements table as a DataSet through the Client's by-name
 * lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListVaccineInfoStatements : DataAccessObject, IListVaccineInfoStatements
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}ListVaccineInfoStatements");
        }
    }
}

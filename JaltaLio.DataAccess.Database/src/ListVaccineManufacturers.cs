/*
 * Loads the whole shared ListVaccineManufacturers table as a DataSet through the Client's by-name
 * lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListVaccineManufacturers : DataAccessObject, IListVaccineManufacturers
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}ListVaccineManufacturers");
        }
    }
}

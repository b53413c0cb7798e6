/*
 * Returns the "ListVaccineManufacturers" data set, looked up by name through the inherited Client,
 * without parameters.
 */
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ListVaccineManufacturers : DataAccessObject, IListVaccineManufacturers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListVaccineManufacturers");
        }
    }
}

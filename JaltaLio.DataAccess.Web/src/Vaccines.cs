/*
 * Reads the Vaccines resource as a DataSet fetched by name, with no parameters.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Vaccines : DataAccessObject, IVaccines
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Vaccines");
        }
    }
}

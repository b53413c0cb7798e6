/*
 * Fetches the Immunizations data set by name through the inherited Client, with no parameters or
 * cache handling.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Immunizations : DataAccessObject, IImmunizations
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Immunizations");
        }
    }
}

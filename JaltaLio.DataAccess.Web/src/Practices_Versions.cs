/*
 * Reads the practice version names as a data set, using one GET that carries no parameters.
 */
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Practices_Versions : DataAccessObject, DataAccess.IPractices_Versions
    {
        public DataSet GetNames()
        {
            return Client.GetDataSet("Practices_Versions/GetNames", "GET", null);
        }
    }
}

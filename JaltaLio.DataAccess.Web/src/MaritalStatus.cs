/*
 * Fetches the whole "MaritalStatus" data set by name through the inherited Client, with no
 * parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MaritalStatus : DataAccessObject, IMaritalStatus
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("MaritalStatus");
        }
    }
}

/*
 * Fetches the whole "Lists" data set by name through the inherited Client, with no parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Lists : DataAccessObject, ILists
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Lists");
        }
    }
}

/*
 * Fetches the whole "ListDelayReasonCodes" data set by name through the inherited Client, with no
 * parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ListDelayReasonCodes : DataAccessObject, IListDelayReasonCodes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListDelayReasonCodes");
        }
    }
}

/*
 * Fetches the whole "ListPatientReleaseInformation" data set by name through the inherited Client,
 * with no parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ListPatientReleaseInformation : DataAccessObject, IListPatientReleaseInformation
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListPatientReleaseInformation");
        }
    }
}

/*
 * Fetches the whole "ListPatientInsuranceTypes" data set (plural name) by name through the
 * inherited Client, with no parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ListPatientInsuranceTypes : DataAccessObject, IListPatientInsuranceTypes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListPatientInsuranceTypes");
        }
    }
}

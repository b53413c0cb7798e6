/*
 * Fetches the whole "ListPatientInsuranceType" data set by name through the inherited Client, with
 * no parameters.
 */
using System.Data;
using System.Data.OleDb;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ListPatientInsuranceType : DataAccessObject, IListPatientInsuranceType
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListPatientInsuranceType");
        }
    }
}

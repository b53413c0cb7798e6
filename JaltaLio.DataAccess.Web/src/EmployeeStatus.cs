/*
 * Gives read-only access to the employee status list by fetching the data set named EmployeeStatus
 * through the inherited Client.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class EmployeeStatus : DataAccessObject, IEmployeeStatus
    {
        #region IDataAccessObject Implementation

        public DataSet Get()
        {
            return this.Client.GetDataSetByName("EmployeeStatus");
        }

        #endregion
    }
}

/*
 * Returns the EmployeeStatus data set by a name that carries a {SharedTablesPrefix} token.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class EmployeeStatus : DataAccessObject, IEmployeeStatus
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}EmployeeStatus");
        }
    }
}

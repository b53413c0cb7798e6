/*
 * Returns the shared Charts data set by name; the table name carries a {SharedTablesPrefix}
 * placeholder.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Charts : DataAccessObject, ICharts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}Charts");
        }
    }
}

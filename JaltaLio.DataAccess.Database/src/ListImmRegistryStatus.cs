/*
 * Returns the whole ListImmRegistryStatus table by its prefixed name through the inherited Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmRegistryStatus : DataAccessObject, IListImmRegistryStatus
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmRegistryStatus");
        }
    }
}

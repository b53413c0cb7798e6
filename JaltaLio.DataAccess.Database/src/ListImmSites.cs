/*
 * Returns the whole ListImmSites table by its prefixed name through the inherited Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmSites : DataAccessObject, IListImmSites
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmSites");
        }
    }
}

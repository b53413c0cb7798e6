/*
 * Returns the whole ListImmPublicityCode table by its prefixed name through the inherited Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmPublicityCode : DataAccessObject, IListImmPublicityCode
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmPublicityCode");
        }
    }
}

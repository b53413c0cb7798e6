/*
 * Returns the whole ListImmSubstanceRefusal table by its prefixed name through the inherited
 * Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmSubstanceRefusal : DataAccessObject, IListImmSubstanceRefusal
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmSubstanceRefusal");
        }
    }
}

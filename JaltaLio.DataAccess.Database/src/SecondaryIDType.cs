/*
 * Returns the secondary ID type table as a DataSet, fetched by name through Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SecondaryIDType : DataAccessObject, ISecondaryIDType
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}SecondaryIDType");
        }
    }
}

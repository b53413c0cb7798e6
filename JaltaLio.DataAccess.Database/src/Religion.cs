/*
 * Loads the Religion lookup table by name through the client, passing the {SharedTablesPrefix}
 * token intact.
 */
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public class Religion : DataAccessObject, IReligion
    {
        public System.Data.DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}Religion");
        }
    }
}

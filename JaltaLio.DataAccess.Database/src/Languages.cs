/*
 * Returns the Languages table, whose name carries the {SharedTablesPrefix} token, as a whole data
 * set.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Database
{
    public class Languages : DataAccessObject, ILanguages
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}" + nameof(Languages));
        }
    }
}

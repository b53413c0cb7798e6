/*
 * Returns the If_Marketing_Config table as one whole data set, which Client fetches by the table's
 * name.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class If_Marketing_Config : DataAccessObject, IIf_Marketing_Config
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(If_Marketing_Config));
        }
    }
}

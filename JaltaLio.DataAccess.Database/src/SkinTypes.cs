/*
 * Returns the SkinTypes table as a named data set, passing the {SharedTablesPrefix} token through
 * to Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SkinTypes : DataAccessObject, ISkinTypes
    {
        #region ISkinTypes Members   

        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}SkinTypes");
        }
        #endregion
    }
}

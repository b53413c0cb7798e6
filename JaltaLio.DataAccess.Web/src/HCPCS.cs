/*
 * Fetches the whole HCPCS data set from the client by name, with no parameters or filtering.
 */
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HCPCS : DataAccessObject, IHCPCS, IDataAccessCacheObject
    {
        #region IHCPCS Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("HCPCS");
        }

        #endregion
    }
}

using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for Races
    /// </summary>
    public class Races : DataAccessObject, IRaces
    {
        /// <summary>
        /// Read-only list; this class has no writes, so it never clears the cache.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Races");
        }
    }
}

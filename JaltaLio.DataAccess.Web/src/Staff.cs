/*
 * Reads the whole Staff table through Client.GetDataSetByName("Staff"), with no write here that
 * clears its cache.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Staff : DataAccessObject, IStaff, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets Staff.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Staff");
        }
    }
}

/*
 * Reads the whole SystemList table by name through Client.GetDataSetByName; this file sends no
 * writes and clears no cache.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SystemList : DataAccessObject, ISystemList, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets SystemList.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("SystemList");
        }
    }
}

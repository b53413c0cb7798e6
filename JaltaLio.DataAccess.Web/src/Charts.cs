/*
 * Exposes only Get, which loads the whole Charts data set by name through the inherited Client.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class Charts : DataAccessObject, ICharts
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("Charts");
        }
    }
}

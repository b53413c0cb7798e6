/*
 * Exposes only Get, which returns Client.GetDataSetByName for "BestTimeToCall"; nothing writes
 * here.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BestTimeToCall : DataAccessObject, IBestTimeToCall
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BestTimeToCall");
        }
    }
}

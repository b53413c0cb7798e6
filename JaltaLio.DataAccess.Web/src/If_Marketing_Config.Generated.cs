/*
 * Fetches the If_Marketing_Config data set by name through the inherited Client, with no
 * parameters and no cache clearing.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class If_Marketing_Config : DataAccessObject, IIf_Marketing_Config
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("If_Marketing_Config");
        }
    }
}

/*
 * Reads the discount scheme data set by name through the inherited Client, with no parameters.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DiscountScheme : DataAccessObject, IDiscountScheme
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("DiscountScheme");
        }
    }
}

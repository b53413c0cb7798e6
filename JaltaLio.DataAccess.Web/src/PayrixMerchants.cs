/*
 * Loads Payrix merchants for a combo box as a DataSet via GET, passing an empty parameter
 * dictionary rather than none.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PayrixMerchants : DataAccessObject, IPayrixMerchants
    {
        public DataSet GetForComboBox()
        {
            var parameters = new Dictionary<string, object>();
            return Client.GetDataSet("PayrixMerchants/GetForComboBox", HttpMethods.GET, parameters);
        }
    }
}

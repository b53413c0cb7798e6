/*
 * Looks up a zip code by sending it as the single zipCode parameter in a GET to the
 * ZipCodeValidator resource, returning the result as a DataSet.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class ZipCodeValidator : DataAccessObject, IZipCodeValidator
    {
        public DataSet GetForListView(string zipCode)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("zipCode", zipCode);

            return this.Client.GetDataSet("ZipCodeValidator", HttpMethods.GET, lstProperties);
        }
    }
}

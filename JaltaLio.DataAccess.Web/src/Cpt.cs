/*
 * Reads CPT data through the inherited Client: either the whole "CPT" data set by name, or one row
 * fetched by GET from the "Cpt" route with strCPTCode as its only argument.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Cpt : DataAccessObject, ICpt
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CPT");
        }

        public DataRow GetByCTPCode(string strCPTCode)
        {
            var args = new Dictionary<string, object>
            {
                ["strCPTCode"] = strCPTCode
            };

            return Client.GetDataRow("Cpt", "GET", args);
        }
    }
}

/*
 * Looks up one row, or a Double fee via GetRVUFee, by sending strCPTCode with GET to routes under
 * "Cpt_Set11" through the inherited Client; nothing is cached or cleared.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Cpt_Set11 : DataAccessObject, ICpt_Set11
    {
        public DataRow GetByCTPCode(string strCPTCode)
        {
            var args = new Dictionary<string, object>
            {
                ["strCPTCode"] = strCPTCode
            };

            return Client.GetDataRow("Cpt_Set11", "GET", args);
        }

        public Double GetRVUFee(string strCPTCode)
        {
            var args = new Dictionary<string, object>
            {
                ["strCPTCode"] = strCPTCode
            };

            // The Double comes straight from Client.Execute<Double>; no conversion or rounding
            // happens here.
            return Client.Execute<Double>("Cpt_Set11/GetRVUFee", "GET", args);
        }
    }
}

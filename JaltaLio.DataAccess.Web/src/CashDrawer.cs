/*
 * Manages cash drawer records. GetById reads one DataRow, GetIdByStatus asks for a drawer id given
 * the auto-close flag and the machine name, Insert opens a drawer with a starting amount and
 * returns the int result, and UpdateClose records the close and adjust amounts. Only the two
 * writes clear the CashDrawer cache, and the reads leave it untouched.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class CashDrawer : DataAccessObject, ICashDrawer
    {
        /// <summary>
        /// Calls GetDataRow on the base route with GET, so the result is a single row rather than a
        /// DataSet.
        /// </summary>
        public DataRow GetById(int nCashDrawerId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCashDrawerId", nCashDrawerId);

            DataRow Output = this.Client.GetDataRow("CashDrawer", "GET", parameters);
            return Output;
        }

        /// <summary>
        /// Sends a GET with parameters through Execute&lt;int&gt;, so the id comes back as a plain
        /// int rather than a row.
        /// </summary>
        public int GetIdByStatus(bool bAutoCloseCashDrawer, String strMachineName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("bAutoCloseCashDrawer", bAutoCloseCashDrawer);
            parameters.Add("strMachineName", strMachineName);

            int Output = this.Client.Execute<int>("CashDrawer/GetIdByStatus", "GET", parameters);
            return Output;
        }

        /// <summary>
        /// The opening amount arrives as a string and is sent unparsed together with the machine
        /// name.
        /// </summary>
        public int Insert(String strCashOpen, String strMachineName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("strCashOpen", strCashOpen);
            parameters.Add("strMachineName", strMachineName);

            int Output = this.Client.Execute<int>("CashDrawer", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("CashDrawer");

            return Output;
        }

        /// <summary>
        /// The close and adjust amounts are strings, like the opening amount, and the PUT goes to
        /// the UpdateClose sub-route.
        /// </summary>
        public void UpdateClose(int nCashDrawerId, String strCloseAmount, String strAdjustAmount)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCashDrawerId", nCashDrawerId);
            parameters.Add("strCloseAmount", strCloseAmount);
            parameters.Add("strAdjustAmount", strAdjustAmount);

            this.Client.Execute("CashDrawer/UpdateClose", "PUT", parameters);

            Client.CacheClient?.ClearCache("CashDrawer");
        }
    }
}

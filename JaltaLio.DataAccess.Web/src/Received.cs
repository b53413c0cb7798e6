/*
 * Reports on received messages through the inherited Client. Two queries return the processed
 * messages and the error messages between dtStart and dtEnd. A count query returns one row and
 * takes no parameters. UpdateAsViewed marks a date range of the same kind with a PUT.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Received : DataAccessObject, DataAccess.IReceived
    {
        public DataSet GetMessagesProcessed(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dtStart", dtStart);
            parameters.Add("dtEnd", dtEnd);
            return Client.GetDataSet("Received/GetMessagesProcessed", "GET", parameters);
        }

        public DataSet GetMessagesErrors(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dtStart", dtStart);
            parameters.Add("dtEnd", dtEnd);
            return Client.GetDataSet("Received/GetMessagesErrors", "GET", parameters);
        }

        /// <summary>
        /// Returns a single DataRow, sending null for the parameters.
        /// </summary>
        public DataRow GetMessagesCount()
        {
            return Client.GetDataRow("Received/GetMessagesCount", "GET", null);
        }

        /// <summary>
        /// Uses the same dtStart and dtEnd keys as the two queries, so a caller can mark exactly
        /// the range it just listed.
        /// </summary>
        public void UpdateAsViewed(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dtStart", dtStart);
            parameters.Add("dtEnd", dtEnd);
            Client.Execute("Received/UpdateAsViewed", "PUT", parameters);
        }
    }
}

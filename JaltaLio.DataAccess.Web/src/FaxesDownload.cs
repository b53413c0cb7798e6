/*
 * Passes fax download bookkeeping to a web service through the inherited Client. Each method puts
 * its arguments into a dictionary keyed by the parameter names and sends it with a route under
 * "FaxesDownload" and an HTTP verb string. Writes go through Execute, and lists come back as a
 * DataSet from GetDataSet. Insert returns an int, and Update, UpdateProcessed and
 * GetNotProcessedByFaxDownloadId each pick a record by an int nFaxDownloadId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class FaxesDownload : DataAccessObject, IFaxesDownload
    {
        /// <summary>
        /// Sends a POST to the base "FaxesDownload" route. Update uses the same route with PUT, so
        /// the verb alone decides which operation runs.
        /// </summary>
        public int Insert(string strFaxId, DateTime dtReceivedDate, string strSendingFax)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
            {
                {"strFaxId", strFaxId },
                {"dtReceivedDate", dtReceivedDate },
                {"strSendingFax", strSendingFax }
            };
            return Client.Execute<int>("FaxesDownload", "POST", inputs);
        }

        /// <summary>
        /// The file name and the downloaded flag are sent in one PUT, so both change together for
        /// the record nFaxDownloadId names.
        /// </summary>
        public void Update(int nFaxDownloadId, string strFileName, bool bDownloaded)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
            {
                {"nFaxDownloadId", nFaxDownloadId },
                {"strFileName", strFileName },
                {"bDownloaded", bDownloaded }
            };
            Client.Execute("FaxesDownload", "PUT", inputs);
        }

        /// <summary>
        /// Uses its own sub-route, so the processed flag changes without resending the file name or
        /// downloaded flag.
        /// </summary>
        public void UpdateProcessed(int nFaxDownloadId, bool bProcessed)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
            {
                {"nFaxDownloadId", nFaxDownloadId },
                {"bProcessed", bProcessed }
            };
            Client.Execute("FaxesDownload/UpdateProcessed", "PUT", inputs);
        }

        /// <summary>
        /// An empty dictionary is still built because GetDataSet is called here with three
        /// arguments even when there are no inputs.
        /// </summary>
        public DataSet GetPending()
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            return Client.GetDataSet("FaxesDownload/GetPending", "GET", inputs);
        }

        public DataSet GetNotProcessed()
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            return Client.GetDataSet("FaxesDownload/GetNotProcessed", "GET", inputs);
        }

        public DataSet GetNotProcessedByFaxDownloadId(int nFaxDownloadId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
                {
                    {"?nFaxDownloadId", nFaxDownloadId }
                };
            return Client.GetDataSet("FaxesDownload/GetNotProcessedByFaxDownloadId", "GET", inputs);
        }
        
        public bool ExistsByFaxId(string nFaxId)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
                {
                    {"nFaxId", nFaxId }
                };
            return Client.Execute<bool>("FaxesDownload/ExistsByFaxId", "GET", inputs);
        }

        /// <summary>
        /// The whole DataTable goes into the dictionary as one value, so all its rows are sent in a
        /// single POST.
        /// </summary>
        public void InsertNewFaxes(DataTable dataTable)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
            {
                {"dataTable", dataTable }
            };
            Client.Execute("FaxesDownload/InsertNewFaxes", "POST", inputs);
        }
    }
}

/*
 * Tracks fax records through the Faxes web resource. Insert posts a new record tied to a table
 * name and record id and returns an int id; the Update methods send a new transaction id or mark a
 * fax sent, failed or cancelled by its id. The Get methods read one record as a DataRow, the
 * pending set as a DataSet, or single ints looked up by id or by transaction id. No method here
 * clears a cache, and there is no Get of the whole set by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    [TraceSource("JaltaLio.DataAccess.Web.Faxes", "Auto Generated Web Access Class for table: Faxes")]
    public class Faxes : DataAccessObject, IFaxes
    {
        #region "  Public Methods  "

        /// <summary>
        /// strTable and nRecordId are passed through as given; nothing here checks that the named
        /// record exists.
        /// </summary>
        public int Insert(string strTransactionId, string strTable, int nRecordId, string strTo, string strFax_Id)
        {
            var webParams = new Dictionary<string, object>
            {
                { "strTransactionId", strTransactionId },
                { "strTable", strTable },
                { "nRecordId", nRecordId },
                { "strTo", strTo },
                { "strFax_Id", strFax_Id }
            };

            int nId = Client.Execute<int>("Faxes", "POST", webParams);
            return nId;
        }



        /// <summary>
        /// Sends the transaction id and strFax_Id together, so a caller changing one must pass the
        /// other as well.
        /// </summary>
        public void UpdateTransactionId(int nFaxId, string strTransactionId, string strFax_Id)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId },
                { "strTransactionId", strTransactionId },
                { "strFax_Id", strFax_Id }
            };

            Client.Execute("Faxes/UpdateTransactionId", "PUT", webParams);
        }


        /// <summary>
        /// The sent date comes from the caller, not from the clock here.
        /// </summary>
        public void UpdateAsSent(int nFaxId, DateTime dtSentDate)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId },
                { "dtSentDate", dtSentDate }
            };

            Client.Execute("Faxes/UpdateAsSent", "PUT", webParams);
        }


        /// <summary>
        /// strReturnMessage is passed through as given, whatever its length or content.
        /// </summary>
        public void UpdateAsError(int nFaxId, string strReturnMessage)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId },
                { "strReturnMessage", strReturnMessage }
            };

            Client.Execute("Faxes/UpdateAsError", "PUT", webParams);
        }


        public void UpdateAsCancelled(int nFaxId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId }
            };

            Client.Execute("Faxes/UpdateAsCancelled", "PUT", webParams);
        }


        /// <summary>
        /// Returns whatever DataRow Client.GetDataRow yields for the id; what comes back when no
        /// fax matches depends on that method.
        /// </summary>
        public DataRow GetById(int nFaxId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId }
            };

            return Client.GetDataRow("Faxes", "GET", webParams);
        }


        /// <summary>
        /// Sends an empty dictionary rather than none, so the request carries no filter from this
        /// side.
        /// </summary>
        public DataSet GetPendingFaxes()
        {
            var webParams = new Dictionary<string, object>
            {
            };

            return Client.GetDataSet("Faxes/GetPendingFaxes", "GET", webParams);
        }


        /// <summary>
        /// Goes the other way from UpdateTransactionId: given a transaction id, it returns the int
        /// fax id.
        /// </summary>
        public int GetIdByTransactionId(string strTransactionId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "strTransactionId", strTransactionId }
            };

            return Client.Execute<int>("Faxes/GetIdByTransactionId", "GET", webParams);
        }


        /// <summary>
        /// Reads one int for the fax id from its own sub-path; no method in this class sends that
        /// value.
        /// </summary>
        public int GetStorageIdById(int nFaxId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFaxId", nFaxId }
            };

            return Client.Execute<int>("Faxes/GetStorageIdById", "GET", webParams);
        }


        #endregion

    }
}

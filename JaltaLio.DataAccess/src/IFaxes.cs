/*
 * Declares fax records. Insert links a transaction id to a table name and record id, along with
 * the recipient and a fax id string. Later calls record a new transaction id or mark the fax sent,
 * failed or cancelled. Lookups find pending faxes, the id for a transaction id, and a storage id.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IFaxes : IDataAccessObject
    {
        [TracingParameterSet(TracingParameter.CurrentFaxId)]
        int Insert(
            string strTransactionId,
            string strTable,
            int nRecordId,
            string strTo,
            string strFax_Id
        );
        /// <summary>
        /// Replaces both the transaction id and the fax id string.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentFaxId, "nFaxId")]
        void UpdateTransactionId(
            int nFaxId,
            string strTransactionId,
            string strFax_Id
        );
        /// <summary>
        /// Each of the three status updates is keyed by nFaxId. Only the sent update carries a
        /// date, and only the error update carries a message.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentFaxId, "nFaxId")]
        void UpdateAsSent(
            int nFaxId,
            DateTime dtSentDate
        );
        [TracingParameterReplace(TracingParameter.CurrentFaxId, "nFaxId")]
        void UpdateAsError(
            int nFaxId,
            string strReturnMessage
        );
        [TracingParameterReplace(TracingParameter.CurrentFaxId, "nFaxId")]
        void UpdateAsCancelled(
            int nFaxId
        );
        DataRow GetById(
            int nFaxId
        );
        DataSet GetPendingFaxes();
        /// <summary>
        /// Looks a fax up by the same transaction string that Insert and UpdateTransactionId take.
        /// </summary>
        int GetIdByTransactionId(
            string strTransactionId
        );
        int GetStorageIdById(
            int nFaxId
        );
    }
}

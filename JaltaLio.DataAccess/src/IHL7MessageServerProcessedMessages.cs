/*
 * Declares access to HL7 messages a server has processed: lists by range or by day, single rows by
 * id, PelraTo sent and received sets by range, the storage id of one message, and an insert for a
 * server, a patient and nMyJaltaLioId.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerProcessedMessages : IDataAccessObject
    {
        DataSet Get(int hl7messageserverid, DateTime dtStart, DateTime dtEnd);
        DataSet GetForListView(int hl7messageserverid, DateTime dtDate);
        DataRow GetById(int nProcessedMessageId);
        DataSet GetPelraToMessagesSent(DateTime dtStart, DateTime dtEnd);
        DataSet GetPelraToMessagesReceived(DateTime dtStart, DateTime dtEnd);
        /// <summary>
        /// Returns a bare int, so the caller gets the storage id without loading the row.
        /// </summary>
        int GetStorageIdById(int nProcessedMessageId);
        int Insert(int nHl7MessageServerId, int nPatientId, int nMyJaltaLioId);
    }
}

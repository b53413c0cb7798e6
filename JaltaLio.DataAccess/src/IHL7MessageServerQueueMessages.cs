/*
 * Lists downloaded patients, fetches one by patient and server, and sets a hidden date on a queue
 * row by id. No member here deletes rows.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Queued messages downloaded from MyJaltaLio.
    /// </summary>
    public interface IHL7MessageServerQueueMessages : IDataAccessObject
    {
        DataSet GetMyJaltaLioDownloadedPatients();
        DataRow GetMyJaltaLioDownloadedPatientByPatientId(int nPatientId, int nHL7MessageServerId);
        void UpdateHiddenDateById(int nQueueMessageId);
    }
}

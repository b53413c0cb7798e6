/*
 * Declares read-only queries over HL7 traffic: PelraTo ids, messages sent to one third party
 * within a date range, and single or batched messages by id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7 : IDataAccessObject
    {
        DataTable GetPelraToIds();
        DataSet GetSentMessagesByThirdParty(System.DateTime dtStartDate, System.DateTime dtEndDate, string strThirdPartyId);
        DataRow GetMessage(int nMessageId);
        DataRow GetMessageReceived(int nMessageId);
        /// <summary>
        /// Takes an array of ids, so several received messages come back together in one DataSet.
        /// </summary>
        DataSet GetMessagesReceived(int[] MessageIds);
    }
}

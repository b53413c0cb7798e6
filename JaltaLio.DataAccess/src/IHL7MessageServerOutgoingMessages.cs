/*
 * Declares reads of outgoing HL7 messages: one by id, or the PelraTo set.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerOutgoingMessages : IDataAccessObject
    {
        DataRow GetById(int nOutgoingMessageId);
        DataSet GetPelraToMessages();
    }
}

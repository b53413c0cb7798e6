/*
 * Declares reads of message-server error messages, listed by server and day or by date range, or
 * fetched singly by id, plus a call that marks them viewed.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerErrorMessages : IDataAccessObject
    {
        DataSet GetForListView(int hl7messageserverid, DateTime dtDate);
        DataSet GetForListView(DateTime dtStart, DateTime dtEnd);
        DataRow GetById(int nErrorMessageId);
        /// <summary>
        /// Takes no arguments, so the caller cannot limit it to one server or one message.
        /// </summary>
        void UpdateAsViewed();
    }
}

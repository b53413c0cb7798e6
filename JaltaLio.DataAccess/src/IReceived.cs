/*
 * Declares date-range reads of processed and error messages, a single count row, and marking a
 * date range as viewed.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReceived : IDataAccessObject
    {
        DataSet GetMessagesProcessed(DateTime dtStart, DateTime dtEnd);
        DataSet GetMessagesErrors(DateTime dtStart, DateTime dtEnd);
        DataRow GetMessagesCount();
        void UpdateAsViewed(DateTime dtStart, DateTime dtEnd);
    }
}

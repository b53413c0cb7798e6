/*
 * Sends a batch of LogEvent entries in a single call.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface ILog : IDataAccessObject
    {
        void SendMessages(List<LogEvent> logEvents);
    }
}

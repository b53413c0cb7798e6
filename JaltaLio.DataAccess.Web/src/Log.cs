/*
 * Sends a whole batch of log events in one PUT, the entire list held under a single "logEvents"
 * entry.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class Log: DataAccessObject, ILog
    {
        public void SendMessages(List<LogEvent> logEvents)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "logEvents", logEvents }};
            this.Client.Execute("Log/SendMessages", "PUT", parameters);
        }
    }
}

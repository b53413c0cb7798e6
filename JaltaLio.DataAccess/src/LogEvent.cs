/*
 * Holds a log entry: a timestamp, a message and a numeric level.
 */
using System;

namespace JaltaLio.DataAccess
{
    public class LogEvent
    {
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public int LogLevelOrdinal { get; set; }
    }
}

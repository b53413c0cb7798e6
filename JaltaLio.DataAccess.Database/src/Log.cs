namespace JaltaLio.DataAccess.Database
{
    using Amazon.Runtime;
    using System.Collections.Generic;
    using NLog;

    /// <summary>
    /// Takes the log events that clients send in batches.
    /// </summary>
    public class Log : DataAccessObject, ILog
    {
        /// <summary>
        /// The events sent by a client's web log target are written to this side's log under a
        /// logger named after the logged practice, with their own level and time.
        /// </summary>
        public void SendMessages(List<LogEvent> logEvents)
        {
            Logger logger = LogManager.GetLogger(Client.LoggedPracticeMembershipUserName ?? "Log");
            foreach (LogEvent logEvent in logEvents)
            {
                logger.Log(new LogEventInfo(LogLevel.FromOrdinal(logEvent.LogLevelOrdinal), logger.Name, logEvent.Message) { TimeStamp = logEvent.Timestamp });
            }
        }
    }
}

/*
 * Sends NLog output to Amazon CloudWatch Logs or to a data-access client, and adds per-name
 * loggers to the NLog configuration at run time. Each target buffers rendered messages in a list
 * under a lock. One target sends on every write and keeps its stream name and sequence token in
 * database rows; the other two send once five seconds pass with no new write. NLogger takes a
 * configured target of the matching type as a template, clones it under a name built from
 * practice, task or user, version and optionally a token, copies the template's rules, and
 * reassigns LogManager.Configuration so NLog applies them.
 */
using Amazon;
using Amazon.CloudWatchLogs;
using Amazon.CloudWatchLogs.Model;
using NLog;
using NLog.Config;
using NLog.Targets;
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Web;

namespace JaltaLio.Log
{
    /// <summary>
    /// Synchronous CloudWatch target whose stream name and sequence token are read from and written
    /// to rows through the client returned by CreateClient, looked up by LogGroup alone.
    /// </summary>
    [Target("JaltaLioAwsDbSequenceTarget")]
    public class JaltaLioAwsDbSequenceTarget : TargetWithLayout
    {
        /// <summary>
        /// Pending events. The same list instance is handed to PutLogEventsRequest, so it is
        /// cleared only after a successful send; events from a failed send stay queued and go out
        /// with the next write.
        /// </summary>
        private List<InputLogEvent> logEvents = new List<InputLogEvent>();
        private Object lockSendMessage = new Object();

        /// <summary>
        /// True once a client, stream name and token are ready. Any failure clears it, so the next
        /// write repeats setup.
        /// </summary>
        private bool setup = false;
        private string streamName;
        /// <summary>
        /// Token for the next PutLogEvents call. It is null for a fresh stream, and also when the
        /// stored column is empty.
        /// </summary>
        private string sequenceToken;
        private AmazonCloudWatchLogsClient client;

        /// <summary>
        /// Factory for the data-access client. It must be assigned before the first write, because
        /// setup and each successful send invoke it.
        /// </summary>
        public static Func<IDataAccessClient> CreateClient;

        [RequiredParameterAttribute]
        public string Region { get; set; }
        [RequiredParameterAttribute]
        public string LogGroup { get; set; }
        public string LogStreamNamePreffix { get; set; }

        /// <summary>
        /// Set by NLogger.GetSequenceLogger on the targets it creates. Targets with this false are
        /// never pruned there.
        /// </summary>
        public bool DynamicallyCreated { get; set; }
        /// <summary>
        /// Holds the creation time or the time of the last successful send. GetSequenceLogger
        /// compares it with now minus 30 minutes.
        /// </summary>
        public DateTime LastWrite { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            string logMessage = this.Layout.Render(logEvent);

            // The list and the token are shared, and each send must use the token returned by the
            // previous one, so adds, setup and sends stay ordered under one lock.
            lock (lockSendMessage)
            {
                logEvents.Add(new InputLogEvent { Timestamp = DateTime.Now, Message = logMessage });

                // Setup and send run inside Write, so a failure propagates out of Write while the
                // message stays in the list.
                SetupIfNeeded();
                SendMessages();
            }
        }

        private void SetupIfNeeded()
        {
            try
            {
                if (setup)
                    return;

                var dataAccessClient = CreateClient();
                var dataRow = dataAccessClient.LogStreams.GetByGroup(LogGroup);

                var region = RegionEndpoint.GetBySystemName(Region);
                client = new AmazonCloudWatchLogsClient(region);

                // A stored row for the group means a stream already exists. Its name and last
                // token are reused, and no CloudWatch request is made.
                if (dataRow != null)
                {
                    streamName = Convert.ToString(dataRow["Stream"]);
                    // Convert.ToString turns DBNull into an empty string, which becomes null here
                    // so the first put sends no token.
                    sequenceToken = Convert.ToString(dataRow["SequenceToken"]);
                    if (sequenceToken == "")
                        sequenceToken = null;

                    setup = true;
                    return;
                }

                // DescribeLogGroups matches by prefix, so a group "App" may also list "AppTest".
                // The ordinal comparison keeps only the exact name before deciding to create the
                // group.
                var getGroupRequest = new DescribeLogGroupsRequest { LogGroupNamePrefix = LogGroup };
                var groupResponse = client.DescribeLogGroups(getGroupRequest);
                var logGroup = groupResponse.LogGroups.FirstOrDefault(x => string.Equals(x.LogGroupName, LogGroup, StringComparison.Ordinal));

                if (logGroup == null)
                {
                    var createGroupRequest = new CreateLogGroupRequest { LogGroupName = LogGroup };
                    client.CreateLogGroup(createGroupRequest);
                }

                // The start time in the name makes each pass through this branch open a distinct
                // stream rather than reuse one.
                streamName = LogStreamNamePreffix + " - " + DateTime.Now.ToString("yyyy/MM/ddTHH.mm.ss");

                sequenceToken = null;
                var request = new CreateLogStreamRequest { LogGroupName = LogGroup, LogStreamName = streamName };
                client.CreateLogStream(request);

                // Recording the new stream lets later setups for the same LogGroup take the
                // stored-row branch and reuse it.
                dataAccessClient.LogStreams.Insert(LogGroup, streamName);

                setup = true;
            }
            catch (Exception)
            {
                // A failure leaves setup false, so the next Write starts over; the exception then
                // goes to the caller.
                setup = false;
                throw;
            }
        }

        private void SendMessages()
        {
            // Counts InvalidSequenceTokenException failures. The loop makes at most three put
            // attempts.
            int iRetry = 0;

            do
            {
                try
                {
                    var request = new PutLogEventsRequest
                    {
                        LogGroupName = LogGroup,
                        LogStreamName = streamName,
                        SequenceToken = sequenceToken,
                        LogEvents = logEvents
                    };

                    var response = client.PutLogEvents(request);
                    // The returned token is kept for the next call and written to the stored row
                    // right after, so a later setup resumes with it.
                    sequenceToken = response.NextSequenceToken;

                    var dataAccessClient = CreateClient();
                    dataAccessClient.LogStreams.Update(LogGroup, streamName, sequenceToken);

                    // A successful send marks the target as active, which keeps GetSequenceLogger
                    // from pruning it.
                    LastWrite = DateTime.Now;

                    logEvents.Clear();

                    break;
                }
                catch (InvalidSequenceTokenException ex1)
                {
                    iRetry++;
                    // Trace: the first and second token errors set iRetry to 1 and 2 and retry;
                    // the third sets it to 3, falls through, deletes the row and rethrows.
                    if(iRetry <= 2)
                    {
                        // The corrected token is the trimmed text after the first colon of the
                        // exception message, e.g. "x: abc" gives "abc".
                        var parts = ex1.Message.Split(':');
                        sequenceToken = parts[1].Trim();
                        continue;
                    }

                    var dataAccessClient = CreateClient();
                    // Removing the stored row and clearing setup makes the next Write create a new
                    // stream instead of reusing this one.
                    dataAccessClient.LogStreams.DeleteByGroup(LogGroup);

                    setup = false;
                    throw;
                }
                catch (Exception)
                {
                    // Other errors keep the stored row, so the next Write reloads the same stream
                    // and token from it.
                    setup = false;
                    throw;
                }
            }
            while (true);
        }

        protected override void Dispose(bool disposing)
        {
            if (client != null)
                client.Dispose();
        }
    }

    /// <summary>
    /// Sends batches through the data-access client's Log.SendMessages once five seconds pass with
    /// no new write.
    /// </summary>
    [Target("JaltaLioWebTarget")]
    public class JaltaLioWebTarget : TargetWithLayout
    {
        private List<LogEvent> logEvents = new List<LogEvent>();
        private Object lockSendMessage = new Object();

        private bool setup = false;
        private JaltaLio.DataAccess.IDataAccessClient client;
        private System.Timers.Timer timer;

        public static Func<IDataAccessClient> CreateClient;

        /// <summary>
        /// Without a factory the event is dropped, so nothing is buffered before CreateClient is
        /// assigned.
        /// </summary>
        protected override void Write(LogEventInfo logEvent)
        {
            if (CreateClient == null)
                return;

            string logMessage = this.Layout.Render(logEvent);

            lock (lockSendMessage)
            {
                logEvents.Add(new LogEvent { Timestamp = DateTime.Now, Message = logMessage, LogLevelOrdinal = logEvent.Level.Ordinal });

                // One timer is created lazily. Stopping and restarting it on every write pushes
                // the send back, e.g. writes at 0s, 3s and 4s go out together at about 9s.
                if (timer == null)
                {
                    timer = new System.Timers.Timer(5000);
                    timer.Elapsed += Timer_Elapsed;
                }

                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// Sends pending events now, on the caller's thread. A positive count means Write has run,
        /// and Write creates the timer under the same lock, so Timer_Elapsed has a timer to stop.
        /// </summary>
        public void ForceWriting()
        {
            int iCount = 0;

            lock (lockSendMessage)
            {
                iCount = logEvents.Count;
            }

            if(iCount > 0)
            {
                Timer_Elapsed(null, null);
            }
        }

        /// <summary>
        /// Stopping first avoids a repeat tick while the batch is sent. The catch restarts the
        /// timer only when setup throws, because SendMessages here handles its own errors.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                timer.Stop();

                lock (lockSendMessage)
                {
                    SetupIfNeeded();
                    SendMessages();
                }
            }
            catch
            {
                timer.Start();
            }
        }

        private void SetupIfNeeded()
        {
            try
            {
                if (setup)
                    return;

                // The client is created once and reused until a failed send clears setup.
                client = CreateClient();

                setup = true;
            }
            catch (Exception)
            {
                setup = false;
                throw;
            }
        }

        private void SendMessages()
        {
            try
            {
                // On failure the list is kept and setup is cleared, so the next tick builds a new
                // client and sends the retained events along with any newer ones.
                client.Log.SendMessages(logEvents);
                logEvents.Clear();
            }
            catch (Exception)
            {
                setup = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (client != null)
                client.Dispose();
        }
    }

    /// <summary>
    /// CloudWatch target without stored state. Each setup creates a new stream named from the
    /// prefix and start time, and batches go out five seconds after the last write.
    /// </summary>
    [Target("JaltaLioAwsTarget")]
    public class JaltaLioAwsTarget : TargetWithLayout
    {
        //Lista de logs
        private List<InputLogEvent> logEvents = new List<InputLogEvent>();
        //Lock para enviar los logs de manera concurrente
        private Object lockSendMessage = new Object();

        private bool setup = false;
        private string streamName;
        private string sequenceToken;
        private AmazonCloudWatchLogsClient client;
        private System.Timers.Timer timer;

        [RequiredParameterAttribute]
        public string Region { get; set; }
        [RequiredParameterAttribute]
        public string LogGroup { get; set; }
        public string LogStreamNamePreffix { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            //Obtengo el mensaje del log
            string logMessage = this.Layout.Render(logEvent);

            //Lock para enviar los mensajes en orden
            lock (lockSendMessage)
            {
                logEvents.Add(new InputLogEvent { Timestamp = DateTime.Now, Message = logMessage });

                //Envio primera secuencia despues de 5 secs
                if (timer == null)
                {
                    timer = new System.Timers.Timer(5000);
                    timer.Elapsed += Timer_Elapsed;
                }

                // Restarting on each write delays the send until five quiet seconds pass, as in
                // JaltaLioWebTarget.
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// A send failure is rethrown to here, so the catch restarts the timer. The retry about
        /// five seconds later runs setup again and opens a new stream for the kept events.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                timer.Stop();

                lock (lockSendMessage)
                {
                    SetupIfNeeded();
                    SendMessages();
                }
            }
            catch
            {
                timer.Start();
            }
        }

        private void SetupIfNeeded()
        {
            try
            {
                if (setup)
                    return;

                var region = RegionEndpoint.GetBySystemName(Region);
                client = new AmazonCloudWatchLogsClient(region);

                var getGroupRequest = new DescribeLogGroupsRequest { LogGroupNamePrefix = LogGroup };
                var groupResponse = client.DescribeLogGroups(getGroupRequest);
                // The describe call filters by prefix, so only an exact ordinal name match counts
                // as an existing group.
                var logGroup = groupResponse.LogGroups.FirstOrDefault(x => string.Equals(x.LogGroupName, LogGroup, StringComparison.Ordinal));

                if (logGroup == null)
                {
                    var createGroupRequest = new CreateLogGroupRequest { LogGroupName = LogGroup };
                    client.CreateLogGroup(createGroupRequest);
                }

                streamName = LogStreamNamePreffix + " - " + DateTime.Now.ToString("yyyy/MM/ddTHH.mm.ss");
                sequenceToken = null;
                var request = new CreateLogStreamRequest { LogGroupName = LogGroup, LogStreamName = streamName };
                client.CreateLogStream(request);

                setup = true;
            }
            catch (Exception)
            {
                setup = false;
                throw;
            }
        }

        private void SendMessages()
        {
            try
            {
                var request = new PutLogEventsRequest
                {
                    LogGroupName = LogGroup,
                    LogStreamName = streamName,
                    SequenceToken = sequenceToken,
                    LogEvents = logEvents
                };

                var response = client.PutLogEvents(request);
                sequenceToken = response.NextSequenceToken;

                logEvents.Clear();
            }
            catch (Exception)
            {
                setup = false;
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (client != null)
                client.Dispose();
        }
    }

    public static class NLogger
    {
        // Every read, check and edit of the shared logging configuration runs under this lock, so
        // threads asking for loggers at once neither corrupt the rule list nor add a target twice.
        private static readonly Object lockConfig = new Object();

        /// <summary>
        /// Registering by name lets NLog configuration refer to these target types.
        /// </summary>
        static NLogger()
        {
            Target.Register<JaltaLioAwsDbSequenceTarget>("JaltaLioAwsDbSequenceTarget");
            Target.Register<JaltaLioAwsTarget>("JaltaLioAwsTarget");
            Target.Register<JaltaLioWebTarget>("JaltaLioWebTarget");
        }

        public static Logger GetLogger(string strTask)
        {
            return GetLogger(null, strTask);
        }

        public static Logger GetLogger(string strPractice, string strTaskOrUser)
        {
            return GetLogger(strPractice, strTaskOrUser, null);
        }

        /// <summary>
        /// Looks for a configured JaltaLioAwsTarget as template, makes sure a clone and rules exist
        /// for this name, and returns the logger those rules match.
        /// </summary>
        public static Logger GetLogger(string strPractice, string strTaskOrUser, string strVersion)
        {
            // A null version becomes the entry assembly's version, which prefixes the stream name.
            strVersion = GetVersion(strVersion);

            lock (lockConfig)
            {
            //Obtengo la configuración de los targets
            LoggingConfiguration configLog = LogManager.Configuration;

            //Busco el targe apropiado
            Target targetBase = configLog.AllTargets.Where(t => t.GetType() == typeof(JaltaLioAwsTarget)).FirstOrDefault();
            if (targetBase != null)
            {
                bool bConfigChanged;
                string strLogName = GetLogger(strPractice, strTaskOrUser, strVersion, configLog, (JaltaLioAwsTarget)targetBase, out bConfigChanged);
                if (strLogName != null)
                {
                    // Reassigning the configuration makes NLog apply the added target and rules.
                    // It is skipped when the target already existed.
                    if (bConfigChanged)
                        LogManager.Configuration = configLog;

                    return LogManager.GetLogger(strLogName);
                }
            }
            }

            // Reached when the configuration has no JaltaLioAwsTarget.
            return LogManager.GetLogger(GetCallingClassFullName());
        }

        /// <summary>
        /// Prepares every practice and task-or-user pair and applies the configuration once at the
        /// end, if any pair added a target. E.g. two practices and three tasks check six names.
        /// </summary>
        public static void CreateLoggers(List<string> strPractices, List<string> strTaskOrUsers)
        {
            //Obtengo la versión del assembly
            string strVersion = GetVersion(null);

            lock (lockConfig)
            {
            //Obtengo la configuración de los targets
            LoggingConfiguration configLog = LogManager.Configuration;
            bool bConfigChanged = false;

            //Busco el targe apropiado
            Target targetBase = configLog.AllTargets.Where(t => t.GetType() == typeof(JaltaLioAwsTarget)).FirstOrDefault();
            if (targetBase != null)
            {
                foreach (string strPractice in strPractices)
                    foreach (string strTaskOrUser in strTaskOrUsers)
                    {
                        bool bChanged;

                        GetLogger(strPractice, strTaskOrUser, strVersion, configLog, (JaltaLioAwsTarget)targetBase, out bChanged);

                        if (bChanged)
                            bConfigChanged = true;
                    }
            }

            if (bConfigChanged)
                LogManager.Configuration = configLog;
            }
        }

        private static string GetLogger(string strPractice, string strTaskOrUser, string strVersion, LoggingConfiguration configLog, JaltaLioAwsTarget awsTarget, out bool bConfigChanged)
        {
            bConfigChanged = false;

            // An empty or null practice drops that segment, e.g. task "Sync" alone gives
            // "AWSTarget.Sync".
            string strTargetName = string.IsNullOrEmpty(strPractice) ? "AWSTarget." + strTaskOrUser : "AWSTarget." + strPractice + "." + strTaskOrUser;
            string strLoggerName = string.IsNullOrEmpty(strPractice) ? "AWSLogger." + strTaskOrUser : "AWSLogger." + strPractice + "." + strTaskOrUser;
            string strLogStreamNamePreffix = string.IsNullOrEmpty(strPractice) ? strVersion + "/" + strTaskOrUser : strVersion + "/" + strPractice + "/" + strTaskOrUser;

            //Verifico si ya existe el target
            JaltaLioAwsTarget target = (JaltaLioAwsTarget)configLog.FindTargetByName(strTargetName);
            // An existing target means its rules were added with it, so nothing changes.
            if (target == null)
            {
                JaltaLioAwsTarget newTarget = new JaltaLioAwsTarget();

                newTarget.Name = strTargetName;
                newTarget.Layout = awsTarget.Layout;
                newTarget.LogGroup = awsTarget.LogGroup;
                newTarget.Region = awsTarget.Region;
                newTarget.LogStreamNamePreffix = strLogStreamNamePreffix;

                target = newTarget;

                configLog.AddTarget(target);

                //Creo la regla de acuerdo con el target pasado
                foreach (LoggingRule loggingRule in configLog.LoggingRules.Where(r => r.Targets.Contains(awsTarget)).ToList())
                {
                    // The new rule starts at the template rule's lowest enabled level and covers
                    // every level above it.
                    LogLevel logLevel = GetMinLogLevel(loggingRule);

                    //Creo la regla
                    LoggingRule newRule = new LoggingRule(strLoggerName, logLevel, target);
                    // Non-final rules let the event continue to later rules, so other targets
                    // still receive it.
                    newRule.Final = false;
                    configLog.LoggingRules.Add(newRule);
                }

                bConfigChanged = true;
            }

            return strLoggerName;
        }

        /// <summary>
        /// Works like GetLogger for JaltaLioAwsDbSequenceTarget, but appends the token to the
        /// target and logger names, so each token gets its own target; the stream prefix omits the
        /// token. Dynamically created targets idle for more than 30 minutes are pruned first.
        /// </summary>
        public static Logger GetSequenceLogger(string strPractice, string strTaskOrUser, string strToken)
        {
            //Obtengo la versión del assembly
            string strVersion = GetVersion(null);
            lock (lockConfig)
            {
            //Obtengo la configuración
            LoggingConfiguration configLog = LogManager.Configuration;

            //Elimino los targets y reglas que ya no son necearios
            List<Target> targetsToDelete = configLog.AllTargets.Where(t => t.GetType() == typeof(JaltaLioAwsDbSequenceTarget) && ((JaltaLioAwsDbSequenceTarget)t).DynamicallyCreated && ((JaltaLioAwsDbSequenceTarget)t).LastWrite < DateTime.Now.AddMinutes(-30)).ToList();
            if(targetsToDelete.Any())
            {
                foreach (JaltaLioAwsDbSequenceTarget target in targetsToDelete)
                {
                    foreach (LoggingRule loggingRule in configLog.LoggingRules.Where(r => r.Targets.Contains(target)).ToList())
                    {
                        configLog.LoggingRules.Remove(loggingRule);
                    }
                    // Rules go first, then the target, and the configuration is reapplied so NLog
                    // stops using them.
                    configLog.RemoveTarget(target.Name);
                }

                LogManager.Configuration = configLog;
            }

            //Busco el targe apropiado
            List<Target> targetBases = configLog.AllTargets.Where(t => t.GetType() == typeof(JaltaLioAwsDbSequenceTarget)).ToList();
            if (targetBases.Any())
            {
                // E.g. practice "P1", task "Sync" and token "T9" give "AWSTarget.P1.Sync.T9" and
                // logger "AWSLogger.P1.Sync.T9".
                string strTargetName = string.IsNullOrEmpty(strPractice) ? "AWSTarget." + strTaskOrUser + "." + strToken : "AWSTarget." + strPractice + "." + strTaskOrUser + "." + strToken;
                string strLoggerName = string.IsNullOrEmpty(strPractice) ? "AWSLogger." + strTaskOrUser + "." + strToken : "AWSLogger." + strPractice + "." + strTaskOrUser + "." + strToken;
                string strLogStreamNamePreffix = string.IsNullOrEmpty(strPractice) ? strVersion + "/" + strTaskOrUser : strVersion + "/" + strPractice + "/" + strTaskOrUser;

                // The name is the same on every pass, so only the first pass creates the target
                // and copies its template's rules; later passes find it and add nothing.
                foreach (JaltaLioAwsDbSequenceTarget targetBase in targetBases)
                {
                    //Verifico si ya existe el target
                    JaltaLioAwsDbSequenceTarget target = (JaltaLioAwsDbSequenceTarget)configLog.FindTargetByName(strTargetName);
                    if (target == null)
                    {
                        JaltaLioAwsDbSequenceTarget newTarget = new JaltaLioAwsDbSequenceTarget();

                        newTarget.Name = strTargetName;
                        newTarget.Layout = targetBase.Layout;
                        newTarget.LogGroup = targetBase.LogGroup;
                        newTarget.Region = targetBase.Region;
                        newTarget.LogStreamNamePreffix = strLogStreamNamePreffix;
                        newTarget.DynamicallyCreated = true;
                        // Starting LastWrite at creation gives a new target 30 minutes before it
                        // can be pruned, even if it never sends.
                        newTarget.LastWrite = DateTime.Now;

                        target = newTarget;

                        configLog.AddTarget(target);

                        //Creo la regla de acuerdo con el target apropiado
                        foreach (LoggingRule loggingRule in configLog.LoggingRules.Where(r => r.Targets.Contains(targetBase)).ToList())
                        {
                            LogLevel logLevel = GetMinLogLevel(loggingRule);

                            //Creo la regla
                            LoggingRule newRule = new LoggingRule(strLoggerName, logLevel, target);
                            newRule.Final = false;
                            configLog.LoggingRules.Add(newRule);
                        }

                        LogManager.Configuration = configLog;
                    }
                }

                return LogManager.GetLogger(strLoggerName);
            }
            }

            // Reached when no JaltaLioAwsDbSequenceTarget is configured.
            return LogManager.GetLogger(GetCallingClassFullName());
        }

        /// <summary>
        /// Checks levels from Trace upward and returns the first one the rule enables. E.g. a rule
        /// for Info through Fatal gives Info, and a rule enabling none gives Off.
        /// </summary>
        private static LogLevel GetMinLogLevel(LoggingRule loggingRule)
        {
            //Trace
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Trace))
                return LogLevel.Trace;
            //Debug
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Debug))
                return LogLevel.Debug;
            //Info
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Info))
                return LogLevel.Info;
            //Warn
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Warn))
                return LogLevel.Warn;
            //Error
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Error))
                return LogLevel.Error;
            //Fatal
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Fatal))
                return LogLevel.Fatal;
            //Off
            if (loggingRule.IsLoggingEnabledForLevel(LogLevel.Off))
                return LogLevel.Off;

            return LogLevel.Off;
        }

        /// <summary>
        /// Walks the stack from the innermost frame and returns the declaring type of the first
        /// method not declared in NLogger, or null if there is none. Only MethodInfo frames count,
        /// so constructors are passed over.
        /// </summary>
        private static string GetCallingClassFullName()
        {
            var stackTrace = new StackTrace();
            var stackFrames = stackTrace.GetFrames();
            foreach (var stackFrame in stackFrames)
            {
                var methodInfo = stackFrame.GetMethod() as System.Reflection.MethodInfo;
                if (methodInfo != null)
                {
                    var type = methodInfo.DeclaringType;
                    if (type.FullName != typeof(NLogger).FullName)
                        return type.FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// An explicit version wins. Otherwise the entry assembly's version is used; when there is
        /// no entry assembly, as under ASP.NET, the assembly of the base type of the current
        /// HttpApplication instance is used, which needs a current HTTP context.
        /// </summary>
        private static string GetVersion(string version)
        {
            if (version != null)
                return version;

            //Entry assembly
            System.Reflection.Assembly assemblySource = System.Reflection.Assembly.GetEntryAssembly();
            if (assemblySource == null)
                assemblySource = HttpContext.Current.ApplicationInstance.GetType().BaseType.Assembly;

            return assemblySource.GetName().Version.ToString();
        }
    }
}

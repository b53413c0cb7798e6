/*
 * Runs SQL against MySQL through up to four lazily opened connections: practice read-write,
 * practice read-only, main read-write and main read-only. Every query method funnels into
 * GetDataSet or Execute, which build the command through GetCommand. GetCommand fills table-prefix
 * placeholders, can shift server clock functions by a fixed offset, expands list parameters and
 * picks the connection. Failed commands are logged and reported to an optional tracing client. A
 * MySQL error is retried once after all connections are dropped, and a write rejected by a
 * read-only server is retried on the read-write connection. Query execution is serialised on one
 * lock object.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database.Common
{
    public class DataAccessBaseClient : IDisposable
    {
        /// <summary>
        /// Logs errors and retries from the query paths and warnings from closing connections.
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Held while a command runs or a data set is filled, so only one command at a time uses
        /// the shared connections through these paths.
        /// </summary>
        private object lockDataReader = new object();

        /// <summary>
        /// Opened on first use by the accessor properties below and set back to null by
        /// CloseAndDisposeConnection, so the next access reopens them.
        /// </summary>
        private MySqlConnection _connection;
        private MySqlConnection _connectionReadOnly;
        private MySqlConnection _connectionMain;
        private MySqlConnection _connectionMainReadOnly;

        public String ConnectionString { get; set; }

        public String ConnectionStringReadOnly { get; set; }

        public String ConnectionStringMain { get; set; }

        public String ConnectionStringReadOnlyMain { get; set; }

        public String SharedTablesPrefix { get; set; }

        public String PracticesPrefix { get; set; }

        public Boolean TimeZoneEnabled { get; set; }

        public Boolean RemoveVersionAfterUpgrade { get; set; }

        public String TimeZone { get; set; }

        public Boolean ClockOffsetEnabled { get; set; }

        public TimeSpan ClockOffset { get; set; }

        /// <summary>
        /// While true, a SELECT that states no readOnly choice goes to a read-only connection. It
        /// is cleared once any command has run on the practice read-write connection, and later
        /// unspecified SELECTs then go there too.
        /// </summary>
        public Boolean ReadOnly { get; set; }

        public ITracingClient TracingClient { get; set; }

        public DataAccessBaseClient()
        {
            // Starts true so that SELECTs use the read-only connection until a write happens.
            ReadOnly = true;
        }

        /// <summary>
        /// When TimeZoneEnabled is false this returns the local machine time and never touches the
        /// database. Otherwise the server converts its NOW() from TimeZone to timeZone, and an
        /// empty value on either side means "SYSTEM". Because this query does not go through
        /// GetCommand, ClockOffset is not applied. If the server returns NULL, for example for an
        /// unknown zone name, the DateTime cast throws.
        /// </summary>
        public DateTime GetNowForTimeZone(String timeZone)
        {
            if (!TimeZoneEnabled) return DateTime.Now;

            var query = "SELECT CONVERT_TZ (NOW(), ?source_time_zone, ?destination_time_zone)";
            using (var cmd = new MySqlCommand(query, ConnectionReadOnly))
            {
                cmd.Parameters.AddWithValue("?source_time_zone", String.IsNullOrEmpty(TimeZone) ? "SYSTEM" : TimeZone);
                cmd.Parameters.AddWithValue("?destination_time_zone", String.IsNullOrEmpty(timeZone) ? "SYSTEM" : timeZone);
                cmd.Prepare();
                return (DateTime)cmd.ExecuteScalar();
            }
        }

        public DataSet GetDataSetByName(String table, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            // The pattern allows word characters, dots, backticks, dollar signs and the braces of
            // the {SharedTablesPrefix} and {PracticesPrefix} placeholders, which GetCommand fills
            // in later. A null or empty name skips the check.
            if (!String.IsNullOrEmpty(table) && !Regex.IsMatch(table, @"^[\w.{}`$]+$"))
                throw new ArgumentException("Invalid table name", "table");

            var query = "SELECT * FROM " + table;
            return GetDataSet(query, null, 30, readOnly, pointToMain);
        }

        /// <summary>
        /// This is the shared read path behind GetDataTable, GetDataRow, GetValue and GetList.
        /// tableNames rename the result tables in order, so the first name goes to the first result
        /// set. More names than result sets throws, and that error is rethrown without a retry.
        /// </summary>
        public DataSet GetDataSet(String query, Dictionary<String, Object> parameters = null, Int32 commandTimeout = 30, Boolean? readOnly = null, Boolean? pointToMain = null, params String[] tableNames)
        {
            var retry = 0;
            while (true)
            {
                // This is reset on every pass, so a retry records a new tracing entry. It stays 0
                // if GetCommand throws before the insert, and then no completion update is sent.
                Int32 sessionDetailsInsertedId = 0;

                try
                {
                    using (var cmd = this.GetCommand(query, parameters, commandTimeout, false, readOnly, pointToMain))
                    {
                        if (TracingClient != null) sessionDetailsInsertedId = TracingClient.SessionsDetails.Insert(query, parameters, commandTimeout, (Int32)DatabaseExecuteType.GetDataSet);

                        using (var adapter = new MySqlDataAdapter(cmd))
                        {
                            var dataSet = new DataSet();
                            lock (this.lockDataReader)
                            {
                                adapter.Fill(dataSet);

                                // The connection is compared after the fill, so only a query that
                                // actually ran on the practice read-write connection turns
                                // ReadOnly off.
                                if (cmd.Connection == _connection) ReadOnly = false;
                                if (tableNames != null)
                                    for (int i = 0; i < tableNames.Length; i++)
                                        dataSet.Tables[i].TableName = tableNames[i];
                            }

                            if (TracingClient != null && sessionDetailsInsertedId > 0)
                                TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailsInsertedId, 0, 0, 0, 0, "");

                            return dataSet;
                        }
                    }
                }

                catch (Exception exception)
                {
                    logger.Error(exception, "Error while trying to get dataset");

                    if (TracingClient != null && sessionDetailsInsertedId > 0)
                        TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailsInsertedId, 0, 0, 0, 0, "Error: " + exception.ToString(), true);

                    if (exception is MySqlException || exception.InnerException is MySqlException)
                    {
                        // A write sent to a read-only server is retried once on a read-write
                        // connection. This does not use up the general retry, because readOnly
                        // becomes false and this branch cannot fire again.
                        if (exception.Message.Contains("running with the --read-only option"))
                        {
                            if (!readOnly.HasValue || readOnly.Value)
                            {
                                logger.Error(exception, "MySqlException this query is not readonly, attempting again without readonly: \r\n" + query);
                                readOnly = false;
                                continue;
                            }
                        }

                        // Any other MySQL error gets exactly one more attempt, after a one-second
                        // pause and with all connections closed so fresh ones are opened. A second
                        // failure, or any error that is not MySQL, is rethrown.
                        if (retry <= 0)
                        {
                            logger.Error(exception, "MySqlException while trying to execute query. Try again in 2 seconds.");
                            retry++;
                            Thread.Sleep(1000);
                            CloseAndDisposeConnection();
                            continue;
                        }
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Only the first result table is returned. A result with no tables gives null.
        /// </summary>
        public DataTable GetDataTable(String query, Dictionary<String, Object> parameters = null, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            var dataSet = this.GetDataSet(query, parameters, 30, readOnly, pointToMain);



            if (dataSet != null && dataSet.Tables.Count > 0) return dataSet.Tables[0];

            return null;
        }

        public DataRow GetDataRow(String query, Dictionary<String, Object> parameters = null, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            var dataTable = this.GetDataTable(query, parameters, readOnly, pointToMain);
            if (dataTable != null && dataTable.Rows.Count > 0) return dataTable.Rows[0];

            return null;
        }

        /// <summary>
        /// This reads the first column of the first row. No row, no columns or a database NULL
        /// gives default(T). Otherwise Convert.ChangeType converts the value, so a MySQL BIGINT can
        /// be read as Int32, for example.
        /// </summary>
        public T GetValue<T>(String query, Dictionary<String, Object> parameters = null, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            var dataRow = this.GetDataRow(query, parameters, readOnly, pointToMain);
            if (dataRow == null) return default(T);
            if (dataRow.Table.Columns.Count > 0 && !dataRow.IsNull(0)) return (T)Convert.ChangeType(dataRow[0], typeof(T));

            return default(T);
        }

        /// <summary>
        /// Column 0 of every row is converted. Unlike GetValue, this has no DBNull check, so NULL
        /// cells reach Convert.ChangeType. A query with no result table gives an empty list.
        /// </summary>
        public List<T> GetList<T>(String query, Dictionary<String, Object> parameters = null, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            var list = new List<T>();
            var dataTable = this.GetDataTable(query, parameters, readOnly, pointToMain);
            if (dataTable != null)
                foreach (DataRow row in dataTable.Rows)
                {
                    var value = (T)Convert.ChangeType(row[0], typeof(T));
                    list.Add(value);
                }

            return list;
        }

        /// <summary>
        /// This overload throws away the affected-row count and returns only the last inserted id.
        /// </summary>
        public Int32 Execute(String query, Dictionary<String, Object> parameters = null, Int32 commandTimeout = 30, Boolean keepPrefixes = false, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            Int32 affectedRecords;
            return this.Execute(query, parameters, out affectedRecords, commandTimeout, keepPrefixes, readOnly, pointToMain);
        }

        /// <summary>
        /// affectedRecords is the row count from ExecuteNonQuery. The return value is the command's
        /// LastInsertedId cast to Int32, so it is only meaningful after an INSERT into an
        /// auto-increment table. The retry rules are the same as in GetDataSet.
        /// </summary>
        public Int32 Execute(String query, Dictionary<String, Object> parameters, out Int32 affectedRecords, Int32 commandTimeout = 30, Boolean keepPrefixes = false, Boolean? readOnly = null, Boolean? pointToMain = null)
        {
            var retry = 0;
            while (true)
            {
                Int32 sessionDetailsInsertedId = 0;

                try
                {
                    using (var cmd = this.GetCommand(query, parameters, commandTimeout, keepPrefixes, readOnly, pointToMain))
                    {
                        if (TracingClient != null) sessionDetailsInsertedId = TracingClient.SessionsDetails.Insert(query, parameters, commandTimeout, (Int32)DatabaseExecuteType.Execute);

                        // The connection check below sits outside the lock, unlike in GetDataSet,
                        // but it has the same effect: a write on the practice connection clears
                        // ReadOnly.
                        lock (this.lockDataReader) { affectedRecords = cmd.ExecuteNonQuery(); }
                        if (cmd.Connection == _connection) ReadOnly = false;

                        if (TracingClient != null && sessionDetailsInsertedId > 0)
                            TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailsInsertedId, 0, 0, 0, 0, "");

                        return (Int32)cmd.LastInsertedId;
                    }
                }

                catch (Exception exception)
                {
                    logger.Error(exception, "Error while trying to execute query");

                    if (TracingClient != null && sessionDetailsInsertedId > 0)
                        TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailsInsertedId, 0, 0, 0, 0, "Error: " + exception.ToString(), true);

                    if (exception is MySqlException || exception.InnerException is MySqlException)
                    {
                        if (exception.Message.Contains("running with the --read-only option"))
                        {
                            if (!readOnly.HasValue || readOnly.Value)
                            {
                                logger.Error(exception, "MySqlException this query is not readonly, attempting again without readonly: \r\n" + query);
                                readOnly = false;
                                continue;
                            }
                        }

                        if (retry <= 0)
                        {
                            logger.Error(exception, "MySqlException while trying to execute query. Try again in 2 seconds.");
                            retry++;
                            Thread.Sleep(1000);
                            CloseAndDisposeConnection();
                            continue;
                        }
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Use this method to execute a query once per id of a list parameter ("???id" -> multiple "?id0", "?id1", "?id2"), all in one batch.
        /// It is meant to be used with a small number of ids.
        /// For more ids it is better to use the method DataAccessBaseClient.Execute(query, parameters) or to create own "WHERE IN (...)" string.
        /// </summary>
        public void ExecuteMany(String query, Dictionary<String, Object> parameters)
        {
            // Only the first key that starts with "???" is expanded. If there is no such key,
            // FirstOrDefault yields a pair with a null key and value.
            var kvp = parameters.FirstOrDefault(p => p.Key.StartsWith("???"));

            String parameterName = kvp.Key;
            var idList = kvp.Value as IEnumerable<Int32>;

            // If there is no "???" key, or its value is not an IEnumerable<Int32>, the query runs
            // once as is.
            if (idList == null)
            {
                this.Execute(query, parameters);
                return;
            }

            var ids = idList.ToList();
            // An empty id list runs nothing at all.
            if (ids.Count <= 0) return;

            var queryBuilder = new StringBuilder();
            var parametersNew = new Dictionary<String, Object>();
            parameters
                .Where(p => p.Key != parameterName)
                .ToList()
                .ForEach(p => parametersNew.Add(p.Key, p.Value));

            for (int i = 0; i < ids.Count; i++)
            {
                // Cutting off the first two characters turns "???id" into "?id". Adding the index
                // gives "?id0", "?id1" and so on. For ids [7, 9], the batch holds two copies of
                // the query, one using ?id0=7 and one using ?id1=9.
                var parameterNameNew = parameterName.Substring(2) + i;
                var id = ids[i];

                var queryForId = query.Replace(parameterName, parameterNameNew) + ";\r\n";
                queryBuilder.Append(queryForId);

                parametersNew.Add(parameterNameNew, id);
            }

            // All copies run as one multi-statement Execute, so the return value and the retry
            // rules of Execute apply to the whole batch.
            this.Execute(queryBuilder.ToString(), parametersNew);
            return;
        }

        /// <summary>
        /// Each connection is closed even if an earlier one fails, because
        /// closeAndDisposeConnection logs its errors instead of throwing them.
        /// </summary>
        public void CloseAndDisposeConnection()
        {
            closeAndDisposeConnection(ref _connectionReadOnly, "PracticeReadOnly");
            closeAndDisposeConnection(ref _connection, "Practice");
            closeAndDisposeConnection(ref _connectionMainReadOnly, "MainReadOnly");
            closeAndDisposeConnection(ref _connectionMain, "Main");
        }

        /// <summary>
        /// Close and Dispose are tried separately, so a failed Close still leads to Dispose. The
        /// caller's field is always set to null through the ref.
        /// </summary>
        void closeAndDisposeConnection(ref MySqlConnection connection, String label = "")
        {
            if (connection != null)
            {
                try { connection.Close(); }
                catch (Exception exception) { logger.Warn(exception, "Error while trying to close database " + label + " connection"); }

                try { connection.Dispose(); }
                catch (Exception exception) { logger.Warn(exception, "Error while trying to dispose database " + label + " connection"); }

                connection = null;
            }
        }

        MySqlConnection ConnectionReadOnly { get { return getConnection(ref _connectionReadOnly, ConnectionStringReadOnly, "PracticeReadOnly"); } }

        MySqlConnection Connection { get { return getConnection(ref _connection, ConnectionString, "Practice"); } }

        /// <summary>
        /// If the main read-only string equals the practice one, the practice read-only connection
        /// is reused and _connectionMainReadOnly is never opened.
        /// </summary>
        MySqlConnection ConnectionReadOnlyMain
        {
            get
            {
                if (ConnectionStringReadOnlyMain == ConnectionStringReadOnly) return ConnectionReadOnly;

                return getConnection(ref _connectionMainReadOnly, ConnectionStringReadOnlyMain, "MainReadOnly");
            }
        }

        /// <summary>
        /// If both read-write strings are equal, main traffic reuses the practice connection.
        /// Writes there count as practice writes and clear ReadOnly.
        /// </summary>
        MySqlConnection ConnectionMain
        {
            get
            {
                if (ConnectionString == ConnectionStringMain) return Connection;

                return getConnection(ref _connectionMain, ConnectionStringMain, "Main");
            }
        }

        /// <summary>
        /// A closed or broken connection is thrown away and replaced. A new one is opened right
        /// away and gets its session time zone, so callers always receive an open connection. An
        /// empty connection string throws only when a new connection is needed.
        /// </summary>
        private MySqlConnection getConnection(ref MySqlConnection connection, String connectionString, String label = "")
        {
            if (connection != null)
            {
                if (connection.State == ConnectionState.Closed || connection.State == ConnectionState.Broken)
                {
                    closeAndDisposeConnection(ref connection, label);
                }
            }

            if (connection == null)
            {
                if (String.IsNullOrEmpty(connectionString)) throw new ArgumentNullException("Connection string " + label + " can't be null or empty");

                connection = new MySqlConnection(connectionString);
                connection.Open();
                this.initConnection(connection);
            }

            return connection;
        }

        /// <summary>
        /// This re-applies the session time zone to connections that are already open, for example
        /// after TimeZone or TimeZoneEnabled changed. Connections that are not open yet get it in
        /// getConnection when they are opened.
        /// </summary>
        public void InitConnectionsIfOpen()
        {
            initConnectionIfOpen(_connectionReadOnly, "PracticeReadOnly");
            initConnectionIfOpen(_connection, "Practice");
            initConnectionIfOpen(_connectionMainReadOnly, "MainReadOnly");
            initConnectionIfOpen(_connectionMain, "Main");
        }

        private void initConnectionIfOpen(MySqlConnection connection, String label = "")
        {
            if (connection != null && connection.State != ConnectionState.Closed && connection.State != ConnectionState.Broken)
            {
                initConnectionTimeZone(connection);
            }
        }

        private void initConnection(MySqlConnection connection)
        {
            this.initConnectionTimeZone(connection);
        }

        private void initConnectionTimeZone(MySqlConnection connection)
        {
            // When TimeZoneEnabled is false, nothing is sent and the session keeps the server's
            // default time zone.
            if (TimeZoneEnabled)
            {
                using (var cmd = new MySqlCommand("SET time_zone = ?time_zone", connection))
                {
                    cmd.Parameters.AddWithValue("?time_zone", String.IsNullOrEmpty(TimeZone) ? "SYSTEM" : TimeZone);
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Placeholders are filled in first, then clock functions are rewritten, then the
        /// connection is chosen. keepPrefixes leaves both prefix placeholders untouched. Only
        /// {PracticesPrefix} marks the query as practice SQL, and practice SQL ignores pointToMain.
        /// </summary>
        private MySqlCommand GetCommand(String query, Dictionary<String, Object> parameters, Int32 commandTimeout, Boolean keepPrefixes, Boolean? readOnly, Boolean? pointToMain)
        {
            Boolean isPracticeSql = false;
            if (!keepPrefixes && query.Contains("{SharedTablesPrefix}")) query = query.Replace("{SharedTablesPrefix}", SharedTablesPrefix);
            if (!keepPrefixes && query.Contains("{PracticesPrefix}"))
            {
                query = query.Replace("{PracticesPrefix}", PracticesPrefix);
                isPracticeSql = true;
            }

            if (this.ClockOffsetEnabled)
            {
                // The offset is written as [-]h:mm:ss, with days folded into the hours. For example,
                // 1 h 30 min becomes '1:30:00', so every NOW() is shifted by +1:30 through ADDDATE. The
                // literal goes into the SQL text, not into a parameter.
                var absoluteOffset = ClockOffset.Duration();
                var timeSpanString = (ClockOffset < TimeSpan.Zero ? "-" : "") + (absoluteOffset.Days * 24 + absoluteOffset.Hours) + absoluteOffset.ToString("\\:mm\\:ss");
                var offsetNow = "ADDDATE(NOW(), INTERVAL '" + timeSpanString + "' HOUR_SECOND)";

                // The order of these replacements matters. CURRENT_TIMESTAMP is replaced before
                // CURRENT_TIME, so CURRENT_TIME cannot eat part of it. CURRENT_DATE() and
                // CURRENT_TIME() are replaced before their forms without brackets, so no stray
                // "()" is left behind. The NOW() inside the inserted text is not rewritten again,
                // because the NOW() replacement has already run.
                if (query.Contains("NOW()")) query = query.Replace("NOW()", offsetNow);
                if (query.Contains("CURRENT_TIMESTAMP")) query = query.Replace("CURRENT_TIMESTAMP", offsetNow);

                var offsetNowForDate = "DATE(" + offsetNow + ")";
                if (query.Contains("CURDATE()")) query = query.Replace("CURDATE()", offsetNowForDate);
                if (query.Contains("CURRENT_DATE()")) query = query.Replace("CURRENT_DATE()", offsetNowForDate);
                if (query.Contains("CURRENT_DATE")) query = query.Replace("CURRENT_DATE", offsetNowForDate);

                var offsetNowForTime = "TIME(" + offsetNow + ")";
                if (query.Contains("CURTIME()")) query = query.Replace("CURTIME()", offsetNowForTime);
                if (query.Contains("CURRENT_TIME()")) query = query.Replace("CURRENT_TIME()", offsetNowForTime);
                if (query.Contains("CURRENT_TIME")) query = query.Replace("CURRENT_TIME", offsetNowForTime);

            }

            MySqlConnection connection = null;
            // A read-only connection is used when readOnly is true, or when readOnly is null,
            // ReadOnly is set and the trimmed query starts with "select" in any case. Everything
            // else, including a WITH query or readOnly false, uses a read-write connection.
            if ((readOnly.HasValue && readOnly.Value) || (!readOnly.HasValue && ReadOnly && query.ToLower().Trim().StartsWith("select")))
                connection = !isPracticeSql && pointToMain.HasValue && pointToMain.Value ? ConnectionReadOnlyMain : ConnectionReadOnly;
            else
                connection = !isPracticeSql && pointToMain.HasValue && pointToMain.Value ? ConnectionMain : Connection;

            var cmd = new MySqlCommand(query, connection);
            if (parameters != null)
                foreach (var p in parameters)
                    if (p.Key.StartsWith("??") && p.Value is IEnumerable)
                    {
                        Int32 i = 0;
                        var parameterNames = new List<String>();
                        foreach (var iv in p.Value as IEnumerable)
                        {
                            var parameterName = p.Key.Replace("??", "?") + i;
                            cmd.Parameters.AddWithValue(parameterName, iv);
                            parameterNames.Add(parameterName);
                            i++;
                        }
                        cmd.CommandText = cmd.CommandText.Replace(p.Key, String.Join(",", parameterNames));
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);

            cmd.CommandTimeout = commandTimeout;
            // Not prepared on the server: a server-prepared statement holds one statement, and many queries hold several.
            return cmd;
        }

        /// <summary>
        /// The tracing session is marked as completed before the connections are closed. Subclasses
        /// that override this should call it, so the connections still get released.
        /// </summary>
        public virtual void Dispose()
        {
            if (TracingClient != null && TracingClient.SessionId > 0) { TracingClient.Sessions.UpdateAsCompleted(TracingClient.SessionId); }

            this.CloseAndDisposeConnection();
        }

    }

    /// <summary>
    /// These are the numeric codes passed to the tracing client to tell a GetDataSet call from an
    /// Execute call.
    /// </summary>
    public enum DatabaseExecuteType
    {
        Execute = 0,
        GetDataSet = 1
    }

}

// Stands for MySqlBackup.NET (its MySql.Data flavour is not served): writes a database out as SQL text
// (tables with their rows, views, routines and triggers) and runs such a text back in, over the
// MySql.Data command it is given, reporting progress and the end through events.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MySql.Data.Types;

namespace MySql.Data.MySqlClient
{
    public class MySqlBackup : IDisposable
    {
        public enum ProcessEndType
        {
            UnknownStatus,
            Complete,
            Cancelled,
            Error
        }

        /// <summary>
        /// In this stub each INSERT holds up to 100 rows, while the library fills each INSERT up to
        /// ExportInfo.MaxSqlLength characters instead.
        /// </summary>
        private const int RowsPerInsert = 100;
        private readonly MySqlCommand cmd;
        private volatile bool stop;

        public MySqlBackup(MySqlCommand cmd)
        {
            this.cmd = cmd;
        }

        public ExportInformations ExportInfo { get; } = new ExportInformations();
        public ImportInformations ImportInfo { get; } = new ImportInformations();

        public event EventHandler<ExportProgressArgs> ExportProgressChanged;
        public event EventHandler<ExportCompleteArgs> ExportCompleted;
        public event EventHandler<ImportProgressArgs> ImportProgressChanged;
        public event EventHandler<ImportCompleteArgs> ImportCompleted;

        public void StopAllProcess()
        {
            stop = true;
        }

        public void ExportToFile(string filePath)
        {
            using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                Export(writer);
            }
        }

        private void Export(TextWriter writer)
        {
            stop = false;
            var watch = Stopwatch.StartNew();
            var progress = new ExportProgressArgs();
            long lastReport = 0;
            try
            {
                string database = Convert.ToString(Scalar("SELECT DATABASE()"));
                var tables = Column("SHOW FULL TABLES WHERE Table_type = 'BASE TABLE'", 0);
                var views = Column("SHOW FULL TABLES WHERE Table_type = 'VIEW'", 0);
                if (ExportInfo.GetTotalRowsBeforeExport)
                {
                    progress.TotalRowsInAllTables = tables.Sum(t => Convert.ToInt64(Scalar("SELECT COUNT(*) FROM " + Quote(t))));
                }

                writer.WriteLine("-- Dump of database `" + database + "`, " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                writer.WriteLine("/*!40101 SET NAMES utf8mb4 */;");
                writer.WriteLine("/*!40014 SET FOREIGN_KEY_CHECKS=0 */;");
                writer.WriteLine("/*!40101 SET SQL_MODE='NO_AUTO_VALUE_ON_ZERO' */;");

                foreach (string table in tables)
                {
                    if (stop) break;
                    progress.CurrentTableName = table;
                    writer.WriteLine();
                    writer.WriteLine("DROP TABLE IF EXISTS " + Quote(table) + ";");
                    writer.WriteLine(Convert.ToString(Row("SHOW CREATE TABLE " + Quote(table))[1]) + ";");

                    cmd.CommandText = "SELECT * FROM " + Quote(table);
                    using (var reader = cmd.ExecuteReader())
                    {
                        string insert = "INSERT INTO " + Quote(table) + " (" + string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(i => Quote(reader.GetName(i)))) + ") VALUES";
                        int inStatement = 0;
                        while (!stop && reader.Read())
                        {
                            var values = new string[reader.FieldCount];
                            for (int i = 0; i < reader.FieldCount; i++) values[i] = Literal(reader.GetValue(i));
                            writer.Write(inStatement == 0 ? insert + "\n(" : ",\n(");
                            writer.Write(string.Join(",", values) + ")");
                            if (++inStatement == RowsPerInsert) { writer.WriteLine(";"); inStatement = 0; }

                            progress.CurrentRowIndexInAllTables++;
                            if (watch.ElapsedMilliseconds - lastReport >= ExportInfo.IntervalForProgressReport)
                            {
                                lastReport = watch.ElapsedMilliseconds;
                                ExportProgressChanged?.Invoke(this, progress);
                            }
                        }
                        if (inStatement > 0) writer.WriteLine(";");
                    }
                }

                // A view is written after the views that it reads.
                var created = views.ToDictionary(v => v, v => Convert.ToString(Row("SHOW CREATE VIEW " + Quote(v))[1]));
                var ordered = new List<string>();
                void Order(string view)
                {
                    if (ordered.Contains(view)) return;
                    foreach (string other in views)
                        if (other != view && created[view].IndexOf(Quote(other), StringComparison.OrdinalIgnoreCase) >= 0) Order(other);
                    ordered.Add(view);
                }
                views.ForEach(Order);
                foreach (string view in stop ? new List<string>() : ordered)
                {
                    writer.WriteLine();
                    writer.WriteLine("DROP TABLE IF EXISTS " + Quote(view) + ";");
                    writer.WriteLine("DROP VIEW IF EXISTS " + Quote(view) + ";");
                    writer.WriteLine(created[view] + ";");
                }

                // Routine and trigger bodies hold semicolons, so they are written under another delimiter.
                var routines = new List<string>();
                // Views, procedures, functions and triggers are always written here, and scheduled
                // events never are, while in the library ExportInfo settings can leave out each
                // kind and events are exported by default.
                foreach (string kind in new[] { "PROCEDURE", "FUNCTION" })
                {
                    foreach (string name in Column("SHOW " + kind + " STATUS WHERE Db = DATABASE()", 1))
                    {
                        routines.Add("DROP " + kind + " IF EXISTS " + Quote(name) + " |");
                        routines.Add(Convert.ToString(Row("SHOW CREATE " + kind + " " + Quote(name))[2]) + " |");
                    }
                }
                foreach (string name in Column("SHOW TRIGGERS", 0))
                {
                    routines.Add("DROP TRIGGER IF EXISTS " + Quote(name) + " |");
                    routines.Add(Convert.ToString(Row("SHOW CREATE TRIGGER " + Quote(name))[2]) + " |");
                }
                if (!stop && routines.Count > 0)
                {
                    writer.WriteLine();
                    writer.WriteLine("DELIMITER |");
                    routines.ForEach(writer.WriteLine);
                    writer.WriteLine("DELIMITER ;");
                }

                writer.WriteLine();
                writer.WriteLine("/*!40014 SET FOREIGN_KEY_CHECKS=1 */;");
                ExportCompleted?.Invoke(this, new ExportCompleteArgs { CompletionType = stop ? ProcessEndType.Cancelled : ProcessEndType.Complete, TimeUsed = watch.Elapsed });
            }
            catch (Exception ex)
            {
                ExportCompleted?.Invoke(this, new ExportCompleteArgs { CompletionType = ProcessEndType.Error, LastError = ex, TimeUsed = watch.Elapsed });
                throw;
            }
        }

        public void ImportFromFile(string filePath)
        {
            Import(File.ReadAllText(filePath, Encoding.UTF8), new FileInfo(filePath).Length);
        }

        private void Import(string sql, long totalBytes)
        {
            stop = false;
            var watch = Stopwatch.StartNew();
            var progress = new ImportProgressArgs { TotalBytes = totalBytes };
            long lastReport = 0;
            Exception lastError = null;
            try
            {
                if (!string.IsNullOrEmpty(ImportInfo.TargetDatabase))
                {
                    string charset = string.IsNullOrEmpty(ImportInfo.DatabaseDefaultCharSet) ? "" : " DEFAULT CHARACTER SET " + ImportInfo.DatabaseDefaultCharSet;
                    Execute("CREATE DATABASE IF NOT EXISTS " + Quote(ImportInfo.TargetDatabase) + charset);
                    Execute("USE " + Quote(ImportInfo.TargetDatabase));
                }

                foreach (var (statement, end) in Statements(sql))
                {
                    if (stop) break;
                    try
                    {
                        Execute(statement);
                    }
                    catch (MySqlException ex)
                    {
                        lastError = ex;
                        if (!ImportInfo.IgnoreSqlError) throw;
                    }

                    progress.CurrentBytes = Encoding.UTF8.GetByteCount(sql.Substring(0, end));
                    if (watch.ElapsedMilliseconds - lastReport >= ImportInfo.IntervalForProgressReport)
                    {
                        lastReport = watch.ElapsedMilliseconds;
                        ImportProgressChanged?.Invoke(this, progress);
                    }
                }
                ImportCompleted?.Invoke(this, new ImportCompleteArgs
                {
                    CompletedType = stop ? ImportCompleteArgs.CompleteType.Cancelled : ImportCompleteArgs.CompleteType.Completed,
                    LastError = lastError,
                    TimeUsed = watch.Elapsed
                });
            }
            catch (Exception ex)
            {
                ImportCompleted?.Invoke(this, new ImportCompleteArgs { CompletedType = ImportCompleteArgs.CompleteType.Error, LastError = ex, TimeUsed = watch.Elapsed });
                throw;
            }
        }

        // Splits the text at the current delimiter outside quotes and comments; "DELIMITER x" lines
        // change it. Gives each statement and the offset where it ends.
        private static IEnumerable<(string, int)> Statements(string sql)
        {
            string delimiter = ";";
            var current = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                bool lineStart = i == 0 || sql[i - 1] == '\n';
                if (lineStart && current.ToString().Trim().Length == 0 && string.Compare(sql, i, "DELIMITER ", 0, 10, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    int eol = sql.IndexOf('\n', i);
                    if (eol < 0) eol = sql.Length;
                    delimiter = sql.Substring(i + 10, eol - i - 10).Trim();
                    current.Clear();
                    i = eol;
                    continue;
                }
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '`')
                {
                    int start = i++;
                    while (i < sql.Length && sql[i] != c)
                    {
                        if (sql[i] == '\\' && c != '`') i++;
                        i++;
                    }
                    i = Math.Min(i + 1, sql.Length);
                    current.Append(sql, start, i - start);
                    continue;
                }
                if ((c == '-' && i + 2 < sql.Length && sql[i + 1] == '-' && char.IsWhiteSpace(sql[i + 2])) || c == '#')
                {
                    int eol = sql.IndexOf('\n', i);
                    i = eol < 0 ? sql.Length : eol;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int close = sql.IndexOf("*/", i + 2);
                    close = close < 0 ? sql.Length : close + 2;
                    // "/*!" comments are run by the server, so they stay in the statement.
                    if (i + 2 < sql.Length && sql[i + 2] == '!') current.Append(sql, i, close - i);
                    i = close;
                    continue;
                }
                if (string.CompareOrdinal(sql, i, delimiter, 0, delimiter.Length) == 0)
                {
                    i += delimiter.Length;
                    string statement = current.ToString().Trim();
                    current.Clear();
                    if (statement.Length > 0) yield return (statement, i);
                    continue;
                }
                current.Append(c);
                i++;
            }
            if (current.ToString().Trim().Length > 0) yield return (current.ToString().Trim(), sql.Length);
        }

        private static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case string s:
                    return Escape(s);
                case byte[] bytes:
                    return bytes.Length == 0 ? "''" : "0x" + BitConverter.ToString(bytes).Replace("-", "");
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    return "'" + d.ToString(d.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                case MySqlDateTime m:
                    return string.Format(CultureInfo.InvariantCulture, "'{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}{6}'", m.Year, m.Month, m.Day, m.Hour, m.Minute, m.Second,
                        m.Millisecond == 0 ? "" : "." + m.Millisecond.ToString("000"));
                case TimeSpan t:
                    return string.Format(CultureInfo.InvariantCulture, "'{0}{1}:{2:00}:{3:00}'", t < TimeSpan.Zero ? "-" : "", (long)Math.Abs(t.TotalHours), Math.Abs(t.Minutes), Math.Abs(t.Seconds));
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable number when !(value is Guid):
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Escape(value.ToString());
            }
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder("'");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\0': sb.Append("\\0"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\x1a': sb.Append("\\Z"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('\'').ToString();
        }

        private object Scalar(string sql)
        {
            cmd.CommandText = sql;
            return cmd.ExecuteScalar();
        }

        private void Execute(string sql)
        {
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        private object[] Row(string sql)
        {
            cmd.CommandText = sql;
            using (var reader = cmd.ExecuteReader())
            {
                reader.Read();
                var values = new object[reader.FieldCount];
                reader.GetValues(values);
                return values;
            }
        }

        private List<string> Column(string sql, int index)
        {
            var list = new List<string>();
            cmd.CommandText = sql;
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) list.Add(reader.GetString(index));
            }
            return list;
        }

        public void Dispose()
        {
        }
    }
}

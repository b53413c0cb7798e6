// Stands for MySqlBackup.NET (its MySql.Data flavour is not served): the settings and event
// arguments of an export or an import.
using System;

namespace MySql.Data.MySqlClient
{
    public class ExportInformations
    {
        // Milliseconds between two progress reports.
        public int IntervalForProgressReport { get; set; } = 100;
        public bool GetTotalRowsBeforeExport { get; set; }
    }

    public class ImportInformations
    {
        // Milliseconds between two progress reports.
        public int IntervalForProgressReport { get; set; } = 100;
        // When set, the database is created if missing and the import runs in it.
        public string TargetDatabase { get; set; } = "";
        public string DatabaseDefaultCharSet { get; set; } = "";
        public bool IgnoreSqlError { get; set; }
    }

    public class ExportProgressArgs : EventArgs
    {
        public string CurrentTableName { get; internal set; }
        public long TotalRowsInAllTables { get; internal set; }
        public long CurrentRowIndexInAllTables { get; internal set; }
    }

    public class ExportCompleteArgs : EventArgs
    {
        public MySqlBackup.ProcessEndType CompletionType { get; internal set; }
        public TimeSpan TimeUsed { get; internal set; }
        public Exception LastError { get; internal set; }
        public bool HasError => LastError != null;
    }

    public class ImportProgressArgs : EventArgs
    {
        public long CurrentBytes { get; internal set; }
        public long TotalBytes { get; internal set; }
    }

    public class ImportCompleteArgs : EventArgs
    {
        public enum CompleteType
        {
            UnknownStatus,
            Completed,
            Cancelled,
            Error
        }

        public CompleteType CompletedType { get; internal set; }
        public TimeSpan TimeUsed { get; internal set; }
        public Exception LastError { get; internal set; }
        public bool HasErrors => LastError != null;
    }
}

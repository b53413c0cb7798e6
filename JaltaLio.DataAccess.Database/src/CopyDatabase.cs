/*
 * Copies the client's current MySQL database into a named target database on the same server
 * through one public extension method. It drops and recreates the target, copies each base table's
 * structure and rows, then rebuilds views in two passes: first as empty placeholder tables with
 * each view's columns, then as real views from the source definitions. Each private helper builds
 * one SQL batch with backtick-quoted names and runs it through the client with a shared command
 * timeout. Between steps it polls the caller's cancellation source and reports progress through
 * CopyDatabaseProgress.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Data;
    using System.Threading;

    public static class CopyDatabaseExtensions
    {
        /// <summary>
        /// Steps run in a fixed order: recreate the target, copy tables, create view placeholders,
        /// then replace them with views. Cancellation is only checked between steps, so a running
        /// SQL batch finishes first. Because the target is dropped up front, a cancel after that
        /// point leaves it partly built. Both the source and progress arguments may be null.
        /// </summary>
        public static void CopyDatabase(this DataAccessClient client, string targetDatabase, CancellationTokenSource cancellationTokenSource = null, IProgress<CopyDatabaseProgress> progress = null)
        {
            // Checking before the drop means an already-cancelled call leaves an existing target
            // untouched.
            if(cancellationTokenSource?.IsCancellationRequested == true)
            {
                throw new OperationCanceledException(cancellationTokenSource.Token);
            }

            if (progress != null)
            {
                progress.Report(new CopyDatabaseProgress() { CurrentProgress = 0, TotalProgress = 0, Message = $"Database copy starting, dropping existing database ..." });
            }

            // The same timeout is passed to every batch below, including the drop and each table
            // copy.
            int commandTimeout = 600 * 60; // 10 hours in seconds.

            client.DropDatabase(targetDatabase, commandTimeout);

            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                throw new OperationCanceledException(cancellationTokenSource.Token);
            }

            if (progress != null)
            {
                progress.Report(new CopyDatabaseProgress() { CurrentProgress = 0, TotalProgress = 0, Message = $"Database copy starting, getting list of tables ..." });
            }

            DataTable tables = client.GetTables();
            int tableTotalProgress = tables.Rows.Count;

            // CurrentProgress is the zero-based index of the table about to be copied. With 3
            // tables the reports read 0, 1 and 2 of 3, and the later completion message sets both
            // counts to 0.
            for (int tableCurrentProgress = 0; tableCurrentProgress < tables.Rows.Count; tableCurrentProgress++)
            {
                DataRow tableRow = tables.Rows[tableCurrentProgress];
                string tableName = Convert.ToString(tableRow["TABLE_NAME"]);

                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }

                if (progress != null)
                {
                    progress.Report(new CopyDatabaseProgress() { CurrentProgress = tableCurrentProgress, TotalProgress = tableTotalProgress, Message = $"Database copy running, table {tableCurrentProgress} of {tableTotalProgress}, {tableName}" });
                }

                client.CopyTable(targetDatabase, tableName, commandTimeout);
            }

            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                throw new OperationCanceledException(cancellationTokenSource.Token);
            }

            if (progress != null)
            {
                progress.Report(new CopyDatabaseProgress() { CurrentProgress = 0, TotalProgress = 0, Message = $"Database copy running, getting list of views ..." });
            }

            DataTable views = client.GetViews();
            int viewTotalProgress = views.Rows.Count;

            // The first pass creates a same-named table for each view. In the second pass, a view
            // that selects from another view then still finds an object of that name in the
            // target, whatever order the views are listed in.
            for (int viewCurrentProgress = 0; viewCurrentProgress < views.Rows.Count; viewCurrentProgress++)
            {
                DataRow viewRow = views.Rows[viewCurrentProgress];
                string viewName = Convert.ToString(viewRow["TABLE_NAME"]);

                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }

                if (progress != null)
                {
                    progress.Report(new CopyDatabaseProgress() { CurrentProgress = viewCurrentProgress, TotalProgress = viewTotalProgress, Message = $"Database copy running, view temporary {viewCurrentProgress} of {viewTotalProgress}, {viewName}" });
                }

                client.CopyViewTemp(targetDatabase, viewName, commandTimeout);
            }

            // The second pass reuses the same list and order, replacing each placeholder with its
            // real view.
            for (int viewCurrentProgress = 0; viewCurrentProgress < views.Rows.Count; viewCurrentProgress++)
            {
                DataRow viewRow = views.Rows[viewCurrentProgress];
                string viewName = Convert.ToString(viewRow["TABLE_NAME"]);

                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }

                if (progress != null)
                {
                    progress.Report(new CopyDatabaseProgress() { CurrentProgress = viewCurrentProgress, TotalProgress = viewTotalProgress, Message = $"Database copy running, view final {viewCurrentProgress} of {viewTotalProgress}, {viewName}" });
                }

                client.CopyViewFinal(targetDatabase, viewName, commandTimeout);
            }

            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                throw new OperationCanceledException(cancellationTokenSource.Token);
            }

            if (progress != null)
            {
                progress.Report(new CopyDatabaseProgress() { CurrentProgress = 0, TotalProgress = 0, Message = $"Database copy completed" });
            }
        }

        /// <summary>
        /// Wraps a name in MySQL backticks and doubles any backtick inside, so a`b becomes `a``b`.
        /// Null is treated as empty and yields a pair of backticks.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        private static DataTable GetTables(this DataAccessClient client)
        {
            // DATABASE() is the connection's current schema, so the list comes from the source.
            // TABLE_TYPE leaves out views, which are handled separately.
            string command = "SELECT TABLE_NAME FROM information_schema.`TABLES` WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE'";
            return client.GetDataTable(command);
        }

        private static DataTable GetViews(this DataAccessClient client)
        {
            string command = "SELECT TABLE_NAME FROM information_schema.`TABLES` WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'VIEW'";
            return client.GetDataTable(command);
        }

        private static void DropDatabase(this DataAccessClient client, string targetDatabase, int commandTimeout )
        {
            // databasea dropped and created.
            string command = $@"
                DROP DATABASE IF EXISTS {QuoteIdentifier(targetDatabase)};
                CREATE DATABASE {QuoteIdentifier(targetDatabase)};
                ";

            client.Execute(command, commandTimeout: commandTimeout);
        }

        private static void CopyTable(this DataAccessClient client, string targetDatabase, string table, int commandTimeout)
        {
            // Following the logic from https://stackoverflow.com/questions/6669304/copy-mysql-database-to-another-database-on-the-same-mysql-server
            // Table dropped and created.
            // Table data copied.

            string command;
            string target = QuoteIdentifier(targetDatabase) + "." + QuoteIdentifier(table);
            // The source name is unqualified, so it resolves in the client's current database.
            string source = QuoteIdentifier(table);

            if (table.ToLower() == "subtestnames")
            {
                // The row with key 0 is inserted last and on its own. If SubtestNameId is an
                // AUTO_INCREMENT column and NO_AUTO_VALUE_ON_ZERO is not set, MySQL generates a
                // new value for that 0 instead of storing it. The UPDATE finds the generated value
                // through LAST_INSERT_ID() and sets it back to 0, while the other rows keep their
                // keys.
                command = $@"
                    DROP TABLE IF EXISTS {target};
                    CREATE TABLE {target} LIKE {source};
                    INSERT INTO {target} SELECT * FROM {source} WHERE SubtestNameId > 0;
                    INSERT INTO {target} SELECT * FROM {source} WHERE SubtestNameId = 0;
                    UPDATE {target} SET SubtestNameId = 0 WHERE SubtestNameId = LAST_INSERT_ID();
                ";

                client.Execute(command, commandTimeout: commandTimeout);
            }
            else
            {
                // CREATE TABLE ... LIKE copies the source table's columns and indexes, then INSERT
                // ... SELECT * copies all rows by column position.
                command = $@"
                    DROP TABLE IF EXISTS {target};
                    CREATE TABLE {target} LIKE {source};
                    INSERT INTO {target} SELECT * FROM {source};
                ";

                client.Execute(command, commandTimeout: commandTimeout);
            }
        }

        private static void CopyViewTemp(this DataAccessClient client, string targetDatabase, string view, int commandTimeout)
        {
            // Create a view table with system definition.
            // i.e. SELECT * FROM {table} LIMIT 0

            string target = QuoteIdentifier(targetDatabase) + "." + QuoteIdentifier(view);

            // Both a table and a view of this name are dropped because an earlier run may have
            // left either. LIMIT 0 yields a table with the view's result columns and no rows.
            string command = $@"                
                DROP TABLE IF EXISTS {target};
                DROP VIEW IF EXISTS {target};
                CREATE TABLE {target}  SELECT * FROM {QuoteIdentifier(view)} LIMIT 0;
            ";

            client.Execute(command, commandTimeout: commandTimeout);
        }

        private static void CopyViewFinal(this DataAccessClient client, string targetDatabase, string view, int commandTimeout)
        {
            // The definition is fetched before the batch below switches databases, so it comes
            // from the source.
            string viewDefinition = client.GetViewDefinition( targetDatabase, view);

            string target = QuoteIdentifier(targetDatabase) + "." + QuoteIdentifier(view);

            // USE makes the target the default database for unqualified names left in the
            // definition after schema qualifiers were stripped. Dropping the first-pass
            // placeholder table lets the CREATE VIEW use its name.
            string command = $@"
                USE {QuoteIdentifier(targetDatabase)}; 
                DROP TABLE IF EXISTS {target};
                DROP VIEW IF EXISTS {target};
                {viewDefinition};
            ";

            client.Execute(command, commandTimeout: commandTimeout);
        }

        private static string GetViewDefinition(this DataAccessClient client, string targetDatabase, string view)
        {
            // Get the view definition (if any, there could be views based on views).
            string command = $@"
                SHOW CREATE VIEW {QuoteIdentifier(view)};
            ";

            // The definition is read from the client's current (source) database. DEFINER clauses
            // for the listed accounts are stripped, so the view is created under the connecting
            // user. `jaltalio`. qualifiers are removed, and the view name is rewritten to
            // target.view. Definers or schema names not matched exactly here stay in the text.
            return Convert.ToString(client.GetDataRow(command)["Create View"]).Replace(" DEFINER=`root`@`%` ", " ").Replace( " DEFINER=`root`@`localhost` ", " ").Replace(" DEFINER=`awsroot`@`%` ", " ").Replace(" DEFINER=`awsroot`@`localhost` ", " ").Replace("`jaltalio`.", " ").Replace(" VIEW " + QuoteIdentifier(view) + " AS ", " VIEW " + QuoteIdentifier(targetDatabase) + "." + QuoteIdentifier(view) + " AS ");
        }
    }

    /// <summary>
    /// Carries one progress report. Phase messages outside the table and view loops set both counts
    /// to 0.
    /// </summary>
    public class CopyDatabaseProgress
    {
        public int CurrentProgress { get; set; }
        public int TotalProgress { get; set; }
        public string Message { get; set; }
    }
}

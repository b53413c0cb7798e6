using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace JaltaLio.Tests
{
    /// <summary>
    /// The MariaDB server that .ci/run starts: JALTALIO_DB holds its connection string without a database.
    /// Each test class gets its own databases, created here and dropped by Dispose.
    /// </summary>
    public sealed class Database : IDisposable
    {
        public static String Server => Environment.GetEnvironmentVariable("JALTALIO_DB") ?? "Server=127.0.0.1;Port=3307;Uid=jaltalio;Pwd=jaltalio;";

        readonly List<String> created = new List<String>();

        public String Create(String name, String sql = null)
        {
            Run("DROP DATABASE IF EXISTS `" + name + "`; CREATE DATABASE `" + name + "`;");
            created.Add(name);
            if (sql != null) Run(sql, name);
            return ConnectionString(name);
        }

        public static String ConnectionString(String database) => Server + "Database=" + database + ";Allow User Variables=true;SslMode=None;";

        public static void Run(String sql, String database = null)
        {
            using (var connection = new MySqlConnection(database == null ? Server + "SslMode=None;" : ConnectionString(database)))
            {
                connection.Open();
                new MySqlScript(connection, sql).Execute();
            }
        }

        public void Dispose()
        {
            // The pooled connections of the class's databases would stay open, up to the server's limit over all classes.
            MySqlConnection.ClearAllPools();
            foreach (var name in created) Run("DROP DATABASE IF EXISTS `" + name + "`;");
        }
    }
}

using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess.Database;
using JaltaLio.Storage;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    /// <summary>
    /// The databases of one test class, loaded from JaltaLio.DataAccess.Database's sql files: practices, shared tables and the practice demo
    /// under the class's prefix, and the service databases it names (these have fixed names, so the classes that use
    /// them share the collection below and run one after another). The client is signed in to demo as admin, with
    /// its files in a folder of its own.
    /// </summary>
    public abstract class PracticeJobTest : IDisposable
    {
        protected readonly Database database = new Database();
        protected readonly String folder = Path.Combine(Path.GetTempPath(), "t016j-" + Guid.NewGuid().ToString("N"));
        protected readonly DataAccessClient client;

        protected PracticeJobTest(String prefix, params String[] services)
        {
            database.Create(prefix + "_practices", Sql("practices"));
            database.Create(prefix + "_sharedtables", Sql("sharedtables"));
            database.Create(prefix + "_demo", Sql("practice"));
            foreach (var service in services) database.Create(service, Sql(service));
            var practiceBase = Database.ConnectionString(prefix + "_{practice}");
            client = new DataAccessClient
            {
                ConnectionStringBase = practiceBase,
                ConnectionStringReadOnlyBase = practiceBase,
                ConnectionStringMain = Database.ConnectionString(prefix + "_practices"),
                ConnectionStringReadOnlyMain = Database.ConnectionString(prefix + "_practices"),
                PracticesPrefix = prefix + "_practices.",
                SharedTablesPrefix = prefix + "_sharedtables.",
                StorageClient = new LocalStorageClient { InitialPath = folder }
            };
            client.ChangeTo("demo");
        }

        /// <summary>
        /// Names the practice's time zone UTC (the code converts times by the zone's name), and has the database server know
        /// that name too.
        /// </summary>
        protected void PracticeTimeZoneUtc(String prefix)
        {
            using (var connection = new MySql.Data.MySqlClient.MySqlConnection(Database.ConnectionString("mysql")))
            {
                connection.Open();
                if (Convert.ToInt32(new MySql.Data.MySqlClient.MySqlCommand("SELECT COUNT(*) FROM time_zone_name WHERE Name = 'UTC'", connection).ExecuteScalar()) == 0)
                    new MySql.Data.MySqlClient.MySqlScript(connection, "INSERT INTO time_zone (Use_leap_seconds) VALUES ('N'); SET @id = LAST_INSERT_ID(); INSERT INTO time_zone_name (Name, Time_zone_id) VALUES ('UTC', @id); " +
                        "INSERT INTO time_zone_transition_type (Time_zone_id, Transition_type_id, `Offset`, Is_DST, Abbreviation) VALUES (@id, 0, 0, 0, 'UTC');").Execute();
            }
            Database.Run("UPDATE Practices SET TimeZone = 'UTC'; ", prefix + "_practices");
            client.ChangeTo("demo");
        }

        static String Sql(String name, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "JaltaLio.DataAccess.Database", "sql", name + ".sql"));

        /// <summary>
        /// Sets appSettings values as IdentityTests.SetAppSetting does. Once System.Web has taken over the configuration,
        /// each of its refreshes drops the values set in place before it, so they are all set in place again at the end.
        /// </summary>
        protected static void SetAppSettings(params String[] settings)
        {
            foreach (var setting in settings) Identity.IdentityTests.SetAppSetting(setting.Split('=')[0], setting.Substring(setting.IndexOf('=') + 1));
            var appSettings = ConfigurationManager.AppSettings;
            if (settings.All(s => appSettings[s.Split('=')[0]] == s.Substring(s.IndexOf('=') + 1))) return;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appSettings, false);
            foreach (var setting in settings) appSettings[setting.Split('=')[0]] = setting.Substring(setting.IndexOf('=') + 1);
        }

        public virtual void Dispose()
        {
            client.Dispose();
            database.Dispose();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}

using System;
using System.Configuration;
using System.Reflection;
using JaltaLio.Identity.MySql;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using MySql.Data.MySqlClient;

namespace JaltaLio.Example
{
    static partial class Program
    {
        const String IdentitySetting = "JaltaLio.Identity.MySqlIdentityDbContext.ConnectionString";

        /// <summary>
        /// Writes an appSettings value into this program's config file and has the running program read it again
        /// (Mono's RefreshSection does nothing, so its cached copy of the file is dropped).
        /// </summary>
        static void SetAppSetting(String name, String value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(name);
            config.AppSettings.Settings.Add(name, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
        }

        /// <summary>The identity database of the appSettings value above; when it is missing, jaltalio_identity on the server of JALTALIO_DB is made and written there.</summary>
        static void IdentityDatabase()
        {
            if (ConfigurationManager.AppSettings[IdentitySetting] != null) return;
            var server = Environment.GetEnvironmentVariable("JALTALIO_DB") ?? "Server=127.0.0.1;Port=3307;Uid=jaltalio;Pwd=jaltalio;";
            using (var connection = new MySqlConnection(server + "SslMode=None;"))
            {
                connection.Open();
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS jaltalio_identity", connection).ExecuteNonQuery();
            }
            SetAppSetting(IdentitySetting, server + "Database=jaltalio_identity;SslMode=None;");
        }

        // JaltaLio.Identity.MySql: identity users on MySQL. The identity database is the appSettings value above; when it is
        // missing, database jaltalio_identity on the server of JALTALIO_DB is made and written there.
        static void RegisterIdentity()
        {
            Job("identity-user", "PRACTICE USER PASSWORD NEWPASSWORD   (create an identity user on MariaDB, change and check its password, generate one)", args =>
            {
                if (args.Length < 4) return 1;
                IdentityDatabase();
                var manager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));
                manager.AddOrEditIdentityUser(args[0], args[1], args[1], args[2]);
                var user = manager.FindByName(manager.GetIdentityUserName(args[0], args[1]));
                Console.WriteLine("user " + user.UserName + " (" + user.Id + "), password checks: " + manager.CheckPassword(user, args[2]));
                manager.AddOrEditIdentityUser(args[0], args[1], args[1], args[3]);
                user = manager.FindByName(user.UserName);
                Console.WriteLine("changed; old password checks: " + manager.CheckPassword(user, args[2]) + ", new password checks: " + manager.CheckPassword(user, args[3]));
                Console.WriteLine("generated password: " + MySqlPasswordGenerator.GeneratePassword());
                return 0;
            });
        }
    }
}

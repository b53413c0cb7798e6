using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Reflection;
using JaltaLio.Identity.MySql;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Xunit;

namespace JaltaLio.Tests.Identity
{
    public class IdentityTests : IDisposable
    {
        readonly Database database = new Database();
        readonly MySqlUserManager manager;

        public IdentityTests()
        {
            // The identity context reads its connection string from appSettings once, on first use.
            SetAppSetting("JaltaLio.Identity.MySqlIdentityDbContext.ConnectionString", database.Create("t010_identity"));
            manager = new MySqlUserManager(new UserStore<MySqlIdentityUser>(new MySqlIdentityDbContext()));
        }

        /// <summary>
        /// Mono reads the config file once and its RefreshSection does nothing: the setting is written to the file and
        /// the cached copy dropped. Once System.Web has taken over the configuration (the web parts' tests make it do),
        /// its cached appSettings collection is set in place.
        /// </summary>
        internal static void SetAppSetting(String name, String value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(name);
            config.AppSettings.Settings.Add(name, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
            var settings = ConfigurationManager.AppSettings;
            if (settings[name] == value) return;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            settings[name] = value;
        }

        public void Dispose() => database.Dispose();

        [Fact]
        public void CreateChangeAndCheckPasswordOnMariaDb()
        {
            manager.AddOrEditIdentityUser("North", "Admin", "Admin", "Secret#123");
            var user = manager.FindByName("North/Admin");
            Assert.True(manager.CheckPassword(user, "Secret#123"));

            manager.AddOrEditIdentityUser("North", "Admin", "Admin", "Changed#456");
            user = manager.FindByName("North/Admin");
            Assert.False(manager.CheckPassword(user, "Secret#123"));
            Assert.True(manager.CheckPassword(user, "Changed#456"));
            using (var connection = new MySql.Data.MySqlClient.MySqlConnection(Database.ConnectionString("t010_identity")))
            {
                connection.Open();
                Assert.Equal(1L, new MySql.Data.MySqlClient.MySqlCommand("SELECT COUNT(*) FROM AspNetUsers WHERE UserName = 'North/Admin' AND PasswordHash IS NOT NULL", connection).ExecuteScalar());
            }

            var generated = MySqlPasswordGenerator.GeneratePassword();
            Assert.Equal(12, generated.Length);
            Assert.True(MySqlPasswordGenerator.IsPasswordValid(generated).Succeeded);
        }

        [Fact]
        public void RejectedPasswordKeepsTheAccountAndRenameKeepsThePassword()
        {
            var error = Assert.Throws<MySqlIdentityException>(() => manager.AddOrEditIdentityUser("North", "kim", "kim", "short"));
            Assert.Contains("at least 8 characters", error.Message);
            var user = manager.FindByName("North/kim");
            Assert.False(manager.HasPassword(user.Id));

            manager.AddOrEditIdentityUser("North", "kim", "kim", "Good#Pass1");
            manager.AddOrEditIdentityUser("North", "kim", "kimberly", null, "kim@example.test");
            Assert.Null(manager.FindByName("North/kim"));
            user = manager.FindByName("North/kimberly");
            Assert.Equal("kim@example.test", user.Email);
            Assert.True(manager.CheckPassword(user, "Good#Pass1"));
        }

        [Fact]
        public void RejectedNewPasswordKeepsTheOldOne()
        {
            manager.AddOrEditIdentityUser("North", "lee", "lee", "First#Pass1");
            Assert.Throws<MySqlIdentityException>(() => manager.AddOrEditIdentityUser("North", "lee", "lee", "short"));
            Assert.True(manager.CheckPassword(manager.FindByName("North/lee"), "First#Pass1"));
        }

        [Fact]
        public void PasswordRulesNameTheFirstMissingClass()
        {
            Assert.Equal("Passwords must have at least one uppercase ('A'-'Z').", MySqlPasswordGenerator.IsPasswordValid("lower#case1").Error);
            Assert.Contains("non letter or digit", MySqlPasswordGenerator.IsPasswordValid("NoSymbols12").Error);
        }
    }
}

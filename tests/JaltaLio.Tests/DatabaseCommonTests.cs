/*
 * Runs DataAccessBaseClient against real databases created for each test instance: a practice
 * database holding Items and a shared one holding Codes. xUnit builds a new instance for each
 * fact, so every test starts from freshly created databases, and Dispose drops them. All four
 * connection strings point at the practice database. The shared database is reached only through
 * the SharedTablesPrefix placeholder.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Database.Common;
using Xunit;

namespace JaltaLio.Tests
{
    public class DatabaseCommonTests : IDisposable
    {
        readonly Database database = new Database();
        readonly DataAccessBaseClient client = new DataAccessBaseClient();

        public DatabaseCommonTests()
        {
            var practice = database.Create("t006_practice", "CREATE TABLE Items (ItemId INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(40));");
            database.Create("t006_shared", "CREATE TABLE Codes (Code VARCHAR(10));");
            client.ConnectionString = client.ConnectionStringReadOnly = client.ConnectionStringMain = client.ConnectionStringReadOnlyMain = practice;
            // The trailing dot makes the prefix a database qualifier, so {SharedTablesPrefix}Codes
            // is expected to become t006_shared.Codes.
            client.SharedTablesPrefix = "t006_shared.";
        }

        [Fact]
        public void ExecuteReturnsTheNewIdAndListParametersExpand()
        {
            // Execute is expected to return the auto-increment id of the insert: 1, then 2, on the
            // fresh table.
            Assert.Equal(1, client.Execute("INSERT INTO Items (Name) VALUES (?name)", new Dictionary<String, Object> { { "?name", "a" } }));
            Assert.Equal(2, client.Execute("INSERT INTO Items (Name) VALUES (?name)", new Dictionary<String, Object> { { "?name", "b" } }));
            // Two statements go in one command; the row added here gets id 3, which the list query
            // then picks along with 1.
            client.Execute("INSERT INTO Items (Name) VALUES ('c'); UPDATE Items SET Name = 'c' WHERE Name = 'c';", null);

            // The ??ids key takes an array that is expected to expand to 1, 3 inside IN, giving
            // the names of rows 1 and 3 in id order.
            var names = client.GetList<String>("SELECT Name FROM Items WHERE ItemId IN (??ids) ORDER BY ItemId", new Dictionary<String, Object> { { "??ids", new[] { 1, 3 } } });
            Assert.Equal(new[] { "a", "c" }, names);
        }

        [Fact]
        public void SharedTablesPrefixIsReplacedAndNullGivesDefault()
        {
            client.Execute("INSERT INTO {SharedTablesPrefix}Codes VALUES ('X1')", null);
            Assert.Equal("X1", client.GetValue<String>("SELECT Code FROM {SharedTablesPrefix}Codes", null));
            // SQL NULL read as Int32 is expected to come back as the type's default, 0, rather
            // than throwing.
            Assert.Equal(0, client.GetValue<Int32>("SELECT NULL", null));
            // A table name carrying extra statement text must be refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => client.GetDataSetByName("Items; DROP TABLE Items"));
        }

        [Fact]
        public void ANegativeClockOffsetShiftsNowBack()
        {
            client.ClockOffsetEnabled = true;
            client.ClockOffset = TimeSpan.FromMinutes(-90);
            // The test expects NOW() to follow the offset while SYSDATE() keeps the server clock,
            // so their difference, rounded to minutes, is -90.
            Assert.Equal(-90, client.GetValue<Int32>("SELECT CAST(ROUND(TIMESTAMPDIFF(SECOND, SYSDATE(), NOW()) / 60) AS SIGNED)", null));

            // 26 hours is more than a day (93600 seconds), which checks that the offset is not
            // wrapped at 24 hours.
            client.ClockOffset = TimeSpan.FromHours(26);
            Assert.Equal(26, client.GetValue<Int32>("SELECT CAST(ROUND(TIMESTAMPDIFF(SECOND, SYSDATE(), NOW()) / 3600) AS SIGNED)", null));
        }

        public void Dispose()
        {
            // The client is disposed first so its connections are released before the databases
            // are dropped.
            client.Dispose();
            database.Dispose();
        }
    }
}

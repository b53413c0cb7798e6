using System;
using System.IO;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Cache;
using JaltaLio.DataAccess.Database;
using Xunit;

namespace JaltaLio.Tests.Cache
{
    /// <summary>
    /// Cached lookups on MariaDB: a Database client signed in to the practice demo of the schema beside JaltaLio.DataAccess.Database gets a
    /// CacheClient, as a program sets one up, and is used through IDataAccessClient as a program uses it (the
    /// Database classes' own lookups of the same names read the database).
    /// </summary>
    public class CacheJobTests : IDisposable
    {
        readonly Database database = new Database();
        readonly DataAccessClient databaseClient;
        readonly IDataAccessClient client;

        static String Schema(String file, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "JaltaLio.DataAccess.Database", "sql", file));

        public CacheJobTests()
        {
            database.Create("t004_practices", Schema("practices.sql"));
            database.Create("t004_sharedtables", Schema("sharedtables.sql"));
            database.Create("t004_demo", Schema("practice.sql"));
            client = databaseClient = new DataAccessClient
            {
                ConnectionStringBase = Database.Server + "Database=t004_{practice};SslMode=None;Allow User Variables=true;",
                ConnectionStringReadOnlyBase = Database.Server + "Database=t004_{practice};SslMode=None;Allow User Variables=true;",
                PracticesPrefix = "t004_practices.",
                SharedTablesPrefix = "t004_sharedtables.",
                StorageClient = new JaltaLio.Storage.LocalStorageClient { InitialPath = Path.GetTempPath() },
            };
            databaseClient.ChangeTo("demo");
            databaseClient.CacheClient = new CacheClient(client) { Name = "t004-" + Guid.NewGuid().ToString("N") };
        }

        public void Dispose()
        {
            var directory = client.Storage.GetLocalCacheDirectory();
            databaseClient.Dispose();
            Directory.Delete(directory, true);
            database.Dispose();
        }

        [Fact]
        public void AllergyTypesAreCachedFoundAndReadAgainAfterAChange()
        {
            var penicillin = client.AllergyTypes.Insert("Penicillin", "PEN", false);
            Assert.Equal(penicillin, client.AllergyTypes.GetIdByCode("PEN"));
            Assert.True(File.Exists(Path.Combine(client.Storage.GetLocalTableCacheDirectory(), "AllergyTypes.xml")));

            Database.Run("INSERT INTO AllergyTypes (Code, Description) VALUES ('LTX', 'Latex')", "t004_demo");
            Assert.Equal(0, client.AllergyTypes.GetIdByDescription("Latex"));

            var sulfa = client.AllergyTypes.Insert("Sulfa", "SUL", false);
            Assert.Equal("Sulfa", client.AllergyTypes.GetDescriptionById(sulfa));
            Assert.Equal(penicillin + 1, client.AllergyTypes.GetIdByDescription("Latex"));
        }

        [Fact]
        public void ACommissionForOneFacilityListsThatFacility()
        {
            Database.Run("INSERT INTO ServiceFacilities (ServiceFacilityId, Name) VALUES (1, 'Main Office');"
                + "INSERT INTO UserCommissions (UserCommissionId, UserId, AllInvoiceTypes, AllProcedures, AllProducts, Calc, Percent) VALUES (1, 1, 1, 1, 1, 1, 10);"
                + "INSERT INTO UserCommissionFacilities (UserCommissionId, FacilityId) VALUES (1, 1);", "t004_demo");
            Assert.Equal("Main Office", client.UserCommissions.GetByUserId(1, false).Tables[0].Rows[0]["Facilities"]);
        }

        [Fact]
        public void AFeeWithCentsIsReadWithItsCents()
        {
            Database.Run("INSERT INTO ProcedureFeesByLocation (ProcedureId, ProviderId, ServiceFacilityId, FeeToPatient) VALUES (1, 0, 0, 12.5), (2, 5, 3, 0.4)", "t004_demo");
            Assert.Equal(12.5, client.ProcedureFeesByLocation.GetFeeToPatientByProcedureId(1));
            Assert.Equal(0.4, client.ProcedureFeesByLocation.GetFeeToPatientByLocation(2, 5, 3));
        }

        [Fact]
        public void AwardPointsChangedFromAFractionToItsRoundedValueAreStored()
        {
            Database.Run("UPDATE GlobalSettings SET AwardAnesthesiaPoints = 1.5", "t004_demo");
            client.GlobalSettings.UpdateAwardPointsIfNeeded(0, 0, 0, 2, 0, 0, 0, false, false, false, false, false, false, false, false, 0);
            Assert.Equal(2.0, Convert.ToDouble(client.GlobalSettings.GetById()["AwardAnesthesiaPoints"]));
        }
    }
}

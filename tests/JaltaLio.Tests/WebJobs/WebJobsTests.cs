/*
 * Checks that the HTTP data-access client, pointed at a locally hosted web API, gives the same
 * results as the database client behind that host. The constructor loads four databases from the
 * SQL scripts, configures the database client and signs it into the demo practice, sets user 1's
 * password, and starts the host on a free loopback port. Each test then builds its own HTTP
 * client, logs in, calls it, and checks the results, sometimes through the database client
 * directly. Dispose tears these down in reverse order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Cache;
using JaltaLio.Storage;
using JaltaLio.WebApi;
using Xunit;

namespace JaltaLio.Tests.WebJobs
{
    /// <summary>
    /// The HTTP back end (JaltaLio.DataAccess.Web over JaltaLio.DataAccess.Web.Common) signs in and runs the patient and appointment jobs through the web API
    /// stand-in, which hands each call to the Database back end on the schema shipped beside it (loaded into
    /// t017_practices, t017_sharedtables and t017_demo; the user admin of the practice demo). The membership database
    /// has a fixed name, so this class runs in the collection of the others that load it.
    /// </summary>
    [Collection("service databases")]
    public class WebJobsTests : IDisposable
    {
        readonly Database database = new Database();
        readonly JaltaLio.DataAccess.Database.DataAccessClient backEnd;
        readonly WebApiHost api;

        /// <summary>
        /// CallerFilePath is filled in at compile time, so the three ".." steps go from this source
        /// file's folder up to the repository root. The SQL scripts therefore have to exist on disk
        /// at that path when the tests run.
        /// </summary>
        static String Schema(String file, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "JaltaLio.DataAccess.Database", "sql", file));

        public WebJobsTests()
        {
            // The databases are created before the client that connects to them. Each test class
            // instance gets its own fresh copy, so ids such as 1 are predictable.
            database.Create("t017_practices", Schema("practices.sql"));
            database.Create("t017_sharedtables", Schema("sharedtables.sql"));
            database.Create("t017_demo", Schema("practice.sql"));
            database.Create("membership", Schema("membership.sql"));
            // The per-practice connection strings contain a {practice} token. The practice chosen
            // below decides which t017_ database is used; the main and shared databases are
            // reached through fixed names and prefixes.
            backEnd = new JaltaLio.DataAccess.Database.DataAccessClient
            {
                ConnectionStringBase = Database.ConnectionString("t017_{practice}"),
                ConnectionStringReadOnlyBase = Database.ConnectionString("t017_{practice}"),
                ConnectionStringMain = Database.ConnectionString("t017_practices"),
                ConnectionStringReadOnlyMain = Database.ConnectionString("t017_practices"),
                PracticesPrefix = "t017_practices.",
                SharedTablesPrefix = "t017_sharedtables.",
                PasswordHashes = true,
                StorageClient = new LocalStorageClient { InitialPath = Path.GetTempPath() },
            };
            backEnd.ChangeTo("demo");
            // User 1 gets a known password here so the HTTP Login in each test can succeed; the
            // first test checks that id after signing in.
            backEnd.Users.UpdatePassword(1, "S3cret!");
            // Binding to port 0 makes the operating system pick an unused port. The listener is
            // stopped so the host can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            api = new WebApiHost(backEnd, port);
        }

        public void Dispose()
        {
            // The host is disposed first so no request reaches a back end that is already
            // disposed.
            api.Dispose();
            backEnd.Dispose();
            database.Dispose();
        }

        /// <summary>
        /// Each call returns a new client that is not signed in, so every test calls Login itself.
        /// </summary>
        JaltaLio.DataAccess.Web.DataAccessClient Web() => new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = api.Address.ToString(), Version = "1.0" };

        /// <summary>
        /// One fixed timestamp is used both to insert and to look up appointments, so the date
        /// match is exact.
        /// </summary>
        static readonly DateTime now = new DateTime(2026, 3, 2, 10, 30, 0);

        [Fact]
        public void PatientsAndAppointmentsThroughTheHttpBackEnd()
        {
            var web = Web();
            web.Login("demo", "admin", "S3cret!");
            Assert.Equal(1, web.LoggedUserId);
            Assert.Equal("demo", web.LoggedPracticeMembershipUserName);

            var id = web.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            // The first name and birth date change here; the lookup below uses the new values,
            // which proves the update went through.
            web.Patients.Update(id, "Doe", "Janet", new DateTime(1980, 2, 16));
            web.PatientPersonalInfo.UpdateEmail(id, "janet@example.org");
            // Called before UpdateInfo so the address row exists to update.
            web.PatientPresentAddress.InsertIfNotExits(id);
            web.PatientPresentAddress.UpdateInfo(id, "1 Main St", "", "Springfield", "IL", "62701", "", "", "");
            var note = web.PatientNotes.Insert(id, now, "First visit", 0, 0, "", 0);
            web.PatientNotes.Update(id, note, now, "First visit, paid", 0, 0);

            Assert.Equal(id, web.Patients.GetIdByLastNameAndFirstNameAndDob("Doe", "Janet", new DateTime(1980, 2, 16)));
            Assert.Equal(new DateTime(1980, 2, 16), Convert.ToDateTime(web.Patients.GetById(id)["DOB"]));
            Assert.Equal("janet@example.org", web.PatientPersonalInfo.GetEmailByPatientId(id));
            Assert.Equal("Springfield", web.PatientPresentAddress.GetByPatientId(id)["City"]);
            // Reading row 0 works because this patient has exactly one note.
            Assert.Equal("First visit, paid", web.PatientNotes.GetByPatientForMessageListBox(id).Tables[0].Rows[0]["Notes"]);

            var appt = web.PatientAppointments.Insert(id, "", now, 30, "Dr Smith", "Consult", true, "test", "", "", 0);
            Assert.Equal(appt, Convert.ToInt32(web.PatientAppointments.GetByPatientIdAndApptDate(id, now).Rows[0]["ApptId"]));
            Assert.Equal(now, Convert.ToDateTime(web.PatientAppointments.GetById(appt)["ApptDate"]));

            // After the cancel, GetById still returns the row with Cancelled set, while the
            // by-date lookup returns nothing, so that lookup leaves cancelled appointments out.
            web.PatientAppointments.Cancel(appt, false, 0, false, "pc", "admin", id);
            Assert.True(Convert.ToBoolean(web.PatientAppointments.GetById(appt)["Cancelled"]));
            Assert.Empty(web.PatientAppointments.GetByPatientIdAndApptDate(id, now).Rows);
        }

        [Fact]
        public void ALabResultWithImportedRowsLeavesTheTaskListThroughTheHttpBackEnd()
        {
            // The rows are seeded in SQL directly. LAST_INSERT_ID links the HL7 row to the new lab
            // result, which gets id 1 in the fresh database.
            Database.Run("INSERT INTO LabResults (PatientId) VALUES (1); INSERT INTO Hl7OrderLabResults (LabResultsId) VALUES (LAST_INSERT_ID());", "t017_demo");
            var web = Web();
            web.Login("demo", "admin", "S3cret!");

            Assert.True(web.HL7OrderLabResults.DeleteFromTaskListIfExists(1));
            // This reads the flag through the database client, not over HTTP, to confirm the
            // stored value changed.
            Assert.Equal(1, backEnd.GetValue<Int32>("SELECT DeletedFromTaskList FROM LabResults WHERE LabResultId = 1"));
        }

        [Fact]
        public void TheStatusListComesThroughTheHttpBackEnd()
        {
            // The table is created in the shared-tables database, yet it is read through the
            // practice login. This works because the client reaches it through SharedTablesPrefix.
            Database.Run("CREATE TABLE Ingenix_Status (Code VARCHAR(10) NOT NULL, Description VARCHAR(100) NULL); INSERT INTO Ingenix_Status VALUES ('A', 'Accepted');", "t017_sharedtables");
            var web = Web();
            web.Login("demo", "admin", "S3cret!");

            Assert.Equal("Accepted", web.Ingenix_Status.Get().Tables[0].Rows[0]["Description"]);
        }

        [Fact]
        public void AFacilityAddedThroughTheHttpBackEndShowsInTheCachedList()
        {
            Database.Run("CREATE TABLE LabCorpFacilities (LabCorpFacilityId INT NOT NULL AUTO_INCREMENT, Facility VARCHAR(100) NULL, PRIMARY KEY (LabCorpFacilityId));", "t017_demo");
            var web = Web();
            web.Login("demo", "admin", "S3cret!");
            // A unique cache name keeps this test's cache folders apart from any others. The
            // finally block deletes both the name folder and the name_cache folder under
            // LocalApplicationData.
            var name = "tests-" + Guid.NewGuid().ToString("N");
            web.CacheClient = new CacheClient(web) { Name = name };
            try
            {
                Assert.Empty(web.LabCorpFacilities.GetCacheDataTable().Rows);
                web.LabCorpFacilities.Insert("North Lab");
                // The cached table was empty before the insert. Seeing the new row now shows the
                // cache is refreshed after the insert.
                Assert.Equal("North Lab", web.LabCorpFacilities.GetCacheDataTable().Rows[0]["Facility"]);
            }
            finally
            {
                web.CacheClient.Dispose();
                var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLio");
                foreach (var directory in new[] { name, name + "_cache" })
                    if (Directory.Exists(Path.Combine(root, directory))) Directory.Delete(Path.Combine(root, directory), true);
            }
        }

        [Fact]
        public void AFacilityLinkRemovedThroughTheHttpBackEndIsGone()
        {
            Database.Run("CREATE TABLE UserFacilities (UserId INT NOT NULL DEFAULT 0, ServiceFacilityId INT NOT NULL DEFAULT 0);", "t017_demo");
            var web = Web();
            web.Login("demo", "admin", "S3cret!");

            web.UserFacilities.Insert(1, 4);
            web.UserFacilities.Insert(1, 5);
            // Only the (1, 4) pair is removed, so the (1, 5) link must still be there.
            web.UserFacilities.Delete(1, 4);

            var links = web.UserFacilities.Get().Tables[0].Rows;
            Assert.Equal(1, links.Count);
            Assert.Equal(5, Convert.ToInt32(links[0]["ServiceFacilityId"]));
        }

        [Fact]
        public void SignInMistakesAreRefusedAsTheClientSays()
        {
            // A wrong password and an unknown practice each throw a DataAccessLoginException with
            // its own message text.
            Assert.Equal("Incorrect password", Assert.Throws<DataAccessLoginException>(() => Web().Login("demo", "admin", "wrong")).Message);
            Assert.Equal("Practice not found", Assert.Throws<DataAccessLoginException>(() => Web().Login("nowhere", "admin", "S3cret!")).Message);
        }
    }
}

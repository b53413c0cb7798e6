/*
 * Runs the Database back end's sign-in, patient, appointment, setup and access-right jobs against
 * real databases built from the project's own sql files. The constructor creates the databases and
 * signs the client in to practice demo, so each test starts with admin (user 1) logged in. Tests
 * drive every job through the shared client and check results by reading back through the same
 * client or by raw SQL. Dispose closes the client and then the databases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Storage;
using Xunit;

namespace JaltaLio.Tests.DatabaseJobs
{
    /// <summary>
    /// Sign-in, patients, appointments, chart, billing, setup and reports of the Database back end on MariaDB: the schema
    /// shipped beside it is loaded into t015_practices,
    /// t015_sharedtables and t015_demo (the practice demo with its user admin), and a client signs in as a program does.
    /// The membership database has a fixed name, so this class runs in the collection of the others that load it.
    /// </summary>
    [Collection("service databases")]
    public partial class DatabaseJobsTests : IDisposable
    {
        /// <summary>
        /// Owns the databases created for this test instance; Dispose hands them back.
        /// </summary>
        readonly Database database = new Database();
        readonly DataAccessClient client;

        /// <summary>
        /// CallerFilePath is fixed at compile time, so the path climbs three folders from this
        /// source file to the sibling project's sql folder; the source tree must be present when
        /// the tests run.
        /// </summary>
        static String Schema(String file, [CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "JaltaLio.DataAccess.Database", "sql", file));

        public DatabaseJobsTests()
        {
            database.Create("t015_practices", Schema("practices.sql"));
            database.Create("t015_sharedtables", Schema("sharedtables.sql"));
            database.Create("t015_demo", Schema("practice.sql"));
            database.Create("membership", Schema("membership.sql"));
            // Read-write and read-only connections share one template, so a read in a test sees
            // what that test just wrote.
            client = new DataAccessClient
            {
                ConnectionStringBase = Database.ConnectionString("t015_{practice}"),
                ConnectionStringReadOnlyBase = Database.ConnectionString("t015_{practice}"),
                PracticesPrefix = "t015_practices.",
                SharedTablesPrefix = "t015_sharedtables.",
                ConnectionStringMain = Database.ConnectionString("t015_practices"),
                ConnectionStringReadOnlyMain = Database.ConnectionString("t015_practices"),
                StorageClient = new LocalStorageClient { InitialPath = Path.GetTempPath() },
            };
            // Every test relies on this sign-in to demo: LoggedUserId is 1 and user 1 is admin.
            client.ChangeTo("demo");
        }

        public void Dispose()
        {
            // The client goes first, before the databases it connects to are released.
            client.Dispose();
            database.Dispose();
        }

        /// <summary>
        /// A fixed timestamp, so stored dates can be compared exactly with what was sent.
        /// </summary>
        static readonly DateTime now = new DateTime(2026, 3, 2, 10, 30, 0);

        /// <summary>
        /// Each call inserts a new patient and returns its id.
        /// </summary>
        int AddPatient() => client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);

        [Fact]
        public void SignInChecksThePasswordHash()
        {
            client.PasswordHashes = true;
            client.Users.UpdatePassword(client.LoggedUserId, "S3cret!");
            // With PasswordHashes on, the stored hash carries this prefix rather than the plain
            // password.
            Assert.StartsWith("10000:", Convert.ToString(client.Users.GetById(1)["PasswordHash"]));

            // Signs in again through the normal path; only the hashed password is stored now, so
            // success shows the hash is checked.
            client.Login("demo", "admin", "S3cret!");
            Assert.Equal(1, client.LoggedPracticeId);
            Assert.Equal("Demo Practice", client.LoggedPracticeName);
            Assert.Equal("1.0.0.0", client.LoggedPracticeVersion);
            Assert.Equal(1, client.LoggedUserId);
        }

        [Fact]
        public void SignInMistakesComeBackAsTheCodeSays()
        {
            client.PasswordHashes = true;
            client.Users.UpdatePassword(1, "S3cret!");
            Assert.Equal("Incorrect password", Assert.Throws<DataAccessLoginException>(() => client.Login("demo", "admin", "wrong")).Message);
            // A rejected password leaves the client signed out, with LoggedUserId 0.
            Assert.Equal(0, client.LoggedUserId);
            Assert.Equal("Practice not found", Assert.Throws<DataAccessLoginException>(() => client.ChangeTo("nowhere")).Message);

            // Switches back to demo so the calls below target that practice again.
            client.ChangeTo("demo");
            client.Users.Insert("frontdesk", "Desk#1", "");
            // The user is disabled straight in the database, under the name it was inserted with.
            Database.Run("UPDATE Users SET Disabled = 1 WHERE Username = 'frontdesk'", "t015_demo");
            Assert.Equal("User disabled", Assert.Throws<DataAccessLoginException>(() => client.Login("demo", "frontdesk", "Desk#1")).Message);
        }

        [Fact]
        public void AddFindAndUpdateAPatient()
        {
            var id = AddPatient();
            // ChartId is the patient id padded to nine digits: id 12 gives "000000012".
            Assert.Equal(id.ToString("000000000"), Convert.ToString(client.PatientPersonalInfo.GetByPatientId(id)["ChartId"]));

            client.Patients.Update(id, "Doe", "Janet", new DateTime(1980, 2, 16));
            client.PatientPersonalInfo.UpdateEmailAndSex(id, "janet@example.org", "F", false);
            // The state goes in lower case; it is read back upper-cased.
            client.PatientPresentAddress.Update(id, "1 Main St", "", "Springfield", "il", "62701", "", "");
            var note = client.PatientNotes.Insert(id, now, "First visit", 0, 0, "", 0);
            // Update rewrites the note in place, so one note remains.
            client.PatientNotes.Update(id, note, now, "First visit, paid", 0, 0);

            // The search text is the first name followed by only the start of the last name, and
            // it still finds exactly one row.
            var found = client.Patients.GetByFullName("Janet Do", new List<int>(), 0, 10).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(id, Convert.ToInt32(found["PatientId"]));
            Assert.Equal("janet@example.org", found["PatientEmail"]);
            Assert.Equal(new DateTime(1980, 2, 16), Convert.ToDateTime(client.Patients.GetById(id)["DOB"]));
            Assert.Equal("IL", client.PatientPresentAddress.GetByPatientId(id)["State"]);
            var notes = client.PatientNotes.GetByPatientForMessageListBox(id).Tables[0];
            Assert.Equal("First visit, paid", notes.Rows.Cast<DataRow>().Single()["Notes"]);
            // The note lists the user who was signed in when it was written.
            Assert.Equal("admin", notes.Rows[0]["Username"]);
        }

        [Fact]
        public void SocialHistoryQuestionsPageZeroIsTheFirstPage()
        {
            client.PatientsConfiguration.CreateSocialHistoryQuestion(new JaltaLio.DataAccess.PatientsConfiguration.CreateSocialHistoryQuestionInputDto { Question = "Smoking Status" });
            // Page 0 returns the first records, not an empty or shifted page.
            var page = client.PatientsConfiguration.GetSocialHistoryQuestions(new JaltaLio.DataAccess.PatientsConfiguration.GetSocialHistoryQuestionsInputDto { Page = 0, PageSize = 10 });
            Assert.Equal("Smoking Status", page.Records.Single().Question);
        }

        [Fact]
        public void BookListAndCancelAnAppointment()
        {
            var id = AddPatient();
            // Insert returns the new appointment's id, which the listing must match.
            var appt = client.PatientAppointments.Insert(id, "", now, 30, "Dr Smith", "Consult", true, "test", "", "", 0);

            var listed = client.PatientAppointments.GetByPatientId(id).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(appt, Convert.ToInt32(listed["apptid"]));
            Assert.Equal(now, Convert.ToDateTime(listed["apptdate"]));

            // Cancelling records the cancelling user as the signed-in admin (user 1) and leaves
            // NoShow false.
            client.PatientAppointments.Cancel(appt, false, 0, false);
            var cancelled = client.PatientAppointments.GetById(appt);
            Assert.True(Convert.ToBoolean(cancelled["Cancelled"]));
            Assert.False(Convert.ToBoolean(cancelled["NoShow"]));
            Assert.Equal(1, Convert.ToInt32(cancelled["CancelUserId"]));
        }

        [Fact]
        public void SetUpLookupsSettingsUsersRolesAndRights()
        {
            var type = client.AllergyTypes.Insert("Food", "F", false);
            Assert.Contains(client.AllergyTypes.Get().Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["AllergyTypeId"]) == type && (string)r["Description"] == "Food");
            // The provider id is stored as given; nothing here requires a provider with id 7 to
            // exist.
            client.GlobalSettings.UpdateDefaultProviderId(7);
            Assert.Equal(7, Convert.ToInt32(client.GlobalSettings.GetById()["DefaultProviderId"]));

            var user = client.Users.Insert("nurse", "", "nurse@example.org");
            Assert.Equal("nurse", client.Users.GetById(user)["Username"]);
            var role = client.Roles.Insert("Nurses", "Clinical staff");
            Assert.Contains(client.Roles.Get().Tables[0].Rows.Cast<DataRow>(), r => (string)r["RoleName"] == "Nurses");
            client.UserRoles.Insert(user, role);
            Assert.Equal("Nurses", client.UserRoles.GetRolesByUserId(user).Rows.Cast<DataRow>().Single()["RoleName"]);

            // A right given to the role reaches its users; a user's own right set to 0 is not granted.
            client.AccessRights.Insert(1, role, "Chart - Allergies", 1);
            // This user's own Billing right is inserted with value 0, so it must not be granted.
            client.AccessRights.Insert(0, user, "Billing", 0);
            Assert.Equal(new[] { "Chart - Allergies" }, client.AccessRights.GetByUserId(user));
            // Billing goes directly to admin, who is the user HasRightNames checks.
            client.AccessRights.Insert(0, 1, "Billing", 1);
            // True although admin was given only Billing of the two names.
            Assert.True(client.AccessRights.HasRightNames(new[] { "Billing", "Reports" }));
            // Admin is not in Nurses, so that role's right does not reach admin.
            Assert.False(client.AccessRights.HasRightNames(new[] { "Chart - Allergies" }));
        }
    }
}

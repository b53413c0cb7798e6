/*
 * Runs the practice operations end to end against local services: backups, restores and version
 * upgrades driven by `UpgradeActions.Perform`, staff accounts kept by the sign-in services, HL7
 * and integration events sent to partner practices, client log lines and release packages fetched
 * from S3. Each test starts from the `demo` practice that the constructor selects. The services
 * write their state as JSON files under the test folder, and the assertions read those files back.
 * `Scripts` clears and reseeds the shared bucket's database scripts and queues an upgrade, and
 * `Partner` logs a second client into another practice to read what was sent to it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.TeamManagement;
using JaltaLio.Storage;
using JaltaLio.Tests.DatabaseMoreJobs;
using JaltaLio.Tests.Storage;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JaltaLio.Tests.Operations
{
    /// <summary>
    /// Operations: backups, restores and upgrades of a practice on the local S3 server, staff accounts, HL7 and integrations
    /// events for the partners, client log lines and release packages.
    /// </summary>
    [Collection("service databases")]
    public class OperationsJobTests : PracticeJobTest, IClassFixture<S3Server>
    {
        /// <summary>
        /// The `t029o` prefix is shared by the S3 keys, the storage base path and the extra
        /// database that `Dispose` drops, so these tests stay apart from other classes using the
        /// same servers.
        /// </summary>
        public OperationsJobTests() : base("t029o", "membership", "hl7", "practices", "ramp")
        {
            // Each service keeps its state in a subfolder of the test folder. The tests later read
            // `cognito/users.json`, `auth/users.json` and the stack files under `cloudformation`
            // straight from there.
            SetAppSettings("CognitoFolder=" + Path.Combine(folder, "cognito"), "AuthenticationServiceFolder=" + Path.Combine(folder, "auth"), "CloudFormationFolder=" + Path.Combine(folder, "cloudformation"),
                "IntegrationsServiceFolder=" + Path.Combine(folder, "integrations"));
            // The bucket comes from the `S3Server` class fixture, so every test in the class
            // writes to the same bucket under keys beginning with `t029o/`.
            client.StorageClient = new AmazonStorageClient { BucketName = S3Server.Bucket, PrefixKeyBase = "t029o/{practice}/" };
            // Every test starts logged into `demo`. Tests that change the practice's version call
            // `ChangeTo("demo")` again to reload `LoggedPracticeVersion`.
            client.ChangeTo("demo");
        }

        /// <summary>
        /// Only the restore test creates the second practice's database, so `IF EXISTS` lets the
        /// other tests dispose without failing. The drop comes before base disposal.
        /// </summary>
        public override void Dispose()
        {
            Database.Run("DROP DATABASE IF EXISTS t029o_demo2;");
            base.Dispose();
        }

        /// <summary>
        /// The restore target must already exist as a practices row, because
        /// `InsertRestoreFromStorage` names it by membership user name. Here the name serves as
        /// both the practice name and the membership name, with a zero UTC offset and cluster 1.
        /// </summary>
        static void AddPractice(DataAccessClient client, String name) =>
            client.Execute("INSERT INTO {PracticesPrefix}Practices (Name, MembershipUserName, TimeZone, DBClusterId) VALUES (?name, ?name, '+00:00', 1)", new Dictionary<String, Object> { { "?name", name } });

        [Fact]
        public void BackupIsRestoredIntoASecondPractice()
        {
            var patientId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            // Queues the backup and returns its action id. `Perform` then runs it to completion on
            // the calling thread.
            var backup = client.UpgradeActions.InsertBackupToStorage("demo", "b1", "admin");
            client.UpgradeActions.Perform(backup, CancellationToken.None, client.LoggedPracticeVersion, client);
            Assert.True(Convert.ToBoolean(client.UpgradeActions.GetById(backup)["Completed"]));
            // The backup is written as a zipped SQL dump under the backup's name, `b1`.
            Assert.True(client.StorageClient.Exists(new ExistsRequest { Path = ">backups/b1/database.sql.zip" }).Exists);

            AddPractice(client, "demo2");
            // Restores `b1` into `demo2` with `true` and target 1. `Perform` is given `client`
            // itself and leaves it logged into `demo2`. That is why the patient id taken in `demo`
            // is then looked up in the restored copy.
            var restore = client.UpgradeActions.InsertRestoreFromStorage("demo2", "b1", true, "admin", 1);
            client.UpgradeActions.Perform(restore, CancellationToken.None, client.LoggedPracticeVersion, client);
            Assert.True(Convert.ToBoolean(client.UpgradeActions.GetById(restore)["Completed"]));
            Assert.Equal("demo2", client.LoggedPracticeMembershipUserName);
            var patient = client.Patients.GetById(patientId);
            Assert.Equal("Doe", patient["LastName"]);
            // The restored database belongs to its new practice.
            Assert.Equal("demo2", client.JaltaLioCloud.GetMembershipUserNameById(1));
        }

        [Fact]
        public void ActionIsNotQueuedWhileAnotherIsOpen()
        {
            // A practice can have only one open action. The first insert returns a positive id,
            // and any later insert for the same practice returns 0, whether it is a backup or a
            // restore. One pending row remains.
            Assert.True(client.UpgradeActions.InsertBackupToStorage("demo", "b2", "admin") > 0);
            Assert.Equal(0, client.UpgradeActions.InsertBackupToStorage("demo", "b3", "admin"));
            Assert.Equal(0, client.UpgradeActions.InsertRestoreFromStorage("demo", "b2", true, "admin", 1));
            Assert.Single(client.UpgradeActions.GetPendingByMembershipUserName("demo").Rows);
        }

        /// <summary>The database scripts on the storage are only those given, and the version they lead to is published.</summary>
        String Scripts(String version, params String[] scripts)
        {
            // The bucket is shared by every test in the class, and an upgrade runs whatever
            // scripts storage holds. Old keys under `database_scripts/` are deleted first so that
            // earlier tests' scripts are not run again.
            using (var s3 = new AmazonS3Client())
                foreach (var old in s3.ListObjectsV2(new ListObjectsV2Request { BucketName = S3Server.Bucket, Prefix = "database_scripts/" }).S3Objects)
                    s3.DeleteObject(S3Server.Bucket, old.Key);
            // Script names come from the 1-based index, padded to four digits: the first script is
            // `DIS0001.sql` and the second is `DIS0002.sql`.
            for (int i = 0; i < scripts.Length; i++)
                client.StorageClient.Upload(new UploadRequest { StorageFolder = StorageFolder.Database, Path = client.StorageClient.GetDatabaseScriptsPath() + "DIS" + (i + 1).ToString("0000") + ".sql", Bytes = Encoding.UTF8.GetBytes(scripts[i]) });
            var versionId = client.Execute("INSERT INTO {PracticesPrefix}Versions (Name, SortableName) VALUES (?name, ?sortable)",
                new Dictionary<String, Object> { { "?name", version }, { "?sortable", String.Join(".", version.Split('.').Select(p => Int32.Parse(p).ToString("0000"))) } });
            var releaseId = client.Execute("INSERT INTO {PracticesPrefix}Releases (VersionId) VALUES (?version)", new Dictionary<String, Object> { { "?version", versionId } });
            // The version is published as a release for program 1. The upgrade to that version is
            // then queued for `demo` only.
            client.Execute("INSERT INTO {PracticesPrefix}ReleasesVersions (ReleaseId, ProgramId, VersionId) VALUES (?release, 1, ?version)", new Dictionary<String, Object> { { "?release", releaseId }, { "?version", versionId } });
            client.UpgradeActions.InsertUpgradeToVersion(new[] { "demo" }, version, "admin");
            // Takes the first pending row. This is the action just queued, since the practice can
            // hold only one open action at a time.
            return Convert.ToString(client.UpgradeActions.GetPendingByMembershipUserName("demo").Rows[0]["Id"]);
        }

        [Fact]
        public void UpgradeRunsTheScriptsAndRemovesTheOldVersionsStack()
        {
            var stacks = Path.Combine(folder, "cloudformation");
            Directory.CreateDirectory(stacks);
            File.WriteAllText(Path.Combine(stacks, "jaltaLio-dev-1-0-0-0.json"), "{\"StackStatus\": \"CREATE_COMPLETE\"}");
            var id = Int32.Parse(Scripts("1.1.0.0", "ALTER TABLE Patients ADD COLUMN UpgradeNote VARCHAR(50) NULL; UPDATE Versions SET JaltaLio = '1.1.0.0';"));
            // With this flag set, the old version's stack is deleted once the upgrade succeeds.
            // The test sees this as `DELETE_COMPLETE` in the same file.
            client.RemoveVersionAfterUpgrade = true;

            client.UpgradeActions.Perform(id, CancellationToken.None, client.LoggedPracticeVersion, client);

            Assert.True(Convert.ToBoolean(client.UpgradeActions.GetById(id)["Completed"]));
            Assert.Equal("1.1.0.0", client.Versions.GetJaltaLio());
            // Only one script was uploaded, so the last executed script is `DIS0001.sql`.
            Assert.Equal("DIS0001.sql", client.DBScripts.GetLastExecutedScript());
            client.ChangeTo("demo");
            Assert.Equal("1.1.0.0", client.LoggedPracticeVersion);
            Assert.Equal("DELETE_COMPLETE", (String)JObject.Parse(File.ReadAllText(Path.Combine(stacks, "jaltaLio-dev-1-0-0-0.json")))["StackStatus"]);
            // The version now in use is not valid to upgrade to again.
            Assert.False(client.PracticesVersions.IsValidVersionToUpgrade(client.LoggedPracticeId, "1.1.0.0"));
        }

        [Fact]
        public void UpgradeRunsALastStatementWithAnApostropheInItsComment()
        {
            // The last statement ends in a block comment that contains an apostrophe. The upgrade
            // must still run it and complete.
            var id = Int32.Parse(Scripts("1.1.0.0", "ALTER TABLE Patients ADD COLUMN UpgradeNote VARCHAR(50) NULL; UPDATE Versions SET JaltaLio = '1.1.0.0' /* the new version's number */;"));

            client.UpgradeActions.Perform(id, CancellationToken.None, client.LoggedPracticeVersion, client);

            Assert.True(Convert.ToBoolean(client.UpgradeActions.GetById(id)["Completed"]));
            Assert.Equal("1.1.0.0", client.Versions.GetJaltaLio());
        }

        [Fact]
        public void FailingUpgradeScriptIsRolledBack()
        {
            var id = Int32.Parse(Scripts("1.2.0.0", "UPDATE Versions SET JaltaLio = '1.2.0.0'; UPDATE NoSuchTable SET x = 1;"));

            var error = Assert.Throws<Exception>(() => client.UpgradeActions.Perform(id, CancellationToken.None, client.LoggedPracticeVersion, client));

            Assert.StartsWith("Rollback completed, error: ", error.Message);
            // The action is marked `Error` rather than completed, and after `ChangeTo` the
            // practice still reports its old version.
            Assert.True(Convert.ToBoolean(client.UpgradeActions.GetById(id)["Error"]));
            Assert.Equal("1.0.0.0", client.Versions.GetJaltaLio());
            client.ChangeTo("demo");
            Assert.Equal("1.0.0.0", client.LoggedPracticeVersion);
        }

        [Fact]
        public void StaffAccountIsKeptByTheSignInServices()
        {
            var id = client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = "kim", Email = "kim@demo.test", FirstName = "Kim", LastName = "Lee" }).UserId;
            var user = client.TeamManagement.GetUser(new GetUserInputDto { UserId = id });
            // `EditUser` sets every field it is given, so the address fields are copied from
            // `GetUser`. Only the title and cell phone change.
            client.TeamManagement.EditUser(new EditUserInputDto { UserId = id, FirstName = "Kim", LastName = "Lee", Email = "kim@demo.test", CellPhone = "5555550100", Title = "Nurse",
                Address = user.Address, City = user.City, State = user.State, Zip = user.Zip, Zip4 = user.Zip4, WorkPhone = user.WorkPhone, Fax = user.Fax });
            client.TeamManagement.InactivateUser(new InactivateUserInputDto { UserId = id });
            Assert.False(client.TeamManagement.GetUser(new GetUserInputDto { UserId = id }).Active);
            client.TeamManagement.ActivateUser(new ActivateUserInputDto { UserId = id });

            user = client.TeamManagement.GetUser(new GetUserInputDto { UserId = id });
            Assert.True(user.Active);
            Assert.Equal("Nurse", user.Title);
            Assert.Equal("5555550100", user.CellPhone);
            // The authentication service keeps the user in its folder, so a client of another run finds it.
            var kept = new AuthenticationServiceInterface().GetLastLoginUser("demo:" + id);
            Assert.Equal("kim", kept.LoginName);
            Assert.False(kept.Disabled);
            Assert.Equal(1, new AuthenticationServiceInterface().GetPracticeIdByByMembershipUserName("demo"));
            Assert.Contains("\"demo:" + id + "\"", File.ReadAllText(Path.Combine(folder, "auth", "users.json")));

            // Creating a user is refused when the user name or the e-mail is already taken, and
            // also when the user name contains a space.
            Assert.Equal("User Name kim is used by other user", Assert.Throws<BadRequestException>(() => client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = "kim", Email = "k2@demo.test", FirstName = "K", LastName = "L" })).Message);
            Assert.Equal("User Email kim@demo.test is used by other user", Assert.Throws<BadRequestException>(() => client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = "kim2", Email = "kim@demo.test", FirstName = "K", LastName = "L" })).Message);
            Assert.Throws<BadRequestException>(() => client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = "kim lee", Email = "k3@demo.test", FirstName = "K", LastName = "L" }));
        }

        [Fact]
        public void InactivatedUsersCognitoAccountIsDisabled()
        {
            var id = client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = "lee", Email = "lee@demo.test", FirstName = "Lee", LastName = "Kim" }).UserId;
            // The sign-in account is created directly and the user is flagged as having one. Only
            // then does inactivation have an account to disable, which shows up as `Enabled` false
            // under the `demo:lee` key.
            new CognitoInterface().CreateUser("demo", "lee", "L#1", new List<String> { "jaltalio" }, true);
            client.Users.UpdateHasCognito(id, true);

            client.TeamManagement.InactivateUser(new InactivateUserInputDto { UserId = id });

            Assert.False((Boolean)JObject.Parse(File.ReadAllText(Path.Combine(folder, "cognito", "users.json")))["demo:lee"]["Enabled"]);
        }

        DataAccessClient Partner(String name)
        {
            // A second client on the same practices connections and storage. It logs in with
            // claims for the named partner practice, with every id set to 0.
            var partner = new DataAccessClient { ConnectionString = client.GetConnectionStringForPractices(), ConnectionStringReadOnly = client.GetConnectionStringReadOnlyForPractices(), ConnectionStringMain = client.ConnectionStringMain, ConnectionStringReadOnlyMain = client.ConnectionStringReadOnlyMain, StorageClient = client.StorageClient };
            // Each claim is written as `Type=Value` and split on `=`, so no value may contain `=`.
            partner.Login(new ClaimsPrincipal(new ClaimsIdentity(new[] { "LoginId=0", "UserName=" + name, "PracticeId=0", "PracticeName=" + name, "PracticeMembershipUserName=" + name,
                "PracticeVersion=1.0.0.0", "PracticeTimeZone=+00:00", "UserId=0", "UserTimeZone=+00:00" }.Select(c => new Claim(c.Split('=')[0], c.Split('=')[1])))), "");
            return partner;
        }

        [Fact]
        public void NewPatientAndAppointmentReachThePartners()
        {
            using (var integrations = new PartnerServices.IntegrationsService(ConfigurationManager.AppSettings["JaltaLioIntegrationsApiUrl"]))
            {
                // Sets up the integrations role and turns on four partners at facility `DEMO`,
                // each with its own third-party facility id.
                client.Practices.insertRole(true, "Integrations");
                var config = client.HL7.GetConfig();
                config.TouchMDEnabled = config.PelraToEnabled = config.DravaRenEnabled = config.CompassEnabled = true;
                config.TouchMDFacilityId = config.PelraToFacilityId = config.DravaRenFacilityId = config.CompassFacilityId = "DEMO";
                config.TouchMDThirdPartyFacilityId = "T1";
                config.PelraToThirdPartyFacilityId = "P1";
                config.DravaRenThirdPartyFacilityId = "D1";
                config.CompassThirdPartyFacilityId = "C1";
                client.HL7.UpdateConfig(config);

                var patientId = client.Patients.Add(new JaltaLio.DataAccess.Patients.Add.AddRequest { LastName = "Doe", FirstName = "Jane", DOB = new DateTime(1980, 2, 15), UserId = 1, Email = "", Gender = "", Cell = "" }).PatientId;
                var appointmentId = client.PatientAppointments.Insert(patientId, "", new DateTime(2026, 3, 2, 10, 30, 0), 30, "", "Consult", true, "test", "", "", 0);
                // The export sends the partner configured for it an `ADT^A08` for existing
                // patients. `Triggers.Run` then delivers the queued events.
                client.Practices.ExportAllPatientsCompass("demo");
                client.Triggers.Run();

                String[] Events(String partner)
                {
                    using (var partnerClient = Partner(partner))
                        return partnerClient.HL7.GetMessages(0).Rows.Cast<DataRow>().Select(r => r["Text"].ToString().Split('\r', '\n')[0].Split('|')[8]).ToArray();
                }
                Assert.Equal(new[] { "ADT^A04", "ADT^A14" }, Events("touchmd"));
                Assert.Equal(new[] { "ADT^A04" }, Events("pelrato"));
                Assert.Equal(new[] { "ADT^A04", "ADT^A14" }, Events("dravaren"));
                Assert.Equal(new[] { "ADT^A08" }, Events("compass"));
                // Each sync-out is formatted as type, event and id. The appointment id is used
                // when present, otherwise the patient id, giving for example `Patient Created 12`.
                Assert.Equal(new[] { "Patient Created " + patientId, "Appointment Created " + appointmentId }, integrations.SyncOuts("demo").Select(s => s["type"] + " " + s["event"] + " " + (s["appointmentId"].Type == JTokenType.Null ? s["patientId"] : s["appointmentId"])));
                // Triggers run once: a second run sends nothing more.
                client.Triggers.Run();
                // A second run sends nothing more, so the first partner still has two messages.
                Assert.Equal(2, Events("touchmd").Length);

                // A message server for outbound ADT that handles A04 and A08 at facility `DEMO`.
                var serverId = client.HL7MessageServers.Insert("Outbound ADT", 1, 0, 0, "", "DEMO", "", true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
                    "A04", "A08", "", "", "", 0, "", "", "", 1, 0, 0, false, false, 0, 0, "", false, 0);
                // `First` reports success and `Second` holds the message text. The text is stored
                // under the queue row's storage id and read back to check its event and PID
                // segment.
                var adt = client.HL7Messages.CreateADTMessage(serverId, "A04", patientId, false, false, false, new Dictionary<String, Object>());
                Assert.True(Convert.ToBoolean(adt["First"]));
                var queueId = client.HL7MessageServerQueueMessages.Insert(serverId, patientId, "Jane", "Doe", new DateTime(1980, 2, 15), DateTime.Now);
                client.Storage.Upload(client.HL7MessageServerQueueMessages.GetStorageIdById(queueId), Encoding.ASCII.GetBytes(Convert.ToString(adt["Second"])));
                var text = Encoding.ASCII.GetString(client.Storage.Download(client.HL7MessageServerQueueMessages.GetStorageIdById(queueId)));
                Assert.Contains("|ADT^A04|", text);
                Assert.Contains("PID|1||" + patientId + "||Doe^Jane", text);
                Assert.Equal(queueId, client.HL7MessageServerQueueMessages.GetIdByHL7MessageServerIdAndPatientId(serverId, patientId));
            }
        }

        [Fact]
        public void IntegrationPatientWithAnotherBirthDateIsAddedBesideTheNamesake()
        {
            // A namesake already exists. The integration patient has the same name but a different
            // date of birth, so a new patient must be created and the namesake's date of birth
            // left unchanged.
            var namesakeId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);

            client.PNIntegrations.UpdatePatient("demo", "T1", new PatientIn { LastName = "Doe", FirstName = "Jane", DateOfBirth = new DateTime(1991, 6, 1), MiddleName = "", Sex = "F", Email = "", ExternalId = "E1" });

            Assert.Equal(new DateTime(1980, 2, 15), Convert.ToDateTime(client.Patients.GetByPatientId(namesakeId, false)["DOB"]));
            Assert.NotEqual(namesakeId, client.PNIntegrationsPatients.GetPatientId("T1", "E1"));
        }

        [Fact]
        public void EditedPatientReachesTouchMDAsAnUpdate()
        {
            var config = client.HL7.GetConfig();
            config.TouchMDEnabled = true;
            config.TouchMDFacilityId = "DEMO";
            config.TouchMDThirdPartyFacilityId = "T1";
            client.HL7.UpdateConfig(config);

            var patientId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            // Marks the patient as edited and delivers. `Single` checks that the partner received
            // exactly one message and that it is the update, `ADT^A08`.
            client.Triggers.PatientEdited(patientId, false);
            client.Triggers.Run();

            using (var touchMD = Partner("touchmd"))
                Assert.Equal("ADT^A08", touchMD.HL7.GetMessages(0).Rows.Cast<DataRow>().Single()["Text"].ToString().Split('\r', '\n')[0].Split('|')[8]);
        }

        [Fact]
        public void ClientLogLinesReachTheLogStandIn()
        {
            // A GUID makes the line unique, so a line from an earlier run cannot satisfy the
            // check.
            var text = "opened " + Guid.NewGuid().ToString("N");
            client.Log.SendMessages(new List<LogEvent> { new LogEvent { Timestamp = DateTime.Now, Message = text, LogLevelOrdinal = NLog.LogLevel.Info.Ordinal } });
            // The logs folder comes from `CloudWatchLogsFolder`, or from a fixed temp path if that
            // is unset. The log group is `JaltaLio` in `us-east-1`.
            var group = Path.Combine(Environment.GetEnvironmentVariable("CloudWatchLogsFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), "us-east-1", "JaltaLio");
            // Lines are written asynchronously, so this polls up to 60 times every 500 ms (30
            // seconds) for a `.log` file holding the line with its level and practice.
            for (int i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                if (Directory.Exists(group) && Directory.GetFiles(group, "*.log").Any(f => File.ReadAllText(f).Contains("|INFO|demo|" + text))) return;
            }
            Assert.True(false, "the line did not reach the log stand-in");
        }

        [Fact]
        public void ReleasePackageIsFetchedThroughItsPresignedUrl()
        {
            // The deployment storage has no key prefix, so package keys sit at the bucket's root.
            client.DeploymentStorageClient = new AmazonStorageClient { BucketName = S3Server.Bucket, PrefixKeyBase = "" };
            client.DeploymentStorageClient.ChangeTo("");
            // 6 MiB of bytes following `i % 251`. The upload is split into a 5 MiB first part,
            // S3's minimum size for any part but the last, and a 1 MiB last part.
            var bytes = Enumerable.Range(0, 6 * 1024 * 1024).Select(i => (byte)(i % 251)).ToArray();
            var uploadId = client.DeploymentStorage.UploadPartInitiate("t029o/JaltaLio.zip");
            var first = client.DeploymentStorage.UploadPart("t029o/JaltaLio.zip", uploadId, 1, bytes.Take(5 * 1024 * 1024).ToArray(), false);
            var second = client.DeploymentStorage.UploadPart("t029o/JaltaLio.zip", uploadId, 2, bytes.Skip(5 * 1024 * 1024).ToArray(), true);
            client.DeploymentStorage.UploadPartComplete("t029o/JaltaLio.zip", uploadId, new[] { first, second });
            // The storage row's path begins with `>`, and the presigned URL maps it to
            // `backups/t029o/JaltaLio.zip` in the bucket.
            var storageId = client.Execute("INSERT INTO {PracticesPrefix}Storage (Path, Extension) VALUES ('>backups/t029o/JaltaLio.zip', 'zip')");
            client.Execute("INSERT INTO {PracticesPrefix}PublishedVersions (ProgramId, VersionId, StorageId) VALUES (1, 1, ?storage)", new Dictionary<String, Object> { { "?storage", storageId } });

            Assert.Equal(storageId, client.Practices.GetStorageIdByProgram("JaltaLio"));
            var url = client.DeploymentStorage.GetPresignedUrl(storageId);
            Assert.Contains("/" + S3Server.Bucket + "/backups/t029o/JaltaLio.zip?", url);
            // Keeps the path and query of the presigned URL, from the first `/` after the host,
            // and sends them to the local S3 endpoint. The download must match the uploaded bytes
            // exactly.
            using (var web = new System.Net.WebClient())
                Assert.Equal(bytes, web.DownloadData(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3").TrimEnd('/') + url.Substring(url.IndexOf('/', "https://".Length))));
        }
    }
}

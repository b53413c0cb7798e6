/*
 * Holds the practice-operation jobs and three helpers they share. PerformAction runs a queued
 * backup, restore or upgrade action and prints its steps, AddPractice enters a practice in both
 * practice lists, and PrintStaff prints a staff account. The jobs back up and optionally restore a
 * practice, publish a version and upgrade to it, manage staff accounts, send HL7 and integration
 * events, send log lines, and publish a release package. Jobs that need a storage server get it
 * from PracticeStorage or StartS3 and stop it in a finally block. Exit codes are 0 for success, 1
 * for bad arguments or a failed step, and 2 for an action not queued or a request refused.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.TeamManagement;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>Runs a queued practice action (backup, restore, upgrade) as the upgrade service does, and prints its steps.</summary>
        static Boolean PerformAction(DataAccessClient client, Int32 id)
        {
            // ok records only whether Perform threw. The steps and the outcome are printed either
            // way.
            var ok = true;
            try
            {
                // Every exception from Perform is caught here, so the detail lookup below still
                // runs after a failed action.
                client.UpgradeActions.Perform(id, CancellationToken.None, client.LoggedPracticeVersion, client);
            }
            catch (Exception e)
            {
                Console.WriteLine("  failed: " + e.Message);
                ok = false;
            }
            // The detail's first table holds the action description and its second the step rows.
            var detail = client.UpgradeActions.GetDetailById(id);
            // The step rows are printed in reverse of the order they are returned. Empty messages
            // and those containing " starting" are skipped, and only the first line of each
            // message is shown; for example, "Backup done\nmore text" prints as "Backup done".
            foreach (DataRow row in detail.Tables[1].Rows.Cast<DataRow>().Reverse().Where(r => r["StatusMessage"].ToString() != "" && !r["StatusMessage"].ToString().Contains(" starting")))
                Console.WriteLine("  " + row["StatusProgress"] + "% " + row["StatusMessage"].ToString().Split('\n')[0].Trim());
            var action = client.UpgradeActions.GetById(id);
            var description = Convert.ToString(detail.Tables[0].Rows[0]["ActionDescription"]);
            // A non-empty description wins. Otherwise the Completed flag chooses between
            // "completed" and the stored error message.
            Console.WriteLine("action " + id + ": " + (description != "" ? description : Convert.ToBoolean(action["Completed"]) ? "completed" : "failed: " + action["ErrorMessage"]));
            // A failed action is closed, so that it does not stay open before the practice's next action.
            if (!ok) client.UpgradeActions.CancelById(id, client.LoggedUserName);
            // Callers use a false result to return 1.
            return ok;
        }

        /// <summary>
        /// A practice as the practices application adds it: its row in the practices database (on the first cluster, in
        /// the time zone of the practice signed in to) and in the application's own list (database practices).
        /// </summary>
        static void AddPractice(DataAccessClient client, String name)
        {
            // The new practice takes the time zone of the practice signed in to. The name serves
            // as both Name and MembershipUserName, and the parameters are shared by both
            // statements.
            var parameters = new Dictionary<String, Object> { { "?name", name }, { "?timeZone", client.Practices.GetTimeZoneByMembershipUserName(client.LoggedPracticeMembershipUserName) } };
            // The practices database row is inserted only when no id is found by membership name,
            // and always on cluster 1.
            if (client.Practices.GetIdByMembershipUserName(name) <= 0)
                client.Execute("INSERT INTO {PracticesPrefix}Practices (Name, MembershipUserName, TimeZone, DBClusterId) VALUES (?name, ?name, ?timeZone, 1)", parameters);
            // NOT EXISTS guards the second insert, so calling AddPractice again for the same name
            // adds no duplicate to either list.
            client.Execute("INSERT INTO practices.Practices (Name, MembershipUserName, TimeZone) SELECT ?name, ?name, ?timeZone FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM practices.Practices WHERE MembershipUserName = ?name)", parameters);
        }

        /// <summary>
        /// Prints one line for the account as team management returns it.
        /// </summary>
        static void PrintStaff(DataAccessClient client, Int32 userId)
        {
            var user = client.TeamManagement.GetUser(new GetUserInputDto { UserId = userId });
            Console.WriteLine("user " + user.UserId + " " + user.UserName + ": " + user.FirstName + " " + user.LastName + ", " + user.Title + ", " + user.Email + ", cell " + user.CellPhone + ", " + (user.Active ? "active" : "inactive"));
        }

        // JaltaLio.DataAccess.Database: operations on the practices: backups, restores and upgrades queued and performed.
        static void RegisterOperations()
        {
            // Arguments are the storage kind, the backup NAME, and optionally a target PRACTICE
            // and the TABLE to compare.
            Job("db-backup", "local|s3 NAME [PRACTICE TABLE]   (back the practice up to the storage's backups under NAME; with PRACTICE, restore that backup into PRACTICE's database and compare TABLE's rows)", args =>
            {
                if (args.Length < 2) return 1;
                // PracticeStorage also hands back a server process through the out parameter,
                // which the finally block stops.
                var storage = PracticeStorage(args[0], out Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var practice = client.LoggedPracticeMembershipUserName;
                        // The storage's backups and TABLE are read before anything is queued or added, so that a storage
                        // without backups (local storage answers NotImplementedException) or a wrong TABLE leaves nothing behind.
                        storage.GetBackupsPath();
                        // TABLE is read only when both PRACTICE and TABLE are given. With three
                        // arguments the job ends after the backup at the check below.
                        var source = args.Length < 4 ? null : client.GetDataTable("SELECT * FROM " + args[3]);
                        // An id of 0 means no action was queued.
                        var id = client.UpgradeActions.InsertBackupToStorage(practice, args[1], client.LoggedUserName);
                        if (id == 0)
                        {
                            Console.WriteLine("not queued: practice " + practice + " has an open action");
                            return 2;
                        }
                        Console.WriteLine("queued backup of " + practice + " as action " + id);
                        if (!PerformAction(client, id)) return 1;
                        // Without TABLE, a successful backup ends the job here.
                        if (args.Length < 4) return 0;

                        // The practice restored into: its row in the practices database, on the first cluster.
                        var target = args[2];
                        AddPractice(client, target);
                        // The restore takes the backup just made under NAME.
                        id = client.UpgradeActions.InsertRestoreFromStorage(target, args[1], true, client.LoggedUserName, 1);
                        if (id == 0)
                        {
                            Console.WriteLine("not queued: practice " + target + " has an open action");
                            return 2;
                        }
                        Console.WriteLine("queued restore of " + args[1] + " into " + target + " as action " + id);
                        if (!PerformAction(client, id)) return 1;
                        // The client switches to the target practice, so the next read comes from
                        // the restored database.
                        client.ChangeTo(target, client.LoggedUserName);
                        var restored = client.GetDataTable("SELECT * FROM " + args[3]);
                        // The tables count as the same only when their row counts match and each
                        // row pair holds equal values in the same order. Zip pairs rows by
                        // position, so the same rows in another order count as different.
                        var same = source.Rows.Count == restored.Rows.Count && source.Rows.Cast<DataRow>().Zip(restored.Rows.Cast<DataRow>(), (a, b) => a.ItemArray.SequenceEqual(b.ItemArray)).All(x => x);
                        Console.WriteLine(args[3] + ": " + source.Rows.Count + " rows in " + practice + ", " + restored.Rows.Count + " in " + target + ", the same: " + same);
                        return same ? 0 : 1;
                    }
                }
                finally
                {
                    // The server is stopped on every path, including returns and exceptions.
                    StopServer(server);
                }
            });

            // Arguments are the storage kind, the VERSION to publish and one or more SQL script
            // files.
            Job("db-upgrade", "local|s3 VERSION SCRIPT.sql...   (publish VERSION, put the database scripts where the upgrade looks for them, and upgrade the practice; the old version's stack is removed)", args =>
            {
                // At least one script must follow VERSION.
                if (args.Length < 3) return 1;
                var storage = PracticeStorage(args[0], out Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var practice = client.LoggedPracticeMembershipUserName;
                        // The version before the upgrade names the old stack file and appears in
                        // the messages.
                        var old = client.PracticesVersions.GetJaltaLioVersionByPracticeId(client.LoggedPracticeId);
                        // Where the upgrade looks for scripts, read before anything is written (local storage has no such place).
                        var scripts = client.StorageClient.GetDatabaseScriptsPath();
                        // The version as the release tool publishes it: its sortable name and its release of the program.
                        if (client.Practices_Versions.GetIdByName(args[1]) <= 0)
                        {
                            // The sortable name pads each dotted part to four digits; for example,
                            // "3.12.1" becomes "0003.0012.0001". A non-numeric part throws.
                            var sortable = String.Join(".", args[1].Split('.').Select(p => Int32.Parse(p).ToString("0000")));
                            // The value Execute returns is used as the new version's id, and the
                            // release insert's value as the release id.
                            var version = client.Execute("INSERT INTO {PracticesPrefix}Versions (Name, SortableName) VALUES (?name, ?sortable)", new Dictionary<String, Object> { { "?name", args[1] }, { "?sortable", sortable } });
                            var release = client.Execute("INSERT INTO {PracticesPrefix}Releases (VersionId) VALUES (?version)", new Dictionary<String, Object> { { "?version", version } });
                            // The release is linked to the new version for the programs named
                            // 'JaltaLio'.
                            client.Execute("INSERT INTO {PracticesPrefix}ReleasesVersions (ReleaseId, ProgramId, VersionId) SELECT ?release, Id, ?version FROM {PracticesPrefix}Programs WHERE Name = 'JaltaLio'",
                                new Dictionary<String, Object> { { "?release", release }, { "?version", version } });
                        }
                        // Each script is uploaded as the scripts path followed directly by the
                        // file name; no separator is added between them.
                        foreach (var script in args.Skip(2))
                        {
                            client.StorageClient.Upload(new JaltaLio.Storage.UploadRequest { StorageFolder = JaltaLio.Storage.StorageFolder.Database, Path = scripts + System.IO.Path.GetFileName(script), Bytes = System.IO.File.ReadAllBytes(script) });
                            Console.WriteLine("script " + System.IO.Path.GetFileName(script) + " put to " + scripts);
                        }
                        // The version's stack as it was deployed, in the CloudFormation stand-in's folder.
                        var stacks = ConfigurationManager.AppSettings["CloudFormationFolder"] ?? Environment.GetEnvironmentVariable("CloudFormationFolder") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jaltalio-stubs", "cloudformation");
                        // The stack name is built from the old version with dots turned into
                        // dashes; for example, 3.12.1 gives jaltaLio-dev-3-12-1.json.
                        var stack = System.IO.Path.Combine(stacks, "jaltaLio-dev-" + old.Replace(".", "-") + ".json");
                        System.IO.Directory.CreateDirectory(stacks);
                        // The file is written only if it is missing, with a CREATE_COMPLETE
                        // status. An existing file is kept as it is.
                        if (!System.IO.File.Exists(stack)) System.IO.File.WriteAllText(stack, "{\"StackName\": \"jaltaLio-dev-" + old.Replace(".", "-") + "\", \"StackStatus\": \"CREATE_COMPLETE\"}");
                        // The flag is set on the client before the upgrade runs. The stack file's
                        // status is read back at the end to show what happened to it.
                        client.RemoveVersionAfterUpgrade = true;

                        // The insert gives no id, so the queued action is found among the
                        // practice's pending ones.
                        client.UpgradeActions.InsertUpgradeToVersion(new[] { practice }, args[1], client.LoggedUserName);
                        var pending = client.UpgradeActions.GetPendingByMembershipUserName(practice);
                        // Only the upgrade asked for is taken, not another action the practice has open.
                        var asked = pending.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["Version"]) == args[1] && !Convert.ToBoolean(r["Started"]));
                        // When no matching action is found, the message is chosen by whether any
                        // pending row exists at all.
                        if (asked == null)
                        {
                            Console.WriteLine("not queued: " + (pending.Rows.Count > 0 ? "practice " + practice + " has an open action" : practice + " is at " + old + ", not before " + args[1]));
                            return 2;
                        }
                        var id = Convert.ToInt32(asked["Id"]);
                        Console.WriteLine("queued upgrade of " + practice + " from " + old + " to " + args[1] + " as action " + id);
                        var ok = PerformAction(client, id);
                        // Both the practice's recorded version and the database's own version are
                        // read after the action.
                        Console.WriteLine(practice + " is at version " + client.PracticesVersions.GetJaltaLioVersionByPracticeId(client.LoggedPracticeId) + ", its database at " + client.Versions.GetJaltaLio());
                        // The stack file is parsed as JSON to print its StackStatus.
                        Console.WriteLine("stack " + System.IO.Path.GetFileNameWithoutExtension(stack) + ": " + Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(stack))["StackStatus"]);
                        return ok ? 0 : 1;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });
            // Commands are add, edit, inactivate, activate, get and password. Each one except add
            // takes the user id as its second argument.
            Job("db-staff", "add USERNAME EMAIL FIRST LAST | edit ID FIRST LAST EMAIL CELLPHONE TITLE | inactivate ID | activate ID | get ID | password ID PASSWORD PRACTICE   (the practice's staff accounts through team management, kept by the sign-in services; a password changed across the practice's group, PRACTICE joined to it)", args =>
            {
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    // PasswordHashes is set on the client before any team management call.
                    client.PasswordHashes = true;
                    try
                    {
                        // For add the id starts at 0 and becomes the created user's id. For the
                        // other commands a non-numeric id throws FormatException, which the
                        // BadRequestException catch does not handle.
                        var id = args[0] == "add" ? 0 : Int32.Parse(args[1]);
                        if (args[0] == "add" && args.Length >= 5)
                            id = client.TeamManagement.CreateUser(new CreateUserInputDto { UserName = args[1], Email = args[2], FirstName = args[3], LastName = args[4] }).UserId;
                        else if (args[0] == "edit" && args.Length >= 7)
                        {
                            // The current account is read first, so the fields not given on the
                            // command line are sent back unchanged.
                            var user = client.TeamManagement.GetUser(new GetUserInputDto { UserId = id });
                            client.TeamManagement.EditUser(new EditUserInputDto { UserId = id, FirstName = args[2], LastName = args[3], Email = args[4], CellPhone = args[5], Title = args[6],
                                Address = user.Address, City = user.City, State = user.State, Zip = user.Zip, Zip4 = user.Zip4, WorkPhone = user.WorkPhone, Fax = user.Fax, ProviderId = user.ProviderId });
                        }
                        else if (args[0] == "inactivate")
                            client.TeamManagement.InactivateUser(new InactivateUserInputDto { PracticeMembershipUserName = client.LoggedPracticeMembershipUserName, PracticeUser = client.LoggedUserName, UserId = id });
                        else if (args[0] == "activate")
                            client.TeamManagement.ActivateUser(new ActivateUserInputDto { PracticeMembershipUserName = client.LoggedPracticeMembershipUserName, PracticeUser = client.LoggedUserName, UserId = id });
                        else if (args[0] == "password" && args.Length >= 4)
                        {
                            // The user is looked up first (an unknown id is refused), before the group is changed.
                            var userName = client.TeamManagement.GetUser(new GetUserInputDto { UserId = id }).UserName;
                            // The group: the practice and PRACTICE, whose databases are on the one cluster.
                            IdentityDatabase();
                            // The signed-in practice is kept so the client can switch back to it
                            // after visiting the group's practices.
                            var practice = client.LoggedPracticeMembershipUserName;
                            AddPractice(client, args[3]);
                            // With no group yet, a group named "<practice> group" is found or
                            // inserted and assigned. Signing in to the practice again then
                            // refreshes LoggedGroupId before it is used below.
                            if (client.LoggedGroupId <= 0)
                            {
                                var group = client.PracticesGroups.GetByName(practice + " group");
                                client.Practices.UpdateGroupId(client.LoggedPracticeId, group == null ? client.PracticesGroups.Insert(practice + " group") : Convert.ToInt32(group["GroupId"]));
                                client.ChangeTo(practice, client.LoggedUserName);
                            }
                            // PRACTICE joins the signed-in practice's group.
                            client.Practices.UpdateGroupId(client.Practices.GetIdByMembershipUserName(args[3]), client.LoggedGroupId);
                            // The password is changed for the user across the group's practices,
                            // with one connection string under an empty key.
                            client.Users.UpdatePasswordInAllGroupPractices(id, args[2], new Dictionary<String, String> { { "", client.ConnectionStringBase } });
                            // Each practice of the group is signed in to with the new password. A
                            // login failure is printed for that practice, and the loop goes on.
                            foreach (DataRow row in client.Practices.GetByGroupId().Rows)
                            {
                                var name = Convert.ToString(row["MembershipUserName"]);
                                try
                                {
                                    client.ChangeTo(name, null);
                                    client.Login(name, userName, args[2]);
                                    Console.WriteLine("  " + name + ": " + userName + " signs in with the new password");
                                }
                                catch (DataAccessLoginException e) { Console.WriteLine("  " + name + ": " + e.Message); }
                            }
                            // The client returns to the original practice, so PrintStaff reads
                            // from it.
                            client.ChangeTo(practice, client.LoggedUserName);
                        }
                        else if (args[0] != "get") return 1;
                        // Every command that reaches this point ends by printing the account.
                        PrintStaff(client, id);
                    }
                    catch (BadRequestException e)
                    {
                        // Team management's BadRequestException is reported as a refusal with exit
                        // code 2.
                        Console.WriteLine("refused: " + e.Message);
                        return 2;
                    }
                }
                return 0;
            });
            // Arguments are the patient's last name, first name, date of birth, and the
            // appointment date and time.
            Job("db-hl7-send", "LAST FIRST YYYY-MM-DD \"YYYY-MM-DD HH:MM\"   (a new patient and appointment with the practice's partners on: the HL7 messages queued for TouchMD, PelraTo, DravaRen and Compass, the events sent to the integrations API, and an ADT message of a message server queued and read back)", args =>
            {
                if (args.Length < 4) return 1;
                // The integrations service uses the URL from the JaltaLioIntegrationsApiUrl app
                // setting, and both it and the client are disposed at the end.
                using (var integrations = new PartnerServices.IntegrationsService(ConfigurationManager.AppSettings["JaltaLioIntegrationsApiUrl"]))
                using (var client = OpenDatabase(storage: new JaltaLio.Storage.LocalStorageClient { InitialPath = System.IO.Path.GetFullPath("storage") }))
                {
                    var practice = client.LoggedPracticeMembershipUserName;
                    var dateOfBirth = ParseDate(args[2]);
                    var appointmentTime = ParseDate(args[3]);
                    // The practice's integrations role, as the suite's administration turns it on.
                    client.Practices.insertRole(true, "Integrations");
                    try
                    {
                        // Each partner connected with the practice's facility id at the partner and the partner's own.
                        var config = client.HL7.GetConfig();
                        // All four partners are switched on in one chained assignment.
                        config.TouchMDEnabled = config.PelraToEnabled = config.DravaRenEnabled = config.CompassEnabled = true;
                        // The practice's facility id at each partner is its upper-cased membership
                        // name.
                        config.TouchMDFacilityId = config.PelraToFacilityId = config.DravaRenFacilityId = config.CompassFacilityId = practice.ToUpperInvariant();
                        config.TouchMDThirdPartyFacilityId = "TOUCHMD1";
                        config.PelraToThirdPartyFacilityId = "PELRATO1";
                        config.DravaRenThirdPartyFacilityId = "DRAVAREN1";
                        config.CompassThirdPartyFacilityId = "COMPASS1";
                        client.HL7.UpdateConfig(config);
                        // The config is read back, so the printed flags are the stored ones.
                        config = client.HL7.GetConfig();
                        Console.WriteLine("partners on: TouchMD " + config.TouchMDEnabled + ", PelraTo " + config.PelraToEnabled + ", DravaRen " + config.DravaRenEnabled + ", Compass " + config.CompassEnabled);

                        // The number of sync-outs already present is counted, so only the ones
                        // this run produces are printed later.
                        var sent = integrations.SyncOuts(practice).Count;
                        var patientId = client.Patients.Add(new JaltaLio.DataAccess.Patients.Add.AddRequest { LastName = args[0], FirstName = args[1], DOB = dateOfBirth, UserId = client.LoggedUserId, Email = "", Gender = "", Cell = "" }).PatientId;
                        // The appointment is booked for the parsed time as a "Consult".
                        var appointmentId = client.PatientAppointments.Insert(patientId, "", appointmentTime, 30, "", "Consult", true, "JaltaLio.Example", "", "", 0);
                        client.Practices.ExportAllPatientsCompass(practice);
                        Console.WriteLine("patient " + patientId + ", appointment " + appointmentId + ", Compass export queued");
                        // Each partner reads the messages after the last one it had.
                        var partners = new[] { "touchmd", "pelrato", "dravaren", "compass" };
                        // For each partner, the highest message id it can read before the triggers
                        // run is recorded, or 0 when it has none.
                        var read = partners.ToDictionary(p => p, p => { using (var partnerClient = PartnerClient(client, p)) return partnerClient.HL7.GetMessages(0).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Id"])).DefaultIfEmpty(0).Max(); });
                        // Triggers run only after the marks are taken, so the messages they
                        // produce lie above each mark.
                        client.Triggers.Run();
                        // Only messages above a partner's mark are printed, each shortened to its
                        // first three lines joined with " | ".
                        foreach (var partner in partners)
                            using (var partnerClient = PartnerClient(client, partner))
                                foreach (DataRow row in partnerClient.HL7.GetMessages(read[partner]).Rows)
                                    Console.WriteLine("  " + partner + " message " + row["Id"] + ": " + String.Join(" | ", row["Text"].ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(3)));
                        // Skip(sent) leaves the sync-outs made by this run. The appointment is
                        // printed only when its JSON value is not null.
                        foreach (var syncOut in integrations.SyncOuts(practice).Skip(sent))
                            Console.WriteLine("  integrations: " + syncOut["type"] + " " + syncOut["event"] + ", patient " + syncOut["patientId"] + (syncOut["appointmentId"].Type == Newtonsoft.Json.Linq.JTokenType.Null ? "" : ", appointment " + syncOut["appointmentId"]));

                        // A message server of the practice: the patient's ADT message made for it, queued, and read back.
                        var serverId = client.HL7MessageServers.Insert("Outbound ADT", 1, 0, 0, "", practice.ToUpperInvariant(), "", true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
                            "A04", "A08", "", "", "", 0, "", "", "", client.LoggedUserId, 0, 0, false, false, 0, 0, "", false, 0);
                        // The result's First tells whether an A04 message was made, and Second
                        // holds its text.
                        var adt = client.HL7Messages.CreateADTMessage(serverId, "A04", patientId, false, false, false, new Dictionary<String, Object>());
                        if (!Convert.ToBoolean(adt["First"]))
                        {
                            Console.WriteLine("no ADT message for patient " + patientId + " on server " + serverId);
                            return 1;
                        }
                        // The queue entry records the server, the patient, the names, the date of
                        // birth and the current time.
                        var queueId = client.HL7MessageServerQueueMessages.Insert(serverId, patientId, args[1], args[0], dateOfBirth, DateTime.Now);
                        // The message text is stored as ASCII bytes under the queue entry's
                        // storage id and then downloaded from that same id.
                        client.Storage.Upload(client.HL7MessageServerQueueMessages.GetStorageIdById(queueId), System.Text.Encoding.ASCII.GetBytes(Convert.ToString(adt["Second"])));
                        var text = System.Text.Encoding.ASCII.GetString(client.Storage.Download(client.HL7MessageServerQueueMessages.GetStorageIdById(queueId)));
                        Console.WriteLine("message server " + serverId + ", queued message " + queueId + ":");
                        // The read-back text is split on CR and LF and printed one segment per
                        // line.
                        foreach (var segment in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) Console.WriteLine("  " + segment);
                        // The finally block below still runs after this return.
                        return 0;
                    }
                    finally
                    {
                        // The integrations API stand-in serves only while this job runs, so the role goes off with it, whatever happened.
                        client.Practices.insertRole(false, "Integrations");
                    }
                }
            });
            // Each argument is one log line.
            Job("db-log-send", "TEXT...   (log lines a client sends for the practice, written through NLog by 011's target to the CloudWatch Logs stand-in)", args =>
            {
                if (args.Length < 1) return 1;
                using (var client = OpenDatabase())
                {
                    // Only stream files written from one second before sending onward are
                    // considered.
                    var since = DateTime.Now.AddSeconds(-1);
                    // Each line's timestamp is offset by its index in milliseconds, so the lines
                    // keep their order at Info level.
                    client.Log.SendMessages(args.Select((text, i) => new LogEvent { Timestamp = DateTime.Now.AddMilliseconds(i), Message = text, LogLevelOrdinal = NLog.LogLevel.Info.Ordinal }).ToList());
                    Console.WriteLine(args.Length + " lines sent for " + client.LoggedPracticeMembershipUserName + "; the target sends them after five quiet seconds");
                    // The log group folder is <folder>/us-east-1/JaltaLio, where the folder comes
                    // from the CloudWatchLogsFolder variable or a folder under the temp path.
                    var group = System.IO.Path.Combine(Environment.GetEnvironmentVariable("CloudWatchLogsFolder") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), "us-east-1", "JaltaLio");
                    // Polls 40 times at 500 ms, about 20 seconds, to wait out the five quiet
                    // seconds before the target writes.
                    for (int i = 0; i < 40; i++)
                    {
                        Thread.Sleep(500);
                        // A stream counts when its file was written since the send and contains
                        // the practice name and the last line between pipes.
                        var stream = System.IO.Directory.Exists(group) ? new System.IO.DirectoryInfo(group).GetFiles("*.log").Where(f => f.LastWriteTime >= since && System.IO.File.ReadAllText(f.FullName).Contains("|" + client.LoggedPracticeMembershipUserName + "|" + args.Last())).FirstOrDefault() : null;
                        if (stream == null) continue;
                        // The stream name is the file name with its escaping undone.
                        Console.WriteLine("stream " + Uri.UnescapeDataString(System.IO.Path.GetFileNameWithoutExtension(stream.Name)) + ":");
                        // Only this practice's lines from the stream are printed.
                        foreach (var line in System.IO.File.ReadAllLines(stream.FullName).Where(l => l.Contains("|" + client.LoggedPracticeMembershipUserName + "|"))) Console.WriteLine("  " + line);
                        return 0;
                    }
                    // Reached after about 20 seconds without a matching stream.
                    Console.WriteLine("nothing reached the log stand-in");
                    return 1;
                }
            });

            // Arguments are PROGRAM, VERSION and the package FILE.
            Job("db-release", "PROGRAM VERSION FILE   (a release package of PROGRAM at VERSION put to the deployment storage on S3 in parts, published, and fetched back through its presigned URL)", args =>
            {
                if (args.Length < 3) return 1;
                // The server StartS3 returns is stopped in the finally block.
                var server = StartS3();
                try
                {
                    // The bucket is named by JALTALIO_DEPLOYMENT_BUCKET, or "jaltalio-deployment"
                    // by default, and created when it doesn't exist.
                    var bucket = Environment.GetEnvironmentVariable("JALTALIO_DEPLOYMENT_BUCKET") ?? "jaltalio-deployment";
                    using (var s3 = new Amazon.S3.AmazonS3Client())
                        if (!Amazon.S3.Util.AmazonS3Util.DoesS3BucketExistV2(s3, bucket)) s3.PutBucket(bucket);
                    using (var client = OpenDatabase())
                    {
                        // The client's deployment storage is replaced with one on this bucket with
                        // an empty key prefix.
                        client.DeploymentStorageClient = new JaltaLio.Storage.AmazonStorageClient { BucketName = bucket, PrefixKeyBase = "" };
                        client.DeploymentStorageClient.ChangeTo("");
                        // The key is PROGRAM/VERSION/file name.
                        var key = args[0] + "/" + args[1] + "/" + System.IO.Path.GetFileName(args[2]);
                        var bytes = System.IO.File.ReadAllBytes(args[2]);
                        // In parts of 5 MB, as the release tool sends a package.
                        var uploadId = client.DeploymentStorage.UploadPartInitiate(key);
                        var checkSums = new List<String>();
                        // 5 × 1024 × 1024 bytes per part.
                        const Int32 partSize = 5 * 1024 * 1024;
                        // part == 0 makes even an empty file send one part. For example, a 12 MiB
                        // file goes as parts of 5, 5 and 2 MiB, while a file of exactly 10 MiB
                        // goes as two parts.
                        for (int part = 0; part == 0 || part * partSize < bytes.Length; part++)
                        {
                            var partBytes = bytes.Skip(part * partSize).Take(partSize).ToArray();
                            // Part numbers start at 1. The last-part flag is true when (part + 1)
                            // × partSize reaches the file length, which for a 12 MiB file happens
                            // only on the third part.
                            checkSums.Add(client.DeploymentStorage.UploadPart(key, uploadId, part + 1, partBytes, (part + 1) * partSize >= bytes.Length));
                        }
                        // The checksums are passed in part order to finish the upload.
                        client.DeploymentStorage.UploadPartComplete(key, uploadId, checkSums.ToArray());
                        Console.WriteLine("put " + key + " (" + bytes.Length + " bytes, " + checkSums.Count + " parts) to the deployment storage");

                        // Published as the release tool does: its file in the storage list and the program's version pointing at it.
                        var programId = client.Programs.GetIdByName(args[0]);
                        var versionId = client.Practices_Versions.GetIdByName(args[1]);
                        // The program and version must already exist. Otherwise the job returns 2
                        // after the upload.
                        if (programId <= 0 || versionId <= 0)
                        {
                            Console.WriteLine("no program " + args[0] + " at version " + args[1]);
                            return 2;
                        }
                        // The package's path and its extension without the dot become a row in the
                        // storage list, whose id is then published.
                        var storageId = client.Execute("INSERT INTO {PracticesPrefix}Storage (Path, Extension) VALUES (?path, ?extension)",
                            new Dictionary<String, Object> { { "?path", ">backups/" + key }, { "?extension", System.IO.Path.GetExtension(args[2]).TrimStart('.') } });
                        // A version published again replaces the package published before it.
                        client.Execute("UPDATE {PracticesPrefix}PublishedVersions SET Disabled = 1 WHERE ProgramId = ?program AND VersionId = ?version",
                            new Dictionary<String, Object> { { "?program", programId }, { "?version", versionId } });
                        // The new published row points the program's version at the package.
                        client.Execute("INSERT INTO {PracticesPrefix}PublishedVersions (ProgramId, VersionId, StorageId) VALUES (?program, ?version, ?storage)",
                            new Dictionary<String, Object> { { "?program", programId }, { "?version", versionId }, { "?storage", storageId } });

                        // The package is found again through the practice's lookup by program
                        // name, then given its presigned URL and path.
                        var published = client.Practices.GetStorageIdByProgram(args[0]);
                        var url = client.DeploymentStorage.GetPresignedUrl(published);
                        Console.WriteLine("the practice's " + args[0] + " package: storage " + published + ", " + client.DeploymentStorage.GetPathById(published));
                        Console.WriteLine("presigned URL " + url);
                        using (var web = new System.Net.WebClient())
                        {
                            // The URL is signed for HTTPS as on S3; the local S3 server of AWS_ENDPOINT_URL_S3 answers the same URL over plain HTTP.
                            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3").StartsWith("http://")) url = "http://" + url.Substring("https://".Length);
                            var back = web.DownloadData(url);
                            // The fetched bytes are compared with the file's, and the job returns
                            // 0 only when they match.
                            Console.WriteLine("fetched " + back.Length + " bytes, same as put: " + back.SequenceEqual(bytes));
                            return back.SequenceEqual(bytes) ? 0 : 1;
                        }
                    }
                }
                finally
                {
                    // Stops the server on every path out of the job.
                    StopServer(server);
                }
            });
        }
    }
}

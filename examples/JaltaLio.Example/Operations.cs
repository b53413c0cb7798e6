using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>Runs a queued practice action (backup, restore, upgrade) as the upgrade service does, and prints its steps.</summary>
        static Boolean PerformAction(DataAccessClient client, Int32 id)
        {
            var ok = true;
            try
            {
                client.UpgradeActions.Perform(id, CancellationToken.None, client.LoggedPracticeVersion, client);
            }
            catch (Exception e)
            {
                Console.WriteLine("  failed: " + e.Message);
                ok = false;
            }
            var detail = client.UpgradeActions.GetDetailById(id);
            foreach (DataRow row in detail.Tables[1].Rows.Cast<DataRow>().Reverse().Where(r => r["StatusMessage"].ToString() != "" && !r["StatusMessage"].ToString().Contains(" starting")))
                Console.WriteLine("  " + row["StatusProgress"] + "% " + row["StatusMessage"].ToString().Split('\n')[0].Trim());
            var action = client.UpgradeActions.GetById(id);
            var description = Convert.ToString(detail.Tables[0].Rows[0]["ActionDescription"]);
            Console.WriteLine("action " + id + ": " + (description != "" ? description : Convert.ToBoolean(action["Completed"]) ? "completed" : "failed: " + action["ErrorMessage"]));
            return ok;
        }

        // Job 29, 005: operations on the practices: backups, restores and upgrades queued and performed.
        static void RegisterOperations()
        {
            Job("db-backup", "local|s3 NAME [PRACTICE TABLE]   (005: back the practice up to the storage's backups under NAME; with PRACTICE, restore that backup into PRACTICE's database and compare TABLE's rows)", args =>
            {
                if (args.Length < 2) return 1;
                var storage = PracticeStorage(args[0], out Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var practice = client.LoggedPracticeMembershipUserName;
                        var id = client.UpgradeActions.InsertBackupToStorage(practice, args[1], client.LoggedUserName);
                        if (id == 0)
                        {
                            Console.WriteLine("not queued: practice " + practice + " has an open action");
                            return 2;
                        }
                        Console.WriteLine("queued backup of " + practice + " as action " + id);
                        if (!PerformAction(client, id)) return 1;
                        if (args.Length < 4) return 0;

                        // The practice restored into: its row in the practices database, on the first cluster.
                        var target = args[2];
                        if (client.Practices.GetIdByMembershipUserName(target) <= 0)
                            client.Execute("INSERT INTO {PracticesPrefix}Practices (Name, MembershipUserName, TimeZone, DBClusterId) VALUES (?name, ?name, ?timeZone, 1)",
                                new Dictionary<String, Object> { { "?name", target }, { "?timeZone", client.Practices.GetTimeZoneByMembershipUserName(practice) } });
                        var source = client.GetDataTable("SELECT * FROM " + args[3]);
                        id = client.UpgradeActions.InsertRestoreFromStorage(target, args[1], true, client.LoggedUserName, 1);
                        if (id == 0)
                        {
                            Console.WriteLine("not queued: practice " + target + " has an open action");
                            return 2;
                        }
                        Console.WriteLine("queued restore of " + args[1] + " into " + target + " as action " + id);
                        if (!PerformAction(client, id)) return 1;
                        client.ChangeTo(target, client.LoggedUserName);
                        var restored = client.GetDataTable("SELECT * FROM " + args[3]);
                        var same = source.Rows.Count == restored.Rows.Count && source.Rows.Cast<DataRow>().Zip(restored.Rows.Cast<DataRow>(), (a, b) => a.ItemArray.SequenceEqual(b.ItemArray)).All(x => x);
                        Console.WriteLine(args[3] + ": " + source.Rows.Count + " rows in " + practice + ", " + restored.Rows.Count + " in " + target + ", the same: " + same);
                        return same ? 0 : 1;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });

            Job("db-upgrade", "local|s3 VERSION SCRIPT.sql...   (005: publish VERSION, put the database scripts where the upgrade looks for them, and upgrade the practice; the old version's stack is removed)", args =>
            {
                if (args.Length < 3) return 1;
                var storage = PracticeStorage(args[0], out Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var practice = client.LoggedPracticeMembershipUserName;
                        var old = client.PracticesVersions.GetJaltaLioVersionByPracticeId(client.LoggedPracticeId);
                        // The version as the release tool publishes it: its sortable name and its release of the program.
                        if (client.Practices_Versions.GetIdByName(args[1]) <= 0)
                        {
                            var sortable = String.Join(".", args[1].Split('.').Select(p => Int32.Parse(p).ToString("0000")));
                            var version = client.Execute("INSERT INTO {PracticesPrefix}Versions (Name, SortableName) VALUES (?name, ?sortable)", new Dictionary<String, Object> { { "?name", args[1] }, { "?sortable", sortable } });
                            var release = client.Execute("INSERT INTO {PracticesPrefix}Releases (VersionId) VALUES (?version)", new Dictionary<String, Object> { { "?version", version } });
                            client.Execute("INSERT INTO {PracticesPrefix}ReleasesVersions (ReleaseId, ProgramId, VersionId) SELECT ?release, Id, ?version FROM {PracticesPrefix}Programs WHERE Name = 'JaltaLio'",
                                new Dictionary<String, Object> { { "?release", release }, { "?version", version } });
                        }
                        foreach (var script in args.Skip(2))
                        {
                            client.StorageClient.Upload(new JaltaLio.Storage.UploadRequest { StorageFolder = JaltaLio.Storage.StorageFolder.Database, Path = client.StorageClient.GetDatabaseScriptsPath() + System.IO.Path.GetFileName(script), Bytes = System.IO.File.ReadAllBytes(script) });
                            Console.WriteLine("script " + System.IO.Path.GetFileName(script) + " put to " + client.StorageClient.GetDatabaseScriptsPath());
                        }
                        // The version's stack as it was deployed, in the CloudFormation stand-in's folder.
                        var stacks = ConfigurationManager.AppSettings["CloudFormationFolder"] ?? Environment.GetEnvironmentVariable("CloudFormationFolder") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jaltalio-stubs", "cloudformation");
                        var stack = System.IO.Path.Combine(stacks, "jaltaLio-dev-" + old.Replace(".", "-") + ".json");
                        System.IO.Directory.CreateDirectory(stacks);
                        if (!System.IO.File.Exists(stack)) System.IO.File.WriteAllText(stack, "{\"StackName\": \"jaltaLio-dev-" + old.Replace(".", "-") + "\", \"StackStatus\": \"CREATE_COMPLETE\"}");
                        client.RemoveVersionAfterUpgrade = true;

                        client.UpgradeActions.InsertUpgradeToVersion(new[] { practice }, args[1], client.LoggedUserName);
                        var pending = client.UpgradeActions.GetPendingByMembershipUserName(practice);
                        if (pending.Rows.Count == 0)
                        {
                            Console.WriteLine("not queued: " + practice + " is at " + old + ", not before " + args[1]);
                            return 2;
                        }
                        var id = Convert.ToInt32(pending.Rows[0]["Id"]);
                        Console.WriteLine("queued upgrade of " + practice + " from " + old + " to " + args[1] + " as action " + id);
                        var ok = PerformAction(client, id);
                        Console.WriteLine(practice + " is at version " + client.PracticesVersions.GetJaltaLioVersionByPracticeId(client.LoggedPracticeId) + ", its database at " + client.Versions.GetJaltaLio());
                        Console.WriteLine("stack " + System.IO.Path.GetFileNameWithoutExtension(stack) + ": " + Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(stack))["StackStatus"]);
                        return ok ? 0 : 1;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });
        }
    }
}

using System;
using System.Collections.Generic;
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
            Console.WriteLine("action " + id + ": " + detail.Tables[0].Rows[0]["ActionDescription"]);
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
        }
    }
}

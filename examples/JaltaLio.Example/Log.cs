using System;
using System.IO;
using System.Linq;
using JaltaLio.Log;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // JaltaLio.Log: per-practice logging. NLog.config names the CloudWatch target; NLogger gives each practice and
        // user a target of their own, whose stream is written by the CloudWatch Logs stand-in under the folder of the
        // setting CloudWatchLogsFolder (else <temp>/jaltalio-stubs/cloudwatchlogs).
        static void RegisterLog()
        {
            Job("log", "PRACTICE USER TEXT...   (write log lines for a practice and user through NLogger to the CloudWatch Logs stand-in)", args =>
            {
                // With fewer than three arguments it returns 1 having written nothing, so Main
                // prints the job's usage.
                if (args.Length < 3) return 1;
                var logger = NLogger.GetLogger(args[0], args[1]);
                foreach (var text in args.Skip(2)) logger.Info(text);
                Console.WriteLine("logger " + logger.Name + ": " + (args.Length - 2) + " lines; the target sends them after five quiet seconds");
                var group = Path.Combine(Environment.GetEnvironmentVariable("CloudWatchLogsFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), "us-east-1", "JaltaLio");
                var since = DateTime.Now;
                // Forty tries half a second apart allow about twenty seconds, room for the five
                // quiet seconds the target waits before sending.
                for (int i = 0; i < 40; i++)
                {
                    System.Threading.Thread.Sleep(500);
                    // A file counts only if written since logging ended, not empty, and its
                    // unescaped name holds "/PRACTICE/USER - "; for practice North and user u1
                    // that is "/North/u1 - ".
                    var stream = Directory.Exists(group) ? new DirectoryInfo(group).GetFiles("*.log").Where(f => f.LastWriteTime >= since && f.Length > 0 && Uri.UnescapeDataString(f.Name).Contains("/" + args[0] + "/" + args[1] + " - ")).FirstOrDefault() : null;
                    if (stream == null) continue;
                    Console.WriteLine("stream " + Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(stream.Name)) + " in " + stream.FullName + ":");
                    foreach (var line in File.ReadAllLines(stream.FullName)) Console.WriteLine("  " + line);
                    return 0;
                }
                Console.WriteLine("nothing reached the log stand-in");
                return 1;
            });
        }
    }
}

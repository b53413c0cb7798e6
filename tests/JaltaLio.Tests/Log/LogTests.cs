/*
 * These tests check that NLogger.GetLogger gives one logger, one target and one rule for each
 * practice and user, and that the logger's lines reach a per-stream .log file under a folder tree.
 * They also check that a later line still arrives after that file has been removed. StreamWith
 * polls the folder, because the target sends on its own schedule rather than at once. All tests
 * share the Group folder and LogManager.Configuration, so each test makes a random practice name
 * to keep its own target, rule and stream apart from the others.
 */
using System;
using System.IO;
using System.Linq;
using JaltaLio.Log;
using NLog;
using Xunit;

namespace JaltaLio.Tests.Log
{
    public class LogTests
    {
        /// <summary>
        /// Streams are read from the folder in CloudWatchLogsFolder, or from a cloudwatchlogs
        /// folder under the temp path when that variable is unset, followed by the region and group
        /// subfolders.
        /// </summary>
        static readonly String Group = Path.Combine(Environment.GetEnvironmentVariable("CloudWatchLogsFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), "us-east-1", "JaltaLio");

        /// <summary>The lines of the stream version/practice/user - time that holds TEXT, waiting up to 30 s for the target to send.</summary>
        static String[] StreamWith(String practice, String user, String text)
        {
            // The loop makes 60 tries 500 ms apart, which gives the 30 seconds in the summary.
            for (int i = 0; i < 60; i++)
            {
                System.Threading.Thread.Sleep(500);
                // The escaped prefix turns the slashes and spaces into %2F and %20, the way stream
                // names appear as file names, so "1.0/Pabc/kim - " matches
                // "1.0%2FPabc%2Fkim%20-%20*.log". The text check skips a stream file that exists
                // but does not yet hold the line. A missing folder counts as not found, and the
                // loop tries again.
                var stream = Directory.Exists(Group) ? Directory.GetFiles(Group, Uri.EscapeDataString("1.0/" + practice + "/" + user + " - ") + "*.log").FirstOrDefault(f => File.ReadAllText(f).Contains(text)) : null;
                if (stream != null) return File.ReadAllLines(stream);
            }
            // The callers assert NotNull, so a stream that never shows up fails the test here.
            return null;
        }

        [Fact]
        public void PracticeUserLinesReachTheirOwnStream()
        {
            // The eight random hex digits keep this test's logger, target and stream names from
            // colliding with those of other tests in the same process.
            var practice = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var logger = NLogger.GetLogger(practice, "kim", "1.0");
            Assert.Equal("AWSLogger." + practice + ".kim", logger.Name);
            // A second request with the same arguments must return the same instance, not build a
            // new one.
            Assert.Same(logger, NLogger.GetLogger(practice, "kim", "1.0"));
            Assert.Single(LogManager.Configuration.AllTargets, t => t.Name == "AWSTarget." + practice + ".kim");
            // The copied rule keeps the level of the configured one (Info).
            Assert.False(logger.IsDebugEnabled);

            logger.Info("chart opened");
            logger.Warn("chart closed");

            // The target sends five seconds after the last line, to a stream named version/practice/user - time.
            var lines = StreamWith(practice, "kim", "chart closed");
            Assert.NotNull(lines);
            // Exactly two lines means both messages went to one stream, in the order they were
            // logged.
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("|INFO|AWSLogger." + practice + ".kim|chart opened", lines[0]);
            Assert.EndsWith("|WARN|AWSLogger." + practice + ".kim|chart closed", lines[1]);
        }

        [Fact]
        public void ThreadsAskingForTheSameLoggerAtOnceGetOneTargetAndOneRule()
        {
            for (int round = 0; round < 20; round++)
            {
                var practice = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // The barrier releases all eight tasks together, so their GetLogger calls overlap;
                // the 20 rounds give the race more chances to show.
                var start = new System.Threading.Barrier(8);
                var threads = Enumerable.Range(0, 8).Select(i => System.Threading.Tasks.Task.Run(() => { start.SignalAndWait(); NLogger.GetLogger(practice, "kim", "1.0"); })).ToArray();
                System.Threading.Tasks.Task.WaitAll(threads);

                // Eight concurrent first calls must still leave exactly one rule and one target
                // for the name.
                Assert.Single(LogManager.Configuration.LoggingRules, r => r.LoggerNamePattern == "AWSLogger." + practice + ".kim");
                Assert.Single(LogManager.Configuration.AllTargets, t => t.Name == "AWSTarget." + practice + ".kim");
            }
        }

        [Fact]
        public void AfterALostStreamANewStreamStartsWithoutAToken()
        {
            var practice = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var logger = NLogger.GetLogger(practice, "ann", "1.0");
            logger.Info("first line");
            Assert.NotNull(StreamWith(practice, "ann", "first line"));
            // Removing the only file whose path holds this practice makes the target's stream
            // disappear.
            File.Delete(Directory.GetFiles(Group, "*.log").Single(f => f.Contains(practice)));

            // The send to the lost stream fails; five seconds later the target makes a new stream and sends again.
            logger.Info("second line");
            // The second line is found in any file of the practice, which is the new stream.
            Assert.NotNull(StreamWith(practice, "ann", "second line"));
        }
    }
}

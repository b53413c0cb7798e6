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
        [Fact]
        public void PracticeUserLinesReachTheirOwnStream()
        {
            var practice = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var logger = NLogger.GetLogger(practice, "kim", "1.0");
            Assert.Equal("AWSLogger." + practice + ".kim", logger.Name);
            Assert.Same(logger, NLogger.GetLogger(practice, "kim", "1.0"));
            Assert.Single(LogManager.Configuration.AllTargets, t => t.Name == "AWSTarget." + practice + ".kim");
            // The copied rule keeps the level of the configured one (Info).
            Assert.False(logger.IsDebugEnabled);

            logger.Info("chart opened");
            logger.Warn("chart closed");

            // The target sends five seconds after the last line, to a stream named version/practice/user - time.
            var group = Path.Combine(Environment.GetEnvironmentVariable("CloudWatchLogsFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), "us-east-1", "JaltaLio");
            String[] lines = null;
            for (int i = 0; i < 60 && lines == null; i++)
            {
                System.Threading.Thread.Sleep(500);
                var stream = Directory.Exists(group) ? Directory.GetFiles(group, Uri.EscapeDataString("1.0/" + practice + "/kim - ") + "*.log").FirstOrDefault() : null;
                if (stream != null && new FileInfo(stream).Length > 0) lines = File.ReadAllLines(stream);
            }
            Assert.NotNull(lines);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("|INFO|AWSLogger." + practice + ".kim|chart opened", lines[0]);
            Assert.EndsWith("|WARN|AWSLogger." + practice + ".kim|chart closed", lines[1]);
        }
    }
}

// Stands for AWSSDK.CloudWatchLogs (not served): the client's DescribeLogGroups, CreateLogGroup, CreateLogStream and
// PutLogEvents, on the served AWSSDK.Core types. Log groups are folders under the setting "CloudWatchLogsFolder"
// (app setting or environment variable), else <temp>/jaltalio-stubs/cloudwatchlogs, one per region; a stream is a
// file of lines "<UTC time>\t<message>" in its group's folder, with the stream's next sequence token beside it.
// Like the service, a put must carry the stream's current token (none on a new stream), else it is refused with
// InvalidSequenceTokenException naming the token expected.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using Amazon.CloudWatchLogs.Model;
using Amazon.Runtime;

namespace Amazon.CloudWatchLogs
{
    public class AmazonCloudWatchLogsClient : IDisposable
    {
        private static readonly object fileLock = new object();
        private readonly string folder;

        public AmazonCloudWatchLogsClient(RegionEndpoint region)
        {
            folder = Path.Combine(ConfigurationManager.AppSettings["CloudWatchLogsFolder"] ?? Environment.GetEnvironmentVariable("CloudWatchLogsFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudwatchlogs"), region.SystemName);
        }

        private string GroupFolder(string group) => Path.Combine(folder, Uri.EscapeDataString(group));

        private string StreamFile(string group, string stream)
        {
            if (!Directory.Exists(GroupFolder(group))) throw new ResourceNotFoundException("The specified log group does not exist.");
            return Path.Combine(GroupFolder(group), Uri.EscapeDataString(stream) + ".log");
        }

        /// <summary>
        /// Every matching group comes back in one response with only LogGroupName set, whereas the
        /// real client pages its results with NextToken and fills in more fields of each group.
        /// </summary>
        public DescribeLogGroupsResponse DescribeLogGroups(DescribeLogGroupsRequest request)
        {
            var groups = Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(d => Uri.UnescapeDataString(Path.GetFileName(d))) : new string[0];
            return new DescribeLogGroupsResponse
            {
                LogGroups = groups.Where(g => g.StartsWith(request.LogGroupNamePrefix ?? "", StringComparison.Ordinal)).OrderBy(g => g, StringComparer.Ordinal)
                    .Select(g => new LogGroup { LogGroupName = g }).ToList(),
                HttpStatusCode = HttpStatusCode.OK
            };
        }

        public CreateLogGroupResponse CreateLogGroup(CreateLogGroupRequest request)
        {
            lock (fileLock)
            {
                if (Directory.Exists(GroupFolder(request.LogGroupName))) throw new ResourceAlreadyExistsException("The specified log group already exists");
                Directory.CreateDirectory(GroupFolder(request.LogGroupName));
            }
            return new CreateLogGroupResponse { HttpStatusCode = HttpStatusCode.OK };
        }

        public CreateLogStreamResponse CreateLogStream(CreateLogStreamRequest request)
        {
            lock (fileLock)
            {
                var file = StreamFile(request.LogGroupName, request.LogStreamName);
                if (File.Exists(file)) throw new ResourceAlreadyExistsException("The specified log stream already exists");
                File.WriteAllText(file, "");
            }
            return new CreateLogStreamResponse { HttpStatusCode = HttpStatusCode.OK };
        }

        public PutLogEventsResponse PutLogEvents(PutLogEventsRequest request)
        {
            lock (fileLock)
            {
                var file = StreamFile(request.LogGroupName, request.LogStreamName);
                if (!File.Exists(file)) throw new ResourceNotFoundException("The specified log stream does not exist.");
                var tokenFile = file + ".token";
                var expected = File.Exists(tokenFile) ? File.ReadAllText(tokenFile) : null;
                if (request.SequenceToken != expected)
                    throw new InvalidSequenceTokenException("The given sequenceToken is invalid. The next expected sequenceToken is: " + (expected ?? "null")) { ExpectedSequenceToken = expected };
                // The batch is sorted here and written even when it is empty, whereas the service
                // refuses a batch that is out of timestamp order and one with no events.
                File.AppendAllLines(file, request.LogEvents.OrderBy(e => e.Timestamp).Select(e => e.Timestamp.ToUniversalTime().ToString("o") + "\t" + e.Message));
                // Tokens here are a counter padded to 20 digits, so no token gives
                // 00000000000000000001 and that token gives 00000000000000000002, whereas the
                // service's tokens are opaque strings.
                var next = ((expected == null ? 0 : long.Parse(expected)) + 1).ToString("D20");
                File.WriteAllText(tokenFile, next);
                return new PutLogEventsResponse { NextSequenceToken = next, HttpStatusCode = HttpStatusCode.OK };
            }
        }

        public void Dispose() { }
    }

    public class AmazonCloudWatchLogsException : AmazonServiceException
    {
        public AmazonCloudWatchLogsException(string message) : base(message) { }
    }
}

namespace Amazon.CloudWatchLogs.Model
{
    public class InputLogEvent
    {
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
    }

    public class LogGroup
    {
        public string LogGroupName { get; set; }
    }

    public class DescribeLogGroupsRequest : AmazonWebServiceRequest
    {
        public string LogGroupNamePrefix { get; set; }
    }

    public class DescribeLogGroupsResponse : AmazonWebServiceResponse
    {
        public List<LogGroup> LogGroups { get; set; } = new List<LogGroup>();
    }

    public class CreateLogGroupRequest : AmazonWebServiceRequest
    {
        public string LogGroupName { get; set; }
    }

    public class CreateLogGroupResponse : AmazonWebServiceResponse { }

    public class CreateLogStreamRequest : AmazonWebServiceRequest
    {
        public string LogGroupName { get; set; }
        public string LogStreamName { get; set; }
    }

    public class CreateLogStreamResponse : AmazonWebServiceResponse { }

    public class PutLogEventsRequest : AmazonWebServiceRequest
    {
        public string LogGroupName { get; set; }
        public string LogStreamName { get; set; }
        public string SequenceToken { get; set; }
        public List<InputLogEvent> LogEvents { get; set; } = new List<InputLogEvent>();
    }

    public class PutLogEventsResponse : AmazonWebServiceResponse
    {
        public string NextSequenceToken { get; set; }
    }

    public class InvalidSequenceTokenException : AmazonCloudWatchLogsException
    {
        public InvalidSequenceTokenException(string message) : base(message) { }
        public string ExpectedSequenceToken { get; set; }
    }

    public class ResourceAlreadyExistsException : AmazonCloudWatchLogsException
    {
        public ResourceAlreadyExistsException(string message) : base(message) { }
    }

    public class ResourceNotFoundException : AmazonCloudWatchLogsException
    {
        public ResourceNotFoundException(string message) : base(message) { }
    }
}

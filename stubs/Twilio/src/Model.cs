// Stands for the old Twilio REST API library (not served): the message, list and error types
// that the SMS code reads.
using System;
using System.Collections.Generic;

namespace Twilio
{
    public class RestException
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int Status { get; set; }
    }

    public abstract class TwilioBase
    {
        public RestException RestException { get; set; }
    }

    public abstract class TwilioListBase : TwilioBase
    {
        // Relative to the account's base URL; null on the last page.
        public Uri NextPageUri { get; set; }
    }

    public class Message : TwilioBase
    {
        public string Sid { get; set; }
        public string AccountSid { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Body { get; set; }
        // "inbound" for a text the account received, "outbound-api" for one it sent.
        public string Direction { get; set; }
        public string Status { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateSent { get; set; }
    }

    public class MessageResult : TwilioListBase
    {
        public List<Message> Messages { get; set; }
    }

    public class Media : TwilioBase
    {
        public string Sid { get; set; }
        public string ParentSid { get; set; }
        public string ContentType { get; set; }
        public Uri Uri { get; set; }
    }

    public class MediaResult : TwilioListBase
    {
        public List<Media> Medias { get; set; }
    }

    public enum ComparisonType
    {
        Equal,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo
    }

    public class MessageListRequest
    {
        public string From { get; set; }
        public string To { get; set; }
        public DateTime? DateSent { get; set; }
        public ComparisonType DateSentComparison { get; set; }
        public int? Count { get; set; }
        public int? PageNumber { get; set; }
    }

    public class MediaListRequest
    {
    }
}

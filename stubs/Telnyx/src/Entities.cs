// Stands for the Telnyx .NET library (not served): the options, records and error the SMS code uses.
using System;
using System.Collections.Generic;

namespace Telnyx
{
    public class NumberSearchOptions
    {
        public string CountryCode { get; set; }
        public string NumberType { get; set; }
        public List<string> Features { get; set; }
        public int? Limit { get; set; }
        public string NationalDestinationCode { get; set; }
        public string StartsWith { get; set; }
    }

    public class AvailablePhoneNumber
    {
        public string PhoneNumber { get; set; }
    }

    public class NewMessagingProfile
    {
        public string Name { get; set; }
        public string WebhookUrl { get; set; }
        public string WebhookFailoverUrl { get; set; }
        public Telnyx.net.Entities.Messaging.Messaging_Profiles.UrlShortenerSettings UrlShortenerSettings { get; set; }
    }

    public class MessagingProfile : NewMessagingProfile
    {
        public Guid? Id { get; set; }
    }

    public class PhoneNumber
    {
        public string Phone_Number { get; set; }
    }

    public class NumberOrderCreateOptions
    {
        public List<PhoneNumber> PhoneNumbers { get; set; }
        public Guid? MessagingProfileId { get; set; }
    }

    public enum NumberOrderStatus
    {
        Pending,
        Success,
        Failure
    }

    public class NumberOrder : NumberOrderCreateOptions
    {
        public Guid? Id { get; set; }
        public NumberOrderStatus? Status { get; set; }
    }

    public class NewMessagingSenderId
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Text { get; set; }
    }

    public class MessagingSenderId : NewMessagingSenderId
    {
        public Guid? Id { get; set; }
        // "outbound" for a text sent through the service, "inbound" for one it received.
        public string Direction { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class TelnyxError
    {
        public string Code { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
    }

    public class TelnyxException : Exception
    {
        public TelnyxException(string code, string title, string detail) : base(title + ": " + detail)
        {
            TelnyxErrors = new List<TelnyxError> { new TelnyxError { Code = code, Title = title, Detail = detail } };
        }

        public List<TelnyxError> TelnyxErrors { get; set; }
    }
}

namespace Telnyx.net.Entities.Messaging.Messaging_Profiles
{
    public class UrlShortenerSettings
    {
        public string Domain { get; set; }
        public bool ReplaceBlackListOnly { get; set; }
        public bool SendWebhooks { get; set; }
    }
}

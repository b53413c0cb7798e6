// Stands for Google.Apis.Calendar.v3 (not served): the calendar, sharing rule and event records the
// calendar sync sends, with the service's JSON names.
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class Calendar : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class Acl : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<AclRule> Items { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class AclRule : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("role")] public virtual string Role { get; set; }
        [JsonProperty("scope")] public virtual ScopeData Scope { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }

        public class ScopeData
        {
            [JsonProperty("type")] public virtual string Type { get; set; }
            [JsonProperty("value")] public virtual string Value { get; set; }
        }
    }

    public class Event : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("status")] public virtual string Status { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("location")] public virtual string Location { get; set; }
        [JsonProperty("visibility")] public virtual string Visibility { get; set; }
        [JsonProperty("locked")] public virtual bool? Locked { get; set; }
        [JsonProperty("start")] public virtual EventDateTime Start { get; set; }
        [JsonProperty("end")] public virtual EventDateTime End { get; set; }
        [JsonProperty("recurrence")] public virtual IList<string> Recurrence { get; set; }
        [JsonProperty("reminders")] public virtual RemindersData Reminders { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }

        public class RemindersData
        {
            [JsonProperty("useDefault")] public virtual bool? UseDefault { get; set; }
            [JsonProperty("overrides")] public virtual IList<EventReminder> Overrides { get; set; }
        }
    }

    public class EventDateTime
    {
        // The time as sent, RFC 3339; DateTime reads and writes the same value.
        [JsonProperty("dateTime")] public virtual string DateTimeRaw { get; set; }
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }

        [JsonIgnore]
        public virtual System.DateTime? DateTime
        {
            get => DateTimeRaw == null ? (System.DateTime?)null : System.DateTime.Parse(DateTimeRaw, System.Globalization.CultureInfo.InvariantCulture);
            set => DateTimeRaw = value?.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffK", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class EventReminder
    {
        [JsonProperty("method")] public virtual string Method { get; set; }
        [JsonProperty("minutes")] public virtual int? Minutes { get; set; }
    }
}

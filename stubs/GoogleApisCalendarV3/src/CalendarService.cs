// Stands for Google.Apis.Calendar.v3's CalendarService (not served), on the served Google.Apis client:
// its requests and batches go through the real request machinery to a handler in this process
// (LocalCalendarHandler) that keeps the calendars in a local folder. The service account credential
// is not used: there is no sign-in to the local calendars.
using System.Collections.Generic;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Discovery;
using Google.Apis.Http;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService : BaseClientService
    {
        public CalendarService(Initializer initializer) : base(Local(initializer))
        {
            Calendars = new CalendarsResource(this);
            Acl = new AclResource(this);
            Events = new EventsResource(this);
        }

        private static Initializer Local(Initializer initializer)
        {
            // Unlike the library's service, which uses the given initializer as it is, this
            // overwrites its credential and client factory on the caller's own object, so a
            // factory or credential the caller set is dropped there too.
            initializer.HttpClientInitializer = null;
            initializer.HttpClientFactory = new LocalCalendarHttpClientFactory();
            return initializer;
        }

        public override IList<string> Features => new string[0];
        public override string Name => "calendar";
        public override string BaseUri => LocalCalendarHandler.Root + "calendar/v3/";
        public override string BasePath => "calendar/v3/";
        public override string BatchUri => LocalCalendarHandler.Root + "batch/calendar/v3";
        public override string BatchPath => "batch/calendar/v3";

        public virtual CalendarsResource Calendars { get; }
        public virtual AclResource Acl { get; }
        public virtual EventsResource Events { get; }

        public class Scope
        {
            public static string Calendar = "https://www.googleapis.com/auth/calendar";
        }
    }

    internal class LocalCalendarHttpClientFactory : HttpClientFactory
    {
        protected override System.Net.Http.HttpMessageHandler CreateHandler(CreateHttpClientArgs args) => new LocalCalendarHandler();
    }

    public abstract class CalendarBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        private readonly string httpMethod, restPath;
        private readonly object body;

        protected CalendarBaseServiceRequest(IClientService service, string httpMethod, string restPath, object body, params string[] pathParameters)
            : base(service)
        {
            this.httpMethod = httpMethod;
            this.restPath = restPath;
            this.body = body;
            InitParameters();
            foreach (string name in pathParameters)
            {
                RequestParameters.Add(name, new Parameter { Name = name, IsRequired = true, ParameterType = "path" });
            }
        }

        public override string MethodName => restPath;
        public override string HttpMethod => httpMethod;
        public override string RestPath => restPath;
        protected override object GetBody() => body;
    }

    public class CalendarRequest<TResponse> : CalendarBaseServiceRequest<TResponse>
    {
        internal CalendarRequest(IClientService service, string httpMethod, string restPath, object body, string calendarId, string itemName = null, string itemId = null)
            : base(service, httpMethod, restPath, body, itemName == null ? new[] { "calendarId" } : new[] { "calendarId", itemName })
        {
            CalendarId = calendarId;
            ItemId = itemId;
        }

        [RequestParameter("calendarId", RequestParameterType.Path)]
        public virtual string CalendarId { get; private set; }

        // The rule or event id, sent under the path name given by the resource.
        public virtual string ItemId { get; private set; }
    }

    public class CalendarsResource
    {
        private readonly IClientService service;
        internal CalendarsResource(IClientService service) { this.service = service; }

        public virtual InsertRequest Insert(Data.Calendar body) => new InsertRequest(service, body);
        public virtual CalendarRequest<Data.Calendar> Get(string calendarId) => new CalendarRequest<Data.Calendar>(service, "GET", "calendars/{calendarId}", null, calendarId);
        public virtual CalendarRequest<string> Clear(string calendarId) => new CalendarRequest<string>(service, "POST", "calendars/{calendarId}/clear", null, calendarId);
        public virtual CalendarRequest<string> Delete(string calendarId) => new CalendarRequest<string>(service, "DELETE", "calendars/{calendarId}", null, calendarId);

        public class InsertRequest : CalendarBaseServiceRequest<Data.Calendar>
        {
            internal InsertRequest(IClientService service, Data.Calendar body) : base(service, "POST", "calendars", body) { }
        }
    }

    public class AclResource
    {
        private readonly IClientService service;
        internal AclResource(IClientService service) { this.service = service; }

        public virtual CalendarRequest<Acl> List(string calendarId) => new CalendarRequest<Acl>(service, "GET", "calendars/{calendarId}/acl", null, calendarId);
        public virtual CalendarRequest<AclRule> Insert(AclRule body, string calendarId) => new CalendarRequest<AclRule>(service, "POST", "calendars/{calendarId}/acl", body, calendarId);
        public virtual RuleRequest<string> Delete(string calendarId, string ruleId) => new RuleRequest<string>(service, "DELETE", calendarId, ruleId);

        public class RuleRequest<TResponse> : CalendarRequest<TResponse>
        {
            internal RuleRequest(IClientService service, string httpMethod, string calendarId, string ruleId)
                : base(service, httpMethod, "calendars/{calendarId}/acl/{ruleId}", null, calendarId, "ruleId", ruleId) { }

            [RequestParameter("ruleId", RequestParameterType.Path)]
            public virtual string RuleId => ItemId;
        }
    }

    public class EventsResource
    {
        private readonly IClientService service;
        internal EventsResource(IClientService service) { this.service = service; }

        public virtual CalendarRequest<Event> Insert(Event body, string calendarId) => new CalendarRequest<Event>(service, "POST", "calendars/{calendarId}/events", body, calendarId);
        public virtual EventRequest<Event> Get(string calendarId, string eventId) => new EventRequest<Event>(service, "GET", calendarId, eventId);
        public virtual EventRequest<string> Delete(string calendarId, string eventId) => new EventRequest<string>(service, "DELETE", calendarId, eventId);

        public class EventRequest<TResponse> : CalendarRequest<TResponse>
        {
            internal EventRequest(IClientService service, string httpMethod, string calendarId, string eventId)
                : base(service, httpMethod, "calendars/{calendarId}/events/{eventId}", null, calendarId, "eventId", eventId) { }

            [RequestParameter("eventId", RequestParameterType.Path)]
            public virtual string EventId => ItemId;
        }
    }
}

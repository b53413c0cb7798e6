// Stands for the Aspire rewards API (settings AspireApiUrl and AspireTokenUrl, the token URL being <address>/oauth/token
// here): an OAuth client-credentials token for the client id and secret that Aspire issued (Client; any other pair is
// refused with 401), the enrolment of a participant (POST /participant) and the search of one by e-mail address
// (GET /participant/search). Participant calls need a bearer token the stand-in gave out. A participant needs a first
// and last name, a date of birth and an e-mail address, and an e-mail address is enrolled once (409 for a second
// time); a new participant has 0 points, and points are earned only through Aspire's own purchases, which are not part
// of this stand-in. A search for an address nobody enrolled with answers an empty address. State: clients, tokens and
// participants (by e-mail address, in lower case).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class AspireService : HttpStandIn
    {
        public AspireService(string address) : base("AspireService", address)
        {
        }

        /// <summary>The client id and secret that Aspire issues to a partner.</summary>
        public void Client(string clientId, string clientSecret)
        {
            lock (this)
            {
                var clients = Load("clients", new Dictionary<string, string>());
                clients[clientId] = clientSecret;
                Save("clients", clients);
            }
        }

        protected override object Answer(StandInRequest request)
        {
            var path = request.Path.Trim('/');
            var tokens = Load("tokens", new List<string>());
            if (path == "oauth/token")
            {
                var clients = Load("clients", new Dictionary<string, string>());
                if (request.Value("grant_type") != "client_credentials" || !clients.TryGetValue(request.Value("client_id") ?? "", out string secret) || secret != request.Value("client_secret"))
                    throw new StandInException(401, new JObject { ["error"] = "invalid_client" }.ToString());
                var token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                Save("tokens", tokens);
                return new { access_token = token, token_type = "Bearer", expires_in = 3600 };
            }
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
                throw new StandInException(401, new JObject { ["message"] = "Unauthorized" }.ToString());
            var participants = Load("participants", new Dictionary<string, JObject>());
            if (path == "participant" && request.Method == "POST")
            {
                var sent = JObject.Parse(request.Body);
                foreach (var field in new[] { "firstName", "lastName", "dateOfBirth", "emailAddress" })
                    if (string.IsNullOrEmpty((string)sent[field])) throw new StandInException(400, new JObject { ["message"] = field + " is required" }.ToString());
                var key = ((string)sent["emailAddress"]).ToLowerInvariant();
                if (participants.ContainsKey(key)) throw new StandInException(409, new JObject { ["message"] = "A participant with this e-mail address is enrolled already" }.ToString());
                sent["pointsTotal"] = 0;
                sent["enrolled"] = DateTime.UtcNow;
                participants[key] = sent;
                Save("participants", participants);
                return sent;
            }
            if (path == "participant/search")
            {
                if (participants.TryGetValue((request.Value("emailAddress") ?? "").ToLowerInvariant(), out JObject participant))
                    return new JObject { ["emailAddress"] = participant["emailAddress"], ["firstName"] = participant["firstName"], ["lastName"] = participant["lastName"], ["pointsTotal"] = participant["pointsTotal"] };
                return new JObject { ["emailAddress"] = "", ["pointsTotal"] = 0 };
            }
            throw new StandInException(404, new JObject { ["message"] = "No resource " + request.Path }.ToString());
        }
    }
}

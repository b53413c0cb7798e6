// Stands for the CareCredit patient financing bridge (setting CareCreditUrl, ending in "/"): the token service
// (v1.0/tokengen), the partner login that opens a session for the patient's browser (v1.0/login), the prefill of a
// patient's application (tmspb/prefill) and the pull-back of what became of it (tmspb/getTran). A partner's client id
// and secret are the ones CareCredit issued (Partner); any other pair is refused with 401. Prefill and pull-back need a
// bearer token that tokengen gave out and that has not expired. A prefill is refused (responseCode 400, the parameter
// named) without a 16-digit merchant number, the client's first and last name, or a zip code; it is kept under a new
// reference id. The pull-back of a reference id answers the prefill's client, merchant and user; an application and
// its transactions are made by the patient on CareCredit's own pages (the home URL), which this stand-in does not
// serve, so the answer carries none. State: partners, tokens, sessions and
// prefills/<referenceID>.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class CareCreditService : HttpStandIn
    {
        const int TokenSeconds = 3600;

        public CareCreditService(string address) : base("CareCreditService", address)
        {
        }

        /// <summary>The client id and secret that CareCredit issues to a partner.</summary>
        public void Partner(string clientId, string clientSecret)
        {
            lock (this)
            {
                var partners = Load("partners", new Dictionary<string, string>());
                partners[clientId] = clientSecret;
                Save("partners", partners);
            }
        }

        void SignIn(JObject sent)
        {
            var partners = Load("partners", new Dictionary<string, string>());
            if ((string)sent["grant_type"] != "client_credentials" || !partners.TryGetValue((string)sent["client_id"] ?? "", out string secret) || secret != (string)sent["client_secret"])
                throw new StandInException(401, new JObject { ["error"] = "invalid_client", ["error_description"] = "Client authentication failed" }.ToString());
        }

        void CheckBearer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            var tokens = Load("tokens", new Dictionary<string, DateTime>());
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out DateTime expires) || DateTime.UtcNow >= expires)
                throw new StandInException(401, new JObject { ["error"] = "invalid_token" }.ToString());
        }

        protected override object Answer(StandInRequest request)
        {
            var path = request.Path.Trim('/');
            var sent = JObject.Parse(request.Body);
            if (path.EndsWith("v1.0/tokengen"))
            {
                SignIn(sent);
                var token = Guid.NewGuid().ToString("N");
                var tokens = Load("tokens", new Dictionary<string, DateTime>());
                tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
                Save("tokens", tokens);
                return new { scope = (string)sent["scope"], expires_in = TokenSeconds.ToString(), token_type = "Bearer", access_token = token };
            }
            if (path.EndsWith("v1.0/login"))
            {
                SignIn(sent);
                var session = Guid.NewGuid().ToString("N").ToUpperInvariant();
                var sessions = Load("sessions", new Dictionary<string, string>());
                sessions[session] = (string)sent["client_id"];
                Save("sessions", sessions);
                return new JObject { ["com.syf.cookie"] = "SERVERID=bridge1;FSSESSION=" + session + "; path=/; HttpOnly; secure" }.ToString(Newtonsoft.Json.Formatting.None);
            }
            if (path.EndsWith("tmspb/prefill"))
            {
                CheckBearer(request);
                foreach (var field in new[] { "merchantNumber", "clientFName", "clientLName", "zipcode" })
                {
                    var value = (string)sent[field];
                    if (string.IsNullOrEmpty(value) || (field == "merchantNumber" && (value.Length != 16 || !value.All(char.IsDigit))))
                        return new { responseCode = "400", responseDesc = "Missing or invalid field", parameter = field, type = "validation" };
                }
                var referenceId = Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant();
                sent["prefillDateTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                Save("prefills/" + referenceId, sent);
                return new { responseCode = "200", responseDesc = "Success", referenceID = referenceId };
            }
            if (path.EndsWith("tmspb/getTran"))
            {
                CheckBearer(request);
                var referenceId = (string)sent["referenceID"] ?? "";
                var prefill = Load<JObject>("prefills/" + referenceId);
                if (prefill == null)
                    return new { responseCode = "404", responseDesc = "Reference id not found", referenceID = referenceId };
                return new JObject
                {
                    ["responseCode"] = "200",
                    ["responseDesc"] = "No application or transaction for this reference id yet",
                    ["referenceID"] = referenceId,
                    ["clientFName"] = prefill["clientFName"],
                    ["clientLName"] = prefill["clientLName"],
                    ["merchantNumber"] = prefill["merchantNumber"],
                    ["userName"] = prefill["userName"],
                    ["transactionDateTime"] = prefill["prefillDateTime"]
                };
            }
            throw new StandInException(404, new JObject { ["error"] = "not found" }.ToString());
        }
    }
}

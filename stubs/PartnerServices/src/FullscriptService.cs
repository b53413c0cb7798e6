// Stands for the supplement dispensary's API (settings Fullscript.us.ApiUrl, .ClientId, .ClientSecret, .RedirectUrl)
// and its pages. The sign-in page (/oauth/authorize) takes a practitioner of a clinic (form fields clinic, first_name,
// last_name; the clinic and practitioner are added when new) and sends the browser back to the application's redirect
// address with a one-time code; /api/oauth/token exchanges the code, or a refresh token, for an access token (two
// hours) and a new refresh token; /api/oauth/revoke ends a token. With a token: the clinic, its practitioners, its
// patients (found by e-mail or added by a treatment plan link, changed by PATCH), draft treatment plan links, and the
// catalog variants that plans recommend. The plan page (the link's redirect_url) takes the practitioner's
// recommendation (form fields product, brand, amount, format, frequency, duration, info, units, refill), activates
// the plan and queues the "treatment_plan.created" event for the clinic's webhook (TakeEvents). Everything is kept
// under its folder: clinics.json, codes.json, tokens.json, variants.json, events.json. Errors are answered as OAuth
// errors ({"error", "error_description"}), as the code reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class FullscriptService : HttpStandIn
    {
        readonly string clientId, clientSecret, redirectUrl;

        /// <summary>Serves the application registered with the client id, secret and redirect address given.</summary>
        public FullscriptService(string address, string clientId, string clientSecret, string redirectUrl) : base("FullscriptService", address)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.redirectUrl = redirectUrl;
        }

        static string NewId(string kind) => kind + "_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        static StandInException Error(int status, string error, string description) =>
            new StandInException(status, new JObject { ["error"] = error, ["error_description"] = description }.ToString());

        /// <summary>The events queued for the clinics' webhooks since the last call, in the order they came (each the JSON that the webhook is sent).</summary>
        public List<string> TakeEvents()
        {
            lock (this)
            {
                var events = Load("events", new List<string>());
                Save("events", new List<string>());
                return events;
            }
        }

        /// <summary>The clinic and practitioner of a valid access token.</summary>
        JObject Session(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            var tokens = Load("tokens", new JObject());
            var token = authorization.StartsWith("Bearer ") ? (JObject)tokens["access"]?[authorization.Substring(7)] : null;
            if (token == null || (DateTime)token["expires"] < DateTime.UtcNow)
                throw Error(401, "invalid_token", "The access token is invalid or has expired");
            return token;
        }

        JObject Issue(JObject tokens, string clinic, string practitioner)
        {
            var access = Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            var owner = new JObject { ["clinic"] = clinic, ["practitioner"] = practitioner };
            ((JObject)(tokens["access"] ?? (tokens["access"] = new JObject())))[access] = new JObject(owner.Properties()) { ["expires"] = DateTime.UtcNow.AddHours(2) };
            ((JObject)(tokens["refresh"] ?? (tokens["refresh"] = new JObject())))[refresh] = owner;
            Save("tokens", tokens);
            return new JObject { ["oauth"] = new JObject { ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = 7200, ["refresh_token"] = refresh } };
        }

        static JObject PatientOf(JObject sent) => new JObject
        {
            ["first_name"] = sent["first_name"], ["last_name"] = sent["last_name"], ["email"] = sent["email"], ["date_of_birth"] = sent["date_of_birth"],
            ["mobile_number"] = sent["mobile_number"], ["gender"] = sent["gender"]
        };

        protected override object Answer(StandInRequest request)
        {
            var path = request.Path.TrimEnd('/');
            var clinics = Load("clinics", new JObject());

            if (path.EndsWith("/oauth/authorize") && !path.Contains("/api/"))
            {
                if (request.Value("client_id") != clientId || request.Value("redirect_uri") != redirectUrl || request.Value("response_type") != "code")
                    throw Error(400, "invalid_request", "Unknown client or redirect address");
                if (request.Method == "GET")
                    return "<html><body><form method=\"post\">Clinic <input name=\"clinic\"/> First name <input name=\"first_name\"/> Last name <input name=\"last_name\"/> <input type=\"submit\" value=\"Authorize\"/></form></body></html>";
                // A practitioner signs in with the clinic name and their own names alone, with no
                // password, and an unknown clinic or practitioner is created on the spot, whereas
                // Fullscript's own sign-in asks an existing account holder for their credentials.
                string clinicName = request.Value("clinic"), first = request.Value("first_name"), last = request.Value("last_name");
                if (String.IsNullOrEmpty(clinicName) || String.IsNullOrEmpty(first))
                    throw Error(400, "invalid_request", "Sign in with the clinic and the practitioner's name");
                var clinic = clinics.Properties().Select(p => (JObject)p.Value).FirstOrDefault(c => (string)c["name"] == clinicName);
                if (clinic == null)
                    clinics[NewId("clinic")] = clinic = new JObject { ["name"] = clinicName, ["practitioners"] = new JObject(), ["patients"] = new JObject(), ["plans"] = new JObject() };
                var clinicId = clinics.Properties().First(p => p.Value == clinic).Name;
                var practitioners = (JObject)clinic["practitioners"];
                var practitioner = practitioners.Properties().FirstOrDefault(p => (string)p.Value["first_name"] == first && (string)p.Value["last_name"] == last)?.Name;
                if (practitioner == null) practitioners[practitioner = NewId("practitioner")] = new JObject { ["first_name"] = first, ["last_name"] = last };
                Save("clinics", clinics);
                var codes = Load("codes", new JObject());
                var code = Guid.NewGuid().ToString("N");
                codes[code] = new JObject { ["clinic"] = clinicId, ["practitioner"] = practitioner };
                Save("codes", codes);
                var redirect = new StandInException(302, "");
                // Only the code is added to the redirect address. A state value sent with the
                // authorization request is never read or returned, whereas an OAuth 2.0 server
                // sends it back unchanged in this redirect.
                redirect.Headers["Location"] = redirectUrl + (redirectUrl.Contains("?") ? "&" : "?") + "code=" + code;
                throw redirect;
            }

            if (path.EndsWith("/api/oauth/token") || path.EndsWith("/api/oauth/revoke"))
            {
                var sent = request.Json<JObject>();
                if ((string)sent["client_id"] != clientId || (string)sent["client_secret"] != clientSecret)
                    throw Error(401, "invalid_client", "Client authentication failed");
                var tokens = Load("tokens", new JObject());
                if (path.EndsWith("/revoke"))
                {
                    var revoked = ((JObject)tokens["access"])?.Property((string)sent["token"]);
                    if (revoked == null) throw Error(400, "invalid_grant", "The token is not known");
                    revoked.Remove();
                    foreach (var refresh in ((JObject)tokens["refresh"]).Properties().Where(p => JToken.DeepEquals(p.Value["clinic"], revoked.Value["clinic"]) && JToken.DeepEquals(p.Value["practitioner"], revoked.Value["practitioner"])).ToList())
                        refresh.Remove();
                    Save("tokens", tokens);
                    return new JObject();
                }
                if ((string)sent["redirect_uri"] != redirectUrl) throw Error(400, "invalid_grant", "The redirect address does not match");
                JObject owner;
                if ((string)sent["grant_type"] == "authorization_code")
                {
                    var codes = Load("codes", new JObject());
                    var used = codes.Property((string)sent["code"] ?? "");
                    if (used == null) throw Error(400, "invalid_grant", "The authorization code is invalid or was used");
                    owner = (JObject)used.Value;
                    used.Remove();
                    Save("codes", codes);
                }
                else if ((string)sent["grant_type"] == "refresh_token")
                {
                    var used = ((JObject)tokens["refresh"])?.Property((string)sent["refresh_token"] ?? "");
                    if (used == null) throw Error(400, "invalid_grant", "The refresh token is invalid");
                    owner = (JObject)used.Value;
                    used.Remove();
                }
                else throw Error(400, "unsupported_grant_type", (string)sent["grant_type"]);
                return Issue(tokens, (string)owner["clinic"], (string)owner["practitioner"]);
            }

            if (path.Contains("/treatment_plans/") && !path.Contains("/api/"))
            {
                // The plan page of a draft link: the practitioner's recommendation activates the plan.
                var planId = path.Substring(path.LastIndexOf('/') + 1);
                var owner = clinics.Properties().FirstOrDefault(p => p.Value["plans"][planId] != null);
                if (owner == null) throw Error(404, "not_found", "Treatment plan " + planId + " not found");
                var plan = (JObject)owner.Value["plans"][planId];
                if (request.Method == "GET") return "<html><body>Treatment plan for " + plan["patient"] + "</body></html>";
                if ((string)plan["state"] != "draft") throw Error(422, "unprocessable_entity", "The treatment plan was activated already");
                var variants = Load("variants", new JObject());
                var variant = variants.Properties().FirstOrDefault(p => (string)p.Value["product"]["name"] == request.Value("product") && (string)p.Value["product"]["brand"]["name"] == request.Value("brand"))?.Name;
                if (variant == null)
                    variants[variant = NewId("variant")] = new JObject { ["product"] = new JObject { ["name"] = request.Value("product"), ["brand"] = new JObject { ["name"] = request.Value("brand") } } };
                Save("variants", variants);
                plan["state"] = "active";
                plan["available_at"] = DateTime.UtcNow;
                plan["recommendations"] = new JArray(new JObject
                {
                    ["variant_id"] = variant,
                    ["refill"] = request.Value("refill") == "true",
                    ["units_to_purchase"] = Int32.TryParse(request.Value("units"), out int units) ? units : 1,
                    ["dosage"] = new JObject
                    {
                        ["recommended_amount"] = request.Value("amount"), ["format"] = request.Value("format"), ["recommended_frequency"] = request.Value("frequency"),
                        ["recommended_duration"] = request.Value("duration"), ["additional_info"] = request.Value("info")
                    }
                });
                Save("clinics", clinics);
                var sentPlan = new JObject
                {
                    ["id"] = planId, ["state"] = plan["state"], ["available_at"] = plan["available_at"], ["practitioner"] = new JObject { ["id"] = plan["practitioner"] },
                    ["patient"] = new JObject { ["id"] = plan["patient"] }, ["recommendations"] = plan["recommendations"]
                };
                var events = Load("events", new List<string>());
                events.Add(new JObject { ["event"] = new JObject { ["type"] = "treatment_plan.created", ["clinic_id"] = owner.Name, ["integration_id"] = owner.Name, ["data"] = new JObject { ["treatment_plan"] = sentPlan } } }.ToString());
                Save("events", events);
                return new JObject { ["treatment_plan"] = sentPlan };
            }

            var session = Session(request);
            var own = (JObject)clinics[(string)session["clinic"]];
            if (path.EndsWith("/api/clinic") && request.Method == "GET")
                return new JObject { ["clinic"] = new JObject { ["id"] = session["clinic"], ["name"] = own["name"] } };
            if (path.EndsWith("/api/clinic/practitioners") && request.Method == "GET")
                return new JObject { ["practitioners"] = new JArray(((JObject)own["practitioners"]).Properties().Select(p => new JObject { ["id"] = p.Name, ["first_name"] = p.Value["first_name"], ["last_name"] = p.Value["last_name"] })) };
            if (path.Contains("/api/clinic/patients/") && request.Method == "PATCH")
            {
                var patient = (JObject)own["patients"][path.Substring(path.LastIndexOf('/') + 1)];
                if (patient == null) throw Error(404, "not_found", "Patient not found");
                patient.Merge(PatientOf(request.Json<JObject>()));
                Save("clinics", clinics);
                return new JObject { ["patient"] = new JObject(patient.Properties()) { ["id"] = path.Substring(path.LastIndexOf('/') + 1) } };
            }
            if (path.EndsWith("/api/clinic/dynamic_links/treatment_plans") && request.Method == "POST")
            {
                var sent = request.Json<JObject>();
                var practitioner = (string)sent["practitioner"]?["id"];
                if (practitioner == null || own["practitioners"][practitioner] == null) throw Error(422, "unprocessable_entity", "Practitioner " + practitioner + " is not one of the clinic's");
                var patients = (JObject)own["patients"];
                var email = (string)sent["patient"]?["email"];
                var patientId = String.IsNullOrEmpty(email) ? null : patients.Properties().FirstOrDefault(p => (string)p.Value["email"] == email)?.Name;
                if (patientId == null) patients[patientId = NewId("patient")] = PatientOf((JObject)sent["patient"]);
                var planId = NewId("plan");
                ((JObject)own["plans"])[planId] = new JObject { ["patient"] = patientId, ["practitioner"] = practitioner, ["state"] = "draft" };
                Save("clinics", clinics);
                return new JObject { ["dynamic_links"] = new JObject { ["redirect_url"] = new Uri(Address, "/treatment_plans/" + planId).ToString(), ["patient"] = new JObject { ["id"] = patientId } } };
            }
            if (path.Contains("/api/catalog/variants/") && request.Method == "GET")
            {
                var id = path.Substring(path.LastIndexOf('/') + 1);
                var variant = (JObject)Load("variants", new JObject())[id];
                if (variant == null) throw Error(404, "not_found", "Variant " + id + " not found");
                return new JObject { ["variant"] = new JObject(variant.Properties()) { ["id"] = id } };
            }
            throw Error(404, "not_found", request.Method + " " + path);
        }
    }
}

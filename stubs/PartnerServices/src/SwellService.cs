// Stands for the patient messaging partner's API (setting SwellApiUrl). A practice's account there (a company, its
// user and the API token its dashboard shows, made by Account here) is kept in <folder>/accounts.json. With the API
// token (header X-SWELL-API-TOKEN): the account's users, a user's single sign-on token, and the webhook that takes
// the practice's payloads: a payload of appointment 99999999 names a provider or a location that the company's
// appointments are booked with; any other is an appointment, kept with its status (New, Update, Delete) and refused
// with 422 while its provider or location is not one the company was given. Teams are read with the sign-on token.
// A company's providers, locations and appointments are <folder>/companies/<id>.json. Unknown tokens get 401 with
// a message, as the code reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class SwellService : HttpStandIn
    {
        public class Company
        {
            public int Id, UserId;
            public string Name, ApiToken, SsoToken;
        }

        public class Records
        {
            public Dictionary<string, string> Providers = new Dictionary<string, string>(), Locations = new Dictionary<string, string>();
            public Dictionary<string, JObject> Appointments = new Dictionary<string, JObject>();
        }

        public SwellService(string address) : base("SwellService", address)
        {
        }

        List<Company> Companies() => Load("accounts", new List<Company>());

        /// <summary>The account of the company named, made when it has none: its API token, as the dashboard shows it.</summary>
        public string Account(string name)
        {
            lock (this)
            {
                var companies = Companies();
                var company = companies.FirstOrDefault(c => c.Name == name);
                if (company == null)
                {
                    companies.Add(company = new Company { Id = 1000 + companies.Count + 1, UserId = 5000 + companies.Count + 1, Name = name, ApiToken = Guid.NewGuid().ToString("N") });
                    Save("accounts", companies);
                }
                return company.ApiToken;
            }
        }

        /// <summary>What the company was sent: its providers, locations and appointments.</summary>
        public Records Of(int companyId)
        {
            lock (this)
                return Load("companies/" + companyId, new Records());
        }

        static StandInException Refused(int status, string message) => new StandInException(status, new JObject { ["message"] = message }.ToString());

        protected override object Answer(StandInRequest request)
        {
            var companies = Companies();
            var path = request.Path.TrimEnd('/');
            if (path == "/api/v1/teams")
            {
                var bySso = companies.FirstOrDefault(c => c.SsoToken != null && c.SsoToken == request.Value("token"));
                if (bySso == null) throw Refused(401, "Invalid token");
                return new { data = new[] { new { id = bySso.Id, name = bySso.Name } } };
            }
            var company = companies.FirstOrDefault(c => c.ApiToken == request.Request.Headers["X-SWELL-API-TOKEN"]);
            if (company == null) throw Refused(401, "Invalid API token");
            switch (path)
            {
                case "/api/v1/integrations/users":
                    return new { users = new[] { new { userId = company.UserId } } };
                case "/api/v1/integrations/users/sso-token":
                    if (request.Value("userId") != company.UserId.ToString()) throw Refused(403, "The user is not one of the account's");
                    company.SsoToken = Guid.NewGuid().ToString("N");
                    Save("accounts", companies);
                    return new { token = company.SsoToken };
                case "/api/v1/integrations/webhook":
                    var sent = request.Json<JObject>();
                    if ((string)sent["company_id"] != company.Id.ToString()) throw Refused(403, "The company is not the account's");
                    var records = Of(company.Id);
                    string provider = (string)sent["provider"]?["id"], location = (string)sent["location"]?["id"];
                    if ((string)sent["appt_id"] == "99999999")
                    {
                        if (provider != "0") records.Providers[provider] = (string)sent["provider"]["name"];
                        if (location != "0") records.Locations[location] = (string)sent["location"]["name"];
                    }
                    else
                    {
                        if (!records.Providers.ContainsKey(provider ?? "")) throw new StandInException(422, JsonConvert.SerializeObject("Unknown provider " + provider));
                        if (!records.Locations.ContainsKey(location ?? "")) throw new StandInException(422, JsonConvert.SerializeObject("Unknown location " + location));
                        records.Appointments[(string)sent["appt_id"]] = sent;
                    }
                    Save("companies/" + company.Id, records);
                    return JsonConvert.SerializeObject("received");
            }
            throw Refused(404, "Not found");
        }
    }
}

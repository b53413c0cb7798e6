// Stands for the booking service API (setting JaltaLioBookingApiUrl), which keeps each practice's online booking
// catalog: providers, locations, appointment types, procedures, products and sales packages, the links between
// appointment types and locations or providers, the merchant flag, and the practice's booking code. A practice's
// catalog is the file <folder>/<applicationId>/<practiceName>.json. POST adds or replaces an entry, PUT changes one
// that is there (404 otherwise); calls without a bearer token are refused with 401.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    /// <summary>
    /// Answers each call from the path segment after /api and first checks only that the
    /// Authorization header is "Bearer " followed by some text. Catalog entries go through Put,
    /// which loads the practice file, finds the entry by its catalog's id field and merges the sent
    /// fields into it, or into an empty object on insert, and then saves the file. Practice codes
    /// count up as six digits, so the first name asked for gets "000001".
    /// </summary>
    public class BookingService : HttpStandIn
    {
        public BookingService(string address) : base("BookingService", address)
        {
        }

        static string Key(JObject entry, string catalog)
        {
            switch (catalog)
            {
                case "AppointmentTypes": return (string)entry["eventTypeId"];
                case "Providers": return (string)entry["providerId"];
                case "Locations": return (string)entry["locationId"];
                case "Procedures": return (string)entry["procedureId"];
                case "Products": return (string)entry["productId"];
                default: return (string)entry["salesPackageId"];
            }
        }

        string PracticeFile(JObject entry) => (string)entry["applicationId"] + "/" + (string)entry["practiceName"];

        JObject Catalog(string file) => Load(file, new JObject());

        void Put(JObject entry, string catalog, bool insert)
        {
            var file = PracticeFile(entry);
            var practice = Catalog(file);
            var list = (JObject)(practice[catalog] ?? (practice[catalog] = new JObject()));
            var key = Key(entry, catalog);
            if (!insert && list[key] == null)
                throw new StandInException(404, new JObject { ["message"] = catalog + " " + key + " not found" }.ToString());
            var merged = (JObject)(insert ? new JObject() : list[key]);
            merged.Merge(entry);
            list[key] = merged;
            Save(file, practice);
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Length <= 7)
                throw new StandInException(401, new JObject { ["message"] = "Authorization has been denied for this request." }.ToString());
            var path = request.Path.TrimEnd('/').Split('/').Skip(2).ToArray(); // after /api
            var catalog = path[0];

            if (catalog == "Practice" && request.Method == "GET")
            {
                var name = request.Value("practiceName");
                var codes = Load("codes", new Dictionary<string, string>());
                if (!codes.TryGetValue(name, out string code))
                    codes[name] = code = (codes.Count + 1).ToString("D6");
                Save("codes", codes);
                return new { code };
            }
            if (catalog == "Practices")
            {
                var body = JObject.Parse(request.Body);
                if (path[1] == "Merchant")
                {
                    var practice = Catalog(PracticeFile(body));
                    practice["practiceHasMerchant"] = body["practiceHasMerchant"];
                    practice["merchantLocations"] = body["locations"];
                    Save(PracticeFile(body), practice);
                }
                else if (request.Method == "DELETE")
                    Save(PracticeFile(body), new JObject());
                else
                {
                    var source = Catalog((string)body["applicationId"] + "/" + (string)body["sourcePracticeName"]);
                    Save((string)body["applicationId"] + "/" + (string)body["targetPracticeName"], source);
                }
                return null;
            }
            if (path.Length > 1 && path[1] == "Batch")
            {
                foreach (JObject entry in JArray.Parse(request.Body)) Put(entry, catalog, true);
                return null;
            }
            var sent = JObject.Parse(request.Body);
            if (catalog == "AppointmentTypes" && path.Length > 1)
            {
                // The links of appointment types to locations or providers replace the practice's list.
                var practice = Catalog(PracticeFile(sent));
                practice["appointmentTypes" + path[1]] = sent["appointmentTypes" + path[1]];
                Save(PracticeFile(sent), practice);
                return null;
            }
            if (catalog == "SalesPackages" && path.Length > 1)
            {
                Put(sent, catalog, false);
                return null;
            }
            Put(sent, catalog, request.Method == "POST");
            return null;
        }
    }
}

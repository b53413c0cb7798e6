// Stands for the CoverWell API (setting CoverWellApiUrl, the address the data is posted to): a business sends the
// coverage data of an invoice (the patient, the invoice totals, its procedures, products, CoverWell charge and
// payments) with its API key in the x-api-key header. The key must be one CoverWell issued (Key); any other is refused
// with 403. The data is refused ("Success: False, Error: ...") without the key's business id, an invoice id, the patient's first
// and last name, or an e-mail address or phone; otherwise it is kept as an event of the invoice and answered
// "Success: True, EventID: <id>". State: keys, and events/<business>/<invoice>.json, the events of each invoice.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class CoverWellService : HttpStandIn
    {
        public CoverWellService(string address) : base("CoverWellService", address)
        {
        }

        /// <summary>The API key that CoverWell issues to a business.</summary>
        public void Key(string apiKey, string business)
        {
            lock (this)
            {
                var keys = Load("keys", new Dictionary<string, string>());
                keys[apiKey] = business;
                Save("keys", keys);
            }
        }

        protected override object Answer(StandInRequest request)
        {
            var keys = Load("keys", new Dictionary<string, string>());
            if (!keys.TryGetValue(request.Request.Headers["x-api-key"] ?? "", out string business))
                throw new StandInException(403, "Forbidden: invalid API key");
            var sent = JObject.Parse(request.Body);
            var missing = new List<string>();
            if ((string)sent["Business_Id"] != business) missing.Add("Business_Id of the key");
            if (((int?)sent["Invoice_Id"] ?? 0) <= 0) missing.Add("Invoice_Id");
            if (string.IsNullOrEmpty((string)sent["First_Name"]) || string.IsNullOrEmpty((string)sent["Last_Name"])) missing.Add("patient name");
            if (string.IsNullOrEmpty((string)sent["Email"]) && string.IsNullOrEmpty((string)sent["Phone"])) missing.Add("e-mail or phone");
            if (missing.Count > 0) return "Success: False, Error: missing " + String.Join(", ", missing);
            var file = "events/" + (string)sent["Business_Id"] + "/" + (int)sent["Invoice_Id"];
            var events = Load(file, new JArray());
            var eventId = Guid.NewGuid().ToString("N").Substring(0, 16);
            events.Add(new JObject { ["EventID"] = eventId, ["Received"] = DateTime.UtcNow, ["Data"] = sent });
            Save(file, events);
            return "Success: True, EventID: " + eventId;
        }
    }
}

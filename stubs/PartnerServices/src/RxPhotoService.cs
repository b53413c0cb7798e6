// Stands for the pharmacy photo partner's webhook (its address is the SSM parameter that the setting
// RXIntegration.WebhookSignal.Url names), which takes the practice's patient events: a "patients.merge" event
// has the partner file the source patient's records under the target patient. Each practice's merges are kept
// in <folder>/<practice>.json (source id: target id), in the order they came; a patient merged away is not
// merged again (409), nor into itself (400). Calls without a bearer token are refused with 401.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class RxPhotoService : HttpStandIn
    {
        public RxPhotoService(string address) : base("RxPhotoService", address)
        {
        }

        static string Name(string practice) => practice.ToLowerInvariant();

        /// <summary>The practice's merges: each patient merged away, with the patient now holding its records.</summary>
        public Dictionary<string, string> Merges(string practice)
        {
            lock (this)
                return Load(Name(practice), new Dictionary<string, string>());
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Trim() == "Bearer")
                throw new StandInException(401, "{\"error\": \"unauthorized\"}");
            if (request.Method != "POST") throw new StandInException(405, "{\"error\": \"method not allowed\"}");
            var sent = request.Json<JObject>();
            if ((string)sent["type"] != "patients.merge")
                throw new StandInException(400, "{\"error\": \"unknown event type " + (string)sent["type"] + "\"}");
            var data = (JObject)sent["data"];
            string practice = (string)data?["practice"], source = (string)data?["source_id"], target = (string)data?["target_id"];
            if (String.IsNullOrEmpty(practice) || String.IsNullOrEmpty(source) || String.IsNullOrEmpty(target) || source == target)
                throw new StandInException(400, "{\"error\": \"a merge names the practice and two different patients\"}");
            var merges = Merges(practice);
            if (merges.ContainsKey(source))
                throw new StandInException(409, "{\"error\": \"patient " + source + " was merged into " + merges[source] + "\"}");
            // The records filed under the source go to the target, with those merged into the source before.
            foreach (var earlier in new List<string>(merges.Keys))
                if (merges[earlier] == source) merges[earlier] = target;
            merges[source] = target;
            Save(Name(practice), merges);
            return new { id = (string)sent["id"], received = true };
        }
    }
}

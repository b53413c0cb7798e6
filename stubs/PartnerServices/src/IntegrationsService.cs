// Stands for the integrations API (setting JaltaLioIntegrationsApiUrl), which takes a practice's patient and
// appointment events to hand them on to the partners that the practice has connected: POST
// /api/Integrations/<practice>/SyncOuts/Patients or .../Appointments adds the event to the practice's sync-outs,
// the file <folder>/<practice>.json, and answers it with its number; PUT /api/Practices/<practice> keeps
// whether the practice is disabled. Calls without a bearer token are refused with 401, an event without its
// patient with 400.
using System;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class IntegrationsService : HttpStandIn
    {
        public IntegrationsService(string address) : base("IntegrationsService", address)
        {
        }

        /// <summary>The events sent for the practice, in the order they came.</summary>
        public JArray SyncOuts(string practice) => (JArray)Load(practice.ToLowerInvariant(), new JObject())["syncOuts"] ?? new JArray();

        protected override object Answer(StandInRequest request)
        {
            if (!(request.Request.Headers["Authorization"] ?? "").StartsWith("Bearer ") || request.Request.Headers["Authorization"].Trim() == "Bearer")
                throw new StandInException(401, "{\"title\": \"Unauthorized\"}");
            var parts = request.Path.Trim('/').Split('/');
            if (request.Method == "PUT" && parts.Length == 3 && parts[1] == "Practices")
            {
                var practice = Load(parts[2].ToLowerInvariant(), new JObject());
                practice["disabled"] = (bool?)request.Json<JObject>()["disabled"] ?? false;
                Save(parts[2].ToLowerInvariant(), practice);
                return new { practiceMembershipUserName = parts[2], disabled = practice["disabled"] };
            }
            if (request.Method == "POST" && parts.Length == 5 && parts[1] == "Integrations" && parts[3] == "SyncOuts" && (parts[4] == "Patients" || parts[4] == "Appointments"))
            {
                var sent = request.Json<JObject>();
                if ((int?)sent["patientId"] == null || (int)sent["patientId"] <= 0)
                    throw new StandInException(400, "{\"title\": \"Bad Request\", \"errors\": {\"patientId\": [\"The patient is required.\"]}}");
                var practice = Load(parts[2].ToLowerInvariant(), new JObject());
                var syncOuts = (JArray)(practice["syncOuts"] ?? (practice["syncOuts"] = new JArray()));
                var syncOut = new JObject
                {
                    ["id"] = syncOuts.Count + 1,
                    ["type"] = parts[4] == "Patients" ? "Patient" : "Appointment",
                    ["patientId"] = sent["patientId"],
                    ["appointmentId"] = sent["appointmentId"],
                    ["event"] = sent["event"],
                    ["received"] = DateTime.UtcNow
                };
                syncOuts.Add(syncOut);
                Save(parts[2].ToLowerInvariant(), practice);
                return syncOut;
            }
            throw new StandInException(404, "{\"title\": \"Not Found\"}");
        }
    }
}

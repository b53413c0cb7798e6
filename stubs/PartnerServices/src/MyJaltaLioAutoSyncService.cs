// Stands for the patient portal's auto-sync API (setting JaltaLioMyJaltaLioSyncApiUrl): POST /api/user/token signs in
// the practice's sync user (the user, password and practice id that the SSM parameters MyJaltaLioAutoSync/... hold,
// given here) and answers {"value": token}; POST /api/patient/sync, with that token, asks the portal to sync a
// practice's patient: the request is queued (<folder>/syncs.json) for the portal's worker (TakeSyncs) and answered
// 204. Wrong credentials get 401, a sync without a valid token 401, one without its patient 400.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class MyJaltaLioAutoSyncService : HttpStandIn
    {
        readonly string user, password, practiceId;

        public MyJaltaLioAutoSyncService(string address, string user, string password, string practiceId) : base("MyJaltaLioAutoSyncService", address)
        {
            this.user = user;
            this.password = password;
            this.practiceId = practiceId;
        }

        /// <summary>The syncs asked for since the last call, in the order they came: practice, patient id and portal id.</summary>
        public List<JObject> TakeSyncs()
        {
            lock (this)
            {
                var syncs = Load("syncs", new List<JObject>());
                Save("syncs", new List<JObject>());
                return syncs;
            }
        }

        protected override object Answer(StandInRequest request)
        {
            var sent = request.Json<JObject>() ?? new JObject();
            var tokens = Load("tokens", new List<string>());
            if (request.Method == "POST" && request.Path.TrimEnd('/') == "/api/user/token")
            {
                if ((string)sent["user"] != user || (string)sent["password"] != password || (string)sent["practiceId"] != practiceId)
                    throw new StandInException(401, "{\"message\": \"Invalid user, password or practice\"}");
                var token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                Save("tokens", tokens);
                return new { value = token };
            }
            if (request.Method == "POST" && request.Path.TrimEnd('/') == "/api/patient/sync")
            {
                var authorization = request.Request.Headers["Authorization"] ?? "";
                if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
                    throw new StandInException(401, "{\"message\": \"Authorization has been denied for this request.\"}");
                if ((int?)sent["patientId"] == null || (int)sent["patientId"] <= 0 || String.IsNullOrEmpty((string)sent["practiceMembershipUserName"]))
                    throw new StandInException(400, "{\"message\": \"The practice and the patient are required\"}");
                var syncs = Load("syncs", new List<JObject>());
                sent["received"] = DateTime.UtcNow;
                syncs.Add(sent);
                Save("syncs", syncs);
                throw new StandInException(204, "");
            }
            throw new StandInException(404, "{\"message\": \"Not found\"}");
        }
    }
}

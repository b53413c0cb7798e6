// Stands for the suite's payments API (setting JaltaLioApiUrl): POST /api/Payments/Requests opens a payment request
// for a patient bill of a practice (practice_id, patient_bill_id, user_id, multiple) and answers its id, the token of
// the bill's payment link and receipt. A call without a bearer token is refused with 401, one without a practice or a
// bill with 400. A request for a bill that has one open already answers that one (when multiple is true, the link
// serves more than one payment). State: requests.json, the requests by id.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class PaymentsApi : HttpStandIn
    {
        public PaymentsApi(string address) : base("PaymentsApi", address)
        {
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Length <= 7)
                throw new StandInException(401, new JObject { ["message"] = "Authorization has been denied for this request." }.ToString());
            if (request.Method != "POST" || !request.Path.TrimEnd('/').EndsWith("/api/Payments/Requests"))
                throw new StandInException(404, new JObject { ["message"] = "No resource " + request.Path }.ToString());
            var sent = JObject.Parse(request.Body);
            int practiceId = (int?)sent["practice_id"] ?? 0, billId = (int?)sent["patient_bill_id"] ?? 0;
            if (practiceId <= 0 || billId <= 0)
                throw new StandInException(400, new JObject { ["message"] = "practice_id and patient_bill_id are required" }.ToString());
            var requests = Load("requests", new Dictionary<string, JObject>());
            var open = requests.Values.FirstOrDefault(r => (int)r["practice_id"] == practiceId && (int)r["patient_bill_id"] == billId && ((bool?)r["multiple"] ?? false));
            if (open != null && (bool?)sent["multiple"] == true) return open;
            sent["id"] = Guid.NewGuid().ToString("N");
            sent["created"] = DateTime.UtcNow;
            requests[(string)sent["id"]] = sent;
            Save("requests", requests);
            return sent;
        }
    }
}

// Stands for the Walnut pay-over-time API (setting WalnutApiUrl): session tokens (oauth/token), a provider read by its
// public key, and the bills of a provider: create, fetch, void and refund. Session tokens are given for the platform's
// client id and secret (Platform) or for a provider's public and secret key; any other pair is refused. A provider and
// its locations exist once the practice has signed up with Walnut (SignUp, once for a name, which gives the public key). A provider's
// calls carry its session token in the sessionToken header ("Bearer ..."); an unknown or expired token is refused with
// 401. A bill needs a location of the provider, an amount above 0, and the patient's name, date of birth, e-mail and
// phone; it starts INCOMPLETE. The patient completes it on Walnut's side by paying its first part with a card
// (PatientPays): the test card 4000000000000002 is declined and leaves the bill as it was, another valid card
// (Luhn check) makes it COMPLETED. Only an INCOMPLETE, PROCESSING or CONFIRMING bill can be voided (it becomes
// CANCELED); only a COMPLETED or PARTIALLY_REFUNDED bill can be refunded, up to what is left of it. State: platform,
// providers (by public key), tokens and bills.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class WalnutService : HttpStandIn
    {
        /// <summary>The card that Walnut declines.</summary>
        public const string DeclinedCard = "4000000000000002";
        const int TokenSeconds = 3600;

        public WalnutService(string address) : base("WalnutService", address)
        {
        }

        /// <summary>The client id and secret that Walnut issued to the platform.</summary>
        public void Platform(string clientId, string clientSecret)
        {
            lock (this) Save("platform", new JObject { ["clientId"] = clientId, ["clientSecret"] = clientSecret });
        }

        /// <summary>A practice's sign-up: a provider with its locations (once for a name). Returns the provider's public key.</summary>
        public string SignUp(string providerName, params string[] locations)
        {
            lock (this)
            {
                var providers = Providers();
                var known = providers.Values.FirstOrDefault(p => (string)p["providerName"] == providerName);
                if (known != null) return (string)known["publicKey"];
                var number = providers.Count + 1;
                var provider = new JObject
                {
                    ["providerId"] = "prv-" + number,
                    ["providerName"] = providerName,
                    ["publicKey"] = "pk_" + Guid.NewGuid().ToString("N"),
                    ["secretKey"] = "sk_" + Guid.NewGuid().ToString("N"),
                    ["providerLocations"] = new JArray(locations.Select((l, i) => new JObject { ["locationId"] = (number * 100 + i + 1).ToString(), ["locationName"] = l, ["locationAddress"] = "" }))
                };
                providers[(string)provider["publicKey"]] = provider;
                Save("providers", providers);
                return (string)provider["publicKey"];
            }
        }

        /// <summary>The patient pays the first part of a bill with a card. Returns the bill's status afterwards.</summary>
        public string PatientPays(string billId, string cardNumber)
        {
            lock (this)
            {
                var bills = Bills();
                if (!bills.TryGetValue(billId, out JObject bill)) throw new ArgumentException("Bill " + billId + " not found");
                if ((string)bill["billStatus"] == "INCOMPLETE" && cardNumber != DeclinedCard && Luhn(cardNumber))
                {
                    bill["billStatus"] = "COMPLETED";
                    bill["completedDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ssZ");
                    Save("bills", bills);
                }
                return (string)bill["billStatus"];
            }
        }

        Dictionary<string, JObject> Providers() => Load("providers", new Dictionary<string, JObject>());

        Dictionary<string, JObject> Bills() => Load("bills", new Dictionary<string, JObject>());

        static StandInException Refused(int status, string error, string message) =>
            new StandInException(status, new JObject { ["error"] = error, ["message"] = message }.ToString());

        /// <summary>Who the session token of the call was given to: "platform" or a provider's public key.</summary>
        string Caller(StandInRequest request)
        {
            var header = request.Request.Headers["sessionToken"] ?? "";
            var tokens = Load("tokens", new Dictionary<string, JObject>());
            if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out JObject token) || DateTime.UtcNow >= (DateTime)token["expires"])
                throw new StandInException(401, new JObject { ["errorCode"] = "UNAUTHORIZED", ["errorMessage"] = "Invalid or expired session token" }.ToString());
            return (string)token["owner"];
        }

        protected override object Answer(StandInRequest request)
        {
            var path = request.Path.Trim('/').Split('/');
            if (path[0] == "oauth")
            {
                var sent = JObject.Parse(request.Body);
                string clientId = (string)sent["clientId"], secret = (string)sent["clientSecret"], owner = null;
                var platform = Load<JObject>("platform");
                if (platform != null && (string)platform["clientId"] == clientId && (string)platform["clientSecret"] == secret) owner = "platform";
                else if (Providers().TryGetValue(clientId ?? "", out JObject provider) && (string)provider["secretKey"] == secret) owner = clientId;
                if (owner == null)
                    throw new StandInException(401, new JObject { ["errorCode"] = "INVALID_CLIENT", ["errorMessage"] = "Invalid client credentials" }.ToString());
                var tokens = Load("tokens", new Dictionary<string, JObject>());
                var sessionToken = Guid.NewGuid().ToString("N");
                tokens[sessionToken] = new JObject { ["owner"] = owner, ["expires"] = DateTime.UtcNow.AddSeconds(TokenSeconds) };
                Save("tokens", tokens);
                return new { sessionToken, expiresIn = TokenSeconds };
            }
            var caller = Caller(request);
            if (path[0] == "platform")
            {
                if (caller != "platform") throw new StandInException(403, new JObject { ["errorCode"] = "FORBIDDEN", ["errorMessage"] = "Platform token needed" }.ToString());
                if (!Providers().TryGetValue(request.Request.Headers["publicKey"] ?? "", out JObject provider))
                    throw new StandInException(404, new JObject { ["errorCode"] = "NOT_FOUND", ["errorMessage"] = "No provider with this public key" }.ToString());
                return new JObject { ["platformId"] = "jaltalio", ["providerInfo"] = provider };
            }
            if (caller == "platform") throw Refused(403, "Forbidden", "Provider token needed");
            var bills = Bills();
            if (path[1] == "create")
            {
                var sent = JObject.Parse(request.Body);
                var provider = Providers()[caller];
                if (!provider["providerLocations"].Any(l => (string)l["locationId"] == (string)sent["providerAddressInfoExtId"]))
                    throw Refused(400, "Bad Request", "Location " + sent["providerAddressInfoExtId"] + " is not a location of the provider");
                foreach (var field in new[] { "firstName", "lastName", "dob", "email", "phoneNumber" })
                    if (string.IsNullOrEmpty((string)sent[field])) throw Refused(400, "Bad Request", field + " is required");
                if (!Double.TryParse((string)sent["amountDue"], NumberStyles.Float, CultureInfo.InvariantCulture, out double amount) || amount <= 0)
                    throw Refused(400, "Bad Request", "amountDue must be greater than 0");
                var billId = (bills.Count + 1001).ToString();
                sent["billId"] = billId;
                sent["provider"] = caller;
                sent["billAmount"] = amount;
                sent["refunded"] = 0d;
                sent["billStatus"] = "INCOMPLETE";
                bills[billId] = sent;
                Save("bills", bills);
                return new { billId };
            }
            if (!bills.TryGetValue(path[1], out JObject bill) || (string)bill["provider"] != caller)
                throw Refused(404, "Not Found", "Bill " + path[1] + " not found");
            var status = (string)bill["billStatus"];
            if (path.Length == 2)
                return new JObject { ["billId"] = bill["billId"], ["billAmount"] = bill["billAmount"], ["billStatus"] = status, ["completedDate"] = bill["completedDate"] ?? "" };
            if (path[2] == "void")
            {
                if (status != "INCOMPLETE" && status != "PROCESSING" && status != "CONFIRMING")
                    throw Refused(400, "Bad Request", "A " + status + " bill cannot be voided");
                bill["billStatus"] = "CANCELED";
                Save("bills", bills);
                return new { success = true, status = "OK", message = "Bill voided", billStatus = "CANCELED" };
            }
            if (path[2] == "refund")
            {
                var sent = JObject.Parse(request.Body);
                if (status != "COMPLETED" && status != "PARTIALLY_REFUNDED")
                    throw Refused(400, "Bad Request", "A " + status + " bill cannot be refunded");
                double left = (double)bill["billAmount"] - (double)bill["refunded"];
                if (!Double.TryParse((string)sent["refundAmount"], NumberStyles.Float, CultureInfo.InvariantCulture, out double amount) || amount <= 0 || amount > left + 0.005)
                    throw Refused(400, "Bad Request", "refundAmount must be above 0 and at most " + left.ToString("0.00", CultureInfo.InvariantCulture));
                bill["refunded"] = (double)bill["refunded"] + amount;
                bill["billStatus"] = amount >= left - 0.005 ? "REFUNDED" : "PARTIALLY_REFUNDED";
                ((JArray)(bill["refunds"] ?? (bill["refunds"] = new JArray()))).Add(sent);
                Save("bills", bills);
                return new { success = true, status = "OK", message = "Refund applied" };
            }
            throw Refused(404, "Not Found", request.Path);
        }
    }
}

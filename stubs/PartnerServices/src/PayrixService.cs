// Stands for the Payrix card processing API (settings PayrixApiUrl, PayrixApiKey): customers, card tokens, merchants
// and their entities, terminals, card transactions (txns) and terminal transactions. Every answer is
// {"response":{"data":[...],"details":{...},"errors":[{"msg":...}]}}; a call without an APIKEY header is refused.
// A merchant exists once the processor has boarded it (Board: its entity, the merchant and one terminal), as the
// practice's sign-up with the processor does. The cards:
// - a card number that fails the Luhn check, or an expiration (MMYY) before the current month, is not tokenized;
// - the test card 4000000000000002 is tokenized, but every charge on it is declined ("Transaction declined");
// - a sale (type 1) charges a token of the processor, named by its token or its id; a refund (type 5) or a reverse (type 4) names the sale in
//   fortxn and may not exceed what is left of it; a sale can be reversed only on the day it was made (UTC), and
//   refunded only from the next day on, when it has settled;
// - a terminal transaction waits (status 0) until a card is presented at its terminal (PresentCard): the test card
//   fails it (status 2), another card approves it (status 1, with a sale of the processor as its txn); a new terminal
//   transaction fails one still waiting at the same terminal.
// The state is one JSON file per kind (customers, tokens, entities, merchants, terminals, txns, terminalTxns).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class PayrixService : HttpStandIn
    {
        /// <summary>The card that is tokenized but declined on every charge.</summary>
        public const string DeclinedCard = "4000000000000002";

        public PayrixService(string address) : base("PayrixService", address)
        {
        }

        static JObject Reply(IEnumerable<JObject> data, string error = null) => new JObject
        {
            ["response"] = new JObject
            {
                ["data"] = new JArray(data ?? new JObject[0]),
                ["details"] = new JObject { ["page"] = new JObject { ["current"] = 1, ["last"] = 1, ["hasMore"] = false } },
                ["errors"] = error == null ? new JArray() : new JArray(new JObject { ["msg"] = error })
            }
        };

        static JObject Error(string message) => Reply(null, message);

        Dictionary<string, JObject> Kind(string kind) => Load(kind, new Dictionary<string, JObject>());

        static string NewId(string kind) => "t1_" + kind + "_" + Guid.NewGuid().ToString("N").Substring(0, 23);

        JObject Add(string kind, string prefix, JObject entry)
        {
            var all = Kind(kind);
            entry["id"] = NewId(prefix);
            entry["created"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff");
            all[(string)entry["id"]] = entry;
            Save(kind, all);
            return entry;
        }

        void Put(string kind, JObject entry)
        {
            var all = Kind(kind);
            all[(string)entry["id"]] = entry;
            Save(kind, all);
        }

        /// <summary>Boards a merchant, as the processor does when a practice signs up: its entity (the business
        /// name), the merchant and one terminal. Returns the merchant id.</summary>
        public string Board(string name)
        {
            lock (this)
            {
                var entity = Add("entities", "ent", new JObject { ["name"] = name });
                var merchant = Add("merchants", "mer", new JObject { ["entity"] = entity["id"], ["status"] = 1 });
                Add("terminals", "trm", new JObject { ["merchant"] = merchant["id"], ["name"] = name + " terminal" });
                return (string)merchant["id"];
            }
        }

        /// <summary>The terminals of a merchant (id and name).</summary>
        public List<string> Terminals(string merchant)
        {
            lock (this)
                return Kind("terminals").Values.Where(t => (string)t["merchant"] == merchant).Select(t => (string)t["id"]).ToList();
        }

        /// <summary>A card presented at a terminal: the terminal's waiting transaction is approved or failed by the
        /// card rules. Returns the new status, or -1 when nothing waits at the terminal.</summary>
        public int PresentCard(string terminal, string number)
        {
            lock (this)
            {
                var waiting = Kind("terminalTxns").Values.Where(t => (string)t["terminal"] == terminal && (int)t["status"] == 0).OrderBy(t => (string)t["created"]).FirstOrDefault();
                if (waiting == null) return -1;
                if (number == DeclinedCard || !Luhn(number))
                    waiting["status"] = 2;
                else
                {
                    var sale = Add("txns", "txn", new JObject { ["merchant"] = waiting["merchant"], ["type"] = 1, ["origin"] = 1, ["total"] = waiting["total"], ["status"] = 1, ["payment"] = Masked(number), ["refunded"] = 0 });
                    waiting["status"] = 1;
                    waiting["approved"] = waiting["total"];
                    waiting["txn"] = sale["id"];
                }
                Put("terminalTxns", waiting);
                return (int)waiting["status"];
            }
        }

        static string Masked(string number) => number.Substring(0, 6) + new string('*', number.Length - 10) + number.Substring(number.Length - 4);

        protected override object Answer(StandInRequest request)
        {
            if (string.IsNullOrEmpty(request.Request.Headers["APIKEY"]))
                throw new StandInException(401, Error("Invalid API key").ToString());
            var path = request.Path.Trim('/').Split('/');
            var kind = path[0];
            var id = path.Length > 1 ? path[1] : null;

            if (request.Method == "GET")
            {
                if (kind == "terminals")
                {
                    var merchant = (request.Request.Headers["Search"] ?? "").Replace("merchant[equals]=", "");
                    return Reply(Kind("terminals").Values.Where(t => (string)t["merchant"] == merchant));
                }
                var all = Kind(kind);
                if (id == null) return Reply(all.Values);
                return Reply(all.TryGetValue(id, out JObject found) ? new[] { found } : null);
            }

            var sent = JObject.Parse(request.Body);
            switch (kind)
            {
                case "customers":
                    if (string.IsNullOrEmpty((string)sent["firstName"]) || string.IsNullOrEmpty((string)sent["lastName"])) return Error("A customer needs a first and a last name");
                    return Reply(new[] { Add("customers", "cus", sent) });
                case "tokens":
                    return Token(sent);
                case "txns":
                    return Txn(sent);
                case "terminalTxns":
                    return TerminalTxn(sent);
            }
            throw new StandInException(404, Error("Resource " + kind + " not found").ToString());
        }

        JObject Token(JObject sent)
        {
            if (!Kind("customers").ContainsKey((string)sent["customer"] ?? "")) return Error("Customer not found");
            var number = (string)sent["payment"]?["number"] ?? "";
            if (!Luhn(number)) return Error("Invalid card number");
            var expiration = (string)sent["expiration"] ?? "";
            if (expiration.Length != 4 || !expiration.All(char.IsDigit) || Int32.Parse(expiration.Substring(0, 2)) < 1 || Int32.Parse(expiration.Substring(0, 2)) > 12)
                return Error("Invalid expiration");
            var expires = new DateTime(2000 + Int32.Parse(expiration.Substring(2)), Int32.Parse(expiration.Substring(0, 2)), 1);
            if (expires < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1)) return Error("Card expired");
            var token = new JObject
            {
                ["customer"] = sent["customer"],
                ["token"] = Guid.NewGuid().ToString("N"),
                ["expiration"] = expiration,
                ["payment"] = new JObject { ["number"] = number.Substring(number.Length - 4), ["bin"] = number.Substring(0, 6), ["declined"] = number == DeclinedCard }
            };
            return Reply(new[] { Add("tokens", "tok", token) });
        }

        JObject Txn(JObject sent)
        {
            int type = (int?)sent["type"] ?? 0;
            int total = (int?)sent["total"] ?? 0;
            if (total <= 0) return Error("Total must be greater than 0");
            var txns = Kind("txns");
            if (type == 1)
            {
                if (!Kind("merchants").ContainsKey((string)sent["merchant"] ?? "")) return Error("Merchant not found");
                var token = Kind("tokens").Values.FirstOrDefault(t => (string)t["token"] == (string)sent["token"] || (string)t["id"] == (string)sent["token"]);
                if (token == null) return Error("Token not found");
                if ((bool)token["payment"]["declined"])
                {
                    Add("txns", "txn", new JObject { ["merchant"] = sent["merchant"], ["type"] = 1, ["origin"] = sent["origin"], ["token"] = sent["token"], ["total"] = total, ["status"] = 2 });
                    return Error("Transaction declined");
                }
                return Reply(new[] { Add("txns", "txn", new JObject { ["merchant"] = sent["merchant"], ["type"] = 1, ["origin"] = sent["origin"], ["token"] = sent["token"], ["total"] = total, ["status"] = 1, ["refunded"] = 0 }) });
            }
            if (type == 4 || type == 5)
            {
                if (!txns.TryGetValue((string)sent["fortxn"] ?? "", out JObject sale) || (int)sale["type"] != 1 || (int)sale["status"] != 1) return Error("Transaction to " + (type == 4 ? "reverse" : "refund") + " not found");
                bool settled = DateTime.Parse((string)sale["created"]).Date < DateTime.UtcNow.Date;
                if (type == 4 && settled) return Error("Settled transactions cannot be reversed");
                if (type == 5 && !settled) return Error("Unsettled transactions cannot be refunded");
                if (total > (int)sale["total"] - (int)sale["refunded"]) return Error("Total exceeds the amount remaining on the transaction");
                sale["refunded"] = (int)sale["refunded"] + total;
                Put("txns", sale);
                return Reply(new[] { Add("txns", "txn", new JObject { ["merchant"] = sale["merchant"], ["type"] = type, ["fortxn"] = sale["id"], ["total"] = total, ["status"] = 1 }) });
            }
            return Error("Transaction type " + type + " not supported");
        }

        JObject TerminalTxn(JObject sent)
        {
            int type = (int?)sent["type"] ?? 1;
            int total = (int?)sent["total"] ?? 0;
            var terminal = Kind("terminals").Values.FirstOrDefault(t => (string)t["id"] == (string)sent["terminal"] && (string)t["merchant"] == (string)sent["merchant"]);
            if (terminal == null) return Error("Terminal not found for the merchant");
            if (total <= 0) return Error("Total must be greater than 0");
            if (type == 4)
            {
                var payment = Kind("terminalTxns").Values.FirstOrDefault(t => (string)t["id"] == (string)sent["paymentId"]);
                if (payment == null || (int)payment["status"] != 1) return Error("Terminal transaction to reverse not found");
                var sale = Kind("txns")[(string)payment["txn"]];
                if (total > (int)sale["total"] - (int)sale["refunded"]) return Error("Total exceeds the amount remaining on the transaction");
                sale["refunded"] = (int)sale["refunded"] + total;
                Put("txns", sale);
                return Reply(new[] { Add("terminalTxns", "ttx", new JObject { ["merchant"] = sent["merchant"], ["terminal"] = sent["terminal"], ["type"] = 4, ["paymentId"] = payment["id"], ["total"] = total, ["status"] = 1, ["approved"] = total, ["signature"] = 0, ["tip"] = 0 }) });
            }
            // The terminal takes one payment at a time: one still waiting there fails.
            foreach (var waiting in Kind("terminalTxns").Values.Where(t => (string)t["terminal"] == (string)sent["terminal"] && (int)t["status"] == 0))
            {
                waiting["status"] = 2;
                Put("terminalTxns", waiting);
            }
            return Reply(new[] { Add("terminalTxns", "ttx", new JObject { ["merchant"] = sent["merchant"], ["terminal"] = sent["terminal"], ["type"] = type, ["total"] = total, ["status"] = 0, ["approved"] = 0, ["signature"] = 0, ["tip"] = 0 }) });
        }
    }
}

// Stands for the Booker booking system's merchant API (settings Booker.BaseUrl and Booker.SubscriptionKey), from which a
// practice imports what a spa kept there. A merchant's account (Merchant here: its id and the API's access token)
// holds what the spa did in Booker itself (Location, Employee, Customer, Book, Cancel here): its locations,
// employees, customers and appointments, kept in <folder>/merchants.json. The API (POST with a JSON body, the
// subscription key in the header Ocp-Apim-Subscription-Key) answers the merchant's locations, a location's
// employees, its customers created, and its appointments by date or modified within a period, a page at a time in
// the order they were created, as {"IsSuccess": true, "Results" (or "Customers"): [...]}. An unknown key or token
// is answered {"IsSuccess": false} with its error code and message.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class BookerService : HttpStandIn
    {
        readonly string subscriptionKey;

        public BookerService(string address, string subscriptionKey) : base("BookerService", address)
        {
            this.subscriptionKey = subscriptionKey;
        }

        JArray Merchants() => Load("merchants", new JArray());

        /// <summary>Runs a change on the merchant named (made when new) and keeps it; answers what the change gives.</summary>
        T Change<T>(string name, Func<JObject, T> change)
        {
            lock (this)
            {
                var merchants = Merchants();
                var merchant = merchants.Children<JObject>().FirstOrDefault(m => (string)m["Name"] == name);
                if (merchant == null)
                    merchants.Add(merchant = new JObject
                    {
                        ["Name"] = name, ["ID"] = 30000 + merchants.Count + 1, ["AccessToken"] = Guid.NewGuid().ToString("N"),
                        ["Locations"] = new JArray(), ["Employees"] = new JArray(), ["Customers"] = new JArray(), ["Appointments"] = new JArray()
                    });
                var answer = change(merchant);
                Save("merchants", merchants);
                return answer;
            }
        }

        static int NextId(JArray list, int first) => list.Count == 0 ? first : list.Max(i => (int)i["ID"]) + 1;

        /// <summary>The merchant's id and access token (the account is made when new).</summary>
        public Tuple<int, string> Merchant(string name) => Change(name, m => Tuple.Create((int)m["ID"], (string)m["AccessToken"]));

        /// <summary>The merchant's location of that name, added when new.</summary>
        public int Location(string merchant, string name) => Change(merchant, m =>
        {
            var locations = (JArray)m["Locations"];
            var location = locations.FirstOrDefault(l => (string)l["BusinessName"] == name);
            if (location == null) locations.Add(location = new JObject { ["ID"] = NextId(locations, 100), ["BusinessName"] = name });
            return (int)location["ID"];
        });

        /// <summary>The employee of that name at the location, added when new.</summary>
        public int Employee(string merchant, int locationId, string first, string last) => Change(merchant, m =>
        {
            var employees = (JArray)m["Employees"];
            var employee = employees.FirstOrDefault(e => (int)e["LocationID"] == locationId && (string)e["FirstName"] == first && (string)e["LastName"] == last);
            if (employee == null) employees.Add(employee = new JObject { ["ID"] = NextId(employees, 200), ["LocationID"] = locationId, ["FirstName"] = first, ["LastName"] = last });
            return (int)employee["ID"];
        });

        /// <summary>The customer of the location with that e-mail address, added when new, else changed.</summary>
        public int Customer(string merchant, int locationId, string first, string last, DateTime birth, string cell, string email) => Change(merchant, m =>
        {
            var customers = (JArray)m["Customers"];
            var customer = (JObject)customers.FirstOrDefault(c => (int)c["LocationID"] == locationId && (string)c["Email"] == email);
            if (customer == null) customers.Add(customer = new JObject { ["ID"] = NextId(customers, 5000), ["LocationID"] = locationId, ["DateCreated"] = DateTime.Now, ["IsActive"] = true });
            customer["FirstName"] = first;
            customer["LastName"] = last;
            customer["DateOfBirth"] = birth;
            customer["CellPhone"] = cell;
            customer["Email"] = email;
            customer["AllowReceiveEmails"] = customer["AllowReceiveSMS"] = true;
            customer["DateModified"] = DateTime.Now;
            return (int)customer["ID"];
        });

        /// <summary>An appointment of the customer with the employee at the location.</summary>
        public int Book(string merchant, int locationId, int employeeId, int customerId, DateTime start, int minutes, string treatment) => Change(merchant, m =>
        {
            var appointments = (JArray)m["Appointments"];
            var employee = m["Employees"].First(e => (int)e["ID"] == employeeId);
            var appointment = new JObject
            {
                ["ID"] = NextId(appointments, 70000), ["LocationID"] = locationId, ["CustomerID"] = customerId, ["StartDateTime"] = start, ["EndDateTime"] = start.AddMinutes(minutes),
                ["TreatmentID"] = 0, ["TreatmentName"] = treatment, ["EmployeeID"] = employeeId, ["EmployeeFirstName"] = employee["FirstName"], ["EmployeeLastName"] = employee["LastName"],
                ["Notes"] = "", ["Confirmable"] = true, ["IsCancelled"] = false, ["IsNoShow"] = false, ["Status"] = new JObject { ["Name"] = "Booked" },
                ["DateCreated"] = DateTime.Now, ["DateModified"] = DateTime.Now
            };
            appointments.Add(appointment);
            return (int)appointment["ID"];
        });

        /// <summary>The appointment cancelled; answered as the API answers, an unknown appointment {"IsSuccess": false}.</summary>
        public JObject Cancel(string merchant, int appointmentId) => Change(merchant, m =>
        {
            var appointment = m["Appointments"].FirstOrDefault(a => (int)a["ID"] == appointmentId);
            if (appointment == null) return Failed(404, "Appointment " + appointmentId + " not found.");
            appointment["IsCancelled"] = true;
            appointment["Status"] = new JObject { ["Name"] = "Cancelled" };
            appointment["DateModified"] = DateTime.Now;
            return new JObject { ["IsSuccess"] = true };
        });

        static JObject Failed(int code, string message) => new JObject { ["IsSuccess"] = false, ["ErrorCode"] = code, ["ErrorMessage"] = message };

        /// <summary>The customer as the API gives it: its address and choices as their own objects.</summary>
        static JObject Shown(JToken customer) => new JObject
        {
            ["ID"] = customer["ID"], ["FirstName"] = customer["FirstName"], ["LastName"] = customer["LastName"], ["DateOfBirth"] = customer["DateOfBirth"],
            ["CellPhone"] = customer["CellPhone"], ["Email"] = customer["Email"], ["IsActive"] = customer["IsActive"], ["AllowReceiveEmails"] = customer["AllowReceiveEmails"],
            ["AllowReceiveSMS"] = customer["AllowReceiveSMS"], ["Address"] = new JObject { ["Country"] = new JObject { ["Name"] = "United States" } }
        };

        protected override object Answer(StandInRequest request)
        {
            if (request.Request.Headers["Ocp-Apim-Subscription-Key"] != subscriptionKey)
                return Failed(401, "Access denied due to invalid subscription key.");
            var sent = request.Json<JObject>();
            var merchant = Merchants().Children<JObject>().FirstOrDefault(m => (string)m["AccessToken"] == (string)sent["AccessToken"]);
            if (merchant == null) return Failed(1001, "Invalid access token.");
            int? location = (int?)sent["LocationId"];
            IEnumerable<JToken> Page(IEnumerable<JToken> items) => (bool?)sent["Paginate"] == true
                ? items.OrderBy(i => (DateTime)i["DateCreated"]).Skip(((int)sent["Page"] - 1) * (int)sent["PageSize"]).Take((int)sent["PageSize"])
                : items;
            bool Within(JToken item, string field, string from, string to) =>
                (sent[from] == null || (DateTime)item[field] >= (DateTime)sent[from]) && (sent[to] == null || (DateTime)item[field] <= (DateTime)sent[to]);
            switch (request.Path.TrimEnd('/').Split('/').Last())
            {
                case "locations":
                    return new JObject { ["IsSuccess"] = true, ["Results"] = merchant["Locations"] };
                case "employees":
                    return new JObject { ["IsSuccess"] = true, ["Results"] = new JArray(merchant["Employees"].Where(e => location == null || (int)e["LocationID"] == location)) };
                case "customers":
                    var customers = merchant["Customers"].Where(c => (location == null || (int)c["LocationID"] == location) && Within(c, "DateCreated", "FromCreatedDate", "ToCreatedDate")
                        && Within(c, "DateModified", "FromModifiedDate", "ToModifiedDate"));
                    return new JObject { ["IsSuccess"] = true, ["Customers"] = new JArray(Page(customers).Select(c => new JObject { ["Customer"] = Shown(c) })) };
                case "appointments":
                    var appointments = merchant["Appointments"].Where(a => (location == null || (int)a["LocationID"] == location) && Within(a, "StartDateTime", "FromDate", "ToDate")
                        && Within(a, "DateModified", "FromModifiedDate", "ToModifiedDate"));
                    return new JObject
                    {
                        ["IsSuccess"] = true,
                        ["Results"] = new JArray(Page(appointments).Select(a => new JObject(((JObject)a).Properties()) { ["Customer"] = Shown(merchant["Customers"].First(c => (int)c["ID"] == (int)a["CustomerID"])) }))
                    };
            }
            return Failed(404, "Not found: " + request.Path);
        }
    }
}

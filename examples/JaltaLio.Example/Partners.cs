using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using Newtonsoft.Json.Linq;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // Job 31, 005: the suite's cloud services and its partners, each on its stand-in.
        static void RegisterPartners()
        {
            Job("db-booking-service", "PROVIDER LOCATION TYPE MINUTES   (005: a provider, a location and an appointment type added (or found); the practice's catalog as the booking service holds it, and the practice's online booking code)", args =>
            {
                if (args.Length < 4) return 1;
                using (var client = OpenDatabase())
                {
                    var setup = ProviderAt(client, args[0], args[1], args[2], Int32.Parse(args[3]));
                    Console.WriteLine("provider " + setup.ProviderId + ", location " + setup.LocationId + ", appointment type " + setup.TypeId);
                    var catalog = JObject.Parse(File.ReadAllText(Path.Combine(booking.Folder, BookingServiceInterface.ApplicationId.ToString(), client.LoggedPracticeMembershipUserName + ".json")));
                    foreach (var list in new[] { "Providers", "Locations", "AppointmentTypes" })
                        foreach (var entry in ((JObject)catalog[list] ?? new JObject()).Properties())
                            Console.WriteLine("  booking service " + list + " " + entry.Name + ": " + String.Join(", ", ((JObject)entry.Value).Properties()
                                .Where(p => p.Name != "applicationId" && p.Name != "practiceName" && p.Value.Type != JTokenType.Null && p.Value.ToString() != "").Select(p => p.Name + "=" + p.Value)));
                    Console.WriteLine("online booking code " + client.Practices.GetOnlineBookingCode());
                }
                return 0;
            });
        }
    }
}

/*
 * Checks that rows inserted through the client reach the booking service's catalog file with no
 * further call. A facility, a person resource, a provider tied to it and an event type each appear
 * under their new id, with the expected names, the 45-minute duration and the telehealth flag. It
 * also checks that the practice's online booking code is six digits and stays the same when read
 * twice.
 */
using System;
using System.IO;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class BookingServiceTests : PracticeJobTest
    {
        public BookingServiceTests() : base("t031b")
        {
        }

        [Fact]
        public void AProviderLocationAndTypeReachTheBookingServiceAndTheCodeIsRead()
        {
            // The first 8 of the 32 hex digits of a new GUID give a name that differs on each run,
            // so the lookups match only this test's rows.
            var name = "Booking " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var location = client.ServiceFacilities.Insert(name, "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            var resource = client.ApptResources.InsertDetail(name, "", (Int32)ApptResourceType.Person, "", "", "", false, 0, "", 0);
            var provider = client.Providers.Insert(name, "", "Ann", "", "Lee", "", "", "", "", "", "", "", "", "", "", false, 0, resource, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
            var type = client.EventType.Insert("BOOKING", name, 45, "", false, false, "", "", 0, 0, 0, false, false, false, 0, false, 0, false, 0, "", "", false, "", 0, 0, 0, DateTime.Today, DateTime.Today,
                0, "", 0, "", "", "", 0, false, false, 0, 0, 0, "", 0, 0, true, 0);

            // The catalog is JSON keyed first by section, then by each entity's id as a string.
            var catalog = JObject.Parse(File.ReadAllText(Path.Combine(Services.Booking.Folder, BookingServiceInterface.ApplicationId.ToString(), "demo.json")));
            Assert.Equal(name, (String)catalog["Providers"][provider.ToString()]["name"]);
            Assert.Equal(name, (String)catalog["Locations"][location.ToString()]["name"]);
            Assert.Equal(45, (Int32)catalog["AppointmentTypes"][type.ToString()]["duration"]);
            Assert.True((Boolean)catalog["AppointmentTypes"][type.ToString()]["isTelehealth"]);
            var code = client.Practices.GetOnlineBookingCode();
            Assert.Matches("^[0-9]{6}$", code);
            Assert.Equal(code, client.Practices.GetOnlineBookingCode());
        }
    }
}

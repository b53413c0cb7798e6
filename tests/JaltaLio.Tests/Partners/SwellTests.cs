/*
 * Appointment changes should reach the Swell partner service only once it knows the provider and
 * location, and a change should wait behind any unsent changes for the same appointment. The
 * constructor seeds patient 7 straight into the practice database, adds a facility and the
 * provider "Dr Smith", and opens the service at the configured Swell URL. Appointment books for
 * that patient and provider, then attaches the facility. The test connects, syncs, and compares
 * the client's pending queue with what the service received.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    [Collection("service databases")]
    public class SwellTests : PracticeJobTest
    {
        readonly PartnerServices.SwellService service;
        readonly Int32 location;

        public SwellTests() : base("t031s", "membership")
        {
            PracticeTimeZoneUtc("t031s");
            SetAppSettings("SwellServiceFolder=" + Path.Combine(folder, "swell"));
            service = new PartnerServices.SwellService(ConfigurationManager.AppSettings["SwellApiUrl"]);
            // Patient 7 is written with SQL into the demo database, and every appointment below is
            // booked against that id.
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15');", "t031s_demo");
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            client.Providers.Insert("Dr Smith", "", "Dr", "", "Smith", "", "", "", "", "", "", "", "", "", "", false, 0, 0, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
        }

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The UpdateInfo call after Insert is what sets the location id. Booking alone leaves an
        /// appointment without one, as the third appointment in the test shows.
        /// </summary>
        Int32 Appointment(DateTime at)
        {
            var id = client.PatientAppointments.Insert(7, "", at, 30, "Dr Smith", "Consult", true, "test", "", "", 0);
            client.PatientAppointments.UpdateInfo(id, at, 30, "Dr Smith", "Consult", true, "", "Main Office", location);
            return id;
        }

        [Fact]
        public void ChangesAreSentOnceTheProviderIsKnownAndQueuedBehindUnsentOnes()
        {
            Int32 first = Appointment(new DateTime(2026, 3, 2, 10, 30, 0)), second = Appointment(new DateTime(2026, 3, 3, 10, 30, 0));
            Assert.True(client.SwellIntegration.Connect(service.Account("Demo Spa")));
            var company = client.SwellIntegration.GetCompanyId();

            // This change comes after Connect but before SyncData has sent the provider and
            // location.
            client.PatientAppointments.UpdateInfo(first, new DateTime(2026, 3, 2, 11, 0, 0), 30, "Dr Smith", "Consult", true, "", "Main Office", location);
            client.SwellIntegration.SyncData();
            Assert.Equal("Dr Smith", service.Of(company).Providers.Values.Single());
            Assert.Equal("Main Office", service.Of(company).Locations.Values.Single());
            client.PatientAppointments.UpdateInfo(first, new DateTime(2026, 3, 2, 11, 30, 0), 30, "Dr Smith", "Consult", true, "", "Main Office", location);
            client.PatientAppointments.UpdateInfo(second, new DateTime(2026, 3, 3, 11, 0, 0), 30, "Dr Smith", "Consult", true, "", "Main Office", location);

            // Both pending rows belong to first: one refused change and one later change held
            // behind it. Second had nothing queued and went through.
            var queue = client.SwellQueue.GetPending();
            Assert.Equal(new[] { first, first }, queue.Select(q => q.ApptId));
            Assert.Contains("Unknown provider", queue[0].LastError);
            Assert.Equal("Pending sync for this appointment.", queue[1].LastError);
            // Times reach the partner in its own zone (UTC-7).
            Assert.Equal(new DateTime(2026, 3, 2, 4, 30, 0), queue[1].StartTime);
            // The 11:00 change in the practice arrives as 4:00 at the partner, seven hours back.
            var sent = service.Of(company).Appointments.Values.Single();
            Assert.Equal(new Object[] { second.ToString(), "Update", new DateTime(2026, 3, 3, 4, 0, 0) }, new Object[] { (String)sent["appt_id"], (String)sent["status"], (DateTime)sent["start_time"] });

            // An appointment booked without a location is still made; the partner refuses it and it waits in the queue.
            var third = client.PatientAppointments.Insert(7, "", new DateTime(2026, 3, 4, 10, 30, 0), 30, "Dr Smith", "Consult", true, "test", "", "", 0);
            Assert.Contains("Unknown location", client.SwellQueue.GetPending().Single(q => q.ApptId == third).LastError);
        }
    }
}

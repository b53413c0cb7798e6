/*
 * Drives the booking service end to end for one practice: times are read for a provider, one is
 * held, a patient is added and booked into it, and the hold, the patient's appointment and the
 * times still offered are read back. The tests use the location, type, provider and resource of
 * the ScheduleJobTest base, and the constructor adds the practice whose MembershipUserName is the
 * "demo" passed to every booking call.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, so these share the
    /// service databases without interfering.
    /// </summary>
    [Collection("service databases")]
    public class BookingTests : ScheduleJobTest
    {
        /// <summary>
        /// Device id sent with each hold and booking; the second-booking check uses another id,
        /// "phone-2".
        /// </summary>
        const String Device = "phone-1";

        public BookingTests() : base("t025b", "membership", "sms")
        {
            // A new patient's consents are read with the practice's texting numbers.
            Database.Run("INSERT INTO practices (Id, Name, MembershipUserName, PhoneNumber) VALUES (1, 'Demo Practice', 'demo', '+15555550100');", "sms");
        }

        [Fact]
        public void ATimeIsHeldThenBookedForANewPatient()
        {
            // Ask for times for just the one provider, so ProviderSlots holds a single entry.
            var times = client.Booking.GetAvailableApptTimes("demo", Device, location, type, new[] { provider });
            Assert.False(times.Error, times.ErrorMessage);
            var slots = times.ProviderSlots.Single();
            // The test expects four times in the first answer, with MoreSlots set because more
            // times exist beyond them.
            Assert.Equal(4, slots.Slots.Count);
            Assert.True(slots.MoreSlots);
            // Every offered time must be on a weekday, from 9:00 to before 17:00, not in the noon
            // hour, and later than now.
            Assert.All(slots.Slots, s => Assert.True(s.DayOfWeek != DayOfWeek.Saturday && s.DayOfWeek != DayOfWeek.Sunday && s.Hour >= 9 && s.Hour < 17 && s.Hour != 12 && s > DateTime.Now));
            var slot = slots.Slots.First();

            // Holding the first offered time writes a row to the online appointments for the
            // provider's resource, which the next line reads back for that day.
            Assert.False(client.Booking.BlockSlot("demo", Device, location, type, provider, slot, 10).Error);
            var held = client.OnlineAppointments.GetByRange(slot.Date, slot.Date, resource.ToString(), "").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(slot, Convert.ToDateTime(held["ApptTime"]));

            // The patient id returned here is the one the booked appointment is expected under.
            var patient = client.Booking.AddPatient("Ann", "Lee", new DateTime(1990, 5, 6), "F", false, "5555550123", "ann@example.test", "email");
            Assert.False(patient.Error, patient.ErrorMessage);
            // Booking with the same name, birth date and phone as the patient just added.
            var saved = client.Booking.SaveAppointment("demo", Device, type, "Ann", "Lee", new DateTime(1990, 5, 6), "F", false, "5555550123", "ann@example.test", "email", location, provider, slot);
            Assert.False(saved.Error, saved.ErrorMessage);

            // Exactly one appointment is found under the added patient, so the booking was made
            // for that patient and no new patient was created.
            var appointment = client.PatientAppointments.GetByPatientId(patient.PatientId).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(slot, Convert.ToDateTime(appointment["apptdate"]));
            Assert.Equal("Dr Smith", appointment["provider"]);
            // After booking, the hold for that day is gone.
            Assert.Empty(client.OnlineAppointments.GetByRange(slot.Date, slot.Date, resource.ToString(), "").Tables[0].Rows);
            // The booked time is no longer offered; the patient is found again by the cell phone.
            Assert.DoesNotContain(slot, client.Booking.GetAvailableApptTimes("demo", Device, location, type, new[] { provider }).ProviderSlots.Single().Slots);
            // Adding the same person again returns the existing id instead of creating a second
            // patient.
            Assert.Equal(patient.PatientId, client.Booking.AddPatient("Ann", "Lee", new DateTime(1990, 5, 6), "F", false, "5555550123", "ann@example.test", "email").PatientId);

            // Another device that still shows the time cannot book it a second time.
            var again = client.Booking.SaveAppointmentByPatientId("demo", "phone-2", type, 7, location, provider, slot);
            // Comparing both values as one array reports the error flag and the message together
            // when either one differs.
            Assert.Equal(new Object[] { true, "The time selected is no longer available for booking" }, new Object[] { again.Error, again.ErrorMessage });
            // The refused booking leaves patient 7 with no appointment.
            Assert.Empty(client.PatientAppointments.GetByPatientId(7).Tables[0].Rows);
        }

        /// <summary>
        /// A hold is read back only for the day it is on.
        /// </summary>
        [Fact]
        public void AHeldTimeIsNotReadForTheDayBefore()
        {
            var slot = client.Booking.GetAvailableApptTimes("demo", Device, location, type, new[] { provider }).ProviderSlots.Single().Slots.First();
            Assert.False(client.Booking.BlockSlot("demo", Device, location, type, provider, slot, 10).Error);

            // Querying the day before the held time returns no rows.
            Assert.Empty(client.OnlineAppointments.GetByRange(slot.Date.AddDays(-1), slot.Date.AddDays(-1), resource.ToString(), "").Tables[0].Rows);
        }

        /// <summary>
        /// A location is refused at the top level of the answer, but a provider is refused on its
        /// own ProviderSlots entry.
        /// </summary>
        [Fact]
        public void ALocationOrProviderTheTypeHasNotIsRefused()
        {
            // A new location that the appointment type was never linked to.
            var other = client.ServiceFacilities.Insert("Annex", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            Assert.Equal("Location is not allowed for the Appointment Type", client.Booking.GetAvailableApptTimes("demo", Device, other, type, new[] { provider }).ErrorMessage);
            // Removing the type's link to the provider's resource makes the provider refused while
            // the location stays allowed.
            client.EventTypeResources.Delete(type, resource);
            Assert.Equal("Provider is not allowed for the Appointment Type", client.Booking.GetAvailableApptTimes("demo", Device, location, type, new[] { provider }).ProviderSlots.Single().ErrorMessage);
        }
    }
}

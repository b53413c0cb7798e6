/*
 * Tests video visits: booking an appointment of a telehealth type for the base provider creates a
 * meeting record, but only when the practice has telehealth on and the provider's user has
 * finished enrolling. The constructor points the meeting folder inside the test folder, turns the
 * practice's Telehealth role on and adds a telehealth appointment type. Enrolling takes three
 * calls in order (invite, token, enable), and the tests check the status after them, the meeting
 * links, cancellation, a merge tag and each refusal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaLio.DataAccess;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    [Collection("service databases")]
    public class TelehealthTests : ScheduleJobTest
    {
        /// <summary>
        /// The id of the telehealth appointment type that every booking here uses.
        /// </summary>
        readonly Int32 video;

        public TelehealthTests() : base("t025t", "membership")
        {
            // The variable is set before any booking, so meetings are made under this test's
            // folder.
            Environment.SetEnvironmentVariable("GoToMeetingFolder", Path.Combine(folder, "gotomeeting"));
            // Meetings are made in the practice's time zone, named.
            PracticeTimeZoneUtc("t025t");
            // Passing true turns the role on. The last test passes false to turn it off.
            client.Practices.insertRole(true, "Telehealth");
            video = AppointmentType("Video visit", true);
        }

        /// <summary>
        /// Books patient 7 with the provider at the base location, with no extra resources.
        /// </summary>
        Int32 Book(DateTime at) => client.PatientAppointments.Insert(7, "", at, 30, "Dr Smith", "Video visit", true, "test", "", "Main Office", video, 0, new DateTime(1900, 1, 1), 0, location, 0,
            "pc", "tester", provider, DateTime.Now, 0, false, 0, new List<Int32>(), new List<Int32>(), 0, 0);

        [Fact]
        public void AVisitOfAnEnrolledProviderHasAMeetingUntilCancelled()
        {
            client.Users.TelehealthEnroll(user, "drsmith@demo.test", "Dr", "Smith");
            // Enrolling alone leaves the user invited, not enrolled.
            Assert.Equal((Int32)GoToMeetingUserStatus.Invited, Convert.ToInt32(client.UsersGoToMeeting.GetByUserId(user)["Status"]));
            client.UsersGoToMeeting.UpdateToken(client.LoggedPracticeId, user, "token", DateTime.Now.AddYears(1));
            client.Users.TelehealthEnable(user);
            // With a token stored, enabling brings the status to enrolled.
            Assert.Equal((Int32)GoToMeetingUserStatus.Enrolled, Convert.ToInt32(client.UsersGoToMeeting.GetByUserId(user)["Status"]));

            var appointment = Book(Monday.AddHours(10));
            var meeting = client.PatientAppointmentTelehealth.GetByPatientAppointmentId(appointment);
            // The third-party meeting id ties the join link and the start link to the same
            // meeting.
            var id = Convert.ToString(meeting["ThirdPartyAppointmentId"]);
            Assert.EndsWith("/join/" + id, Convert.ToString(meeting["JoinURL"]));
            Assert.Equal(Monday.AddHours(10), Convert.ToDateTime(meeting["StartTime"]));
            Assert.EndsWith("/start/" + id, Convert.ToString(client.PatientAppointmentTelehealth.StartByPatientAppointmentId(appointment)["Result"]));

            client.PatientAppointments.Cancel(appointment, false, 0, false, "pc", "tester", 7);
            // Cancelling removes the meeting record, and starting the visit afterwards fails with
            // a not-found message.
            Assert.Null(client.PatientAppointmentTelehealth.GetByPatientAppointmentId(appointment));
            Assert.Equal("Appointment with id " + appointment + " not found", Assert.Throws<Exception>(() => client.PatientAppointmentTelehealth.StartByPatientAppointmentId(appointment)).Message);
        }

        [Fact]
        public void AMergeTemplateGetsTheJoinLinkOfTheVisit()
        {
            client.Users.TelehealthEnroll(user, "drsmith@demo.test", "Dr", "Smith");
            client.UsersGoToMeeting.UpdateToken(client.LoggedPracticeId, user, "token", DateTime.Now.AddYears(1));
            client.Users.TelehealthEnable(user);
            var appointment = Book(Monday.AddHours(10));

            // The tag is asked for by name, for patient 7 and this appointment.
            var tags = client.MergeTags.Get(new[] { "telehealth_appointment_join_url" }, 7, 0, appointment, 0, 0, 0, 0, DateTime.Today, 0, "", "", "", "", "", "", "");
            // With ?., a missing Telehealth section gives null and fails the comparison instead of
            // throwing.
            Assert.Equal(Convert.ToString(client.PatientAppointmentTelehealth.GetByPatientAppointmentId(appointment)["JoinURL"]), tags.Telehealth?.AppointmentJoinURL);
        }

        [Fact]
        public void AVisitNeedsAnEnrolledProviderAndATimeToCome()
        {
            // Without enrollment, booking is refused.
            Assert.Equal("The selected provider is not enrolled in GoToMeeting", Assert.Throws<Exception>(() => Book(Monday.AddHours(10))).Message);
            client.Users.TelehealthEnroll(user, "drsmith@demo.test", "Dr", "Smith");
            client.Users.TelehealthEnable(user);
            // Enabled before the invitation is accepted, the organizer stays invited.
            Assert.Equal("The selected provider is not enrolled in GoToMeeting", Assert.Throws<Exception>(() => Book(Monday.AddHours(10))).Message);
            // With the token stored after enabling, the enrollment check passes. Yesterday's time
            // is then refused, which shows that the time is checked after enrollment.
            client.UsersGoToMeeting.UpdateToken(client.LoggedPracticeId, user, "token", DateTime.Now.AddYears(1));
            Assert.Equal("The appointment cannot be made retroactively", Assert.Throws<Exception>(() => Book(DateTime.Today.AddDays(-1))).Message);

            client.Practices.insertRole(false, "Telehealth");
            // With the role off, even a future booking is refused.
            Assert.Equal("Telehealth is disabled", Assert.Throws<Exception>(() => Book(Monday.AddHours(10))).Message);
        }
    }
}

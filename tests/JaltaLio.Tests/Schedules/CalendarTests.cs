/*
 * Checks the calendar sync through the Google Calendar API client: a user is enrolled, the
 * appointments handed to SyncAppointments become events in the user's calendar, and removal,
 * disabling, series start dates and a recreated calendar are checked by reading the events back.
 * The constructor writes the app settings and a self-signed PKCS#12 certificate that those
 * settings name, and links the user to the resource; Dispose deletes the certificate file.
 * SyncAppointments takes a DataSet with an Appointments table and three recurrence tables, and its
 * first result table holds a row for each appointment that failed, with its ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Google.Apis.Calendar.v3;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    /// <summary>
    /// Shares the collection with the other service database tests, so none of them run at the same
    /// time.
    /// </summary>
    [Collection("service databases")]
    public class CalendarTests : ScheduleJobTest
    {
        public CalendarTests() : base("t025c", "membership", "calendar")
        {
            // The certificate name and password here must match the file name and password the
            // certificate is saved with below.
            SetAppSettings("GoogleServiceAccountEmail=calendar@t025c.test", "GoogleCertificateName=t025c.p12", "GoogleCertificatePassword=t025c", "GoogleApplicationName=JaltaLio");
            // The calendar folder is set per test, under the test's own folder.
            Environment.SetEnvironmentVariable("GoogleCalendarFolder", Path.Combine(folder, "calendar"));
            // The service account's certificate, beside the program: a self-signed one made for the run.
            var keys = new RsaKeyPairGenerator();
            // A fresh 2048-bit RSA key pair for each test instance.
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var pair = keys.GenerateKeyPair();
            var certificate = new X509V3CertificateGenerator();
            certificate.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            // Issuer and subject are the same name and the certificate is signed with its own
            // private key, which makes it self-signed.
            certificate.SetIssuerDN(new X509Name("CN=calendar@t025c.test"));
            certificate.SetSubjectDN(new X509Name("CN=calendar@t025c.test"));
            // Valid from a day before to a day after now, so it holds for the whole run even if
            // clocks differ a little.
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificate.SetPublicKey(pair.Public);
            var store = new Pkcs12StoreBuilder().Build();
            // The private key is stored under the alias "key", together with its certificate
            // signed with SHA-256 and RSA.
            store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private))) });
            // Saved beside the program as t025c.p12 with the password t025c, the values the app
            // settings name.
            using (var stream = File.Create(AppDomain.CurrentDomain.BaseDirectory + "t025c.p12")) store.Save(stream, "t025c".ToCharArray(), new SecureRandom());

            // Gives the user the provider name "Dr Smith" and the email that the calendar user is
            // enrolled with.
            client.Users.UpdateTOPSLoginTab(user, "", "", "", "", "", "", "", "", "Dr Smith", true, "drsmith@example.test", false, "", "", "");
            // Links the user to the provider's resource, so that resource's appointments are the
            // ones read for this user's sync.
            client.UserSyncAppointmentResources.Insert(user, new List<Int32> { resource });
        }

        /// <summary>
        /// Removes the certificate file before the base cleans up.
        /// </summary>
        public override void Dispose()
        {
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "t025c.p12");
            base.Dispose();
        }

        [Fact]
        public void TheProvidersAppointmentsAreSyncedReadBackAndRemoved()
        {
            // A 30-minute patient appointment for patient 7 at 10:00 on Monday, which the next
            // line links to the resource.
            var appointment = client.PatientAppointments.InsertScheduled(7, "", Monday.AddHours(10), 30, "Dr Smith", "Consult", true, "test", "", "Main Office", type, location, 0);
            client.PatientApptResources.Insert(appointment, resource);
            // An office meeting at 15:00 on the same day, booked on the same resource.
            var meeting = client.OfficeAppointments.Insert("", Monday.AddHours(15), 30, "Staff meeting", "test", "", "Main Office", 0, false, Monday.AddHours(15), 30, Monday.AddHours(15), 0, 0, 0, 1, 0, 1, 1, 0, 0,
                new List<Int32> { resource }, "pc", "tester");
            // Enrolls the user with the UTC time zone; the same call with the first flag set to
            // true disables the user at the end of the test.
            client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", false, false);

            // The calendar service's run: the user's appointments to sync, in the form that SyncAppointments takes.
            var forSync = client.PatientAppointments.GetForSync(new List<Int32> { user });
            var patients = forSync.Tables["PatientAppointmentsNextTwoYears_" + user].Rows.Cast<DataRow>().Single();
            var office = forSync.Tables["OfficeAppointmentsNextTwoYears_" + user].Rows.Cast<DataRow>().Single();
            var appointments = new DataTable("Appointments");
            // Only StartDate is typed as DateTime; every other column takes whatever value it is
            // given.
            foreach (var column in new[] { "UserId", "PatientAppointmentId", "OfficeAppointmentId", "StartDate", "Duration", "PatientId", "PatientFirstName", "PatientLastName", "PatientPhoneNumber", "Provider", "Facility", "Reason", "IsRecurring", "Deleted" })
                appointments.Columns.Add(column, column == "StartDate" ? typeof(DateTime) : typeof(Object));
            // The patient appointment's row carries 0 as its office appointment id.
            appointments.Rows.Add(user, appointment, 0, patients["StartDate"], patients["Duration"], patients["PatientId"], patients["FirstName"], patients["LastName"], patients["PhoneNumber"], patients["Provider"], patients["Facility"], patients["Reason"], false, false);
            // The meeting's row carries 0 as its patient appointment id and patient id, and empty
            // patient name and phone.
            appointments.Rows.Add(user, 0, meeting, office["startdate"], office["duration"], 0, "", "", "", office["Provider"], office["facility"], office["reason"], false, false);
            var ds = new DataSet();
            ds.Tables.Add(appointments);
            // Neither appointment is a series, so the three recurrence tables stay empty with only
            // their key column.
            foreach (var name in new[] { "RecurrenceInfo", "RecurrenceInfoExceptionDates", "RecurrenceInfoAdditionalDates" }) ds.Tables.Add(name).Columns.Add("OfficeAppointmentId", typeof(Int32));
            // No failed rows means both appointments were synced.
            Assert.Empty(client.Calendar.SyncAppointments(ds).Tables[0].Rows);

            var calendarId = client.GetValue<String>("SELECT GoogleCalendarId FROM Calendar.Users WHERE UserId = ?user", new Dictionary<String, Object> { { "?user", user } }, null, true);
            // Ordering by OfficeAppointmentId puts the patient appointment, whose id there is 0,
            // before the meeting.
            var events = client.GetDataTable("SELECT GoogleAppointmentId FROM Calendar.Appointments WHERE UserId = ?user ORDER BY OfficeAppointmentId", new Dictionary<String, Object> { { "?user", user } }, null, true)
                .Rows.Cast<DataRow>().Select(r => Convert.ToString(r["GoogleAppointmentId"])).ToList();
            using (var calendar = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()))
            {
                Assert.Equal("Dr Smith", calendar.Calendars.Get(calendarId).Execute().Summary);
                var visit = calendar.Events.Get(calendarId, events[0]).Execute();
                // A patient appointment's event summary is the reason, a dash, and the patient's
                // first and last name.
                Assert.Equal("Consult - Jane Doe", visit.Summary);
                // With the user's time zone UTC, the event starts at exactly 10:00 on Monday,
                // written with milliseconds and no offset.
                Assert.Equal(Monday.AddHours(10).ToString("yyyy-MM-dd'T'HH:mm:ss.fff"), visit.Start.DateTimeRaw);
                Assert.Equal("Staff meeting", calendar.Events.Get(calendarId, events[1]).Execute().Summary);

                // Removes every appointment that GetAppointments lists for the user; each row
                // returned must come back marked Deleted.
                var removed = client.Calendar.RemoveAppointments(user, client.Calendar.GetAppointments(user).Tables["Appointments"]).Tables[0];
                Assert.All(removed.Rows.Cast<DataRow>(), r => Assert.True(Convert.ToBoolean(r["Deleted"])));
                Assert.Empty(client.Calendar.GetAppointments(user).Tables["Appointments"].Rows);
                // The removed events are still found at the service, with the status "cancelled".
                Assert.All(events, id => Assert.Equal("cancelled", calendar.Events.Get(calendarId, id).Execute().Status));
            }

            // A user disabled is synced no more.
            client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", true, false);
            // Once disabled, both appointments in the same DataSet fail, one row each, with the
            // not-enrolled message.
            Assert.Equal(new[] { "The user is not enrolled or is not enabled.", "The user is not enrolled or is not enabled." },
                client.Calendar.SyncAppointments(ds).Tables[0].Rows.Cast<DataRow>().Select(r => r["ErrorMessage"]));
        }

        /// <summary>
        /// A series that fails must not stop the sync of the rows after it.
        /// </summary>
        [Fact]
        public void AnAppointmentAfterASeriesThatCannotBeSyncedIsSyncedStill()
        {
            // Same patient appointment as in the first test, added this time to the Appointments
            // table by hand.
            var appointment = client.PatientAppointments.InsertScheduled(7, "", Monday.AddHours(10), 30, "Dr Smith", "Consult", true, "test", "", "Main Office", type, location, 0);
            client.PatientApptResources.Insert(appointment, resource);
            client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", false, false);

            // First a weekly meeting on Wednesdays that starts on the Monday and ends the next day, so it has no occurrence.
            var appointments = new DataTable("Appointments");
            foreach (var column in new[] { "UserId", "PatientAppointmentId", "OfficeAppointmentId", "StartDate", "Duration", "PatientId", "PatientFirstName", "PatientLastName", "PatientPhoneNumber", "Provider", "Facility", "Reason", "IsRecurring", "Deleted" })
                appointments.Columns.Add(column, column == "StartDate" ? typeof(DateTime) : typeof(Object));
            // The series row comes first in the table; its OfficeAppointmentId 41 ties it to the
            // RecurrenceInfo row below.
            appointments.Rows.Add(user, 0, 41, Monday.AddHours(15), 30, 0, "", "", "", "Dr Smith", "Main Office", "Staff meeting", true, false);
            appointments.Rows.Add(user, appointment, 0, Monday.AddHours(10), 30, 7, "Jane", "Doe", "", "Dr Smith", "Main Office", "Consult", false, false);
            var ds = new DataSet();
            ds.Tables.Add(appointments);
            var recurrence = ds.Tables.Add("RecurrenceInfo");
            foreach (var column in new[] { "OfficeAppointmentId", "StartDate", "EndDate", "RangeMaxOcurrences", "RangeLimit", "PatternFrequency", "PatternInterval", "PatternDaysOfWeek", "PatternDayOfMonth", "PatternMonthOfYear", "PatternOcurrenceInMonth", "PatternType" })
                recurrence.Columns.Add(column, column.EndsWith("Date") ? typeof(DateTime) : typeof(Int32));
            // The series starts at 15:00 on Monday and ends at the start of the next day, so none
            // of its occurrences falls before its end.
            recurrence.Rows.Add(41, Monday.AddHours(15), Monday.AddDays(1), 0, 2, 1, 1, 32, 0, 0, 0, 1);
            foreach (var name in new[] { "RecurrenceInfoExceptionDates", "RecurrenceInfoAdditionalDates" }) ds.Tables.Add(name).Columns.Add("OfficeAppointmentId", typeof(Int32));

            // Exactly one row fails, the series.
            var failed = client.Calendar.SyncAppointments(ds).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(41, Convert.ToInt32(failed["OfficeAppointmentId"]));
            // The failure message names the end date.
            Assert.Contains("occurs after End Date", Convert.ToString(failed["ErrorMessage"]));
            var calendarId = client.GetValue<String>("SELECT GoogleCalendarId FROM Calendar.Users WHERE UserId = ?user", new Dictionary<String, Object> { { "?user", user } }, null, true);
            var eventId = client.GetValue<String>("SELECT GoogleAppointmentId FROM Calendar.Appointments WHERE UserId = ?user AND PatientAppointmentId = ?appointment",
                new Dictionary<String, Object> { { "?user", user }, { "?appointment", appointment } }, null, true);
            // The patient appointment after the failed series still got an event id.
            Assert.False(String.IsNullOrEmpty(eventId));
            using (var calendar = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()))
                Assert.Equal("Consult - Jane Doe", calendar.Events.Get(calendarId, eventId).Execute().Summary);
        }

        /// <summary>
        /// Example: entered on Monday plus 5 days at 15:00, the series' first event is expected on
        /// Monday plus 7 days at 15:00, two days later.
        /// </summary>
        [Fact]
        public void ADailySeriesOnWeekdaysEnteredOnASaturdayStartsOnTheMonday()
        {
            Assert.Equal(Monday.AddDays(7).AddHours(15).ToString("yyyy-MM-dd'T'HH:mm:ss.fff"), SyncedSeriesStart(Monday.AddDays(5).AddHours(15), 0, 250, 0, 0));
        }

        [Fact]
        public void AMonthlySeriesEnteredOnOneOfItsMondaysStartsThatDay()
        {
            // (Monday.Day - 1) / 7 is the zero-based week of the month that Monday's date falls
            // in: day 15 gives 14 / 7 = 2, and days 1 to 7 give 0.
            Assert.Equal(Monday.AddHours(15).ToString("yyyy-MM-dd'T'HH:mm:ss.fff"), SyncedSeriesStart(Monday.AddHours(15), 2, 8, 0, (Monday.Day - 1) / 7));
        }

        [Fact]
        public void AYearlySeriesEnteredOnOneOfItsMondaysStartsThatDay()
        {
            // Same week of the month as the monthly test, with Monday's month also given as the
            // month of the year.
            Assert.Equal(Monday.AddHours(15).ToString("yyyy-MM-dd'T'HH:mm:ss.fff"), SyncedSeriesStart(Monday.AddHours(15), 3, 8, Monday.Month, (Monday.Day - 1) / 7));
        }

        /// <summary>The start of the event that a series of office appointments without an end, entered at START, is synced as.</summary>
        String SyncedSeriesStart(DateTime start, Int32 frequency, Int32 daysOfWeek, Int32 monthOfYear, Int32 occurrenceInMonth)
        {
            // Enrolls the user before syncing, since the sync of a user who is not enrolled fails.
            client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", false, false);
            var appointments = new DataTable("Appointments");
            foreach (var column in new[] { "UserId", "PatientAppointmentId", "OfficeAppointmentId", "StartDate", "Duration", "PatientId", "PatientFirstName", "PatientLastName", "PatientPhoneNumber", "Provider", "Facility", "Reason", "IsRecurring", "Deleted" })
                appointments.Columns.Add(column, column == "StartDate" ? typeof(DateTime) : typeof(Object));
            // A single series row with OfficeAppointmentId 41 starting at START.
            appointments.Rows.Add(user, 0, 41, start, 30, 0, "", "", "", "Dr Smith", "Main Office", "Staff meeting", true, false);
            var ds = new DataSet();
            ds.Tables.Add(appointments);
            var recurrence = ds.Tables.Add("RecurrenceInfo");
            foreach (var column in new[] { "OfficeAppointmentId", "StartDate", "EndDate", "RangeMaxOcurrences", "RangeLimit", "PatternFrequency", "PatternInterval", "PatternDaysOfWeek", "PatternDayOfMonth", "PatternMonthOfYear", "PatternOcurrenceInMonth", "PatternType" })
                recurrence.Columns.Add(column, column.EndsWith("Date") ? typeof(DateTime) : typeof(Int32));
            // The recurrence starts and ends at START, and only the frequency, days of week, month
            // of year and week of month come from the caller.
            recurrence.Rows.Add(41, start, start, 0, 0, frequency, 1, daysOfWeek, 0, monthOfYear, occurrenceInMonth, 0);
            foreach (var name in new[] { "RecurrenceInfoExceptionDates", "RecurrenceInfoAdditionalDates" }) ds.Tables.Add(name).Columns.Add("OfficeAppointmentId", typeof(Int32));
            // The series must sync without any failure for its start to be read.
            Assert.Empty(client.Calendar.SyncAppointments(ds).Tables[0].Rows);

            var calendarId = client.GetValue<String>("SELECT GoogleCalendarId FROM Calendar.Users WHERE UserId = ?user", new Dictionary<String, Object> { { "?user", user } }, null, true);
            // The event id is the one stored for office appointment 41, the series row above.
            var eventId = client.GetValue<String>("SELECT GoogleAppointmentId FROM Calendar.Appointments WHERE UserId = ?user AND OfficeAppointmentId = 41", new Dictionary<String, Object> { { "?user", user } }, null, true);
            using (var calendar = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()))
                return calendar.Events.Get(calendarId, eventId).Execute().Start.DateTimeRaw;
        }

        [Fact]
        public void ACalendarGoneAtTheServiceIsMadeAnew()
        {
            // Runs the query on each call, so it returns the calendar id stored at that moment.
            Func<String> calendarId = () => client.GetValue<String>("SELECT GoogleCalendarId FROM Calendar.Users WHERE UserId = ?user", new Dictionary<String, Object> { { "?user", user } }, null, true);
            client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", false, false);
            var gone = calendarId();
            using (var calendar = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()))
            {
                // Deletes the user's calendar at the service while its id is still stored for the
                // user.
                calendar.Calendars.Delete(gone).Execute();
                client.Calendar.AddUpdateUser(user, "Dr Smith", "drsmith@example.test", "UTC", false, false);
                // Updating the user again stores a different calendar id from the deleted one.
                Assert.NotEqual(gone, calendarId());
                // The new calendar exists at the service and carries the user's name.
                Assert.Equal("Dr Smith", calendar.Calendars.Get(calendarId()).Execute().Summary);
            }
        }
    }
}

/*
 * Tests conflict checks and schedule reads against the practice the base class builds: one
 * provider resource at one location, weekday hours 9-17 and a daily lunch block 12-13. The
 * Conflicts helper asks schedule management about a booking of the base appointment type and turns
 * each conflict into its header, so assertions compare plain string lists. Each test adds its own
 * office appointments, waitlist entries, block types or rooms on top of that setup, then checks
 * the conflicts or reads that come back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("service databases")]
    public class ScheduleTests : ScheduleJobTest
    {
        /// <summary>
        /// The prefix also names the demo database that Database.Run targets below ("t025s_demo").
        /// </summary>
        public ScheduleTests() : base("t025s", "membership") { }

        /// <summary>
        /// A facility of 0 means the base location. The default 30 minutes matches the length of
        /// the base appointment type.
        /// </summary>
        List<String> Conflicts(DateTime at, Int32 minutes = 30, Int32 facility = 0)
        {
            var conflicts = new List<Conflict>();
            // The booking date is at.Date and the start is the full time. The conflicts list is
            // filled through the ref argument.
            client.ScheduleManagement.GetConflicts(0, 0, new List<Int32> { resource }, facility == 0 ? location : facility, type, at.Date, at, minutes, ref conflicts);
            // For example, a conflict with header "X" and Severe true becomes "X (severe)".
            return conflicts.Select(c => c.Header + (c.Severe ? " (severe)" : "")).ToList();
        }

        [Fact]
        public void AScheduleIsDeletedWithItsLocationAndResourceLinks()
        {
            // The link rows refer to their schedule by foreign keys that do not cascade.
            Database.Run("ALTER TABLE ScheduleFacilities ADD FOREIGN KEY (ScheduleId) REFERENCES Schedule (Id); ALTER TABLE ScheduleApptResources ADD FOREIGN KEY (ScheduleId) REFERENCES Schedule (Id);", "t025s_demo");
            // A one-day Monday schedule from 9 to 12, linked to the base location and resource so
            // that both link tables get rows.
            var schedule = client.Schedule.Insert(Monday, Monday, false, new DateTime(1900, 1, 1, 9, 0, 0), new DateTime(1900, 1, 1, 12, 0, 0), (Int32)RecurrencePatternFrequency.Daily, (Int32)RecurrencePatternType.Explicit,
                (Int32)RecurrencePatternDaysOfWeek.All, 0, 0, 0, 1, false, false, new List<Int32> { location }, new List<Int32> { resource });

            client.Schedule.Delete(schedule);

            var id = new Dictionary<String, Object> { { "?id", schedule } };
            // Each table string ends at its column, so appending " = ?id" completes the WHERE
            // clause. All three counts must be zero.
            Assert.Equal(new[] { 0L, 0L, 0L }, new[] { "Schedule WHERE Id", "ScheduleFacilities WHERE ScheduleId", "ScheduleApptResources WHERE ScheduleId" }.Select(t => client.GetValue<Int64>("SELECT COUNT(*) FROM " + t + " = ?id", id)));
        }

        [Fact]
        public void TheDayIsReadWithItsHoursBlockOfficeAppointmentAndWaitlist()
        {
            var day = Monday;
            var meeting = client.OfficeAppointments.Insert("", day.AddHours(15), 30, "Staff meeting", "test", "", "Main Office", 0, false, day.AddHours(15), 30, day.AddHours(15), 0, 0, 0, 1, 0, 1, 1, 0, 0,
                new List<Int32> { resource }, "pc", "tester");
            // The waitlist entry covers the Monday through two weeks later, so the single-day
            // query below finds it.
            var waiting = client.Waitlist.Insert(0, 7, type, 127, 127, day, day.AddDays(14), "earlier", 30, new List<Int32> { resource });

            // 10:00-10:30 lies inside the hours, clear of lunch and the 15:00 meeting.
            Assert.Empty(Conflicts(day.AddHours(10)));
            Assert.Equal(new[] { "Dr Smith - Non Working Hours" }, Conflicts(day.AddHours(8)));
            // 12:15 falls inside the lunch block, which is the only conflict reported as severe.
            Assert.Equal(new[] { "Dr Smith - Schedule Block Conflict (severe)" }, Conflicts(day.AddHours(12).AddMinutes(15)));
            Assert.Equal(new[] { "Dr Smith - Office Appointment Conflict" }, Conflicts(day.AddHours(15)));

            var schedule = client.Scheduling.GetByRange("demo", "admin", day, day.AddDays(6), new List<Int32> { resource }, new List<Int32> { location }).Single();
            // A seven-day range from Monday gives Monday to Friday as work days and the weekend
            // off.
            Assert.Equal(new[] { true, true, true, true, true, false, false }, schedule.ScheduleDays.Select(d => d.IsWorkDay));
            // Hours are stored on 1900-01-01, so only the time of day is compared.
            Assert.Equal(new TimeSpan(9, 0, 0), schedule.ScheduleDays[0].StartTime.TimeOfDay);
            Assert.Equal(meeting, Convert.ToInt32(client.OfficeAppointments.GetByRangeResourceFacility(day, day, resource.ToString(), "").Tables[0].Rows.Cast<DataRow>().Single()["ApptId"]));
            var entry = client.Waitlist.GetForListView(0, 0, new ArrayList { resource }, "Consult", type, "", day, day).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(waiting, Convert.ToInt32(entry["WaitListId"]));
            Assert.Equal("Doe, Jane", entry["Patient"]);
        }

        [Fact]
        public void HoursBlocksAndOfficeAppointmentsKeepToTheirDaysAndTimes()
        {
            // The weekday hours leave the weekend off; an appointment must end by 17:00, and touching the block is no conflict.
            Assert.Equal(new[] { "Dr Smith - Scheduled Time Off" }, Conflicts(Monday.AddDays(-1).AddHours(10)));
            // 16:45 plus 30 minutes ends at 17:15, past the end of the hours.
            Assert.Equal(new[] { "Dr Smith - Non Working Hours" }, Conflicts(Monday.AddHours(16).AddMinutes(45)));
            // 11:30-12:00 ends exactly as lunch starts, which counts as touching the block rather
            // than overlapping it.
            Assert.Empty(Conflicts(Monday.AddHours(11).AddMinutes(30)));
            Assert.Empty(Conflicts(Monday.AddHours(13)));

            // A type that the block names is let in.
            var block = Convert.ToInt32(client.ScheduleBlock.GetByRange(Monday, Monday, new List<Int32> { resource }, null).Tables[0].Rows[0]["Id"]);
            // The lunch block's id is read back from the Monday's blocks for the resource, and the
            // base type is attached to it.
            client.ScheduleBlockEventTypes.Insert(block, new ArrayList { type });
            Assert.Empty(Conflicts(Monday.AddHours(12)));

            // An office appointment every Monday (the office layout: 8 is Monday) meets the provider on the next one too.
            client.OfficeAppointments.Insert("", Monday.AddHours(9), 60, "Huddle", "test", "", "Main Office", 0, true, Monday.AddHours(9), 60, Monday.AddHours(9), 0, 0, 1, 1, 8, 1, 1, 0, 0,
                new List<Int32> { resource }, "pc", "tester");
            // 9:30 on the following Monday falls inside the recurring 9-10 huddle. The Tuesday
            // check below shows that other days stay free.
            Assert.Equal(new[] { "Dr Smith - Office Appointment Conflict" }, Conflicts(Monday.AddDays(7).AddHours(9).AddMinutes(30)));
            Assert.Empty(Conflicts(Monday.AddDays(8).AddHours(9).AddMinutes(30)));
        }

        [Fact]
        public void AnOfficeAppointmentAtAFacilityNoLongerNamedIsReadWithoutItsLocation()
        {
            // "Old Office" matches no facility that was set up.
            var meeting = client.OfficeAppointments.Insert("", Monday.AddHours(15), 30, "Staff meeting", "test", "", "Old Office", 0, false, Monday.AddHours(15), 30, Monday.AddHours(15), 0, 0, 0, 1, 0, 1, 1, 0, 0,
                new List<Int32> { resource }, "pc", "tester");

            var read = client.Scheduling.GetOfficeAppointmentById("demo", "admin", meeting);
            // The location comes back as 0 while the resource link is kept.
            Assert.Equal(new[] { 0, resource }, new[] { read.LocationId, read.PeopleApptResourceIds.Single() });
        }

        [Fact]
        public void AnAppointmentKeepsItsProviderAndTheRoomAssigned()
        {
            PracticeTimeZoneUtc("t025s");
            var room = client.ApptResources.InsertDetail("Room 1", "", (Int32)ApptResourceType.Room, "", "", "", false, 0, "", 0);
            // Only the room is passed in the resource list, and the provider is passed separately.
            var appointment = client.PatientAppointments.Insert(7, "", Monday.AddHours(10), 30, "Dr Smith", "Consult", true, "test", "", "Main Office", type, 0, new DateTime(1900, 1, 1), 0, location, 0,
                "pc", "tester", provider, DateTime.Now, 0, false, 0, new List<Int32> { room }, new List<Int32>(), 0, 0);
            // The provider's own resource appears next to the room, so it is added from the
            // provider. Sorting makes the comparison independent of order.
            Assert.Equal(new[] { resource, room }, client.PatientApptResources.GetIdsByPatientApptId(appointment).OrderBy(id => id));
        }
    }
}

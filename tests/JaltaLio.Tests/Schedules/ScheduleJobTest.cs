using System;
using System.Collections;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;

namespace JaltaLio.Tests.Schedules
{
    /// <summary>
    /// The practice of the schedule tests, set up as the practice's setup does it (the booking service stand-in takes the
    /// location, provider and type): patient 7, provider Dr Smith (user drsmith) booked through the appointment resource
    /// of that name at Main Office, the appointment type Consult (30 minutes) offered there by Dr Smith, his weekday hours
    /// 9-17 from today and lunch blocked 12-13.
    /// </summary>
    public abstract class ScheduleJobTest : PracticeJobTest
    {
        protected readonly Int32 location, user, resource, provider, type;

        protected ScheduleJobTest(String prefix, params String[] services) : base(prefix, services)
        {
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15'); INSERT INTO PatientConsent (PatientId) VALUES (7);", prefix + "_demo");
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            user = client.Users.Insert("drsmith", "secret", "drsmith@demo.test", "Dr", "Smith");
            resource = client.ApptResources.InsertDetail("Dr Smith", "", (Int32)ApptResourceType.Person, "", "", "", false, 0, "", 0);
            provider = client.Providers.Insert("Dr Smith", "", "Dr", "", "Smith", "drsmith@demo.test", "", "", "", "", "", "", "", "", "", false, user, resource, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
            type = AppointmentType("Consult", false);
            client.Schedule.Insert(DateTime.Today, null, false, new DateTime(1900, 1, 1, 9, 0, 0), new DateTime(1900, 1, 1, 17, 0, 0), (Int32)RecurrencePatternFrequency.Weekly, (Int32)RecurrencePatternType.Explicit,
                (Int32)RecurrencePatternDaysOfWeek.AllWeekdays, 0, 0, 0, 1, false, false, new List<Int32> { location }, new List<Int32> { resource });
            var lunch = client.ScheduleBlock.Insert(DateTime.Today, null, "Lunch", new DateTime(1900, 1, 1, 12, 0, 0), new DateTime(1900, 1, 1, 13, 0, 0), "", (Int32)RecurrencePatternFrequency.Daily, (Int32)RecurrencePatternType.Explicit,
                (Int32)RecurrencePatternDaysOfWeek.All, 0, 0, 0, 1, false, false, false, true);
            client.ScheduleBlockApptResources.Insert(lunch, new ArrayList { resource });
        }

        /// <summary>A 30-minute appointment type that Dr Smith offers at Main Office.</summary>
        protected Int32 AppointmentType(String name, Boolean telehealth)
        {
            var id = client.EventType.Insert(name.ToUpperInvariant(), name, 30, "", false, false, "", "", 0, 0, 0, false, false, false, 0, false, 0, false, 0, "", "", false, "", 0, 0, 0, DateTime.Today, DateTime.Today,
                0, "", 0, "", "", "", 0, false, false, 0, 0, 0, "", 0, 0, telehealth, 0);
            client.EventTypeServiceFacilities.Insert(id, location);
            client.EventTypeResources.Insert(id, resource);
            return id;
        }

        /// <summary>A Monday at least a week ahead.</summary>
        protected static DateTime Monday
        {
            get
            {
                var day = DateTime.Today.AddDays(7);
                while (day.DayOfWeek != DayOfWeek.Monday) day = day.AddDays(1);
                return day;
            }
        }
    }
}

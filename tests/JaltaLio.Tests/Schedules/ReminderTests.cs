/*
 * Checks the reminder queue for one appointment two days out whose type has a single reminder
 * step. Due pulls this appointment's row, if any, from GetToSendReminder. The tests move the
 * appointment in and out of that result by aging CreateDate, recording a sent step, clearing sent
 * reminders, confirming and cancelling. They also check that reminder tokens are 32 characters
 * long and repeat for the same appointment until cleared, that running triggers processes the
 * appointment's creation trigger, and that print-reminder settings land on the EventType row.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    [Collection("service databases")]
    public class ReminderTests : ScheduleJobTest
    {
        readonly Int32 appointment, step;

        public ReminderTests() : base("t025r", "membership", "reminder", "hl7")
        {
            // Adds step order 1 for the Consult type; Update then gives it the text See you soon.
            step = client.EventTypeReminders.Insert(type, 1, "Reminder");
            client.EventTypeReminders.Update(step, true, true, true, 0, 1, 0, 0, 0, 0, "See you soon");
            appointment = client.PatientAppointments.InsertScheduled(7, "", DateTime.Today.AddDays(2).AddHours(10), 30, "Dr Smith", "Consult", true, "test", "", "Main Office", type, location, 0);
        }

        /// <summary>
        /// Returns null when the appointment is not due; SingleOrDefault also throws if the
        /// appointment appears twice.
        /// </summary>
        DataRow Due() => client.PatientAppointments.GetToSendReminder(true).Tables[0].Rows.Cast<DataRow>().SingleOrDefault(r => Convert.ToInt32(r["ApptID"]) == appointment);

        [Fact]
        public void ADueReminderIsSentOnceWithItsTokenAndTheNewAppointmentTriggerRuns()
        {
            // Appointments booked in the last five minutes are left to settle.
            Assert.Null(Due());
            // Ages every appointment in the demo database by 10 minutes, past the five-minute
            // settling window.
            Database.Run("UPDATE PatientAppointments SET CreateDate = NOW() - INTERVAL 10 MINUTE", "t025r_demo");
            Assert.Equal(1, Convert.ToInt32(Due()["NextReminder"]));

            // Recording step 1 as sent leaves no next step, so NextReminder and OrderNum drop to
            // 0.
            client.EventTypeRemindersSent.Insert(appointment, type, step, 0, DateTime.Now, "See you soon", 1);
            Assert.Equal(0, Convert.ToInt32(Due()["NextReminder"]));
            Assert.Equal(0, Convert.ToInt32(Due()["OrderNum"]));

            var token = client.ReminderActions.CreateToken(appointment, DateTime.Today.AddDays(2).AddHours(10), DateTime.MinValue, "Dr Smith", "", "", "Main Office", "Consult", 30);
            Assert.Equal(32, token.Length);
            // The same appointment and details give back the same token while it stands.
            Assert.Equal(token, client.ReminderActions.CreateToken(appointment, DateTime.Today.AddDays(2).AddHours(10), DateTime.MinValue, "Dr Smith", "", "", "Main Office", "Consult", 30));

            // Clearing the reminders forgets the sent step and the token.
            client.PatientAppointments.ClearRemindersSent(appointment);
            Assert.Equal(1, Convert.ToInt32(Due()["NextReminder"]));
            Assert.NotEqual(token, client.ReminderActions.CreateToken(appointment, DateTime.Today.AddDays(2).AddHours(10), DateTime.MinValue, "Dr Smith", "", "", "Main Office", "Consult", 30));

            client.Triggers.Run();
            var triggers = client.GetDataTable("SELECT Type, Processed FROM Triggers WHERE PatientAppointmentId = ?appointment", new System.Collections.Generic.Dictionary<String, Object> { { "?appointment", appointment } }).Rows.Cast<DataRow>();
            // Exactly one trigger row exists for the appointment, the one its creation queued.
            Assert.Equal((Int32)JaltaLio.DataAccess.TriggerType.AppointmentCreated, Convert.ToInt32(triggers.Single()["Type"]));
            Assert.True(Convert.ToBoolean(triggers.Single()["Processed"]));
        }

        [Fact]
        public void PrintReminderSettingsAreSavedForTheAppointmentTypes()
        {
            // Sets a document template first, so the check at the end shows that
            // UpdatePrintNotification leaves DocumentTemplateId alone.
            Database.Run("UPDATE EventType SET DocumentTemplateId = 7", "t025r_demo");
            client.EventType.UpdatePrintNotification(true, 5, "Front desk", "Tray 2", 3, "Letter", 1, "Envelopes", "Manual", "No. 10", true);
            var saved = client.GetDataTable("SELECT PrintNotification, PrintDocumentTemplateId, PrintDays, DocumentTemplateId FROM EventType WHERE EventTypeId = ?type",
                new System.Collections.Generic.Dictionary<String, Object> { { "?type", type } }).Rows.Cast<DataRow>().Single();
            Assert.True(Convert.ToBoolean(saved["PrintNotification"]));
            Assert.Equal(5, Convert.ToInt32(saved["PrintDocumentTemplateId"]));
            Assert.Equal(3, Convert.ToInt32(saved["PrintDays"]));
            Assert.Equal(7, Convert.ToInt32(saved["DocumentTemplateId"]));
        }

        [Fact]
        public void ConfirmedAndCancelledAppointmentsAreNotReminded()
        {
            Database.Run("UPDATE PatientAppointments SET CreateDate = NOW() - INTERVAL 10 MINUTE", "t025r_demo");
            client.PatientAppointments.UpdateConfirmed(appointment, 0, "pc", "tester");
            // A confirmed appointment is still returned when the argument is true, but not when it
            // is false.
            Assert.NotNull(Due());
            Assert.DoesNotContain(client.PatientAppointments.GetToSendReminder(false).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["ApptID"]) == appointment);

            client.PatientAppointments.Cancel(appointment, false, 0, false, "pc", "tester", 7);
            // Cancelling removes it even from the query with true.
            Assert.Null(Due());
        }
    }
}

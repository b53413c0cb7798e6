/*
 * Registers example console jobs that exercise the data-access client's scheduling features:
 * provider working hours and conflicts, front-desk steps, reminders and triggers, online booking,
 * telehealth visits and calendar sync. Most jobs start with ProviderAt, which finds or adds the
 * location, user, appointment resource, provider and appointment type, links the type to the
 * location and resource, and returns their ids for the client calls that follow. Each job opens
 * its own database client and returns 0 when it runs through, 1 when arguments are too few or a
 * step or mode is unknown, and 2 when a looked-up record is missing or a call reports an error.
 * TopicListener and PracticeTexting prepare the notification and texting side, while
 * CalendarAppointments, CalendarCertificate and PrintCalendar feed and read back the calendar
 * sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Amazon.SimpleNotificationService;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using Newtonsoft.Json.Linq;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>The ids of a provider booked through the appointment resource of the same name, at a location, for an appointment type.</summary>
        class ProviderSetup
        {
            /// <summary>
            /// Filled in by ProviderAt: each id is either the one found by name or the one the
            /// matching insert returned.
            /// </summary>
            public Int32 LocationId, ResourceId, ProviderId, UserId, TypeId;
        }

        /// <summary>
        /// The practice's provider NAME (with a user of the same name, without spaces, and the appointment resource that books
        /// the provider), the location LOCATION and the appointment type TYPE of MINUTES that the provider offers there: each
        /// is found by its name, or added as the practice's setup adds it (locations, providers and types reach the booking
        /// service).
        /// </summary>
        static ProviderSetup ProviderAt(DataAccessClient client, String provider, String location, String type, Int32 minutes, Boolean telehealth = false)
        {
            // Every record here follows the same pattern: an id of zero or less from the name
            // lookup means not found and triggers an insert, so a second run with the same names
            // reuses the first run's records.
            var setup = new ProviderSetup { LocationId = client.ServiceFacilities.GetIdByName(location) };
            if (setup.LocationId <= 0)
                setup.LocationId = client.ServiceFacilities.Insert(location, "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            // The user name drops spaces and lowers case, so "Jane Doe" becomes "janedoe";
            // db-calendar derives the user name the same way, so its lookup finds this user.
            var userName = provider.Replace(" ", "").ToLowerInvariant();
            setup.UserId = client.Users.GetIdByUsername(userName);
            if (setup.UserId <= 0) setup.UserId = client.Users.Insert(userName, Guid.NewGuid().ToString("N"), userName + "@demo.test", provider.Split(' ').First(), provider.Split(' ').Last());
            // The appointment resource carries exactly the provider's name and is inserted as a
            // Person resource.
            setup.ResourceId = client.ApptResources.GetIdByName(provider);
            if (setup.ResourceId <= 0)
                setup.ResourceId = client.ApptResources.InsertDetail(provider, "", (Int32)ApptResourceType.Person, "", "", "", false, 0, "", 0);
            // The provider insert takes the user id and resource id, so those two must be set
            // before this step.
            setup.ProviderId = client.Providers.GetIdByName(provider);
            if (setup.ProviderId <= 0)
                setup.ProviderId = client.Providers.Insert(provider, "", provider.Split(' ').First(), "", provider.Split(' ').Last(), userName + "@demo.test", "", "", "", "", "", "", "", "", "", false,
                    setup.UserId, setup.ResourceId, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
            // Types are matched by scanning every row of EventType.Get for an exact,
            // case-sensitive Name; the first match wins.
            var known = client.EventType.Get().Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["Name"]) == type);
            // A found type keeps its own length and telehealth flag; minutes and telehealth only
            // take effect on insert, whose code is the first ten characters upper-cased, so
            // "Consult" gives "CONSULT" and "Video visit" gives "VIDEO VISI".
            if (known != null) setup.TypeId = Convert.ToInt32(known["EventTypeId"]);
            else
                setup.TypeId = client.EventType.Insert(type.Substring(0, Math.Min(type.Length, 10)).ToUpperInvariant(), type, minutes, "", false, false, "", "", 0, 0, 0, false, false, false, 0, false, 0, false, 0, "", "",
                    false, "", 0, 0, 0, DateTime.Today, DateTime.Today, 0, "", 0, "", "", "", 0, false, false, 0, 0, 0, "", 0, 0, telehealth, 0);
            // The type is tied to the location and to the resource, each link inserted only when
            // Exists reports it missing, so repeated runs add no duplicate links.
            if (!client.EventTypeServiceFacilities.Exists(setup.TypeId, setup.LocationId)) client.EventTypeServiceFacilities.Insert(setup.TypeId, setup.LocationId);
            if (!client.EventTypeResources.Exists(setup.TypeId, setup.ResourceId)) client.EventTypeResources.Insert(setup.TypeId, setup.ResourceId);
            return setup;
        }

        /// <summary>Texting set up for the practice with the number given (Twilio), unless the practice has it already.</summary>
        static void PracticeTexting(DataAccessClient client, String phone)
        {
            // Runs only when texting is switched on for the practice and the practice has no
            // texting record yet; otherwise the existing record is left untouched.
            if (client.Practices.IsSmsEnabled() && client.Sms.GetPracticeById(client.LoggedPracticeId) == null)
            {
                // The texting provider settings are given through DefaultAppSettings before the
                // practice record is written.
                DefaultAppSettings("TwillioAccountSid=AC" + Guid.Empty.ToString("N"), "TwillioAuthToken=token", "TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx",
                    "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
                // The one phone number given is passed in all three number positions, together
                // with the global page-limit maximum and the logged-in user name.
                client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, client.LoggedPracticeName, client.LoggedPracticeMembershipUserName, phone, false, (Int32)SmsMessagesInterfaceType.Twilio, phone, phone,
                    client.Sms.GetGlobalConfigurationMessagePageLimitMaximum(), client.LoggedUserName);
            }
        }

        /// <summary>
        /// Prints one line per appointment; a Confirmed date in the year 2000 or earlier prints as
        /// not confirmed, so an unset early date reads as false.
        /// </summary>
        static void PrintAppointment(DataAccessClient client, Int32 apptId)
        {
            var row = client.PatientAppointments.GetById(apptId);
            // A missing appointment only prints a line; callers carry on.
            if (row == null) Console.WriteLine("appointment " + apptId + " not found");
            else Console.WriteLine("appointment " + apptId + ": " + Convert.ToDateTime(row["ApptDate"]).ToString("yyyy-MM-dd HH:mm") + " " + row["Provider"] + " " + row["Reason"] +
                ", confirmed " + (Convert.ToDateTime(row["Confirmed"]).Year > 2000) + ", checked in " + row["CheckedIn"] + ", checked out " + row["CheckedOut"] + ", cancelled " + row["Cancelled"] + ", no-show " + row["NoShow"]);
        }

        /// <summary>
        /// Subscribes a listener on this machine to the practice's SNS topic and hands each notification that the topic
        /// publishes to it (SNS posts the message as JSON) to the action; disposing it unsubscribes.
        /// </summary>
        class TopicListener : IDisposable
        {
            /// <summary>
            /// Listens on the loopback address only, on the port chosen in the constructor.
            /// </summary>
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// The SNS client belongs to the caller: Dispose unsubscribes through it but does not
            /// dispose it.
            /// </summary>
            readonly AmazonSimpleNotificationServiceClient sns;
            /// <summary>
            /// The subscription ARN that Subscribe returned, needed by Dispose to unsubscribe.
            /// </summary>
            readonly String subscription;

            public TopicListener(AmazonSimpleNotificationServiceClient sns, String topic, Action<JObject> received)
            {
                this.sns = sns;
                // HttpListener prefixes must end in a slash; the same address is then given to SNS
                // as the http endpoint.
                var address = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(address);
                listener.Start();
                // Declared as null first so that the lambda below can refer to itself and re-arm
                // the listener.
                AsyncCallback answer = null;
                answer = result =>
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, the pending EndGetContext throws; catching
                    // it ends the chain of callbacks there.
                    try { context = listener.EndGetContext(result); }
                    catch (Exception) { return; }
                    // Re-armed before the body is read, so the next request can be accepted while
                    // this one is handled; the received action can therefore run on several
                    // threads at once.
                    listener.BeginGetContext(answer, null);
                    // The request body is read whole and parsed as one JSON object before it is
                    // handed on.
                    using (var reader = new StreamReader(context.Request.InputStream)) received(JObject.Parse(reader.ReadToEnd()));
                    // Closing the response with its default status answers the request with 200
                    // and an empty body.
                    context.Response.Close();
                };
                // Listening starts before Subscribe, so any request SNS sends to the endpoint
                // while subscribing finds the listener already waiting.
                listener.BeginGetContext(answer, null);
                subscription = sns.Subscribe(topic, "http", address).SubscriptionArn;
            }

            public void Dispose()
            {
                // Unsubscribing first stops deliveries before the listener goes away.
                sns.Unsubscribe(subscription);
                // Closing makes the outstanding BeginGetContext complete, and its callback returns
                // through the catch above.
                listener.Close();
            }
        }

        // JaltaLio.DataAccess.Database: provider schedules, the front desk, reminders and triggers, online booking,
        // telehealth visits and the calendar sync of a provider's appointments.
        static void RegisterSchedules()
        {
            // Each Job pairs a command name and its usage text with a handler whose return value
            // is the exit code.
            Job("db-schedule", "PROVIDER LOCATION YYYY-MM-DD PATIENTID [HH:MM...]   (the provider's working hours at the location (weekdays 9-17, lunch blocked 12-13), a staff meeting at 15:00 on the day, the patient on the waitlist, the conflicts at the times given and the day read back)", args =>
            {
                if (args.Length < 4) return 1;
                // Truncated to midnight so that AddHours(15) below lands on 15:00 of that day.
                var day = ParseDate(args[2]).Date;
                var patientId = Int32.Parse(args[3]);
                // The default times fall before the 9:00 start, inside open hours, inside the
                // 12-13 lunch block and at the 15:00 meeting.
                var times = args.Length > 4 ? args.Skip(4).ToArray() : new[] { "08:00", "10:00", "12:15", "15:00" };
                using (var client = OpenDatabase())
                {
                    // A 30-minute Consult type, matching the 30 minutes used for the meeting, the
                    // waitlist entry and the conflict checks.
                    var setup = ProviderAt(client, args[0], args[1], "Consult", 30);
                    var resources = new List<Int32> { setup.ResourceId };
                    var locations = new List<Int32> { setup.LocationId };
                    // Working hours and lunch are added only when the day has no schedule row with
                    // AllApptResources false; a practice-wide row alone does not count, so hours
                    // are added for this resource.
                    if (!client.Schedule.GetByRange(day, day, resources, null).Tables[0].Rows.Cast<DataRow>().Any(r => !Convert.ToBoolean(r["AllApptResources"])))
                    {
                        // Start and end carry only a time of day on 1900-01-01; the pattern
                        // repeats weekly on all weekdays from today with no end date.
                        var hours = client.Schedule.Insert(DateTime.Today, null, false, new DateTime(1900, 1, 1, 9, 0, 0), new DateTime(1900, 1, 1, 17, 0, 0), (Int32)RecurrencePatternFrequency.Weekly, (Int32)RecurrencePatternType.Explicit,
                            (Int32)RecurrencePatternDaysOfWeek.AllWeekdays, 0, 0, 0, 1, false, false, locations, resources);
                        // Lunch repeats daily on every day; the block is tied to the provider's
                        // resource in the next step.
                        var lunch = client.ScheduleBlock.Insert(DateTime.Today, null, "Lunch", new DateTime(1900, 1, 1, 12, 0, 0), new DateTime(1900, 1, 1, 13, 0, 0), "", (Int32)RecurrencePatternFrequency.Daily, (Int32)RecurrencePatternType.Explicit,
                            (Int32)RecurrencePatternDaysOfWeek.All, 0, 0, 0, 1, false, false, false, true);
                        client.ScheduleBlockApptResources.Insert(lunch, new ArrayList { setup.ResourceId });
                        Console.WriteLine("working hours: schedule " + hours + ", lunch block " + lunch);
                    }
                    // The meeting is at 15:00 for 30 minutes, at the location named on the command
                    // line, for the provider's resource.
                    var meeting = client.OfficeAppointments.Insert("", day.AddHours(15), 30, "Staff meeting", "JaltaLio.Example", "", args[1], 0, false, day.AddHours(15), 30, day.AddHours(15), 0, 0, 0, 1, 0, 1, 1, 0, 0,
                        resources, Environment.MachineName, Environment.UserName);
                    Console.WriteLine("office appointment " + meeting + ": staff meeting at 15:00");
                    // The waitlist entry covers the provider's resource and type from the given
                    // day to fourteen days later.
                    var waiting = client.Waitlist.Insert(0, patientId, setup.TypeId, 127, 127, day, day.AddDays(14), "Any earlier time", 30, resources);
                    Console.WriteLine("waitlist entry " + waiting + " for patient " + patientId);

                    foreach (var time in times)
                    {
                        // Parsed with the invariant culture, so "12:15" adds 12 hours 15 minutes
                        // to the day.
                        var at = day.Add(TimeSpan.Parse(time, CultureInfo.InvariantCulture));
                        var conflicts = new List<Conflict>();
                        // GetConflicts appends to the list passed by ref, so a fresh list is made
                        // for each time.
                        client.ScheduleManagement.GetConflicts(0, 0, resources, setup.LocationId, setup.TypeId, day, at, 30, ref conflicts);
                        // "none" is printed only for an empty list; otherwise the line ends with
                        // the colon and each conflict follows indented.
                        Console.WriteLine("conflicts of a 30-minute consult at " + time + ": " + (conflicts.Count == 0 ? "none" : ""));
                        foreach (var conflict in conflicts) Console.WriteLine("  " + conflict.Header + (conflict.Severe ? " (severe)" : "") + ": " + conflict.Text);
                    }

                    Console.WriteLine("the day:");
                    // Read back per resource and day: each day prints its working hours or "off".
                    foreach (var schedule in client.Scheduling.GetByRange(client.LoggedPracticeMembershipUserName, client.LoggedUserName, day, day, resources, locations))
                        foreach (var scheduled in schedule.ScheduleDays)
                            Console.WriteLine("  " + schedule.ApptResourceName + " " + scheduled.Day.ToString("yyyy-MM-dd") + (scheduled.IsWorkDay ? " works " + scheduled.StartTime.ToString("HH:mm") + "-" + scheduled.EndTime.ToString("HH:mm") : " off"));
                    // Blocks of the day for the resource and location, with their times and
                    // resource.
                    foreach (DataRow row in client.ScheduleBlock.GetByRange(day, day, resources, locations).Tables[0].Rows)
                        Console.WriteLine("  block " + row["Name"] + " " + Convert.ToDateTime(row["StartTime"]).ToString("HH:mm") + "-" + Convert.ToDateTime(row["EndTime"]).ToString("HH:mm") + " (" + row["Resource"] + ")");
                    // Office appointments are read by the resource id as a string, with no
                    // facility filter.
                    foreach (DataRow row in client.OfficeAppointments.GetByRangeResourceFacility(day, day, setup.ResourceId.ToString(), "").Tables[0].Rows)
                        Console.WriteLine("  office appointment " + row["ApptId"] + " " + Convert.ToDateTime(row["ApptDate"]).ToString("HH:mm") + " for " + row["ApptDuration"] + " minutes");
                    // Waitlist rows are filtered by the resource, the type and the single day.
                    foreach (DataRow row in client.Waitlist.GetForListView(0, 0, new ArrayList { setup.ResourceId }, "", setup.TypeId, "", day, day).Tables[0].Rows)
                        Console.WriteLine("  waitlist " + row["WaitListId"] + ": " + row["Patient"] + ", " + row["ApptType"] + " with " + row["Resources"] + ", " + row["DAYOFWEEK"] + ", " + row["TimeOfDay"]);
                }
                return 0;
            });

            Job("db-frontdesk", "APPTID [confirm|checkin|checkout|noshow|clear-noshow ...]   (the front desk's steps on an appointment, in the order given; a check-in notifies the provider through the practice's SNS topic)", args =>
            {
                if (args.Length < 1) return 1;
                var apptId = Int32.Parse(args[0]);
                // The server from StartS3 is stopped in the finally block, which also runs on the
                // early return with 2.
                var server = StartS3();
                // The SNS endpoint variable is set before the SNS client below is built, so that
                // client uses the same endpoint as S3 when no SNS endpoint is configured.
                if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SNS") == null)
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SNS", Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"));
                try
                {
                    using (var client = OpenDatabase())
                    using (var sns = new AmazonSimpleNotificationServiceClient())
                    {
                        // CreateTopic returns the topic's ARN, also for a topic of that name that
                        // already exists; the client keeps it as the practice's topic, the one the
                        // check-in publishes to.
                        client.AmazonSNSTopic = sns.CreateTopic("jaltalio-notifications").TopicArn;
                        var row = client.PatientAppointments.GetById(apptId);
                        if (row == null)
                        {
                            Console.WriteLine("appointment " + apptId + " not found");
                            return 2;
                        }
                        // The patient id is read once and passed to every step.
                        var patientId = Convert.ToInt32(row["PatientId"]);
                        // Steps run in the order given, each followed by a read-back; an unknown
                        // step returns 1 at once, leaving the steps before it applied.
                        foreach (var step in args.Skip(1))
                        {
                            if (step == "confirm") client.PatientAppointments.UpdateConfirmed(apptId, 0, Environment.MachineName, Environment.UserName);
                            else if (step == "checkin")
                            {
                                // Filled under a lock because the listener's callback can run on
                                // several threads.
                                var notified = new List<JObject>();
                                // The listener lives only around CheckIn; disposing it
                                // unsubscribes, so notifications that arrive later are not
                                // collected.
                                using (new TopicListener(sns, client.AmazonSNSTopic, n => { lock (notified) notified.Add(n); }))
                                {
                                    var checkedIn = client.PatientAppointments.CheckIn(patientId, apptId, "Checked In", Environment.MachineName, Environment.UserName, patientId, 0, null);
                                    // The check-in result names the provider and the user it
                                    // looked up.
                                    Console.WriteLine("checked in: provider " + checkedIn["providerId"] + ", user " + checkedIn["userId"]);
                                }
                                foreach (var notification in notified)
                                {
                                    // The envelope's Message field holds a second JSON document,
                                    // whose attributes each carry a StringValue.
                                    var attributes = JObject.Parse((String)notification["Message"]);
                                    // UserId, DeviceTypeTarget and SubTitle are read with ?. and
                                    // print empty when missing; Title and Body are read without
                                    // it.
                                    Console.WriteLine("  notification to " + attributes["UserId"]?["StringValue"] + " (" + attributes["DeviceTypeTarget"]?["StringValue"] + "): " + attributes["Title"]["StringValue"] + " / " + attributes["SubTitle"]?["StringValue"] + " / " + attributes["Body"]["StringValue"]);
                                }
                                if (notified.Count == 0) Console.WriteLine("  no notification (the appointment's provider or type is not one of the practice's)");
                            }
                            else if (step == "checkout") client.PatientAppointments.CheckOut(apptId, Environment.MachineName, Environment.UserName, patientId);
                            else if (step == "noshow") client.PatientAppointments.Cancel(apptId, true, 0, false, Environment.MachineName, Environment.UserName, patientId);
                            else if (step == "clear-noshow") client.PatientAppointments.ClearNoShowFlag(apptId, Environment.MachineName, Environment.UserName);
                            else return 1;
                            // Write, not WriteLine: PrintAppointment finishes the line.
                            Console.Write(step + ": ");
                            PrintAppointment(client, apptId);
                        }
                        // With no steps given, the appointment is only printed.
                        if (args.Length == 1) PrintAppointment(client, apptId);
                    }
                }
                finally
                {
                    // Runs after the database and SNS clients are disposed, on every path out of
                    // the try.
                    StopServer(server);
                }
                return 0;
            });

            // Returns 2 when the appointment is missing; otherwise it walks reminders first and
            // triggers second.
            Job("db-reminders", "APPTID   (a reminder step on the appointment's type, the appointments due a reminder (booked five minutes ago or more), the appointment's reminder recorded as sent with its confirmation token, and the trigger run that hands on the appointment's pending triggers (its creation first))", args =>
            {
                if (args.Length < 1) return 1;
                var apptId = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    var appointment = client.PatientAppointments.GetById(apptId);
                    if (appointment == null)
                    {
                        Console.WriteLine("appointment " + apptId + " not found");
                        return 2;
                    }
                    var typeId = Convert.ToInt32(appointment["EventTypeId"]);
                    // A reminder step is added only when the type has none, so a type with its own
                    // steps keeps them; the new step is inserted, then its options and its text
                    // "See you soon" are set by Update.
                    if (client.EventTypeReminders.GetCountByEventTypeId(typeId) == 0)
                    {
                        var step = client.EventTypeReminders.Insert(typeId, 1, "Reminder");
                        client.EventTypeReminders.Update(step, true, true, true, 0, 1, 0, 0, 0, 0, "See you soon");
                    }
                    // Prints every appointment due a reminder and returns this appointment's row
                    // whose NextReminder is 1; when several rows match, the last one wins.
                    Func<DataRow> due = () =>
                    {
                        Console.WriteLine("due a reminder:");
                        DataRow found = null;
                        foreach (DataRow row in client.PatientAppointments.GetToSendReminder(true).Tables[0].Rows)
                        {
                            Console.WriteLine("  appointment " + row["ApptID"] + " " + Convert.ToDateTime(row["ApptDate"]).ToString("yyyy-MM-dd HH:mm") + " " + row["PatientFirstName"] + " " + row["PatientLastName"] +
                                ": step " + row["EventTypeRemindersOrderNum"] + (Convert.ToInt32(row["EventTypeRemindersSentId"]) > 0 ? " sent " + Convert.ToDateTime(row["SentDateTime"]).ToString("yyyy-MM-dd HH:mm") : " not sent") + ", next " + row["NextReminder"]);
                            // Only the row of this appointment with NextReminder 1 is kept for
                            // sending.
                            if (Convert.ToInt32(row["ApptID"]) == apptId && Convert.ToInt32(row["NextReminder"]) == 1) found = row;
                        }
                        return found;
                    };
                    // Called once before sending and once after, so the second listing shows the
                    // effect of the recorded reminder.
                    var next = due();
                    if (next == null) Console.WriteLine("appointment " + apptId + " has no reminder to send");
                    else
                    {
                        // The reminder service's part: the text goes out (SentType 0) with the patient's confirmation link.
                        var token = client.ReminderActions.CreateToken(apptId, Convert.ToDateTime(next["ApptDate"]), DateTime.MinValue, Convert.ToString(appointment["Provider"]), "",
                            Convert.ToString(next["PatientEmail"]), Convert.ToString(appointment["Facility"]), Convert.ToString(appointment["Reason"]), Convert.ToInt32(appointment["ApptDuration"]));
                        // Trailing periods are trimmed before ". " is added, so "See you soon"
                        // gives "See you soon. Your Consult is on yyyy-MM-dd HH:mm, confirmation
                        // token ...".
                        var text = Convert.ToString(next["TextComments"]).TrimEnd('.') + ". Your " + appointment["Reason"] + " is on " + Convert.ToDateTime(next["ApptDate"]).ToString("yyyy-MM-dd HH:mm") + ", confirmation token " + token;
                        // Recorded against the appointment, its type and the step of the due row,
                        // sent now with the text above.
                        client.EventTypeRemindersSent.Insert(apptId, typeId, Convert.ToInt32(next["EventTypeRemindersId"]), 0, DateTime.Now, text, 1);
                        // An empty token is printed as the practice not being one of the reminder
                        // service's.
                        Console.WriteLine("sent: " + text + (token == "" ? " (the practice is not one of the reminder service's)" : ""));
                        due();
                    }

                    Action triggers = () =>
                    {
                        // Read with a raw query by appointment id; each Type number is cast to
                        // TriggerType to print its name.
                        foreach (DataRow row in client.GetDataTable("SELECT Id, Type, Processed FROM Triggers WHERE PatientAppointmentId = ?apptId", new Dictionary<String, Object> { { "?apptId", apptId } }).Rows)
                            Console.WriteLine("  trigger " + row["Id"] + " " + (TriggerType)Convert.ToInt32(row["Type"]) + (Convert.ToBoolean(row["Processed"]) ? " processed" : " pending"));
                    };
                    Console.WriteLine("triggers of the appointment before the run:");
                    triggers();
                    // Run between two listings, so each trigger's pending or processed state shows
                    // before and after.
                    client.Triggers.Run();
                    Console.WriteLine("after:");
                    triggers();
                }
                return 0;
            });

            Job("db-booking", "PROVIDER LOCATION TYPE FIRST LAST YYYY-MM-DD CELL EMAIL [PRACTICEPHONE]   (online booking: the provider's available times for TYPE at LOCATION (see db-schedule), the first held for this device, the new patient, the appointment saved, and the online appointments of that day)", args =>
            {
                // Eight arguments are required; a ninth, the practice phone, is optional.
                if (args.Length < 8) return 1;
                using (var client = OpenDatabase())
                {
                    var setup = ProviderAt(client, args[0], args[1], args[2], 30);
                    // The device name identifies this machine for the slot hold and the saved
                    // appointment.
                    var device = "JaltaLio.Example-" + Environment.MachineName;
                    // A single provider is asked for, which is why the result's ProviderSlots is
                    // taken with Single below; Single throws on any other count.
                    var times = client.Booking.GetAvailableApptTimes(client.LoggedPracticeMembershipUserName, device, setup.LocationId, setup.TypeId, new[] { setup.ProviderId });
                    if (times.Error)
                    {
                        Console.WriteLine(times.ErrorMessage);
                        return 2;
                    }
                    var slots = times.ProviderSlots.Single();
                    if (slots.Error || slots.Slots.Count == 0)
                    {
                        Console.WriteLine("no times available" + (slots.Error ? ": " + slots.ErrorMessage : ""));
                        return 2;
                    }
                    Console.WriteLine("available times of provider " + slots.ProviderId + ": " + String.Join(", ", slots.Slots.Select(s => s.ToString("yyyy-MM-dd HH:mm"))) + (slots.MoreSlots ? " and more" : ""));
                    // The earliest listed slot is held for 10 minutes; a hold error is printed but
                    // the job still goes on.
                    var slot = slots.Slots.First();
                    var hold = client.Booking.BlockSlot(client.LoggedPracticeMembershipUserName, device, setup.LocationId, setup.TypeId, setup.ProviderId, slot, 10);
                    Console.WriteLine("held " + slot.ToString("yyyy-MM-dd HH:mm") + " for 10 minutes" + (hold.Error ? ": " + hold.ErrorMessage : ""));
                    // Lists the online appointments on the slot's date for the provider's
                    // resource, with no facility filter; run before and after saving.
                    Action online = () =>
                    {
                        var held = client.OnlineAppointments.GetByRange(slot.Date, slot.Date, setup.ResourceId.ToString(), "").Tables[0];
                        Console.WriteLine("online appointments on " + slot.ToString("yyyy-MM-dd") + ":" + (held.Rows.Count == 0 ? " none" : ""));
                        foreach (DataRow row in held.Rows)
                            Console.WriteLine("  " + row["Id"] + " " + Convert.ToDateTime(row["ApptTime"]).ToString("HH:mm") + " for " + row["ApptDuration"] + " minutes, resource " + row["ApptResourceId"] + ", locations " + row["ServiceFacilityIds"]);
                    };
                    online();

                    // A new patient's consents are read back with the practice's texting numbers: texting is set up with
                    // PRACTICEPHONE (Twilio) unless the practice has it already.
                    PracticeTexting(client, args.Length > 8 ? args[8] : "+15555550100");
                    // args[5] is parsed and passed to AddPatient and SaveAppointment in the same
                    // position.
                    var patient = client.Booking.AddPatient(args[3], args[4], ParseDate(args[5]), "", false, args[6], args[7], "email");
                    if (patient.Error)
                    {
                        Console.WriteLine(patient.ErrorMessage);
                        return 2;
                    }
                    Console.WriteLine("patient " + patient.PatientId);
                    // The appointment is saved with the same patient details plus the type,
                    // location, provider and held slot.
                    var saved = client.Booking.SaveAppointment(client.LoggedPracticeMembershipUserName, device, setup.TypeId, args[3], args[4], ParseDate(args[5]), "", false, args[6], args[7], "email", setup.LocationId, setup.ProviderId, slot);
                    if (saved.Error)
                    {
                        Console.WriteLine(saved.ErrorMessage);
                        return 2;
                    }
                    // The booked appointment is the last of the patient's appointments that starts
                    // exactly at the slot; Last throws when none does.
                    var booked = client.PatientAppointments.GetByPatientId(patient.PatientId).Tables[0].Rows.Cast<DataRow>().Last(r => Convert.ToDateTime(r["apptdate"]) == slot);
                    Console.Write("saved: ");
                    PrintAppointment(client, Convert.ToInt32(booked["apptid"]));
                    online();
                }
                return 0;
            });

            Job("db-telehealth", "book PROVIDER LOCATION PATIENTID \"YYYY-MM-DD HH:MM\" | start APPTID | cancel APPTID   (a telehealth visit: the provider enrolled with the meeting service and enabled, the visit booked with its meeting; the host link; the visit cancelled with its meeting)", args =>
            {
                // Two arguments are the least any mode needs; "book" with fewer than five falls
                // through to return 1.
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    if (args[0] == "book" && args.Length >= 5)
                    {
                        // The practice takes part in telehealth (its membership role), as the practice's setup switches it on.
                        if (!client.Practices.IsTelehealthEnabled()) client.Practices.insertRole(true, "Telehealth");
                        // The telehealth flag reaches only a newly created "Video visit" type; an
                        // existing one keeps its own.
                        var setup = ProviderAt(client, args[1], args[2], "Video visit", 30, true);
                        var enrolled = client.UsersGoToMeeting.GetByUserId(setup.UserId);
                        // Enrollment is redone when there is no record for the user or its status
                        // is anything but Enrolled.
                        if (enrolled == null || Convert.ToInt32(enrolled["Status"]) != (Int32)GoToMeetingUserStatus.Enrolled)
                        {
                            var user = client.Users.GetById(setup.UserId);
                            client.Users.TelehealthEnroll(setup.UserId, Convert.ToString(user["Email"]), Convert.ToString(user["FirstName"]), Convert.ToString(user["LastName"]));
                            // The organizer accepts the invitation and signs in: the meeting service's sign-in hands the host
                            // the organizer's token, which it keeps.
                            client.UsersGoToMeeting.UpdateToken(client.LoggedPracticeId, setup.UserId, Guid.NewGuid().ToString("N"), DateTime.Now.AddYears(1));
                            // Enabled only after the token is stored, as the last step of
                            // enrollment.
                            client.Users.TelehealthEnable(setup.UserId);
                        }
                        var organizer = client.UsersGoToMeeting.GetByUserId(setup.UserId);
                        Console.WriteLine("organizer: user " + organizer["UserId"] + ", key " + organizer["Key"] + ", " + (GoToMeetingUserStatus)Convert.ToInt32(organizer["Status"]));
                        var patientId = Int32.Parse(args[3]);
                        // The date and time arrive as one quoted argument.
                        var at = ParseDate(args[4]);
                        Int32 apptId;
                        try
                        {
                            // A failed insert throws; its message is printed and the job returns
                            // 2.
                            apptId = client.PatientAppointments.Insert(patientId, "", at, 30, args[1], "Video visit", true, "JaltaLio.Example", "", args[2], setup.TypeId, 0, new DateTime(1900, 1, 1), 0, setup.LocationId, 0,
                                Environment.MachineName, Environment.UserName, setup.ProviderId, DateTime.Now, 0, false, 0, new List<Int32>(), new List<Int32>(), 0, 0);
                        }
                        catch (Exception e)
                        {
                            // The visit's checks: telehealth on, a time to come, a provider enrolled with the meeting service.
                            Console.WriteLine(e.Message);
                            return 2;
                        }
                        Console.Write("booked: ");
                        PrintAppointment(client, apptId);
                        // Prints the named columns of the visit's meeting record.
                        PrintRow("meeting", client.PatientAppointmentTelehealth.GetByPatientAppointmentId(apptId), "ThirdPartyAppointmentId", "JoinURL", "StartTime", "EndTime", "Subject");
                    }
                    else if (args[0] == "start")
                    {
                        try
                        {
                            // The host link is the Result entry of what the start call returns; a
                            // failure prints its message and returns 2.
                            Console.WriteLine("host link: " + client.PatientAppointmentTelehealth.StartByPatientAppointmentId(Int32.Parse(args[1]))["Result"]);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                            return 2;
                        }
                    }
                    else if (args[0] == "cancel")
                    {
                        var apptId = Int32.Parse(args[1]);
                        if (client.PatientAppointments.GetById(apptId) == null)
                        {
                            Console.WriteLine("appointment " + apptId + " not found");
                            return 2;
                        }
                        // Passes false where the front desk's noshow step passes true, so this is
                        // a plain cancellation.
                        client.PatientAppointments.Cancel(apptId, false, 0, false, Environment.MachineName, Environment.UserName, client.PatientAppointments.GetPatientIdById(apptId));
                        Console.Write("cancelled: ");
                        PrintAppointment(client, apptId);
                        // Prints whether the meeting record still exists after the cancellation.
                        Console.WriteLine("meeting: " + (client.PatientAppointmentTelehealth.GetByPatientAppointmentId(apptId) == null ? "(none)" : "still there"));
                    }
                    else return 1;
                }
                return 0;
            });

            Job("db-calendar", "PROVIDER GOOGLEADDRESS   (the provider's appointments and office appointments synced to the provider's Google calendar (stand-in, GoogleCalendarFolder), read back there, then removed)", args =>
            {
                if (args.Length < 2) return 1;
                // The calendar settings are given before the certificate is made, because
                // CalendarCertificate reads the certificate name, service-account address and
                // password from them.
                DefaultAppSettings("GoogleServiceAccountEmail=calendar@jaltalio.test", "GoogleCertificateName=jaltalio-calendar.p12", "GoogleCertificatePassword=notasecret", "GoogleApplicationName=JaltaLio");
                // Must run before the sync, which loads this certificate file.
                CalendarCertificate();
                using (var client = OpenDatabase())
                {
                    // Same user-name derivation as ProviderAt, so a provider set up by
                    // db-schedule, db-booking or db-telehealth is found.
                    var userId = client.Users.GetIdByUsername(args[0].Replace(" ", "").ToLowerInvariant());
                    var resourceId = client.ApptResources.GetIdByName(args[0]);
                    // Both the user and the resource are needed: the user syncs, the resource
                    // selects the appointments.
                    if (userId <= 0 || resourceId <= 0)
                    {
                        Console.WriteLine("provider " + args[0] + " has no user or appointment resource (see db-schedule)");
                        return 2;
                    }
                    client.Users.UpdateTOPSLoginTab(userId, "", "", "", "", "", "", "", "", args[0], true, args[1], false, "", "", "");
                    // The user syncs the appointments booked on this resource.
                    client.UserSyncAppointmentResources.Insert(userId, new List<Int32> { resourceId });
                    // The calendar keeps the practice's time zone: an IANA name as it is, a Windows one mapped.
                    client.Calendar.AddUpdateUser(userId, args[0], args[1], client.LoggedPracticeTimeZone, false, TimeZoneConverter.TZConvert.KnownIanaTimeZoneNames.Contains(client.LoggedPracticeTimeZone));

                    // The calendar service's run: the user's appointments to sync, each written to the calendar and marked synced.
                    var toSync = CalendarAppointments(client, userId);
                    // SyncAppointments returns the rows that failed, each printed with its error.
                    foreach (DataRow row in client.Calendar.SyncAppointments(toSync).Tables[0].Rows)
                        Console.WriteLine("  not synced: appointment " + row["PatientAppointmentId"] + ", office appointment " + row["OfficeAppointmentId"] + ": " + row["ErrorMessage"]);
                    // Every row handed to the sync gets UpdateLastSync, including any printed as
                    // not synced above.
                    foreach (DataRow row in toSync.Tables["Appointments"].Rows)
                        client.AppointmentSync.UpdateLastSync(userId, Convert.ToInt32(row["PatientAppointmentId"]), Convert.ToInt32(row["OfficeAppointmentId"]));
                    // The synced count comes from the calendar's records and is printed against
                    // the number handed in.
                    var synced = client.Calendar.GetAppointments(userId).Tables["Appointments"];
                    Console.WriteLine("synced " + synced.Rows.Count + " of " + toSync.Tables["Appointments"].Rows.Count + " to the calendar of " + args[1] + ":");
                    // The calendar id and event ids are read with raw queries so the events can be
                    // fetched from the calendar service directly.
                    var calendarId = client.GetValue<String>("SELECT GoogleCalendarId FROM Calendar.Users WHERE UserId = ?userId", new Dictionary<String, Object> { { "?userId", userId } }, null, true);
                    var events = client.GetDataTable("SELECT GoogleAppointmentId FROM Calendar.Appointments WHERE UserId = ?userId", new Dictionary<String, Object> { { "?userId", userId } }, null, true)
                        .Rows.Cast<DataRow>().Select(r => Convert.ToString(r["GoogleAppointmentId"])).ToList();
                    // Printed before removal; the same event ids are printed again after removal.
                    PrintCalendar(calendarId, events);

                    // Removes the synced appointments; only rows reported Deleted lose their sync
                    // record.
                    foreach (DataRow row in client.Calendar.RemoveAppointments(userId, synced).Tables[0].Rows)
                    {
                        Console.WriteLine("  removed appointment " + row["PatientAppointmentId"] + ", office appointment " + row["OfficeAppointmentId"] + ": " + row["Deleted"] + " " + row["DeletedError"]);
                        if (Convert.ToBoolean(row["Deleted"])) client.AppointmentSync.Delete(userId, Convert.ToInt32(row["PatientAppointmentId"]), Convert.ToInt32(row["OfficeAppointmentId"]));
                    }
                    // The count left synced after removal, followed by the same events read again.
                    Console.WriteLine("left synced: " + client.Calendar.GetAppointments(userId).Tables["Appointments"].Rows.Count + "; the calendar now:");
                    PrintCalendar(calendarId, events);
                }
                return 0;
            });
        }

        /// <summary>
        /// What the calendar service hands Calendar.SyncAppointments for a user: the patient and office appointments of the
        /// next 90 days that the user's resources book (PatientAppointments.GetForSync), as one Appointments table, and the
        /// recurrence of the recurring office appointments.
        /// </summary>
        static DataSet CalendarAppointments(DataAccessClient client, Int32 userId)
        {
            // GetForSync can return several tables; each table is either patient or office
            // appointments.
            var forSync = client.PatientAppointments.GetForSync(new List<Int32> { userId });
            var appointments = new DataTable("Appointments");
            // The Appointments table's columns and types must match what Calendar.SyncAppointments
            // reads.
            foreach (var column in new[] { "UserId", "PatientAppointmentId", "OfficeAppointmentId", "Duration", "PatientId" }) appointments.Columns.Add(column, typeof(Int32));
            appointments.Columns.Add("StartDate", typeof(DateTime));
            foreach (var column in new[] { "PatientFirstName", "PatientLastName", "PatientPhoneNumber", "Provider", "Facility", "Reason" }) appointments.Columns.Add(column, typeof(String));
            appointments.Columns.Add("IsRecurring", typeof(Boolean));
            appointments.Columns.Add("Deleted", typeof(Boolean));
            var recurrence = new DataTable("RecurrenceInfo");
            foreach (var column in new[] { "OfficeAppointmentId", "RangeMaxOcurrences", "RangeLimit", "PatternFrequency", "PatternInterval", "PatternDaysOfWeek", "PatternDayOfMonth", "PatternMonthOfYear", "PatternOcurrenceInMonth", "PatternType" })
                recurrence.Columns.Add(column, typeof(Int32));
            recurrence.Columns.Add("EndDate", typeof(DateTime));
            // Keys of the form "patient:office" drop rows already seen in an earlier table:
            // patient appointment 42 gives "42:0", office appointment 7 gives "0:7".
            var seen = new HashSet<String>();
            foreach (DataTable table in forSync.Tables)
                foreach (DataRow row in table.Rows)
                {
                    // A table counts as office appointments when it has an officeappointmentid
                    // column; DataColumnCollection.Contains ignores case.
                    var office = table.Columns.Contains("officeappointmentid");
                    var patientAppointmentId = office ? 0 : Convert.ToInt32(row["PatientAppointmentId"]);
                    var officeAppointmentId = office ? Convert.ToInt32(row["officeappointmentid"]) : 0;
                    if (!seen.Add(patientAppointmentId + ":" + officeAppointmentId)) continue;
                    // Only office appointments can be recurring; patient rows are never marked so.
                    var recurring = office && Convert.ToBoolean(row["recurring"]);
                    // Office rows get patient id 0 and empty patient names and phone.
                    appointments.Rows.Add(userId, patientAppointmentId, officeAppointmentId, row["duration"], office ? 0 : row["PatientId"], row["startdate"], office ? "" : row["FirstName"], office ? "" : row["LastName"],
                        office ? "" : row["PhoneNumber"], row["Provider"], row["facility"], row["reason"], recurring, Convert.ToBoolean(row["Deleted"]));
                    // One recurrence row per recurring office appointment, keyed by its office
                    // appointment id.
                    if (recurring)
                        recurrence.Rows.Add(officeAppointmentId, row["rangemaxoccurrences"], row["rangelimit"], row["patternfrequency"], row["patterninterval"], row["patterndaysofweek"], row["patterndayofmonth"],
                            row["patternmonthofyear"], row["patternoccurrenceinmonth"], row["patterntype"], row["enddate"]);
                }
            // The exception-date and additional-date tables carry only their columns and stay
            // empty.
            var dates = new[] { "RecurrenceInfoExceptionDates", "RecurrenceInfoAdditionalDates" }.Select(name =>
            {
                var table = new DataTable(name);
                table.Columns.Add("OfficeAppointmentId", typeof(Int32));
                table.Columns.Add("Date", typeof(DateTime));
                return table;
            });
            // The tables are added in order: Appointments, RecurrenceInfo, then the two date
            // tables.
            var ds = new DataSet();
            ds.Tables.Add(appointments);
            ds.Tables.Add(recurrence);
            foreach (var table in dates) ds.Tables.Add(table);
            return ds;
        }

        /// <summary>The calendar and the events given, read back through the calendar service's API.</summary>
        static void PrintCalendar(String calendarId, IEnumerable<String> events)
        {
            // The service is built with only the application name from the settings.
            using (var calendar = new Google.Apis.Calendar.v3.CalendarService(new Google.Apis.Services.BaseClientService.Initializer { ApplicationName = ConfigurationManager.AppSettings["GoogleApplicationName"] }))
            {
                // The calendar's summary and time zone are printed first.
                var summary = calendar.Calendars.Get(calendarId).Execute();
                Console.WriteLine("  calendar " + summary.Summary + " (" + summary.TimeZone + ")");
                foreach (var id in events)
                {
                    // Each event is fetched by id; its start and end print as the raw strings the
                    // service returned.
                    var item = calendar.Events.Get(calendarId, id).Execute();
                    Console.WriteLine("  " + item.Start.DateTimeRaw + " - " + item.End.DateTimeRaw + " " + item.Summary + " [" + item.Description + "] at " + item.Location + ", " + item.Status);
                }
            }
        }

        /// <summary>
        /// The service account's certificate that the calendar code loads from the program's folder (setting
        /// GoogleCertificateName, password GoogleCertificatePassword): a self-signed one is made for this machine when the
        /// file is missing.
        /// </summary>
        static void CalendarCertificate()
        {
            // The path joins the program's base directory and the certificate name setting with no
            // separator added.
            var file = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["GoogleCertificateName"];
            // An existing file is kept as it is; a certificate is only made when none is there.
            if (File.Exists(file)) return;
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            // A fresh 2048-bit RSA key pair on every run that makes a certificate.
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var pair = keys.GenerateKeyPair();
            // Issuer and subject are the same name, the service account address, so the
            // certificate is self-signed.
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + ConfigurationManager.AppSettings["GoogleServiceAccountEmail"]);
            var generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Valid from a day before now to a year from now, so it is valid as soon as it is
            // written.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(pair.Public);
            // Signed with SHA-256 and RSA by the pair's own private key.
            var certificate = generator.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
            var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            // The private key is stored under the alias "key" with a chain of just this
            // certificate.
            store.SetKeyEntry("key", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate) });
            // Saved as PKCS#12, protected with the password setting.
            using (var stream = File.Create(file))
                store.Save(stream, ConfigurationManager.AppSettings["GoogleCertificatePassword"].ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        }
    }
}

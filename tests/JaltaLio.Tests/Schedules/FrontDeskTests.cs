/*
 * Drives one booked appointment through the front desk's steps against the service databases:
 * confirming, checking in and out, and cancelling as a no-show that is then cleared. The
 * constructor books the appointment on the practice that ScheduleJobTest sets up, and Flag rereads
 * one of its columns after each step. The check-in test subscribes a one-shot HTTP endpoint to an
 * SNS topic that it sets on the client, so it catches the notification CheckIn publishes and
 * compares its attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Amazon.SimpleNotificationService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JaltaLio.Tests.Schedules
{
    [Collection("service databases")]
    public class FrontDeskTests : ScheduleJobTest
    {
        readonly Int32 appointment;

        public FrontDeskTests() : base("t025f", "membership")
        {
            // Books patient 7 at 10:00 on a Monday at least a week ahead, which falls inside the
            // 9-17 hours and outside the 12-13 lunch block that the base class sets up.
            appointment = client.PatientAppointments.InsertScheduled(7, "", Monday.AddHours(10), 30, "Dr Smith", "Consult", true, "test", "", "Main Office", type, location, 0);
        }

        /// <summary>
        /// Reads the row again on each call, so it reflects the latest update.
        /// </summary>
        Boolean Flag(String name) => Convert.ToBoolean(client.PatientAppointments.GetById(appointment)[name]);

        [Fact]
        public void ConfirmCheckInAndOutNotifyingTheProvider()
        {
            // Check-ins are announced on the practice's topic of the local AWS server; a listener subscribed to it gets them.
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SNS") == null)
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SNS", Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"));
            // Binding to port 0 lets the OS pick a free port, and the listener is stopped so that
            // HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var messages = new List<JObject>();
            using (var sns = new AmazonSimpleNotificationServiceClient())
            using (var http = new HttpListener { Prefixes = { address } })
            {
                client.AmazonSNSTopic = sns.CreateTopic("t025f-notifications").TopicArn;
                http.Start();
                var subscription = sns.Subscribe(client.AmazonSNSTopic, "http", address).SubscriptionArn;
                var received = http.GetContextAsync().ContinueWith(t =>
                {
                    // The HTTP body is an SNS envelope whose Message field is itself a JSON
                    // string, hence the second parse.
                    using (var reader = new StreamReader(t.Result.Request.InputStream)) messages.Add(JObject.Parse(JObject.Parse(reader.ReadToEnd())["Message"].ToString()));
                    t.Result.Response.Close();
                });

                client.PatientAppointments.UpdateConfirmed(appointment, 0, "pc", "tester");
                Assert.True(Convert.ToDateTime(client.PatientAppointments.GetById(appointment)["Confirmed"]).Year > 2000);
                var checkedIn = client.PatientAppointments.CheckIn(7, appointment, "Checked In", "pc", "tester", 7, 0, null);
                // Waits at most 10 seconds; on a timeout messages stays empty and Assert.Single
                // below fails.
                received.Wait(10000);
                sns.Unsubscribe(subscription);
                Assert.Equal(provider, Convert.ToInt32(checkedIn["providerId"]));
                Assert.True(Flag("CheckedIn"));
            }
            var notification = Assert.Single(messages);
            Assert.Equal("Ja** Do** 10:00 AM", (String)notification["Title"]["StringValue"]);
            Assert.Equal("Checked In", (String)notification["SubTitle"]["StringValue"]);
            Assert.Equal("Consult", (String)notification["Body"]["StringValue"]);
            Assert.Equal("demo:" + user, (String)notification["UserId"]["StringValue"]);

            client.PatientAppointments.CheckOut(appointment, "pc", "tester", 7);
            Assert.True(Flag("CheckedOut"));
        }

        [Fact]
        public void ANoShowIsCancelledUntilCleared()
        {
            // Passing true here makes the cancel a no-show, which sets both flags.
            client.PatientAppointments.Cancel(appointment, true, 0, false, "pc", "tester", 7);
            Assert.True(Flag("NoShow"));
            Assert.True(Flag("Cancelled"));

            client.PatientAppointments.ClearNoShowFlag(appointment, "pc", "tester");
            Assert.False(Flag("NoShow"));
            Assert.False(Flag("Cancelled"));
        }
    }
}

/*
 * Checks that the admin's device registration reaches a local fake notifications service,
 * listening at the URL the app settings hold, and that removing the device empties the fake.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class NotificationDeviceTests : PracticeJobTest
    {
        readonly PartnerServices.NotificationsService service;

        public NotificationDeviceTests() : base("t031n")
        {
            SetAppSettings("NotificationsServiceFolder=" + Path.Combine(folder, "notifications"));
            service = new PartnerServices.NotificationsService(ConfigurationManager.AppSettings["NotificationsApiUrl"]);
        }

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TheUsersDeviceIsAddedThenRemoved()
        {
            client.Notifications.AddDeviceFromAdmin("fcm-token-1", "ios", "iphone-1");
            // The same device id with a new token must leave one device for the user, carrying the
            // second token.
            client.Notifications.AddDeviceFromAdmin("fcm-token-2", "ios", "iphone-1");
            // The fake keys devices by "demo:" followed by the logged user id.
            var device = service.Devices("demo")["demo:" + client.LoggedUserId].Single();
            Assert.Equal(new[] { "fcm-token-2", "ios", "iphone-1" }, new[] { device.FirebaseDeviceToken, device.DeviceType, device.DeviceId });

            client.Notifications.DeleteDeviceFromAdmin();
            Assert.Empty(service.Devices("demo"));
            // Assert.Throws demands exactly Exception, not a subclass, once the user has no device
            // left.
            Assert.Contains("has no devices", Assert.Throws<Exception>(() => client.Notifications.DeleteDeviceFromAdmin()).Message);
        }
    }
}

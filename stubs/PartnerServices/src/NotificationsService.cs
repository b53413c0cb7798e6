// Stands for the notifications API (setting NotificationsApiUrl), which keeps the devices that a practice's users
// get push notifications on: POST /add-device-from-admin adds a user's device (or replaces the one with the same
// device id) and answers with it; DELETE /del-device-from-admin removes the user's devices (404 when there are
// none). A practice's devices are <folder>/<practice>.json, by user ("practice:userId"). A device without its
// token is refused with 400, calls without a bearer token with 401.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class NotificationsService : HttpStandIn
    {
        public class Device
        {
            public string FirebaseDeviceToken, DeviceType, DeviceId;
        }

        public NotificationsService(string address) : base("NotificationsService", address)
        {
        }

        static string Name(string practice) => practice.ToLowerInvariant();

        /// <summary>The devices of the practice's users, by user ("practice:userId").</summary>
        public Dictionary<string, List<Device>> Devices(string practice)
        {
            lock (this)
                return Load(Name(practice), new Dictionary<string, List<Device>>());
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Trim() == "Bearer")
                throw new StandInException(401, "{\"message\": \"Unauthorized\"}");
            var sent = request.Json<JObject>() ?? new JObject();
            string practice = (string)sent["practiceMembershipUserName"], user = (string)sent["userPracticeUserId"];
            if (string.IsNullOrEmpty(practice) || string.IsNullOrEmpty(user))
                throw new StandInException(400, "{\"message\": \"practiceMembershipUserName and userPracticeUserId are required\"}");
            var devices = Devices(practice);
            if (request.Method == "POST" && request.Path.TrimEnd('/') == "/add-device-from-admin")
            {
                var device = new Device { FirebaseDeviceToken = (string)sent["firebaseDeviceToken"], DeviceType = (string)sent["deviceType"], DeviceId = (string)sent["deviceId"] };
                if (string.IsNullOrEmpty(device.FirebaseDeviceToken))
                    throw new StandInException(400, "{\"message\": \"firebaseDeviceToken is required\"}");
                if (!devices.TryGetValue(user, out List<Device> own)) devices[user] = own = new List<Device>();
                own.RemoveAll(d => d.DeviceId == device.DeviceId);
                own.Add(device);
                Save(Name(practice), devices);
                return new { userPracticeUserId = user, firebaseDeviceToken = device.FirebaseDeviceToken, deviceType = device.DeviceType, deviceId = device.DeviceId };
            }
            if (request.Method == "DELETE" && request.Path.TrimEnd('/') == "/del-device-from-admin")
            {
                if (!devices.Remove(user)) throw new StandInException(404, "{\"message\": \"" + user + " has no devices\"}");
                Save(Name(practice), devices);
                return new { userPracticeUserId = user, removed = true };
            }
            throw new StandInException(404, "{\"message\": \"Not found\"}");
        }
    }
}

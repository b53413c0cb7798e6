/*
 * Registers and removes the device used from the admin side, and sends notification requests. Each
 * method makes one Client.Execute call and returns nothing. The class has no access modifier, so
 * it is internal to its assembly.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    class Notifications : DataAccessObject, INotifications
    {
        /// <summary>
		/// Interface to method: AddDeviceFromAdmin(deviceToken: string, deviceType: string, deviceId: string)
		/// </summary>
		public void AddDeviceFromAdmin(string deviceToken, string deviceType, string deviceId)
        {
            // The three strings are sent under lower-camel keys exactly as given; none is checked
            // for null or empty here.
            Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
            {
                { "deviceToken", deviceToken },
                { "deviceType", deviceType },
                { "deviceId", deviceId }
            };

            Client.Execute(
                "Notifications/AddDeviceFromAdmin",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
                );
        }

        /// <summary>
		/// Interface to method: DeleteDeviceFromAdmin()
		/// </summary>
		public void DeleteDeviceFromAdmin()
        {
            // An empty dictionary is passed rather than null, so the call carries no parameters.
            // The DELETE verb, not the route alone, marks this as a removal.
            Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
            {
            };

            Client.Execute(
                "Notifications/DeleteDeviceFromAdmin",
                "DELETE",
                hashWebRequestParams, WebExecuteType.Default
                );
        }

        /// <summary>
        /// Interface to method: AddNotification(userId: number, title: string, subTitle: string, body: string,  targetDevices: string, data: any)
        /// </summary>
        public void AddNotification(int? userId, string title, string subTitle, string body, string targetDevices, Dictionary<string, object> data)
        {
            // userId is nullable, and a null is kept as an entry rather than dropped. data is
            // nested whole as one value; for example, {"id": 9} stays under the key "data" instead
            // of being merged into the top level.
            Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
            {
                { "userId", userId },
                { "title", title },
                { "subTitle", subTitle },
                { "body", body },
                { "targetDevices", targetDevices },
                { "data", data }
            };

            Client.Execute(
                "Notifications/AddNotification",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
                );
        }
    }
}
